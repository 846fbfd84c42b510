using UnityEngine;

/// <summary>
/// Keeps the mount chosen in the store (one PowerupControl per mount type, wired in the scene) and
/// the particles of the track pickups.
/// </summary>
public class PowerupManager : MonoBehaviour
{
	public enum PowerupType { Mower, Pogo, Skateboard, Tricycle, BucketOCash, WadOCash, FreeSpin }

	public static PowerupManager instance;

	public PowerupControl[] mounts;

	private PowerupControl currentMount;

	void Awake()
	{
		instance = this;
	}

	public PowerupControl GetCurrentMount()
	{
		return currentMount;
	}

	/// <summary>
	/// Loads the equipped mount, shown only when showMount is set (the menu shows it through
	/// OpeningAnimation.BackToMenu), and puts every pickup's particles back at rest.
	/// </summary>
	public void InitMountAndPowerups(bool showMount)
	{
		UnloadMount();
		MountItem mountItem = InventoryManager.instance.GetCurrentlyEquipped(StoreManager.EquipType.Mount) as MountItem;
		if (mountItem != null && mounts != null)
		{
			foreach (PowerupControl mount in mounts)
			{
				if (mount != null && mount.powerupType == mountItem.mountType)
					currentMount = mount;
			}
		}
		if (currentMount != null)
			currentMount.Renderers(showMount);
		PlayerController.GetInstance.currMount = currentMount;
		ToggleAllParticles(false);
	}

	public void UnloadMount()
	{
		if (currentMount != null)
			currentMount.Renderers(false);
		currentMount = null;
		PlayerController.GetInstance.currMount = null;
	}

	/// <summary>
	/// Off also stops any pickup effect still following the rider and puts it back under its
	/// pickup.
	/// </summary>
	public void ToggleAllParticles(bool turnOn)
	{
		foreach (PowerupControl powerup in FindObjectsOfType<PowerupControl>())
		{
			ParticleSystem particles = powerup.particleOnActivate;
			if (particles == null)
				continue;
			if (turnOn)
			{
				particles.gameObject.SetActive(true);
				particles.Play();
			}
			else
			{
				particles.Stop();
				particles.transform.parent = powerup.transform;
				particles.transform.localPosition = Vector3.zero;
				particles.gameObject.SetActive(false);
			}
		}
	}
}
