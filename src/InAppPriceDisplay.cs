/*
 * Shows a product's store price on a label, with cycling dots until Purchaser is initialized and a
 * product identifier is set. Once the price is read, setText writes it to the label and into the
 * parent ProductButtonPrice's product, then disables the component. Setting ProductIdentifier
 * re-enables it and restarts loading.
 */
using UnityEngine;

public class InAppPriceDisplay : MonoBehaviour {
	private const float TextUpdateInterval = 0.25f;
	private string price;
	public UILabel Target;
	private string productIdentifier;

	public string ProductIdentifier
	{
		get { return productIdentifier; }
		set {
			productIdentifier = value;
			loading = true;
			enabled = true;
		}
	}

	private int loadingStage;
	private readonly string[] LoadingStages = new[] {".", "..", "...", ".."};
	private bool loading = true;
	/// <summary>
	/// The counter starts at the full interval, so the first loading frame already passes the check
	/// and shows ".." (index 1), followed by "...", "..", "." and so on.
	/// </summary>
	private float timeSinceTextSwitch = TextUpdateInterval;

	void Awake(){
		Target.text = string.Empty;
	}
	void Update(){
		if (!loading) {
			setText();
			return;
		}
		if (Purchaser.instance.IsInitialized () && !string.IsNullOrEmpty(productIdentifier)) {
			loading = false;
			price = Purchaser.instance.GetMetadataPrice (productIdentifier);
			if(price == null) return;
			Debug.Log("Prod id: " + productIdentifier + ", Ready: Yes, price: " + price);
			setText ();
					} else {
			Debug.Log("Prod id: " + productIdentifier + ", Purchaser not ready? " + Purchaser.instance.IsInitialized ());
		}

		if (loading)
		{
			timeSinceTextSwitch += Time.deltaTime;
			// A frame is switched only when the elapsed time exceeds 0.25 seconds, so at 60 frames
			// per second the dots change about every 16 frames.
			if (timeSinceTextSwitch > TextUpdateInterval) 
			{
				timeSinceTextSwitch = 0f;

				// With no product identifier set, the label is kept blank instead of animating.
				if (string.IsNullOrEmpty(productIdentifier)){
					Target.text = string.Empty;
					return;
				}

				loadingStage++;
				if (loadingStage >= LoadingStages.Length)
				{
					loadingStage = 0;
				}
				Target.text = LoadingStages[loadingStage];
			}
		}
	}

	void setText(){
		loading = false;
		Target.text = price;
		enabled = false;
		Target.gameObject.SetActive(true);
		// This requires a ProductButtonPrice on this object or a parent, with its product button
		// and product set.
		ProductButtonPrice productButtonPrice = GetComponentInParent<ProductButtonPrice>();
		productButtonPrice.productButton.product.priceString = price;
	}
}
