/*
 * Base for video providers, covering the platform check, initialization, availability and
 * playback, with the manager injected through a setter.
 */
using UnityEngine;

public abstract class VideoProvider : MonoBehaviour {

	protected OfferwallManager offerwallManager;

	public OfferwallManager Manager {
		set { offerwallManager = value; }
	}

	public abstract bool SupportsPlatform(RuntimePlatform platform);
	public abstract void Initialize();
	public abstract bool HasVideos();
	public abstract void ShowVideo();
}
