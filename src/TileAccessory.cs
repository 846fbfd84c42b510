/*
 * Shows or hides a pooled tile decoration and keeps its ambient sound, particles and optional
 * light bridge in step with that state. Awake caches the renderers, particle emitters and particle
 * systems, hides everything and marks the object pooled. SetIsInPool(false) refreshes mesh colors,
 * then shows renderers, particles and sound; SetIsInPool(true) reverses this. When a lightBridge
 * is assigned, Start schedules two callbacks every 0.2 seconds: one cycles the bridge texture, the
 * other shows the bridge only while the player is shadowing and pauses or resumes the sound.
 */
using UnityEngine;
using System.Collections.Generic;

public class TileAccessory : MonoBehaviour {
    public Tile.TileType goesOnTileType;

    public Collider slideCollider;
    public List<Vector3> possiblePlacements;
    public bool fadeOn;

    [HideInInspector]
    public bool physicsObjects;

    [HideInInspector]
    public List<Rigidbody> rigidBodies;
    [HideInInspector]
    public List<Collider> colliders;

    [HideInInspector]
    public List<Material> myMaterials;

    Renderer[] myRenderers;

    [HideInInspector]
    public FatGuyScript myCharacter;

    public int numberToPool = 3;
    bool isInPool = true;

    ParticleEmitter[] particleEmitters;
    ParticleSystem[] particleSystems;

    public bool allowRings = true;

    AudioSource environmentSound;

    public Transform[] carTopPositions;
    public FatGuyScript fatGuy;

    private PlayerController player;

    public Renderer lightBridge;
    List<Material> shadowMats;
    int currShadowMat;

    int[] colors = new int[] { 2, -1, 3, -2, 1, -3 };
    int colorIndex;

    public List<MeshColorizer> meshColorizers = new List<MeshColorizer>();

    public GameObject megaCoin, mysteryBox;


    void Awake() {
        // The lookups run only when a cached array is empty, so a refilled array is not queried
        // again.
        if (myRenderers == null || myRenderers.Length == 0) {
            myRenderers = GetComponentsInChildren<Renderer>();
        }

        if (fadeOn) {
            myMaterials = new List<Material>();
            
            foreach (Renderer rr in myRenderers) {
                // Renderer.materials gives this renderer's own material instances, so changes to
                // these entries affect only this object.
                foreach (Material m in rr.materials) {
                    myMaterials.Add(m);
                }
            }
        }
        if (particleEmitters == null || particleEmitters.Length == 0) {
            particleEmitters = GetComponentsInChildren<ParticleEmitter>();
        }
        if (particleSystems == null || particleSystems.Length == 0) {
            particleSystems = GetComponentsInChildren<ParticleSystem>();
        }
        

        

        //do all this after getting all renderers
        Renderers(false);
        myCharacter = GetComponentInChildren<FatGuyScript>();
        environmentSound = GetComponent<AudioSource>();
        // The accessory starts hidden and pooled until SetIsInPool(false) is called.
        SetIsInPool(true);
    }

    void Start() {
        
        if (lightBridge != null) {
            lightBridge.material = Resources.Load("ShadowBridge/rainbowRoad") as Material;

            lightBridge.enabled = false;
            InvokeRepeating("ShadowBridge", 0, 0.2f);
            // SlowUpdate is scheduled only here, so the sound pause and resume logic runs only for
            // accessories with a light bridge.
            InvokeRepeating("SlowUpdate", 0, 0.2f);
        }
        
        
    }


    void ShadowBridge() {
        if (lightBridge.enabled) {
            currShadowMat++;
            // The counter is incremented first, so the first visible tick gives 1 and offset (0,
            // 0.5). The four offsets step through the quadrants of a 2x2 texture, one full loop
            // every 0.8 seconds. The counter does not advance while the bridge is hidden.
            if (currShadowMat % 4 == 0) lightBridge.material.mainTextureOffset = new Vector2(0, 0);
            if (currShadowMat % 4 == 1) lightBridge.material.mainTextureOffset = new Vector2(0, 0.5f);
            if (currShadowMat % 4 == 2) lightBridge.material.mainTextureOffset = new Vector2(0.5f, 0);
            if (currShadowMat % 4 == 3) lightBridge.material.mainTextureOffset = new Vector2(0.5f, 0.5f);
        }
    }

    public void SetIsInPool(bool inPool) {
        if (!inPool) {
            // Colors are refreshed before the renderers are enabled, so the object appears with
            // its new colors.
            foreach(MeshColorizer mc in meshColorizers) {
                mc.UpdateColor();
            }
            Renderers(true);
            foreach (ParticleSystem part in particleSystems) {
                part.gameObject.SetActive(true);
            }
        }
        else {
            Renderers(false);
            foreach (ParticleSystem part in particleSystems) {
                part.gameObject.SetActive(false);
            }
        }
        isInPool = inPool;
    }

    public bool GetIsInPool() {
        return isInPool;
    }


    void Renderers(bool enabled) {
        // The player is cached here because Renderers first runs from Awake, and SlowUpdate reads
        // this field.
        if (this.player == null) this.player = PlayerController.GetInstance;

        if (enabled && environmentSound) {
            // Sound volume times 3 times the environment factor: 0.2 × 3 × 1 gives 0.6, while 0.5
            // × 3 × 1 gives 1.5, which an AudioSource clamps to 1.
            environmentSound.volume = SoundManager.GetInstance.GetSoundVol() * 3f * SoundManager.GetInstance.GetVolumeByType(SoundManager.SoundType.Environment);
            environmentSound.Play();
        }
        if (!enabled && environmentSound) {
            environmentSound.Stop();
        }

        for (int i = 0; i < myRenderers.Length; i++) {
            myRenderers[i].enabled = enabled;
        }
        for (int i = 0; i < particleEmitters.Length; i++) {
            particleEmitters[i].emit = enabled;
            // Live particles are cleared on both show and hide.
            particleEmitters[i].ClearParticles();
        }
        for (int i = 0; i < particleSystems.Length; i++) {
            particleSystems[i].enableEmission = enabled;
        }
        if (lightBridge != null) {
            // The bridge is hidden in both directions; SlowUpdate turns it back on when needed.
            lightBridge.enabled = false;
        }
        if (mysteryBox != null) {
            mysteryBox.SetActive(false);
        }
        if (megaCoin != null) {
            // The mega coin is restored on both show and hide, undoing SwapMegaCoinForMysteryBox.
            megaCoin.SetActive(true);
        }
    }

    void SlowUpdate() {
        if (lightBridge != null && player.shadowing) {
            lightBridge.enabled = player.showShadowBridge;
        }
        else if (lightBridge != null) {
            lightBridge.enabled = false; 
        }
        
        // The first renderer is the visibility test, so at least one child renderer must exist.
        if (!myRenderers[0].enabled || !environmentSound) return;
        if (PauseHandler.GetInstance.IsPaused || PlayerController.GetInstance.isPlayingDeath || PlayerController.GetInstance.dead) {
            // Pause, unlike Stop, lets Play resume the clip from where it stopped.
            environmentSound.Pause();
        }
        else {
            if (!environmentSound.isPlaying) {
                environmentSound.Play();
            }
        }
    }

    public void SwapMegaCoinForMysteryBox() {
        // Both megaCoin and mysteryBox must be assigned before this is called.
        megaCoin.SetActive(false);
        mysteryBox.SetActive(true);
        mysteryBox.GetComponent<MeshRenderer>().enabled = true;
    }
}
