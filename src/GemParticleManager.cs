/*
 * Emits sparkle particles around registered gem and powerup transforms on a timer, using the
 * legacy particle emitter API. Awake publishes the static instance and caches the emitter on this
 * object plus every emitter on it and its children. It then clears the sparkle lists and schedules
 * sunbursts and powerup sparkles every 0.2 seconds, starting at once. The target lists are public
 * and only read here.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class GemParticleManager : MonoBehaviour {
	public List<Transform> gemsToSparkle;
	public List<Transform> powerupsToSparkle;
	public List<Transform> powerupsToSunburst;
	ParticleEmitter gemParticleEmitter;
	ParticleEmitter[] powerupParticleEmitters;
	public static GemParticleManager instance;
	bool twist;


	void Awake(){
		instance = this;
		gemParticleEmitter = transform.GetComponent<ParticleEmitter>();
		powerupParticleEmitters = transform.GetComponentsInChildren<ParticleEmitter>();
		Reset();
		
		InvokeRepeating("DoPowerupSunbursts",0,0.2f);
		InvokeRepeating("DoPowerupSparkles",0,0.2f);
		
	}
	
	/// <summary>
	/// Replaces the gem and powerup sparkle lists with new ones rather than clearing them, so
	/// holders of the old lists keep them. The sunburst list is left as is.
	/// </summary>
	public void Reset(){
		gemsToSparkle = new List<Transform>();
		powerupsToSparkle = new List<Transform>();	
	}

	void DoGemSparkles(){
		for(int i = 0; i < gemsToSparkle.Count; i++){
			if(i%2==0 && gemParticleEmitter && gemsToSparkle[i] != null){
				gemParticleEmitter.Emit( gemsToSparkle[i].position + new Vector3(	UnityEngine.Random.Range(-0.3f,0.3f), UnityEngine.Random.Range(-0.3f,0.3f), UnityEngine.Random.Range(-0.3f,0.3f) ), 
					Vector3.up*0.5f, 0.4f, 0.75f,Color.white);
			}
		}
	}
	

	void DoPowerupSunbursts(){
		for(int i = 0; i < powerupsToSunburst.Count; i++){
			// Null entries, including destroyed transforms, are skipped. Every emitter fires one
			// particle per target each tick, offset up to half a unit on each axis, with a random
			// size from 0.3 to 0.8.
			if(  powerupParticleEmitters.Length > 0 && powerupsToSunburst[i] != null){		
				foreach(ParticleEmitter pe in powerupParticleEmitters){
					pe.Emit(   powerupsToSunburst[i].position +  new Vector3(	UnityEngine.Random.Range(-0.5f,0.5f), UnityEngine.Random.Range(-0.5f,0.5f), UnityEngine.Random.Range(-0.5f,0.5f) ), 
						Vector3.up, UnityEngine.Random.Range(0.3f,0.8f), 3, Color.white);
				}	
			}
		}
	}
	
	void DoPowerupSparkles(){
		for(int i = 0; i < powerupsToSparkle.Count; i++){
			if( gemParticleEmitter && powerupsToSparkle[i] != null){				
				gemParticleEmitter.Emit(  powerupsToSparkle[i].position + new Vector3(	UnityEngine.Random.Range(-0.5f,0.5f), 
					UnityEngine.Random.Range(-0.5f,0.5f), 
					UnityEngine.Random.Range(-0.5f,0.5f)) , 
					Vector3.up, 
					0.6f, 0.75f,Color.white);
			}
		}
	}
}
