/*
 * Handles a player animation event: IntroLandSound plays the landing sound at half volume, starts
 * snow particles, and ignores repeat calls for one second.
 */
using UnityEngine;
using System.Collections;

public class PlayerAnimationEvents : MonoBehaviour {

    public AudioClip landSound;

    PlayerController player;
    SoundManager soundManager;
    bool playingIntroSound;

    void Start() {
        player = PlayerController.GetInstance;
        soundManager = SoundManager.GetInstance;
        playingIntroSound = false;
    }

    void IntroLandSound() {
        if (playingIntroSound)
            return;
        // The flag blocks overlapping event calls until DisableIntroBool clears it a second later.
        playingIntroSound = true;
        soundManager.PlaySoundNoSource(landSound, soundManager.GetSoundVol() * .5f, SoundManager.SoundType.GameSounds);
        player.snowConstantParticles.Play();
        StartCoroutine(DisableIntroBool());
    }

    IEnumerator DisableIntroBool() {
        yield return new WaitForSeconds(1);
        playingIntroSound = false;
    }
}
