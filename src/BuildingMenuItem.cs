/*
 * Holds one selector menu entry. One of three init methods fills it from a JSON record, sets its
 * texts and tags it "build", "news" or "action". It keeps the owning selector so a click can be
 * handed back to it.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildingMenuItem : MonoBehaviour 
{
	public Image selfImage;
	public int prefabId;
	public string building;
	public Text titleText;
	public Text descText;
	public Text priceText;
	public JSONObject json;
	public string type;
	private BuildingSelector owner;
	
	public void init(int _prefabId,string _building,JSONObject _json,BuildingSelector _owner)
	{
		json=_json;
		prefabId=_prefabId;
		building=_building;
		titleText.text=_json["title"].str;
		// Each two-character "/n" in the data becomes a real line break.
		descText.text=_json["desc"].str.Replace("/n","\n");
		priceText.text=_json["cost"].i.ToString();
		type="build";
		owner=_owner;
	}
	
	public void initNews(int _prefabId,string _building,JSONObject _json,BuildingSelector _owner)
	{
		json=_json;
		prefabId=_prefabId;
		building=_building;
		titleText.text=_json["title"].str;
		descText.text="bu bina ile ilgili gazetede haber çıkar";
		// News entries show the record's newsCost, not its cost, and use a fixed description.
		priceText.text=_json["newsCost"].i.ToString();
		type="news";
		owner=_owner;
	}
	
	public void initAction(int _prefabId,string _building,JSONObject _json,BuildingSelector _owner)
	{
		json=_json;
		prefabId=_prefabId;
		building=_building;
		titleText.text=_json["title"].str;
		descText.text=_json["desc"].str.Replace("/n","\n");
		priceText.text=_json["cost"].i.ToString();
		type="action";
		owner=_owner;
	}
	
	public void setColor(Color _color)
	{
		selfImage.color=_color;
	}
	
	/// <summary>
	/// Selection logic lives in the owner. An init method must run first, or owner is unset.
	/// </summary>
	public void onClick()
	{
		owner.setSelection(this);
	}
}
