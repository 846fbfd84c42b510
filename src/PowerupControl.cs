using UnityEngine;

/// <summary>
/// A pickup on the track (tag "Powerup": cash, free spin) or a mount. AddToScene puts it on a
/// tile, RemoveFromScene hides it again once it is collected or its tile is pooled.
/// </summary>
public class PowerupControl : MonoBehaviour
{
	public PowerupManager.PowerupType powerupType;
	public bool isMount;
	public ParticleSystem particleOnActivate;
	public Vector3 activatedParticleOffset;
	public bool particlesFollowJump;

	/// <summary>
	/// The tile the pickup is on; null while it is free for TilePoolManager to place.
	/// </summary>
	[HideInInspector]
	public Tile tile;

	public void Renderers(bool turnOn)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
			r.enabled = turnOn;
	}

	void Colliders(bool turnOn)
	{
		foreach (Collider c in GetComponentsInChildren<Collider>(true))
			c.enabled = turnOn;
	}

	/// <summary>
	/// Places the pickup in the middle of the tile, turned toward the side it was entered from
	/// (0 from behind, 90 or 270 from a side tile).
	/// </summary>
	public void AddToScene(Tile tile, int entrance)
	{
		this.tile = tile;
		tile.currentPowerUp = this;
		transform.parent = tile.transform;
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.Euler(0f, Mathf.Max(entrance, 0), 0f);
		Renderers(true);
		Colliders(true);
	}

	public void RemoveFromScene(Tile tile)
	{
		Renderers(false);
		Colliders(false);
		if (tile != null && tile.currentPowerUp == this)
			tile.currentPowerUp = null;
		if (this.tile != null && this.tile.currentPowerUp == this)
			this.tile.currentPowerUp = null;
		this.tile = null;
	}
}
