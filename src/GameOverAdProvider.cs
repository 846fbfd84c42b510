/*
 * Contract for game-over ad providers: a tag, RunAd to start an ad, and its status.
 */
using UnityEngine;

public abstract class GameOverAdProvider : MonoBehaviour {
    public abstract string GetAdTag();
    public abstract bool RunAd();
    public abstract AdStatus GetAdStatus();
}
