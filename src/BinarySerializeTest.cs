using UnityEngine;

public class BinarySerializeTest : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
	    float time = 184.12f;
        Debug.Log("Before serializing: " + time);
	    // Logs the value after a pack/unpack round trip, so any precision lost by packing shows
	    // up.
	    Debug.Log("After serializing: " + FloatPacker.UnpackTime(FloatPacker.PackTime(time)));
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
