/*
 * Pulls rings toward the player and then toward a HUD destination, crediting each one once it
 * arrives. While the player vacuums, rings near the player on the current and next tile join
 * collecting and ease toward a point ahead of the player. A trigger contact moves a ring into
 * collectingToHud, plays a pitched sound and speeds the player up. After a 0.15 s timeout, or when
 * RingCollector marks it, the ring is credited through AddRings and hidden. Start needs the other
 * singletons and the ObjectFinder mapping already set up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RingCollect: MonoBehaviour 
{
	#region Variables
	// public
	public float	totalCollected = 0;
	public float	currentTotal = 0;
	public AudioClip ring;

	// private
	[HideInInspector]
	public List<Ring> collecting = new List<Ring>();
	[HideInInspector]
	public List<Ring> collectingToHud = new List<Ring>();
	/// <summary>
	/// Holds rings to remove after the HUD loop, so collectingToHud is not changed while it is
	/// being indexed.
	/// </summary>
	private List<Ring> finishedCollecting = new List<Ring>();
	/// <summary>
	/// Earned and spent totals are kept apart, and the spendable balance is their difference.
	/// </summary>
	private float 	earnedRings 	= 0;
	private float 	spentRings 		= 0;
	private float   bestSoFar		= 0;
	private float	ringFlyingSpeed		= 1;
	private float	ringFlyingSpeedToHud	= 1;

	private GameHud gameHud;
	private SoundManager soundManager;
	private float sinceLastRing;
	private float pitch = 0f;
	private TileGenerator tileGenerator;
	private PlayerController player;
	private Transform suckTowards = null;
	public GameObject ringDest = null;
	
	private float ringDetectDistance = 5f;

	public static RingCollect myInstance;
	#endregion

	#region Properties
	/// <summary>
	/// The setter moves earnedRings so that the balance equals value: with 20 spent, setting 5
	/// makes earned 25.
	/// </summary>
	public float currRings
	{
		get { return earnedRings-spentRings;}
		set { earnedRings = value+spentRings;}
	}
	
	public float EarnedRings
	{
		get { return earnedRings;}
		set { earnedRings = value;}
	}
	
	public float SpentRings
	{
		get { return spentRings;}
		set { spentRings = value;}
	}
	
	public static RingCollect GetInstance {
		get {
			return myInstance;
		}
	}
	#endregion

	void Awake()
	{
		// A later copy destroys its own GameObject, so the first instance stays the static one.
		if(myInstance != null)
		{
			Destroy(gameObject);
		}
		else 
		{
			myInstance = this;
		}
	}

	void Start() 
	{
		soundManager = SoundManager.GetInstance;
		gameHud = GameHud.GetInstance;
		tileGenerator = TileGenerator.GetInstance;
		player = PlayerController.GetInstance;

		ringDest = ObjectFinder.mapping[ObjectFinder.ObjectName.RingDestination];
		suckTowards = player.transform;

		Init();
	}

	public void SetSuctionPoint(Transform vacuumObj)
	{
	}

	void Update()
	{	
		// Only the vacuum pull depends on vacuuming; rings already heading to the HUD keep moving
		// either way.
		if(player.vacuuming) 
		{
			// A tile's jump ring group is scanned only when its ring group is missing or switched
			// off.
			if(tileGenerator.currentTile.ringGroup != null && tileGenerator.currentTile.ringGroup.on)
			{
				VacuumRings(tileGenerator.currentTile.ringGroup);
			}
			else if(tileGenerator.currentTile.jumpRingGroup != null && tileGenerator.currentTile.jumpRingGroup.on)
			{
				VacuumRings(tileGenerator.currentTile.jumpRingGroup);
			}
				
			if(tileGenerator.nextTile && tileGenerator.nextTile.ringGroup != null && tileGenerator.nextTile.ringGroup.on)
			{
				VacuumRings(tileGenerator.nextTile.ringGroup);
			}
			else if(tileGenerator.nextTile && tileGenerator.nextTile.jumpRingGroup != null && tileGenerator.nextTile.jumpRingGroup.on)
			{
				VacuumRings(tileGenerator.nextTile.jumpRingGroup);
			}


			// The target sits 1.5 units ahead of the player along the movement direction.
			Vector3 vacuumPosition = suckTowards.position + (player.moveDirection * 1.5f);

			for(int i=0; i < collecting.Count; i++)
			{

				Ring ring = collecting[i];
				// Each frame moves a fraction of the remaining gap, giving an eased approach. With
				// speed 1 the factor is deltaTime times 10, so about a sixth of the gap is covered
				// per frame at 60 fps.
				ring.transform.Translate((vacuumPosition - ring.transform.position) * (Time.deltaTime * Mathf.Clamp(ringFlyingSpeed*10,6f,400f)), Space.World);


			}

		}

		for(int i=0; i < collectingToHud.Count; i++)
		{
			Ring ring = collectingToHud[i];
			Vector3 hudPosition = ringDest.transform.position;

			Vector3 translationVector = (hudPosition - ring.transform.position) * (Time.deltaTime * Mathf.Clamp(ringFlyingSpeedToHud*10,5f,400f));
			
			ring.transform.Translate(translationVector, Space.World);

			// movedToHud is set by RingTimeout or RingCollector, not by the distance to the
			// destination.
			if(ring.movedToHud)
			{

				finishedCollecting.Add(ring);
				
				FinalRingCollection(ring);

			}

		}

		for(int i=0; i < finishedCollecting.Count; i++)
		{

			collectingToHud.Remove(finishedCollecting[i]);

		}

		finishedCollecting.Clear();
	}


	/// <summary>
	/// Each direction checks a box extending ringDetectDistance ahead and sideways, with no limit
	/// behind. Moving +x from x=10, a ring at x=14 that is 3 units off in z is taken; one at x=16
	/// is not. Only exact ±1 direction components match a case.
	/// </summary>
	void VacuumRings(RingGroup ringGroup)
	{
		for(int i=0; i<ringGroup.rings.Count; i++)
		{
			Ring ring = ringGroup.rings[i];
			if(!ring.collected)
			{
				if(player.moveDirection.x == 1 &&
				   ring.transform.position.x < player.transform.position.x + ringDetectDistance)
				{
					if(ring.transform.position.z < player.transform.position.z + ringDetectDistance &&
					   ring.transform.position.z > player.transform.position.z - ringDetectDistance)
						VacuumCollectRing(ring);
				}
				
				else if(player.moveDirection.x == -1 &&
				        ring.transform.position.x > player.transform.position.x - ringDetectDistance)
				{
					if(ring.transform.position.z < player.transform.position.z + ringDetectDistance &&
					   ring.transform.position.z > player.transform.position.z - ringDetectDistance)
				 		VacuumCollectRing(ring);
				}
				
				else if(player.moveDirection.z == 1 &&
				        ring.transform.position.z < player.transform.position.z + ringDetectDistance)
				{
					if(ring.transform.position.x < player.transform.position.x + ringDetectDistance &&
					   ring.transform.position.x > player.transform.position.x - ringDetectDistance)
				 		VacuumCollectRing(ring);
				}
				
				else if(player.moveDirection.z == -1)
				{
					if(ring.transform.position.z > player.transform.position.z - ringDetectDistance)
						if(ring.transform.position.x < player.transform.position.x + ringDetectDistance &&
						   ring.transform.position.x > player.transform.position.x - ringDetectDistance)
				 			VacuumCollectRing(ring);
				}
			}
		}

	}

	/// <summary>
	/// Marking the ring collected makes later scans skip it, and the Contains checks stop it from
	/// being queued twice.
	/// </summary>
	void VacuumCollectRing(Ring ring)
	{
		ring.collected = true;

		if(!collecting.Contains(ring) && !collectingToHud.Contains(ring))
		{

			collecting.Add(ring);
		
		}
	}

    public void Init()
	{
		currRings = 0;
		currentTotal = 0;
		totalCollected = 0;	
		
		// Restores the stored best score at each reset.
		bestSoFar = KeychainPrefs.GetFloat ("bestScoreInt");
		
		sinceLastRing = Time.time;
	}

	public void AddRings(int ringCount) 
	{
		// Each ring counts vacuumMultiplier times while vacuuming: with a multiplier of 2, one
		// ring adds 2 to the balance and calls the HUD twice.
		if (player.vacuuming == true)
            ringCount = ringCount * player.vacuumMultiplier;
		// The best score is compared before this batch is added, so it trails the balance by one
		// call.
		if(currRings > bestSoFar)
		{
			bestSoFar = currRings;
		}
		for(int i = 0; i < ringCount; i++)
		{
			currRings++;

			gameHud.AddRing();
		}

	}

	void OnTriggerEnter (Collider collision)
	{

		bool ringCollide = collision.gameObject.GetComponent<Collider>().CompareTag("Ring");

		if(ringCollide)
		{
			Ring ring = collision.GetComponent<Ring>();
			
			// Each step runs once per ring, because the collider is disabled and the timeout
			// started only on the first contact.
			if(!collectingToHud.Contains(ring))
			{
				if(ring.myCollider.enabled)
				{
					StartCoroutine(RingTimeout(ring));
					ring.myCollider.enabled = false;
				}

				if(collecting.Contains(ring))
				{
					collecting.Remove(ring);
				}


				if(!collectingToHud.Contains(ring))
				{
					collectingToHud.Add(ring);

						// A gap over 0.5 s resets the pitch to 1.0; faster pickups raise it by
						// 0.01 each, up to about 1.3.
						if(Time.time - sinceLastRing>0.5f)
					{
						pitch = 1.0f;
						sinceLastRing = Time.time;
					}
					else
					{
						//The pitch max is 1.3f, maxing out at 30 rings.
						if(pitch < 1.3f)
							pitch += 0.01f;
						sinceLastRing = Time.time;
					}


					if (ringCollide) 
					{
						soundManager.PlayRingSound(pitch);
						//Increase player speed
						player.IncreaseSpeed();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Credits every in-flight ring of the group at once and removes it from both lists.
	/// </summary>
	public void EarlyAbortRingGroupCollect(RingGroup ringGroup)
	{
		foreach (Ring ring in ringGroup.rings)
		{
			if (collecting.Contains(ring) || collectingToHud.Contains(ring))
			{
				collecting.Remove(ring);
				collectingToHud.Remove(ring);
				
				FinalRingCollection(ring);
			}
		}
	}

	void FinalRingCollection(Ring aRing)
	{
		AddRings(1);
		// Clearing the flags lets the ring object be used again; only its renderer is turned off.
		aRing.collected = false;
		aRing.movedToHud = false;
		aRing.myRenderer.enabled = false;
	}

	
	private bool Equals(Color arg1, Color arg2)
	{
		if(arg1.g == arg2.g && arg1.b == arg2.b && arg1.a == arg2.a)
			return true;
		return false;
	}
	
	/// <summary>
	/// After 0.15 s the ring counts as having arrived even if it is still flying, and it is dropped
	/// from the gem sparkle list.
	/// </summary>
	public IEnumerator RingTimeout(Ring ring){
         yield return new WaitForSeconds(0.15f);
		if(!ring.movedToHud)
			ring.movedToHud = true;
		var gemManager = GemParticleManager.instance;
        if(gemManager)
            gemManager.gemsToSparkle.Remove(ring.transform);
    }
}
