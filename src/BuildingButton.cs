/*
 * Turns a tap on this object into a click. A press records where the ray hit this object's
 * collider on the Ground layer. Moving more than 0.02 units while the button is held cancels the
 * click. Releasing over the same object invokes onClickEvent. A frame with the pointer or any
 * touch over UI is skipped. onClick opens the building's action selector, titled from the defaults
 * data.
 */
using UnityEngine;

public class BuildingButton : MonoBehaviour 
{
	private int groundLayerMask;
	private Vector3 prevClickPoint;
	private bool isClicked;
	// Use this for initialization
	void Start () 
	{
		groundLayerMask = LayerMask.GetMask("Ground");
		prevClickPoint=Vector3.zero;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Returning here leaves isClicked as it was, so a press that ends over UI is not cleared
		// until a later release outside UI.
		if(UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())return;
		foreach(Touch aTouch in Input.touches)
		{
			int fingerId=aTouch.fingerId;
			if(UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(fingerId)){return;}
        }

		RaycastHit hit;
		// A press counts only if a ray of up to 1000 units, limited to the Ground layer, hits this
		// very object and not another building.
		if(Input.GetMouseButtonDown(0)&&Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit,1000, groundLayerMask)
		&&hit.collider.gameObject==this.gameObject)
		{
			prevClickPoint=hit.point;
			isClicked=true;
		}
		
		if(Input.GetMouseButton(0)&&isClicked&&Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit,1000, groundLayerMask) && hit.collider.gameObject==this.gameObject)
		{
			// Drift is measured between world hit points, so a drag that pans the map cancels the
			// click instead of firing it on release.
			if(Vector3.Distance(prevClickPoint,hit.point)>0.02f)
			{
				isClicked=false;
			}
		}
		
		if(Input.GetMouseButtonUp(0))
		{
      		if(isClicked&&Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit,1000, groundLayerMask)
			&&hit.collider.gameObject==this.gameObject)
      		{
      			onClickEvent.Invoke();
			}
			// A release always clears the flag, so the next click needs a fresh press.
			isClicked=false;
		}
	}
	
	public UnityEngine.Events.UnityEvent onClickEvent;
	
	public void onClick()
	{
		Debug.Log(this.name);
		// This object's name must be a key under "defaults", because it selects both the actions
		// and the title.
		BuildingSelector.showActions(this.name,(JSONObject _resultJson)=>
		{
			Debug.Log(Common.currentCity+" "+City.selectedCity+" "+_resultJson);
		}).setTitle(Data.json["defaults"][this.name]["title"].str);
	}
}
