/*
 * Component whose Start and Update are empty, so it does nothing at runtime.
 */
using UnityEngine;

public class StoreItem : MonoBehaviour
{
	void Start ()
	{
	}
	
	void Update ()
	{
	}
}
