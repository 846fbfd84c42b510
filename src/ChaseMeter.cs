/*
 * Drives a HUD chase meter that shows a player face icon and the chaser's face icon. One instance
 * is kept behind a static accessor, and the object switches itself off on devices flagged by
 * UtilScript. Init clones the player's face group onto the meter. Each frame, Update moves the
 * chaser icon relative to the player icon and picks close, medium or far faces from the chaser's
 * target step.
 */
using UnityEngine;

public class ChaseMeter : MonoBehaviour {
	public ChaseMeterFaceGroup player;
	private Transform myPlayerTransform;
    public SpriteSharesSheet chaseMeter;
    private Transform myChaseMeterTransform;
	public Chaser chaser;
	private PlayerController playerControl;
	private Camera guiCamera;
    private GameHud gameHud;
    [HideInInspector]
	public bool gameOver;
    /// <summary>
    /// Set by the first Awake; later copies destroy themselves, so GetInstance keeps returning the
    /// first one.
    /// </summary>
    private static ChaseMeter myInstance;

    //so other classes can access it
    public static ChaseMeter GetInstance {
        get { return myInstance; }
    }

    void Awake() {
        if (myInstance != null) {
            Destroy(gameObject);
            return;
        }
        myInstance = this;

		gameOver = false;

		chaser = Chaser.instance;

        if(UtilScript.isShittyDevice()) {
            gameObject.SetActive(false);
        }
    }

    void Start () {
        gameHud = GameHud.GetInstance;
        playerControl = PlayerController.GetInstance;
        Init();
	}

    public void Init() {
        if(UtilScript.isShittyDevice()) {
            gameObject.SetActive(false);
            return;
        }

        if(playerControl == null) {
            playerControl = PlayerController.GetInstance;
        }
        myChaseMeterTransform = chaseMeter.transform;
        // Places the player icon 0.28 units above the meter's pivot and 0.01 units lower on z.
        Vector3 pos = new Vector3(myChaseMeterTransform.position.x, myChaseMeterTransform.position.y + 0.28f, myChaseMeterTransform.position.z - 0.01f);

		if(player) {
			Destroy(player.gameObject);
        }

		player = Instantiate(playerControl.myFaceGroup, pos, Quaternion.identity) as ChaseMeterFaceGroup;
		player.transform.parent = transform; 
		player.ActivateFace(ChaseMeterFaceGroup.Face.far);

		myPlayerTransform = player.transform;
	}
	
	void Update () {
        if(UtilScript.isShittyDevice()) {
            return;
        }

		if(!chaser) {
			chaser = Chaser.instance;
		}
		AdjustSprite();



		// A target step of 2 or less shows the close faces, 3 or 4 shows medium, and anything
		// higher shows far.
		if(chaser.targetStep <= 2) {
			chaser.GetFaceGroup.ActivateFace(ChaseMeterFaceGroup.Face.close);
            player.ActivateFace(ChaseMeterFaceGroup.Face.close);
		} else if(chaser.targetStep <= 4) {
			chaser.GetFaceGroup.ActivateFace(ChaseMeterFaceGroup.Face.medium);
			player.ActivateFace(ChaseMeterFaceGroup.Face.medium);
		} else {
			chaser.GetFaceGroup.ActivateFace(ChaseMeterFaceGroup.Face.far);
            player.ActivateFace(ChaseMeterFaceGroup.Face.far);
		}
	}

	void AdjustSprite() {
        if (UtilScript.isShittyDevice()) {
            return;
        }

        if (chaser.tackle) {
            return;
        }

		if(!player || !myPlayerTransform || !myChaseMeterTransform) {
			Init();
		}

		// Scales the vertical gap between the icons by the chaser's factor, then clamps it to
		// 0..0.58. For example, a 0.4 gap with a factor of 2 gives 0.8, which is clamped to 0.58
		// below the player icon.
		float offset = (myPlayerTransform.position.y - myChaseMeterTransform.position.y) * chaser.CalculateOffset();

		offset = Mathf.Clamp(offset, 0, 0.58f);

		Vector3 chasePos = new Vector3 (myPlayerTransform.position.x,  myPlayerTransform.position.y - offset, myPlayerTransform.position.z);

		// Below distance 2 the chaser icon snaps into place; otherwise it moves 20% of the
		// remaining way each frame.
		if(playerControl.Distance < 2) {
			chaser.GetFaceGroup.transform.position = chasePos;
		} else {
			chaser.GetFaceGroup.transform.position = Vector3.Lerp(chaser.GetFaceGroup.transform.position, chasePos, 0.20f);
		}
	}
}
