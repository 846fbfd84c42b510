/*
 * Loads every StoreItem asset under the Resources folders "Products" and "ProductBundles" once per
 * process into a static sorted list, held by a singleton that survives scene loads. GetStoreItems
 * returns null while the loading flag is set and the shared list otherwise.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class StoreItemLoader : MonoBehaviour {

	/// <summary>
	/// Static, so a later instance's Awake skips reloading and the list is not filled twice.
	/// </summary>
	private static bool isDefaultBundleLoaded = false;
	private static bool isLoading = false;

	private static List<StoreItem> storeItems = new List<StoreItem>();

	public static StoreItemLoader instance;

	void Awake() 
	{
		if (StoreItemLoader.instance != null) 
		{
			GameObject.Destroy (gameObject);
		} 
		else
		{
			GameObject.DontDestroyOnLoad(this);
			StoreItemLoader.instance = this;
			LoadFromResources();
		}
	}

	public List<StoreItem> GetStoreItems()
	{
		if (isLoading)
		{
			return null;
		}
		else
		{
			return storeItems;
		}
	}

	private void LoadFromResources()
	{
		isLoading = true;

		if (!isDefaultBundleLoaded)
		{
			var productList = Resources.LoadAll("Products", typeof(StoreItem));
			foreach (var item in productList)
			{
				storeItems.Add((StoreItem)item);
			}

			var productBundleList = Resources.LoadAll("ProductBundles", typeof(StoreItem));
			foreach (var item in productBundleList)
			{
				storeItems.Add((StoreItem)item);
			}

			storeItems.Sort();

			isDefaultBundleLoaded = true;
		}

		isLoading = false;
	}

	void OnDisable()
	{
		isLoading = false;
	}
}
