/*
 * Keeps one persistent instance that holds prize text and passes it to registered delegates. Start
 * parses any cached contents before calling the base Start. A delegate registered after non-empty
 * contents exist is called at once. An earlier one is queued and called on every later Parse that
 * brings non-empty text, since queued delegates are never removed.
 */
using UnityEngine;

public class FetchPrizes : FetchService
{
	static FetchPrizes myInstance;
	
	PrizeDataDelegate prizeDataDelegate;	
	
	string contents;		
	static public FetchPrizes GetInstance { get { return myInstance; } }
	
	override protected string BaseKeyString() { return "FetchPrizes"; }
	override protected string RemoteFile() { return "prizes.txt"; }	
	override protected string LocalCacheFile() { return "prizes.txt"; }	
	override protected string ResourcesPath() { return "JSON/prizes"; }	
	
	override protected void Awake ()
    {
		// A later duplicate destroys its own object, so only the first instance serves.
		if(myInstance!=null)
		{
			Destroy(this.gameObject);
			return;
		}
		
		myInstance = this;
		DontDestroyOnLoad(this.gameObject);
	}
    
	override protected void Start()
	{
		string fileContents = ReadCachedContents();
		
		if(fileContents != null)
			Parse(fileContents);
		
		base.Start();
	}
	
	override protected void Parse(string newContents)
	{
		contents = newContents;
		
		Delegate();
	}
	
	public string GetContents()
	{
		return contents;	
	}
	
	public void SetPrizeDataDelegate(PrizeDataDelegate del)
	{
		if( contents != null && contents.Length > 0 )
			del(contents);			
		else
			prizeDataDelegate += del;									
	}
	
	private void Delegate()
	{
		if(contents == null || contents.Length == 0)
			return;
		
		if(prizeDataDelegate != null )
		{			
			prizeDataDelegate(contents);
		}
	}	
}
