using UnityEngine;

////	abstract class for all button behaviors to extend; they should all basically require a product button
////		and house logic based on what's inside there
////

public abstract class ProductButtonBehavior : MonoBehaviour
{
		[HideInInspector]
		public ProductButton productButton;

		[HideInInspector]
		public bool overridesBuyAction;

		/// <summary>
		/// Sets the button reference before init and update, since both read productButton.
		/// </summary>
		public void InitButton (ProductButton prodButton)
		{
				productButton = prodButton;
				InitButtonBehavior ();
				UpdateButtonBehavior ();
		}

		public virtual void OverrideBuyClick ()
		{
		}

		public abstract void InitButtonBehavior ();

		public abstract void UpdateButtonBehavior ();
}
