/*
 * On the first Awake, installs the Android API binding and connects Tapjoy's UnityDependency hooks
 * to Unity's SceneManager: scene events are forwarded, and scene queries and JSON serialization
 * are supplied as delegates, with each Scene converted to a SceneCompat by Wrap.
 */
using TapjoyUnity;
using TapjoyUnity.Internal;
using TapjoyUnity.Internal.UnityCompat;
using UnityEngine;
using UnityEngine.SceneManagement;
using Scene = UnityEngine.SceneManagement.Scene;

namespace TapjoyUnity.Internal
{
	public sealed class TapjoyUnityInit : MonoBehaviour
	{
		void Awake()
		{
			// The flag is static, so it holds across every instance; without it each new instance
			// would subscribe duplicate SceneManager handlers.
			if (initialized)
				return;

			initialized = true;
			ApiBindingAndroid.Install ();
		
			SceneManager.activeSceneChanged += (oldScene, newScene) => UnityDependency.OnActiveSceneChanged(Wrap(oldScene), Wrap(newScene));
			SceneManager.sceneLoaded += (scene, mode) => UnityDependency.OnSceneLoaded(Wrap(scene), (int)mode);
			SceneManager.sceneUnloaded += scene => UnityDependency.OnSceneUnloaded(Wrap(scene));
		    UnityDependency.sceneCount = () => SceneManager.sceneCount;
		    UnityDependency.GetActiveScene = () => Wrap(SceneManager.GetActiveScene());
		    UnityDependency.GetSceneAt = index => Wrap(SceneManager.GetSceneAt(index));
		    UnityDependency.ToJson = JsonUtility.ToJson;
		}

		static SceneCompat Wrap(Scene scene)
		{
			return new SceneCompat(scene, scene.IsValid(), scene.buildIndex, scene.name, scene.path);
		}

		static bool initialized = false;
	}
}
