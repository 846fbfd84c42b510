using UnityEngine;

/// <summary>
/// Drives the curved-world shader: the track drops away with the square of the distance ahead,
/// beyond the flat stretch in front of the camera. Start hands the settings to the shaders; the
/// opening of each run calls it again.
/// </summary>
public class BendShaderManager : MonoBehaviour
{
	public static BendShaderManager instance;

	public float curvature = 0.002f;
	public float flatDistance = 10f;

	void Awake()
	{
		instance = this;
	}

	public void Start()
	{
		Shader.SetGlobalFloat("_Curvature", curvature);
		Shader.SetGlobalFloat("_FlatDistance", flatDistance);
	}
}
