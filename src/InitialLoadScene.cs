using UnityEngine;
using System.Collections;
using FLU;

public class InitialLoadScene : MonoBehaviour
{
	public Renderer loadImageRenderer;
	
	const float TextUpdateInterval = 0.2f;
	static string[] TextStates = {"Loading.", "Loading..", "Loading..."};
	
	private static InitialLoadScene s_Instance = null;
	public static InitialLoadScene instance
	{
		get { return s_Instance; }
	}

	private Texture2D bgTexture;
	private Texture2D dummyTex;
	
	private int textState;
	private float lastTextUpdate;
	
	private bool showingInternally;
	private bool showingExternally;
		
	private bool killingApp;		// sometimes the app gets stuck in a race condition between restarting and scene loading.

	void Awake()
	{
		s_Instance = this;
	}
	
	IEnumerator KillApp()
	{
		// it seems that sometimes the app gets in a bad state as it restarts. It waits
		// 4 seconds and kills the app to fix this problem
		yield return new WaitForSeconds(4.0f);
		Application.Quit();
	}
	
	void LoadBG()
	{
		if(!dummyTex)
		{
			dummyTex = new Texture2D(1,1);
		}

		bgTexture = (Texture2D)Resources.Load("Textures/Loading1", typeof(Texture2D));

		if(loadImageRenderer)
		{
			loadImageRenderer.material.mainTexture = bgTexture;
		}
	}
	
	void UnloadBG()
	{
		// can't unload this texture directly. Replace by dummy texture.
		if(loadImageRenderer)
		{
			loadImageRenderer.material.mainTexture = dummyTex;
		}

		bgTexture = null;
		
		Resources.UnloadUnusedAssets();
	}
    private void ProcessAuthentication(bool success)
    {
        if (success)
        {
            UtilScript.Log("Social authentication succeeded in load scene....");
        }
        else
        {
            UtilScript.Log("Social authentication FAILED in load scene....");
        }
    }

	// Use this for initialization
	void Start()
	{
		DontDestroyOnLoad (this.gameObject);

		StartCoroutine(Load());
    }
	
	IEnumerator Load()
	{
		// Load only ever runs from Start, where killingApp still holds its default false, so this
		// early exit only takes effect if a subclass or reflection sets the flag first.
		if(killingApp) yield break;

		// The object is renamed and untagged so it no longer matches lookups by tag in the
		// additively loaded "Game" scene.
		gameObject.tag = "Untagged";
		gameObject.name = "LoadingScreenCamera";
		
		// show the load scene until the game is finished until the "Game" scene is loaded.		
		showingExternally = false;
		showingInternally = true;
		
		// The load is additive, so this object and the game scene share one hierarchy;
		// DontDestroyOnLoad in Start keeps it alive across later level loads.
		AsyncOperation async = Application.LoadLevelAdditiveAsync("Game");

		yield return async;
		showingInternally = false;
		
		// added extra delay on first start only as device takes too long to load ads etc and it can look bad if the app starts with an ET splash screen
		if (KeychainPrefs.GetInt("StartupCount", 0) == 0)
			Invoke("UpdateVisibility", 0.02f);
		else   // Added an extra second so the home screen shows for at least a second
			Invoke("UpdateVisibility", 1.4f);
	}
	
	/// <summary>
	/// The screen stays visible while either the scene load or an external Show call still wants
	/// it; only when both are false is the texture released and the object deactivated.
	/// </summary>
	void UpdateVisibility()
	{
		bool isActive = (showingExternally || showingInternally);
		
		if(isActive)
		{		
			LoadBG();
		}
		else
		{
			UnloadBG();
		}

		Debug.LogError("InitialLoadScene - Update visibility to active = " + isActive);
		
		gameObject.SetActive(isActive);
	}

	public void Show()
	{
		Debug.LogError("InitialLoadScene - show:");
		
		showingExternally = true;
		UpdateVisibility();
	}
	
	public void Hide()
	{
		showingExternally = false;
		UpdateVisibility();
	}
	
	// Update is called once per frame
	void Update()
	{
		
		if(killingApp)
			return;
		
		// Abs keeps the dots advancing even if lastTextUpdate ends up ahead of the clock.
		if(Mathf.Abs(Time.realtimeSinceStartup - lastTextUpdate) > TextUpdateInterval)
		{
			textState++;
			
			// textState cycles 0, 1, 2 across TextStates, one step per 0.2 seconds.
			if(textState >= TextStates.Length)
			{
				textState = 0;
			}			
			
			lastTextUpdate = Time.realtimeSinceStartup;
		}
	}
}
