using UnityEngine;

public class PayoutButton : MonoBehaviour
{
	public UILabel		payoutDescription;
	public UISprite		sprite1;
	public UISprite		sprite2;
	public UISprite		sprite3;
	
	/// <summary>
	/// Shows one reel symbol per required match. Slots up to symbolCountRequrement get the prize
	/// sprite, and the rest are hidden.
	/// </summary>
	public void InitWith(SpinPrize spinPrize)
	{
		payoutDescription.text = spinPrize.description;
	
		//Set the sprite
		UISprite symbolSprite = spinPrize.reelSymbol.sprite;
		
		if (null == symbolSprite)
		{
			UtilScript.LogError("PayoutButton (" + spinPrize.name + ") null sprite");
			// Returns before any slot is touched, so all three keep their prefab sprites.
			return;
		}
		
		//How many sprites do we have? Default dispaly is sprite1, make sure we only override those 
		//that are allowed
		if (spinPrize.symbolCountRequrement >= 1)
		{
			//More than one symbol required, replace the sprite
			sprite1.spriteName = symbolSprite.spriteName;
		}
		else
		{
			//Remove the first sprite
			Transform parent = sprite1.transform.parent;
			
			NGUITools.SetActive(parent.gameObject, false);
			// Deactivated and also unparented, so the slot's parent leaves this button's hierarchy
			// entirely.
			parent.gameObject.transform.parent = null;
		}
		
		// For example, a requirement of 2 fills slots 1 and 2 and removes slot 3.
		if (spinPrize.symbolCountRequrement >= 2)
		{
			//More than one symbol required, replace the sprite
			sprite2.spriteName = symbolSprite.spriteName;
		}
		else
		{
			//Remove the second sprite
			Transform parent = sprite2.transform.parent;
			
			NGUITools.SetActive(parent.gameObject, false);
			parent.gameObject.transform.parent = null;
		}
		
		if (spinPrize.symbolCountRequrement >= 3)
		{
			//More than one symbol required, replace the sprite
			sprite3.spriteName = symbolSprite.spriteName;
		}
		else
		{
			//Remove the third sprite
			Transform parent = sprite3.transform.parent;
			
			NGUITools.SetActive(parent.gameObject, false);
			parent.gameObject.transform.parent = null;
		}			
	}


}
