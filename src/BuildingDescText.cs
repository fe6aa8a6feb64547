/*
 * Writes one label into both the main and the shadow TextMesh.
 */
using UnityEngine;

public class BuildingDescText : MonoBehaviour 
{
	public TextMesh shadowText;
	public TextMesh normalText;
	public void init(string _text)
	{
		this.normalText.text=_text;
		this.shadowText.text=this.normalText.text;
	}
}
