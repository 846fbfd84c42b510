/*
 * Start runs the empty Init, then fetches the player and tile singletons and takes the face meter
 * from this GameObject. Update does nothing.
 */
using UnityEngine;

public class ChaseObject : MonoBehaviour
{
    private TileGenerator tileGenerator;
    private float sinceLastDecrease = -1;

    public Chaser chaser;
    public ChaseMeterFaceGroup face;
    public float targetStep;
    private float targetDistance;
    private float targetFollow;
    private float multiplier;
    private PlayerController playerController;
    private Tile currentTile;
    // Use this for initialization
    private void Start()
    {
        Init();

        playerController = PlayerController.GetInstance;
        tileGenerator = TileGenerator.GetInstance;
        // Replaces any face assigned in the inspector. Leaves it null if this GameObject has no
        // ChaseMeterFaceGroup.
        face = GetComponent<ChaseMeterFaceGroup>();
    }

    public void Init()
    {
    }

	// Update is called once per frame
	private void Update ()
    {
	}

    public void Kill()
    {
        // DestroyImmediate on this removes only this component, not its GameObject.
        DestroyImmediate(this);
    }
}
