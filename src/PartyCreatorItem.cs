/*
 * Records a click on one party-creator option into the static PartyCreator selection picked by
 * this item's type, then asks the owner to refresh.
 */
using UnityEngine;
using UnityEngine.UI;

public class PartyCreatorItem : MonoBehaviour
{
    public PartyCreator owner;
    public int id;
    public int type;
    public Image selfImage;
	public Image insideImage;
	public Text insideText;

	public void onClick()
	{
		// Types 0 to 4 and 6 each set one selection; any other type changes nothing, though the
		// owner still refreshes.
		if(type == 0)
		{
			PartyCreator.selectedColor1 = id;
		}
		else if(type == 1)
		{
			PartyCreator.selectedColor2 = id;
		}
		else if(type == 2)
		{
			PartyCreator.selectedLogo = id;
		}
		else if(type == 3)
		{
			PartyCreator.selectedLogoColor = id;
		}
		else if (type == 4)
		{
			PartyCreator.selectedShape = id;
		}
		else if (type == 6)
		{
			PartyCreator.selectedTextColor = id;
		}

		owner.setSelection();
	}
	
	public void selectedState(bool _state)
	{
        selfImage.enabled = _state;
	}
}
