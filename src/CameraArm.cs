using System.Collections;
using UnityEngine;

/// <summary>
/// The camera rig: follows the rider along the track during a run, holds the camera at the third-
/// or first-person pose (pulled back by the rider's boostCamDistance), shakes it on hits, turns
/// with the rider and stops at the finish line to watch the ending.
/// </summary>
public class CameraArm : MonoBehaviour
{
	public static CameraArm instance;

	public Transform myCamera;

	public Vector3 thirdPersonPosition = new Vector3(0f, 2.935f, -1.917f);
	public Vector3 thirdPersonRotation = new Vector3(35f, 0f, 0f);
	public Vector3 firstPersonPosition = new Vector3(0f, 1.2f, 0.2f);
	public Vector3 firstPersonRotation = new Vector3(10f, 0f, 0f);
	public Vector3 menuCameraPosition = new Vector3(-6.740494f, 6.15772f, 3.342785f);
	public Vector3 menuCameraRotation = new Vector3(20f, 150f, 0f);
	/// <summary>
	/// How far the third-person camera backs off at full boost.
	/// </summary>
	public float boostPullBack = 1.5f;

	private Vector3 startPosition;
	private Quaternion startRotation;
	private bool following;
	private bool finishing;
	private bool thirdPerson = true;
	private bool shaking;
	private Vector3 shakeBase;
	private float yaw;

	void Awake()
	{
		instance = this;
		startPosition = transform.position;
		startRotation = transform.rotation;
	}

	void LateUpdate()
	{
		PlayerController player = PlayerController.GetInstance;
		if (player == null)
			return;
		if (finishing)
		{
			myCamera.LookAt(player.transform);
			return;
		}
		if (!following)
			return;
		transform.position = new Vector3(player.transform.position.x, transform.position.y, player.transform.position.z);
		if (thirdPerson && !shaking)
			myCamera.localPosition = thirdPersonPosition - Vector3.forward * (boostPullBack * player.boostCamDistance);
	}

	public void SetLocalCameraPos(bool thirdPerson)
	{
		this.thirdPerson = thirdPerson;
		myCamera.localPosition = thirdPerson ? thirdPersonPosition : firstPersonPosition;
		myCamera.localRotation = Quaternion.Euler(thirdPerson ? thirdPersonRotation : firstPersonRotation);
	}

	/// <summary>
	/// A quarter turn: right for 1, left otherwise.
	/// </summary>
	public void Turn(float dir)
	{
		yaw += (dir == 1f) ? 90f : -90f;
		transform.rotation = Quaternion.Euler(0f, yaw, 0f);
	}

	public void ScreenShake(bool large)
	{
		StopShaking();
		StartCoroutine("Shake", large);
	}

	IEnumerator Shake(bool large)
	{
		shaking = true;
		shakeBase = myCamera.localPosition;
		float amount = large ? 0.3f : 0.1f;
		float endTime = Time.time + (large ? 0.5f : 0.25f);
		while (Time.time < endTime)
		{
			myCamera.localPosition = shakeBase + new Vector3(Random.Range(-amount, amount), Random.Range(-amount, amount), 0f);
			yield return new WaitForEndOfFrame();
		}
		myCamera.localPosition = shakeBase;
		shaking = false;
	}

	public void StopShaking()
	{
		StopCoroutine("Shake");
		if (shaking)
			myCamera.localPosition = shakeBase;
		shaking = false;
	}

	/// <summary>
	/// The arm stays where the rider crossed the line and the camera keeps looking at the rider.
	/// </summary>
	public void FinishLineCameraFinish()
	{
		following = false;
		finishing = true;
	}

	/// <summary>
	/// Puts the arm back at its place in the scene.
	/// </summary>
	public void SetCameraPositionRotation()
	{
		transform.position = startPosition;
		transform.rotation = startRotation;
	}

	/// <summary>
	/// Called once the intro has placed the arm on the rider: from here on it follows.
	/// </summary>
	public void SetInitialCameraPos()
	{
		following = true;
		finishing = false;
	}

	public void ResetCamera()
	{
		StopShaking();
		following = false;
		finishing = false;
		yaw = 0f;
		transform.rotation = Quaternion.identity;
	}

	/// <summary>
	/// The menu view of the rider on the start tiles.
	/// </summary>
	public void SetMainMenuOffsets()
	{
		myCamera.position = menuCameraPosition;
		myCamera.rotation = Quaternion.Euler(menuCameraRotation);
	}
}
