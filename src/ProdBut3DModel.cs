/*
 * Moves a named scene model into a store button and, for streaker products, drives its store
 * animations. UpdateButtonBehavior finds the model once, reparents and scales it, and for
 * streakers hides the board, attaches Prod3DAnimCtrl and merges clips loaded from Resources.
 * PlayAnimations plays idle, then a big clip, then schedules IdleAnimations to interrupt idling
 * now and then; StopAnimations cancels all of it. The streakerName suffix selects each clip name.
 */
using UnityEngine;
using System.Collections;

////	class that shows 3D model inside button
////

public class ProdBut3DModel : ProductButtonBehavior
{
		GameObject modelToShow;
		Animation anim;
		int animCounter;
		int animRandom;
		string streakerName = string.Empty;

		public override void InitButtonBehavior ()
		{
		}

		public override void UpdateButtonBehavior ()
		{
				ProductButton prodButton = base.gameObject.GetComponent<ProductButton> ();

				// Runs only while modelToShow is unset, so repeated updates keep the model already
				// attached; ResetModel clears it so the next update searches again.
				if (prodButton.product is Store3DItem && modelToShow == null) {
						Store3DItem st3DItem = ((Store3DItem)prodButton.product);
						// GameObject.Find returns only an active object with this name, else null,
						// in which case nothing is attached.
						modelToShow = GameObject.Find (st3DItem.objectName);
						if (modelToShow) {
								modelToShow.transform.parent = transform;
								modelToShow.transform.localScale = new Vector3 (180, 180, 180);
								modelToShow.transform.localPosition = new Vector3 (0f, -180.0f, -20.0f);

								if (prodButton.product is StreakerItem) {
										modelToShow.transform.localRotation = Quaternion.Euler (new Vector3 (0, 270, 0));
								}

								modelToShow.layer = base.gameObject.layer;
    
								if (prodButton.product is StreakerItem) {
										StreakerItem stItem = (StreakerItem)st3DItem;
										modelToShow.GetComponent<PlayerModelHooks> ().boardRenderer.enabled = false;

										SkinnedMeshRenderer bodyMesh = modelToShow.GetComponent<PlayerModelHooks> ().bodyRenderer;

										Prod3DAnimCtrl animCtrl = bodyMesh.gameObject.AddComponent<Prod3DAnimCtrl> ();
										animCtrl.button3D = this;

										anim = modelToShow.GetComponent<Animation> ();
										if (anim != null) {
												Animation tempAnim = (Animation)Resources.Load ("Animations/StoreAnimations/" + stItem.streakerName, typeof(Animation));
												foreach (AnimationState state in tempAnim) {
														// Clips already on the model are kept, and every
														// clip in the loaded set is slowed to about two
														// thirds speed.
														if (anim.GetClip (state.name) == null) {
																anim.AddClip (state.clip, state.name);
														}
														anim [state.name].speed = 0.666666f;
												}
       
												streakerName = stItem.streakerName;
										}
								}
						}
				} else if (modelToShow == null) {
						Debug.LogError ("No 3D model for non-StreakerItem products, " + prodButton.product.productName);
				}
		}
    
		public void PlayAnimations ()
		{
				if (anim == null) {
						return;
				}

				gameObject.SetActive (true);
				StopAllCoroutines ();
				StartCoroutine ("PlayAnimationRoutine");
		}

		IEnumerator PlayAnimationRoutine ()
		{
				CancelInvoke ("IdleAnimations");
				anim.Play ("storeIdle" + streakerName);
				yield return new WaitForSeconds (1.0f);

				yield return StartCoroutine (PlayStoreAnimation ("storeBig" + streakerName));

				animCounter = 0;
				animRandom = 1;
				// With an idle clip of 2 seconds, IdleAnimations first runs after 3 seconds and
				// then every 3 seconds.
				InvokeRepeating ("IdleAnimations", anim ["storeIdle" + streakerName].length * 1.5f, anim ["storeIdle" + streakerName].length * 1.5f);
		}
    
		public void StopAnimations ()
		{
				if (anim == null || !gameObject.activeSelf) {
						return;
				}

				StopAllCoroutines ();
				anim.Stop ();
				CancelInvoke ("IdleAnimations");
		}

		void IdleAnimations ()
		{
				// Post-increment: with animRandom 1, the check fails on the first two calls
				// (counter 0, then 1) and passes on the third, and then only if idle is playing.
				if (animCounter++ > animRandom && anim.IsPlaying ("storeIdle" + streakerName)) {
						animCounter = 0;
						animRandom = Random.Range (1, 2);
						if (Random.value < 0.5f) {
								StartCoroutine (PlayStoreAnimation ("storeSmall" + streakerName));
						} else {
								StartCoroutine (PlayStoreAnimation ("storeBig" + streakerName));
						}
				}
		}

		IEnumerator PlayStoreAnimation (string animToPlay)
		{
				anim.Play (animToPlay);
				yield return new WaitForSeconds (anim [animToPlay].length * 1.5f);
				anim.Play ("storeIdle" + streakerName);
		}

		public GameObject GetModel ()
		{
				return modelToShow;
		}

		public void ResetModel ()
		{
				modelToShow = null;
		}
}
