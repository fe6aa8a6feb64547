/*
 * A world-space text button on the ground. A press on its collider lowers the text and hides the
 * shadow, and a release still over it calls the callback with type and the parent transform. The
 * pressed state is stored only as normalText's local z being 0.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FloorButton : MonoBehaviour
{
	public int type;
    public TextMesh shadowText;
    public TextMesh normalText;
	OnButtonClicked onButtonClickEvent;

	int groundLayerMask;
	Vector3 prevClickPoint;

	public void init(string _text, int _type, OnButtonClicked _event)
	{
		onButtonClickEvent = _event;
		type = _type;
		normalText.text = _text;
		shadowText.text = normalText.text;

		// Raycasts test only the Ground layer, so this object's collider must be on that layer to
		// react.
		groundLayerMask = LayerMask.GetMask("Ground");
		prevClickPoint = Vector3.zero;

		// A z of -1 is the raised resting state, and 0 means pressed.
		normalText.transform.localPosition = new Vector3(0f, 0f, -1f);
	}

	void Update()
	{
		if (EventSystem.current.IsPointerOverGameObject())
		{
			// ignore if it's on ui
			return;
		}

		// Touches are checked one by one, since the no-argument check covers only the mouse
		// pointer.
		foreach (Touch touch in Input.touches)
		{
			int fingerIndex = touch.fingerId;
			if (EventSystem.current.IsPointerOverGameObject(fingerIndex))
			{
				// ignore if it's on ui
				return;
			}
		}

		RaycastHit hit;
		if (Input.GetMouseButtonDown(0))
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			if (Physics.Raycast(ray, out hit, 1000f, groundLayerMask))
			{
				if (hit.collider.gameObject == gameObject)
				{
					prevClickPoint = hit.point;
					normalText.transform.localPosition = new Vector3(0f, 0f, 0f);
                    shadowText.GetComponent<MeshRenderer>().enabled = false;
				}
			}
		}

		if (Input.GetMouseButton(0))
		{
			Vector3 pos = normalText.transform.localPosition;
			// While pressed, sliding more than 0.02 world units from the press point raises the
			// text again, which cancels the click because release requires z to be 0.
			if (pos.z == 0f)
			{
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				if (Physics.Raycast(ray, out hit, 1000f, groundLayerMask))
				{
					if (hit.collider.gameObject == gameObject)
					{
						if (Vector3.Distance(prevClickPoint, hit.point) > 0.02f)
						{
							normalText.transform.localPosition = new Vector3(0f, 0f, -1f);
                            shadowText.GetComponent<MeshRenderer>().enabled = true;
						}
					}
				}
			}
		}

		if (Input.GetMouseButtonUp(0))
		{
			Vector3 pos = normalText.transform.localPosition;
			if (pos.z == 0f)
			{
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				if (Physics.Raycast(ray, out hit, 1000f, groundLayerMask))
				{
					if (hit.collider.gameObject == gameObject)
						onButtonClickEvent(type, transform.parent);
				}
			}

            // The text and shadow are restored on every release, whether or not a click fired.
            normalText.transform.localPosition = new Vector3(0f, 0f, -1f);
            shadowText.GetComponent<MeshRenderer>().enabled = true;
		}
	}
	
	public delegate void OnButtonClicked(int _type, Transform _slotTransfom);
}
