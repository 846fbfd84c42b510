/*
 * Supplies FetchService with its key, remote and cached file name and bundled resource path, and
 * turns the JSON text handed to Parse into static tables. Parse rebuilds the product map and the
 * list of sale sections, then sets resurrect costs on the instance and fills per-mode tuning that
 * GameModeItem reads. Only the first instance survives Awake and is exposed through GetInstance,
 * while later copies destroy their GameObject. The tables are static, so every reader sees the
 * same data, and that data changes whenever Parse runs again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FetchPrices : FetchService {
	//**************************************
	// CLASS CloudProduct
	//**************************************
	public class CloudProduct {
		public string productName;
		public string priceString;
		public int regPrice;
		public InventoryManager.ComsumableType currency;
		public int salePrice;
		public bool isSaleActive;
		public bool isFeatured;
		/// <summary>
		/// The per-level arrays below are filled only for multi-level products, meaning those with
		/// a regPriceArray; single-level products fill regPrice, currency and the other scalar
		/// fields instead.
		/// </summary>
		public float[] levelAmounts;
		public float defaultAmount;
		public int[] levelPrices;
		public InventoryManager.ComsumableType[] levelCurrencies;
		public int[] levelSalePrices;
		public string[] levelDescriptions;
		public string maxDescription;
		public string lockedDescription;
		public string description;
		public string saleDesc;
		/// <summary>
		/// This starts at 1 and stays 1 for multi-level products, because only the single-level
		/// branch reads totalAmount, and it defaults to 1 there as well.
		/// </summary>
		public int totalAmount = 1;
		public bool saleActive;
		public string appleProdId;
		public string googleProdId;
		public int gems;
		public int bucks;
		public string[] awardKey;
		public int[] awardCount;
		/// <summary>
		/// Visibility defaults to true both here and when the JSON omits isVisible, so only an
		/// explicit value other than 1 hides a product.
		/// </summary>
		public bool isVisible = true;
	}
	//**************************************
	// END CLASS CloudProduct
	//**************************************
	public class GameModeDetails {
		/// <summary>
		/// This is one mode's tuning from the GameModes section; once it is stored, GameModeItem
		/// returns these values instead of its own serialized fields.
		/// </summary>
		public int startDistance;
		public float multiplier;
		public float startSpeed;
		public float speedIncrease;
		public float speedMax;
		public float stumbleReduction;
		public float stumbleRecovery;
		public int yardMin;
		public int yardMax;
		public int roofMin;
		public int roofMax;
		public int carMin;
		public int carMax;
		public int trenchMin;
		public int trenchMax;

		public GameModeDetails(int distanceArg,
		                       float multiplierArg,
		                       float startSpeedArg,
		                       float speedIncreaseArg,
		                       float speedMaxArg,
		                       float stumbleReductionArg,
		                       float stumbleRecoveryArg,
		                       int yardMinArg,
		                       int yardMaxArg,
		                       int roofMinArg,
		                       int roofMaxArg,
		                       int carMinArg,
		                       int carMaxArg,
		                       int trenchMinArg,
		                       int trenchMaxArg) {
			startDistance = distanceArg;
			multiplier = multiplierArg;
			startSpeed = startSpeedArg;
			speedIncrease = speedIncreaseArg;
			speedMax = speedMaxArg;
			stumbleReduction = stumbleReductionArg;
			stumbleRecovery = stumbleRecoveryArg;
			yardMin = yardMinArg;
			yardMax = yardMaxArg;
			roofMin = roofMinArg;
			roofMax = roofMaxArg;
			carMin = carMinArg;
			carMax = carMaxArg;
			trenchMin = trenchMinArg;
			trenchMax = trenchMaxArg;
		}
	}

	private static FetchPrices myInstance = null;
	/// <summary>
	/// The keys are the JSON object keys within each product section, not the product's "name"
	/// field, and the map is replaced at the start of every Parse.
	/// </summary>
	private static Dictionary<string, CloudProduct> prodNameToPrice;
	/// <summary>
	/// This dictionary is cleared only when a GameModes section is present, so a file without that
	/// section keeps the previous modes.
	/// </summary>
	public static Dictionary<GameModeItem.GameMode, GameModeDetails> gameModeDetails = new Dictionary<GameModeItem.GameMode, GameModeDetails>();
	/// <summary>
	/// These inline defaults hold until a file with a Resurrects section is parsed, and a key
	/// missing from that section gives 1 for maxCost or -1 for the float settings.
	/// </summary>
	public int resurrectMaxCost = 500;
	public float resurrectInitDist = 250.0f;
	public float resurrectInGameCost = 10.0f;
	public float resurrectMultiplier = 0.5f;

	public static FetchPrices GetInstance {
		get{ return myInstance; }
	}

	public static Dictionary<string, CloudProduct> GetProdNameToPrice {
		get { return prodNameToPrice; }
	}
	/// <summary>
	/// This stays null until the first Parse, and until then SectionHasSale returns false for every
	/// name.
	/// </summary>
	private static List<string> sectionsWithSales;

	private static bool anySales = false;

	public static bool AnySales{
		get { return anySales; }
	}

	public static bool SectionHasSale(string name){
		if (sectionsWithSales == null)
			return false;
		return sectionsWithSales.Contains(name);
	}

	protected override string BaseKeyString(){
		return "FetchPrices";
	}
	
	protected override string RemoteFile(){
		return "prices.txt";
	}
	
	protected override string LocalCacheFile(){
		return "prices.txt";
	}
	
	protected override string ResourcesPath(){
		return "JSON/prices";
	}

	/// <summary>
	/// Destroying a duplicate before base.Awake means that only the kept instance runs the base
	/// setup.
	/// </summary>
	protected override void Awake(){
        if (FetchPrices.myInstance != null)
        {                  
            GameObject.Destroy(gameObject);
        }
        else { 
            FetchPrices.myInstance = this; 
            GameObject.DontDestroyOnLoad(gameObject);
            base.Awake(); 
        }
	}
	private string getProperty(string contents, string name){
		string srch = "*"+name+"*=";
		int index = contents.IndexOf(srch);
		if (index >= 0) {
			int sPos = index+srch.Length;
			int ePos = contents.IndexOf("\n", sPos);
			if (ePos < 0) {
				return contents.Substring(sPos).Trim();
			} else {
				return contents.Substring(sPos, ePos-sPos);
			}
		}
		return null;
	}

	/// <summary>
	/// The tables are recreated at the start, so unreadable JSON leaves an empty product map and
	/// sale list rather than the previous contents.
	/// </summary>
	protected override void Parse(string contents){
		try {
			prodNameToPrice = new Dictionary<string, CloudProduct>();
			sectionsWithSales = new List<string> ();
			Dictionary<string, object> dict = FLIP.MiniJSON.Json.Deserialize(contents) as Dictionary<string, object>;
			if (dict == null) {
				UtilScript.LogError("Possible error parsing cloud prices file");
				return;
			}

			if (dict.ContainsKey ("SaleIcons")) {
				Dictionary<string, object> saleIcons = dict["SaleIcons"] as Dictionary<string, object>;
				foreach(string key in saleIcons.Keys){
					// A section counts as on sale only when its value converts to 1; for example,
					// {"A":1,"B":0} marks only A.
					if(Convert.ToInt32 (saleIcons[key]) == 1){
						sectionsWithSales.Add(key);
					}
				}
			}
			anySales = sectionsWithSales.Count > 0;

			if (dict.ContainsKey ("SoftProducts")) {
				ParseAndAddProduct ("SoftProducts", dict);
			}

			if (dict.ContainsKey ("HardProducts")) {
				ParseAndAddProduct ("HardProducts", dict);
			}

			if (dict.ContainsKey ("Bundles")) {
				ParseAndAddProduct ("Bundles", dict);
			}

			if (dict.ContainsKey ("Resurrects")) {
				Dictionary<string, object> resurrects = dict["Resurrects"] as Dictionary<string, object>;
				resurrectMaxCost = ParseJsonInt (resurrects, "maxCost", 1);
				resurrectMultiplier = ParseJsonFloat (resurrects, "multiplier");
				resurrectInitDist = ParseJsonFloat (resurrects, "initialDistance");
				resurrectInGameCost = ParseJsonFloat (resurrects, "inGameCost");
			}

		    if (dict.ContainsKey ("GameModes"))
		    {
		        // The dictionary is cleared first because ParseGameMode uses Add, which would
		        // throw on a key left over from an earlier parse.
		        gameModeDetails.Clear();
                Dictionary<string, object> gameModes = dict["GameModes"] as Dictionary<string, object>;
		        // Each mode is looked up by its enum name, such as "Hard", and a mode with no
		        // entry is left to the item's own fields.
		        ParseGameMode(gameModes, GameModeItem.GameMode.Experienced);
		        ParseGameMode(gameModes, GameModeItem.GameMode.Normal);
		        ParseGameMode(gameModes, GameModeItem.GameMode.Hard);
		        ParseGameMode(gameModes, GameModeItem.GameMode.Insane);
		    } 
		} catch {
			UtilScript.LogError("Error occured while parsing price file");
		}
	}

    private void ParseGameMode(Dictionary<string, object> gameModesDict, GameModeItem.GameMode mode)
    {
        if (gameModesDict.ContainsKey(mode.ToString()))
        {
            Dictionary<string, object> modeDict = gameModesDict[mode.ToString()] as Dictionary<string, object>;
            // Fields missing from a mode entry still give an entry, with 1 for int fields and -1
            // for float fields.
            GameModeDetails details = new GameModeDetails(ParseJsonInt(modeDict, "startDistance"),
                                                          ParseJsonFloat(modeDict, "multiplier"),
                                                          ParseJsonFloat(modeDict, "startSpeed"),
                                                          ParseJsonFloat(modeDict, "speedIncrease"),
                                                          ParseJsonFloat(modeDict, "speedMax"),
                                                          ParseJsonFloat(modeDict, "stumbleReduction"),
                                                          ParseJsonFloat(modeDict, "stumbleRecovery"),
                                                          ParseJsonInt(modeDict, "yardMin"),
                                                          ParseJsonInt(modeDict, "yardMax"),
                                                          ParseJsonInt(modeDict, "roofMin"),
                                                          ParseJsonInt(modeDict, "roofMax"),
                                                          ParseJsonInt(modeDict, "carMin"),
                                                          ParseJsonInt(modeDict, "carMax"),
                                                          ParseJsonInt(modeDict, "trenchMin"),
                                                          ParseJsonInt(modeDict, "trenchMax"));
            gameModeDetails.Add(mode, details);
        }
    }

	private void ParseAndAddProduct(string prodTypeKey, Dictionary<string, object> dict){
		Dictionary<string, object> productsDict = dict[prodTypeKey] as Dictionary<string, object>;
		foreach (string key in productsDict.Keys) {
			Dictionary<string, object> productDict = productsDict[key] as Dictionary<string, object>;
			CloudProduct cp = new CloudProduct ();
            // The presence of regPriceArray selects the multi-level layout, and otherwise the
            // product is read as single-level.
            if (productDict.ContainsKey("regPriceArray"))
            {  // Multi level coin store iems
                cp.levelAmounts = ParseJsonFloatArray(productDict, "amountArray");
                cp.defaultAmount = ParseJsonFloat(productDict, "defaultAmount");
                cp.levelPrices = ParseJsonIntArray(productDict, "regPriceArray");
                cp.levelCurrencies = ParseJsonCurrencyArray(productDict, "currencyArray");
                cp.levelSalePrices = ParseJsonIntArray(productDict, "salePriceArray");
                cp.maxDescription = ParseJsonString(productDict, "maxdescription");
                cp.levelDescriptions = ParseJsonStringArray(productDict, "descriptionArray");
            }
            else
            {  // Single level store items
                cp.regPrice = ParseJsonInt(productDict, "regPrice");
                // A single-level product with no currency field gets the Bucks default.
                cp.currency = ParseJsonCurrency(productDict, "currency");
                cp.salePrice = ParseJsonInt(productDict, "salePrice");
                cp.lockedDescription = ParseJsonString(productDict, "lockedDescription");
                cp.description = ParseJsonString(productDict, "description");
                cp.totalAmount = ParseJsonInt(productDict, "totalAmount");
            } 
			cp.productName = ParseJsonString(productDict, "name");
			cp.isSaleActive = ParseJsonBool(productDict, "saleActive");
			cp.isFeatured = ParseJsonBool(productDict, "isFeatured");
			cp.priceString = ParseJsonString(productDict, "priceText");
			cp.saleDesc = ParseJsonString(productDict, "saleDesc");
			cp.appleProdId = ParseJsonString(productDict, "appleProdId");
            cp.googleProdId = ParseJsonString(productDict, "googleProdId");
			cp.isVisible = ParseJsonBool(productDict, "isVisible", true);

			// Award data is read only when productsArray is present, and Gems or Bucks missing
			// from such a product come out as 1.
			if (productDict.ContainsKey("productsArray")) {
				cp.gems = ParseJsonInt (productDict, "Gems");
				cp.bucks = ParseJsonInt (productDict, "Bucks");
				cp.awardCount = ParseJsonIntArray(productDict, "productsCount");
				cp.awardKey = ParseJsonStringArray(productDict, "productsArray");
			}	

			// A key repeated within or across sections throws, which stops the rest of the parse.
			prodNameToPrice.Add(key, cp);
		}
	}

	/// <summary>
	/// "bucks" in any letter case gives Bucks and any other text Coins, as in the array parser; a
	/// missing field gives the default.
	/// </summary>
	private InventoryManager.ComsumableType ParseJsonCurrency(Dictionary<string, object> dict, string key, InventoryManager.ComsumableType dflt = InventoryManager.ComsumableType.Bucks){
		if (dict.ContainsKey (key)) {
			string currencyName = Convert.ToString(dict[key]);
			if(currencyName.ToLower() == "bucks")
				return InventoryManager.ComsumableType.Bucks;
			return InventoryManager.ComsumableType.Coins;
		}
		return dflt;
	}

	/// <summary>
	/// Entries that are not strings are dropped, so this array can be shorter than the price
	/// arrays; a value that is not a list gives the default.
	/// </summary>
	private InventoryManager.ComsumableType[] ParseJsonCurrencyArray(Dictionary<string, object> dict, string key, InventoryManager.ComsumableType[] dflt = null){
		if (dict.ContainsKey(key)) {
			List<InventoryManager.ComsumableType> list = new List<InventoryManager.ComsumableType>();
			List<object> values = dict[key] as List<object>;
			if (values == null)
				return dflt;
			for (int i=0; i<values.Count; i++) {
				string s = values[i] as string;
				if (s != null){
					if(s.ToLower() == "bucks")
						list.Add(InventoryManager.ComsumableType.Bucks);
					else
						list.Add(InventoryManager.ComsumableType.Coins);
				}
			}
			return list.ToArray ();
		} else {
			return dflt;
		}
	}

	/// <summary>
	/// Convert.ToInt32 also accepts numeric strings such as "12", and a value it cannot convert
	/// throws, which the catch in Parse handles.
	/// </summary>
	private int ParseJsonInt(Dictionary<string, object> dict, string key, int dflt = 1){
		if (dict.ContainsKey (key)) {
			return Convert.ToInt32 (dict[key]);
		}
		return dflt;
	}

	/// <summary>
	/// The value is converted through decimal before narrowing to float, and a missing key gives
	/// -1.
	/// </summary>
	private float ParseJsonFloat(Dictionary<string, object> dict, string key, float dflt = -1){
		if (dict.ContainsKey (key)) {
			return (float)Convert.ToDecimal(dict[key]);
		}
		return dflt;
	}

	/// <summary>
	/// Only a value that converts to 1 counts as true, so 1 or a JSON true give true, while 0 or 2
	/// give false.
	/// </summary>
	private bool ParseJsonBool(Dictionary<string, object> dict, string key, bool dflt = false){
		if (dict.ContainsKey (key)) {
			return Convert.ToInt32(dict[key]) == 1;
		}
		return dflt;
	}

	private string ParseJsonString(Dictionary<string, object> dict, string key, string dflt = null){
		if (dict.ContainsKey (key)) {
			return Convert.ToString(dict[key]);
		}
		return dflt;
	}

	/// <summary>
	/// Entries that are not strings are dropped silently, so the result can hold fewer items than
	/// the JSON list.
	/// </summary>
	private string[] ParseJsonStringArray(Dictionary<string, object> dict, string key, string[] dflt = null){
		if (dict.ContainsKey(key)) {
			List<string> list = new List<string>();
			List<object> values = dict[key] as List<object>;
			if (values == null)
				return dflt;
			for (int i=0; i<values.Count; i++) {
				string s = values[i] as string;
				if (s != null)
					list.Add (s);
			}
			return list.ToArray ();
		} else {
			return dflt;
		}
	}

	/// <summary>
	/// Entries for which NumberConverter.Convert returns null are left out, so positions can shift
	/// relative to the other per-level arrays.
	/// </summary>
	private float[] ParseJsonFloatArray(Dictionary<string, object> dict, string key, float[] dflt = null){
		if (dict.ContainsKey(key)) {
			List<float> list = new List<float>();
			List<object> values = dict[key] as List<object>;
			if (values == null)
				return dflt;
			for (int i=0; i<values.Count; i++) {
				object converted = NumberConverter.Convert(values[i], typeof(float));
				if (converted != null)
					list.Add ((float)converted);
			}
			return list.ToArray ();
		} else {
			return dflt;
		}
	}

	/// <summary>
	/// Entries that do not convert are skipped in the same way, so levelPrices and levelSalePrices
	/// may differ in length.
	/// </summary>
	private int[] ParseJsonIntArray(Dictionary<string, object> dict, string key, int[] dflt = null){
		if (dict.ContainsKey(key)) {
			List<int> list = new List<int>();
			List<object> values = dict[key] as List<object>;
			if (values == null)
				return dflt;
			for (int i=0; i<values.Count; i++) {
				object converted = NumberConverter.Convert(values[i], typeof(int));
				if (converted != null)
					list.Add ((int)converted);
			}
			return list.ToArray ();
		} else {
			return dflt;
		}
	}
}
