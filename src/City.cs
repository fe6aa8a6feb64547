/*
 * Runs the city scene. Start fills each normal and big slot with a build button or with the
 * building saved for it, adds labels and shows the matching HQ stage. A tap on an empty slot goes
 * to onSlotClicked. There the ruler picks a building, which is spawned, animated and saved, and
 * anyone else may buy a newspaper item that adds votes. Update pans this transform with a mouse
 * drag and zooms the camera with two-finger pinches. Static selectedCity and the per-day counters
 * carry state across scenes.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class City : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		// Cached here because Update and its raycasts read MainCam every frame.
		MainCam=Camera.main;
		cityText.text=selectedCity;
		// Common.selectedBus indexes both the flag textures and the party list, so the two must
		// share one order.
		flagMaterial.mainTexture=PrefabsCache.instance.partyFlags[Common.selectedBus];
		tabelaMat.SetColor("_Color",Helpers.HexToColor(Data.parties.list[Common.selectedBus]["color"].str));
		Common.setTexts();
		
		mapBgrLayerMask = LayerMask.GetMask("mapBgr");
		mapCityLayerMask = LayerMask.GetMask("mapCity");

		// Saved data is looked up by city and slot name. With no data, a build button tagged type
		// 1 is placed. Otherwise the prefab at prefabId is spawned and named with the building
		// key, which BuildingButton later uses as a data key.
		for(int i=0;i<slots.Length;i++)
		{
			JSONObject bData=Common.getBuildingForCity(selectedCity,slots[i].name);
			if(bData==null)
			{
				FloorButton btn=Object.Instantiate(floorButtonPrefab,slots[i]);
				btn.init("BİNA\nYAP",1,onSlotClicked);
			}
			else
			{
				GameObject go=Instantiate(buildingPrefabs[bData["prefabId"].i],slots[i]);
                go.name = bData["building"].str;
				slots[i].GetComponent<MeshRenderer>().material=buildingBaseMaterial;
				addBuildingDescText(Data.json["defaults"][bData["building"].str]["title"].str,go,0.183f);
			}
		}
		
		// Big slots follow the same steps with type 2, bigBuildingPrefabs and a label offset of
		// 0.163 instead of 0.183.
		for(int i=0;i<slotsBig.Length;i++)
		{
			JSONObject bData=Common.getBuildingForCity(selectedCity,slotsBig[i].name);
			if(bData==null)
			{
				FloorButton btn=Object.Instantiate(floorButtonPrefab,slotsBig[i]);
				btn.init("BİNA\nYAP",2,onSlotClicked);
			}
			else
			{
				GameObject go=Instantiate(bigBuildingPrefabs[bData["prefabId"].i],slotsBig[i]);
                go.name = bData["building"].str;
				slotsBig[i].GetComponent<MeshRenderer>().material=buildingBaseMaterial;
				addBuildingDescText(Data.json["defaults"][bData["building"].str]["title"].str,go,0.163f);
			}
		}

		refreshHQ();
	}
	
	/// <summary>
	/// The offset is divided by the building's own local scale, which the child position is
	/// multiplied by. Example: 0.183 with scale x 2 gives a local x of 0.0915, so the label still
	/// sits 0.183 out in the slot's space. The y position is kept from the reparented label.
	/// </summary>
	void addBuildingDescText(string _title,GameObject _go,float _posX)
	{
        BuildingDescText btxt = Object.Instantiate(buildingDescTextPrefab, mapRoot);
		btxt.init(_title);
		btxt.transform.SetParent(_go.transform);

        // Two titles, matched by exact text, get their own placement: one at a fixed position, the
        // other offset along z instead of x.
        if (_title == "POLİS MERKEZİ")
            btxt.transform.localPosition = new Vector3(-0.173f, btxt.transform.localPosition.y,-1.52f);
        else if(_title == "ÜNİVERSİTE")
            btxt.transform.localPosition = new Vector3(0, btxt.transform.localPosition.y, -_posX/_go.transform.localScale.z);
        else
            btxt.transform.localPosition = new Vector3(_posX / _go.transform.localScale.x, btxt.transform.localPosition.y, 0);
		
	}
	
	void onSlotClicked(int _type,Transform _slot)
	{
		// Type 1 means a normal slot. Any other value is treated as big.
		string _typeName=_type==1?"normal":"big";
		if(Common.iAmTheRuler)
		{
			BuildingSelector.show(_typeName,(JSONObject _resultJson)=>
			{
				// A null result means nothing was chosen, and the slot stays as it is.
				if(_resultJson!=null)
				{
					// Child 0 is taken to be the build button added in Start, so it must stay the
					// slot's first child.
					Destroy(_slot.GetChild(0).gameObject);
					GameObject newGo;
					if(_type==1)newGo=Instantiate(buildingPrefabs[_resultJson["prefabId"].i],_slot);
					else newGo=Instantiate(bigBuildingPrefabs[_resultJson["prefabId"].i],_slot);
					newGo.name = _resultJson["building"].str;

                    // The building starts at local y -1 and springs back to its own y over 0.6 s
                    // with an elastic ease. The label is attached only once the tween completes.
                    float aPosY = newGo.transform.localPosition.y;
                    newGo.transform.localPosition = new Vector3(newGo.transform.localPosition.x, -1, newGo.transform.localPosition.z);
					newGo.transform.DOLocalMoveY(aPosY,0.6f).SetEase(Ease.OutElastic).OnComplete(()=>{
                        if (_type == 1)
                        {
                            addBuildingDescText(Data.json["defaults"][_resultJson["building"].str]["title"].str, newGo, 0.183f);
                        }
                        else
                        {
                            addBuildingDescText(Data.json["defaults"][_resultJson["building"].str]["title"].str, newGo, 0.163f);
                        }

                    });
					
					_slot.GetComponent<MeshRenderer>().material=buildingBaseMaterial;
					
					Debug.Log(_resultJson["prefabId"].i+" "+City.selectedCity+" "+_slot.name+" "+_resultJson["building"].str);
					// The building key, the life value from defaults and the prefabId are saved,
					// so Start can rebuild this slot on the next load.
					Common.setBuildingForCity(City.selectedCity,_slot.name,_resultJson["building"].str,Data.json["defaults"][_resultJson["building"].str]["life"].i,_resultJson["prefabId"].i);
					YetiAnalytics.sendEvent("buildingAction", Data.json["defaults"][_resultJson["building"].str]["title"].str, string.Empty, 0.0f, 0.0f, 0.0f, 0.0f);
				}
			});
		}
		else
		{
			// A non-ruler is asked to confirm and then shown the news selector. A chosen item adds
			// its "vote" value to this city, with 80 as the third argument, and opens a newspaper
			// dialog.
			MessageDialog.show(Data.getMsg("YOU_NEED_TO_BE_RULER_FOR_BUILDING"),delegate(bool _result) 
			{
				if(_result)
				{
					BuildingSelector.showNews(_typeName,(JSONObject _resultJson)=>
					{
						if(_resultJson!=null)
						{
							Debug.Log("bokla:"+_resultJson["prefabId"].i+" "+City.selectedCity+" "+_slot.name+" "+_resultJson["building"].str);
							
							Common.addVotes(Data.json["defaults"][_resultJson["building"].str]["vote"].f,City.selectedCity,80f);
							NewsPaperDialog.show(Data.parties.list[Common.selectedBus]["name"].str+" GENEL BAŞKANI "+City.selectedCity+" HAKKINDA KONUŞTU",string.Format(Data.getMsg("NEWSPAPER_DETAIL"),Data.parties.list[Common.selectedBus]["name"].str
							,City.selectedCity,Data.json["defaults"][_resultJson["building"].str]["title"].str),-1);
						}
					}).setTitle("GAZETE HABERİ ÇIKAR");
				}
			});
		}
	}
	
	// Update is called once per frame
	private float prevScaleFactor;
	private bool hasMapScalePressed;
	private bool hasMapPressed;
	private int prevTouchCount;
	private List<Vector3> touchPositions=new List<Vector3>();
	private Vector3 startHitPos;
	private Vector3 prevHitPos;
	private int mapBgrLayerMask;
	private int mapCityLayerMask;
	public Transform mapBgr;
	void Update () 
	{
		// A pointer over UI skips the whole frame, including drag and pinch handling.
		if(UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())return;
		touchPositions.Clear();
		RaycastHit hit;
		// The list is rebuilt each frame. An ended or canceled touch is added and then removed at
		// once, so Count equals the touches still down.
		foreach(Touch aTouch in Input.touches)
		{
			int fingerId=aTouch.fingerId;
			if(UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(fingerId)){return;}
      		touchPositions.Add(new Vector3());
          	if(aTouch.phase==TouchPhase.Canceled||aTouch.phase==TouchPhase.Ended)
          	{
          		touchPositions.RemoveAt(touchPositions.Count-1);
          		if(hasMapPressed&&touchPositions.Count==0)
          		{
          			// Lifting the last finger ends the map press.
          			hasMapPressed=false;
					RaycastHit aHit;
	          		if(Physics.Raycast(MainCam.ScreenPointToRay(aTouch.position), out aHit,1000, mapBgrLayerMask)&&Vector3.Distance(startHitPos,aHit.point)<0.002f)
	          		{
						if(Physics.Raycast(MainCam.ScreenPointToRay(aTouch.position), out aHit, 1000,mapCityLayerMask))
						{
						}
		          	}
          		}
          	}
          	else
          	{
          		touchPositions[touchPositions.Count-1]=aTouch.position;
          	}
		}
		
		// A change in touch count over the background starts a new press. With one touch, the tap
		// start point is recorded. prevHitPos is reset to zero, which the drag code reads as no
		// previous point, so the map does not jump when fingers change.
		if(touchPositions.Count!=prevTouchCount&&Physics.Raycast(MainCam.ScreenPointToRay(Input.mousePosition), out hit,1000, mapBgrLayerMask))
		{
			if(touchPositions.Count==1){startHitPos=hit.point;}
			hasMapPressed=true;
			prevHitPos=new Vector3();
			prevTouchCount=touchPositions.Count;
		}
		else
		{
			prevTouchCount=touchPositions.Count;
			// For a pinch, the first two touches are cast onto the background. A missed ray leaves
			// that point at zero. The distance between the hits is the spread.
			if(touchPositions.Count>1)
			{
				//Touch Notmalizer
				Vector3 pos1=new Vector3();
				Vector3 pos2=new Vector3();
				if(Physics.Raycast(MainCam.ScreenPointToRay(touchPositions[0]), out hit,1000, mapBgrLayerMask))
				{
					pos1=hit.point;
				}
				if(Physics.Raycast(MainCam.ScreenPointToRay(touchPositions[1]), out hit,1000, mapBgrLayerMask))
				{
					pos2=hit.point;
				}
           	 	float aScaleFactor=Vector3.Distance(pos1,pos2);	
	            if(!hasMapScalePressed)
	            {
	              	// The first pinch frame only stores a baseline.
	              	prevScaleFactor=aScaleFactor;
		            hasMapScalePressed=true;
	            }
	            else
	            {
	             	// Example: a spread that grows from 0.50 to 0.55 moves the camera +0.2 in z.
	             	// The result is clamped to between -4 and -2, and x and y are reset to 0 when
	             	// it is clamped.
	             	float zoomDelta=(aScaleFactor-prevScaleFactor) *4;
	             	MainCam.transform.localPosition+=new Vector3(0,0,zoomDelta);
	             	if(MainCam.transform.localPosition.z<-4f)MainCam.transform.localPosition=new Vector3(0,0,-4);
					else if(MainCam.transform.localPosition.z>-2)MainCam.transform.localPosition=new Vector3(0,0,-2);
				                
		            // The spread is measured again after the camera moves, so the next frame
		            // compares against the new view. Without this, each zoom would feed the next.
		            if(Physics.Raycast(MainCam.ScreenPointToRay(touchPositions[0]), out hit, 1000,mapBgrLayerMask))
		            {
						pos1=hit.point;
					}
					if(Physics.Raycast(MainCam.ScreenPointToRay(touchPositions[1]), out hit, 1000,mapBgrLayerMask))
		            {
						pos2=hit.point;
					}       		
	             	prevScaleFactor=Vector3.Distance(pos1,pos2);
	            }
			}
			else
			{
				// Dropping below two touches ends the pinch, so the next pinch starts from a fresh
				// baseline.
				hasMapScalePressed=false;
			}
			
			// A press on the background starts a drag and records the start point for the tap
			// test.
			if(Input.GetMouseButtonDown(0)&&Physics.Raycast(MainCam.ScreenPointToRay(Input.mousePosition), out hit,1000, mapBgrLayerMask))
			{
				hasMapPressed=true;
				prevHitPos=hit.point;
				startHitPos=prevHitPos;			}
			
			if(hasMapPressed&&Input.GetMouseButton(0)&&Physics.Raycast(MainCam.ScreenPointToRay(Input.mousePosition), out hit,1000, mapBgrLayerMask))
			{
				// A zero prevHitPos skips the first move. A move that puts this transform more
				// than 1.5 units from the world origin is undone, which keeps the map within that
				// radius.
				if(prevHitPos!=Vector3.zero)
				{
					Vector3 deltaPos=(hit.point-prevHitPos);
					transform.Translate(deltaPos);
					if(Vector3.Distance(transform.position,Vector3.zero)>1.5f)
					{
						transform.Translate(-deltaPos);
					}
        		}
        		prevHitPos=hit.point;
			}
			
			if(hasMapPressed&&Input.GetMouseButtonUp(0))
			{
				// Releasing always ends the drag.
				hasMapPressed=false;
				if(Physics.Raycast(MainCam.ScreenPointToRay(Input.mousePosition), out hit, 1000,mapBgrLayerMask)&&Vector3.Distance(startHitPos,hit.point)<0.002f)
				{
					if(Physics.Raycast(MainCam.ScreenPointToRay(Input.mousePosition), out hit, 1000,mapCityLayerMask))
					{
					}
				}
			}
		}

	}
	
	
	
	public Transform mapRoot;
	public GameObject[] buildingPrefabs;
	public BuildingDescText buildingDescTextPrefab;
	public GameObject[] bigBuildingPrefabs;
	/// <summary>
	/// Slot names are the keys that saved buildings are stored under, and the prefab arrays are
	/// indexed by the saved prefabId.
	/// </summary>
	public Transform[] slots;
	public Transform[] slotsBig;
	public FloorButton floorButtonPrefab;
	/// <summary>
	/// Holds three HQ stages, at index 0, 1 and 2, for no upgrade, cityHQ1 and cityHQ2.
	/// </summary>
	public GameObject[] hqBuildings;
    public Text cityText;
	public Material flagMaterial;
	public Material tabelaMat;
	public Material buildingBaseMaterial;
	private Camera MainCam;

	public void onBackClick()
	{
		// Modes 0 and 1 return to "Map". Every other mode loads "MapFree" with different
		// arguments.
		if(Common.selectedGameMode == 0 || Common.selectedGameMode == 1)
		{
			SceneTransition.load("Map",0, false);
		}
		else
		{
			SceneTransition.load("MapFree", 3, true);
		}
	}
	public void onCashClick()
	{
		StoreDialog.show();
	}
	
	/// <summary>
	/// The city shown by this scene, defaulting to "ANKARA".
	/// </summary>
	public static string selectedCity="ANKARA";


	
	/// <summary>
	/// The getter writes 0 when the key is missing before reading it. The key carries
	/// Common.prefSuffix, so each suffix keeps its own count.
	/// </summary>
	public static int newsCountPerDay
	{
		get{
			if(!SecuredPlayerPrefs.HasKey("newsCountPerDay"+Common.prefSuffix))SecuredPlayerPrefs.SetInt("newsCountPerDay"+Common.prefSuffix,0);
			return SecuredPlayerPrefs.GetInt("newsCountPerDay"+Common.prefSuffix);
		}
		set{
			SecuredPlayerPrefs.SetInt("newsCountPerDay"+Common.prefSuffix,value);
		}
	}
	
	public static int eventCountPerDay
	{
		get{
			if(!SecuredPlayerPrefs.HasKey("eventCountPerDay"+Common.prefSuffix))SecuredPlayerPrefs.SetInt("eventCountPerDay"+Common.prefSuffix,0);
			return SecuredPlayerPrefs.GetInt("eventCountPerDay"+Common.prefSuffix);
		}
		set{
			SecuredPlayerPrefs.SetInt("eventCountPerDay"+Common.prefSuffix,value);
		}
	}
	
	/// <summary>
	/// cityHQ2 takes precedence over cityHQ1. A stage that becomes active grows from y scale 0 to 1
	/// over 0.5 s, and the stage it replaces is hidden only on completion, so there is no gap. A
	/// stage that is already active is left unanimated.
	/// </summary>
	public void refreshHQ()
	{
		if(Common.hasPropertyForCity(City.selectedCity, "cityHQ2"))
		{
			hqBuildings[0].SetActive(false);
			if(!hqBuildings[2].activeSelf)
			{
				hqBuildings[2].SetActive(true);
				hqBuildings[2].transform.localScale=new Vector3(1,0,1);
				hqBuildings[2].transform.DOScale(new Vector3(1,1,1),0.5f).SetEase (Ease.OutCirc).OnComplete(() =>
				{
					hqBuildings[1].SetActive(false);
				});
			}
		}
		else if(Common.hasPropertyForCity(City.selectedCity, "cityHQ1"))
		{
			if(!hqBuildings[1].activeSelf)
			{
				hqBuildings[1].SetActive(true);
				hqBuildings[1].transform.localScale=new Vector3(1,0,1);
				hqBuildings[1].transform.DOScale(new Vector3(1,1,1),0.5f).SetEase (Ease.OutCirc).OnComplete(() =>
				{
					hqBuildings[0].SetActive(false);
				});
			}
			hqBuildings[2].SetActive(false);
		}
		else
		{
			hqBuildings[0].SetActive(true);
			hqBuildings[1].SetActive(false);
			hqBuildings[2].SetActive(false);
		}
	}
	
	public void onHQClicked()
	{
		Debug.Log("hq clicked");
		// The key is the highest stage owned, and falls back to the base HQ.
		string aBuildingKey="cityHQ";
		if(Common.hasPropertyForCity(City.selectedCity, "cityHQ2"))aBuildingKey="cityHQ2";
		else if(Common.hasPropertyForCity(City.selectedCity, "cityHQ1"))aBuildingKey="cityHQ1";
		BuildingSelector.showActions(aBuildingKey,(JSONObject _resultJson)=>
		{
			if(_resultJson!=null)
			{
				// Refreshing after a non-null result shows a newly bought HQ stage straight away.
				refreshHQ();
				Debug.Log(Common.currentCity+" "+City.selectedCity+" "+_resultJson);
			}
		}).setTitle(Data.json["defaults"][aBuildingKey]["title"].str);
	}
	
}
