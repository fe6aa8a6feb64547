/*
 * Shows a popup list of buildings, building news items or building actions for the selected city,
 * then charges cash for the chosen entry and reports it back. getInstance creates one panel under
 * the scene's Canvas on first use, and one of the show methods fills it with menu items and scales
 * it in. Each item calls setSelection, which enables OK and recolors the list. onOkClick checks
 * the daily limits and cash and spends. hideClass then scales the panel out, passes the building
 * and prefab id (or null) to the stored callback and destroys the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BuildingSelector : MonoBehaviour
{
	/// <summary>
	/// Once hideClass destroys the panel, Unity's overloaded == reports this reference as null, so
	/// the next show builds a fresh panel.
	/// </summary>
	static BuildingSelector m_instance;

	BuildingResultAction buildingResultAction;

	public RectTransform insideBgr;
	public RectTransform contentsRoot;
	public Color[] selectionColors;
	
	public Text titleText;
	public Button okButton;

	public BuildingMenuItem buildingMenuItemPrefab;
	
	public BuildingMenuItem selectedItem;
	
	static BuildingSelector getInstance()
	{
		if (m_instance == null)
		{
			BuildingSelector sel = GameObject.Instantiate(PrefabsCache.instance.buildingSelectorPrefab, GameObject.Find("Canvas").transform);
			sel.name = "BuildingSelector";
			m_instance = sel;
		}
		return m_instance;
	}

	public static BuildingSelector show(string _type, BuildingResultAction _action)
	{
		return getInstance().showClass(_type, _action);
	}

	public static BuildingSelector showNews(string _building, BuildingResultAction _action)
	{
		return getInstance().showNewsClass(_building, _action);
	}

	public static BuildingSelector showActions(string _building, BuildingResultAction _action)
	{
		return getInstance().showActionsClass(_building, _action);
	}

	public BuildingSelector showClass(string _type, BuildingResultAction _action)
	{
		buildingResultAction = _action;
		okButton.interactable = false;

		// Items are made only for entries that checkBuildingForCity returns false for. i is the
		// index in the full list, so skipped entries leave gaps in the indices passed to init.
		for (int i = 0; i < Data.json["buildings"][_type].Count; i++)
		{
			if (!Common.checkBuildingForCity(City.selectedCity, Data.json["buildings"][_type].list[i].str))
			{
				BuildingMenuItem bmi = GameObject.Instantiate(buildingMenuItemPrefab, contentsRoot);
				// The item's data comes from the defaults entry keyed by the building id.
				JSONObject defJson = Data.json["defaults"][Data.json["buildings"][_type].list[i].str];
				bmi.init(i, Data.json["buildings"][_type].list[i].str, defJson, this);
			}
		}

		doEffects();

		return this;
	}

	public BuildingSelector showNewsClass(string _building, BuildingResultAction _action)
	{
		buildingResultAction = _action;
		okButton.interactable = false;

		// Same flow as showClass, but _building is the key into the buildings table and items are
		// set up through initNews.
		for (int i = 0; i < Data.json["buildings"][_building].Count; i++)
		{
			if (!Common.checkBuildingForCity(City.selectedCity, Data.json["buildings"][_building].list[i].str))
			{
				BuildingMenuItem bmi = GameObject.Instantiate(buildingMenuItemPrefab, contentsRoot);
				JSONObject defJson = Data.json["defaults"][Data.json["buildings"][_building].list[i].str];
				bmi.initNews(i, Data.json["buildings"][_building].list[i].str, defJson, this);
			}
		}

		doEffects();

		return this;
	}

	public BuildingSelector showActionsClass(string _building, BuildingResultAction _action)
	{
		buildingResultAction = _action;
		okButton.interactable = false;

		// Actions come from the building's own defaults entry, and every one gets an item with no
		// city filter.
		JSONObject actionsJson = Data.json["defaults"][_building]["actions"];

		for (int i = 0; i < actionsJson.Count; i++)
		{
			BuildingMenuItem bmi = GameObject.Instantiate(buildingMenuItemPrefab, contentsRoot);
			bmi.initAction(i, _building, actionsJson.list[i], this);
		}

		doEffects();

		return this;
	}

	void doEffects()
	{
		// The panel starts at zero scale and grows to full size over 0.3 seconds with an
		// overshoot.
		insideBgr.localScale = Vector3.zero;
		insideBgr.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
	}

	public BuildingSelector setTitle(string _titleText)
	{
		titleText.text = _titleText;
		return this;
	}

	/// <summary>
	/// The selected item gets selectionColors[1] and every other child gets selectionColors[0], so
	/// each child needs a BuildingMenuItem and the array needs at least two colors.
	/// </summary>
	public void setSelection(BuildingMenuItem _selectedItem)
	{
		selectedItem = _selectedItem;
		okButton.interactable = true;

		for (int i = 0; i < contentsRoot.childCount; i++)
		{
			BuildingMenuItem item = contentsRoot.GetChild(i).GetComponent<BuildingMenuItem>();
			if (item == selectedItem)
				item.setColor(selectionColors[1]);
			else
				item.setColor(selectionColors[0]);
		}
	}

	public void onCancelClick()
	{
		// Clearing the selection makes hideClass pass null to the callback.
		selectedItem = null;
		hideClass();
	}

	public void onOkClick()
	{
		if (selectedItem != null)
		{
			if (selectedItem.type == "action")
			{
				// Example: with a limit of 3 and eventCountPerDay already 3, the message shows 3,
				// nothing is spent and the panel stays open.
				if (City.eventCountPerDay >= Data.json["defaults"]["restrictions"]["maxBuildingEventPerDay"].i)
				{
					MessageDialog.show(string.Format(Data.getMsg("MAX_BUILDING_EVENT_MESSAGE"), Data.json["defaults"]["restrictions"]["maxBuildingEventPerDay"].i), null);
					return;
				}

				// Actions whose data has a mustThere field work only when the selected city is the
				// current city.
				if (selectedItem.json.HasField("mustThere"))
				{
					if (City.selectedCity != Common.currentCity)
					{
						MessageDialog.show(Data.getMsg("YOU_NEED_TO_BE_HERE_FOR_THIS_ACTION"), null);
						return;
					}
				}


				if (Common.cash >= selectedItem.json["cost"].i)
				{
					Common.cash -= selectedItem.json["cost"].i;
					City.eventCountPerDay++;

					ScoreUtils.addData("buildingActions", selectedItem.json["cost"].i);

					// With an upgrade field, the named property is set to -1 for the city.
					// Otherwise the action's vote value is added instead.
					if (selectedItem.json.HasField("upgrade"))
					{
						Common.setPropertyForCity(City.selectedCity, selectedItem.json["upgrade"].str, -1);
					} else
					{
						Common.addVotes(selectedItem.json["vote"].f, City.selectedCity);
					}

					YetiAnalytics.sendEvent("buildingAction", selectedItem.json["title"].str);
				}
				else
				{
					MessageDialog.show(Data.getMsg("NOT_ENOUGH_CASH"), null);
					return;
				}
			}
			else if (selectedItem.type == "news")
			{
				// News uses its own daily counter, its own limit and the newsCost and newsVote
				// fields rather than the action ones.
				if (City.newsCountPerDay >= Data.json["defaults"]["restrictions"]["maxBuildingNewsPerDay"].i)
				{
					MessageDialog.show(string.Format(Data.getMsg("MAX_BUILDING_NEWS_MESSAGE"), Data.json["defaults"]["restrictions"]["maxBuildingNewsPerDay"].i), null);
					return;
				}

				if (Common.cash >= selectedItem.json["newsCost"].i)
				{
					Common.cash -= selectedItem.json["newsCost"].i;
					City.newsCountPerDay++;
					ScoreUtils.addData("buildingNews", selectedItem.json["newsCost"].i);
					Common.addVotes(selectedItem.json["newsVote"].f, City.selectedCity);

					YetiAnalytics.sendEvent("buildingNews", selectedItem.json["title"].str);
				}
				else
				{
					MessageDialog.show(Data.getMsg("NOT_ENOUGH_CASH"), null);
					return;
				}
			}
			else
			{
				if (Common.cash >= selectedItem.json["cost"].i)
				{
					// This is the projected daily income with the building. Example: income 50 and
					// building cash -80 give -30, which triggers the warning. A building with
					// positive cash never warns, even if the projected income is negative.
					int income = Common.getDailyIncome() + selectedItem.json["cash"].i;
					if (income < 0 && selectedItem.json["cash"].i < 0)
					{
						// If the player accepts, the cost is spent and the panel hides. If they
						// decline, nothing is spent and the panel stays open. The return stops
						// hideClass from running before the answer.
						MessageDialog.show(string.Format(Data.getMsg("BALANCE_WILL_MINUS"), income), (_result)=>
						{
							if(_result)
							{								
								ScoreUtils.addData("buildings", selectedItem.json["cost"].i);
								Common.cash -= selectedItem.json["cost"].i;

								hideClass();
							}
						}, string.Empty, true, false);
						return;
					}
					else
					{
						ScoreUtils.addData("buildings", selectedItem.json["cost"].i);
						Common.cash -= selectedItem.json["cost"].i;
					}
				}
				else
				{
					MessageDialog.show(Data.getMsg("NOT_ENOUGH_CASH"), null);
					return;
				}
			}
		}
		// This is reached after a successful spend or with no selection. Every failed check
		// returned earlier and left the panel open for another choice.
		hideClass();
	}

	public void hideClass()
	{
		// The callback runs only when the 0.3-second shrink finishes, so the caller gets the
		// result later, not during this call.
		insideBgr.DOScale(0f, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
		{
			if (buildingResultAction != null)
			{
				if (selectedItem == null)
					buildingResultAction(null);
				else
				{
					JSONObject returnJson = new JSONObject(JSONObject.Type.OBJECT);
					returnJson.AddField("building", selectedItem.building);
					returnJson.AddField("prefabId", selectedItem.prefabId);
					buildingResultAction(returnJson);
				}
			}

			// Clearing the callback keeps it from firing twice.
			buildingResultAction = null;
			
			Destroy(gameObject);
		});
	}

    public delegate void BuildingResultAction(JSONObject _resultJson);
}
