/*
 * Shows or hides its renderer on enable according to the named section's sale flag.
 */
using UnityEngine;

public class SaleIcon : MonoBehaviour {

	public string saleSectionName;
	
	void OnEnable() {
		if(StoreManager.instance != null)
			GetComponent<Renderer>().enabled = FetchPrices.SectionHasSale(saleSectionName);
	}
}
