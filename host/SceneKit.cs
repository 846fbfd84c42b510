// Helpers for building scenes in code: objects, buttons, and blank placeholders for inspector fields that hold only art.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class SceneKit
{
	/// Field types a blank placeholder may stand for: art, widgets and effects, never the game's own data.
	static readonly Type[] PlaceholderTypes =
	{
		typeof(GameObject), typeof(Transform), typeof(Renderer), typeof(MeshRenderer), typeof(SkinnedMeshRenderer), typeof(MeshFilter),
		typeof(Camera), typeof(Animation), typeof(ParticleSystem), typeof(ParticleEmitter), typeof(AudioSource),
		typeof(UILabel), typeof(UISprite), typeof(UISlicedSprite), typeof(UITexture), typeof(UIWidget), typeof(UIButton), typeof(UIButtonScale),
		typeof(UIInput), typeof(UICheckbox), typeof(UIPanel), typeof(UIGrid), typeof(UIDraggablePanel), typeof(UIWidgetHelper),
		typeof(UITextureHelper), typeof(UIFixedSpriteScrollBar), typeof(UIManualSpriteAnimation), typeof(GUIIconHelper), typeof(BadgeScript),
		typeof(ThrobbingIcon), typeof(SpeedGlow),
	};

	static readonly Type[] AssetTypes = { typeof(AudioClip), typeof(Material), typeof(Texture2D), typeof(Texture), typeof(RenderTexture), typeof(Mesh) };

	public static GameObject Obj(string name, Transform parent = null, bool active = true)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		if (!active) go.SetActive(false);
		return go;
	}

	public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
	{
		return Obj(name, parent, active).AddComponent<T>();
	}

	public static T Child<T>(Component parent, string name) where T : Component { return Add<T>(name, parent.transform); }

	/// An NGUI button: a collider, UIButton, and a UIButtonMessage sending function to target.
	public static GameObject Button(Transform parent, string name, GameObject target, string function)
	{
		GameObject go = Obj(name, parent);
		go.AddComponent<BoxCollider>();
		go.AddComponent<UIButton>();
		UIButtonMessage msg = go.AddComponent<UIButtonMessage>();
		msg.target = target;
		msg.functionName = function;
		return go;
	}

	/// Buttons for the NGUI click handlers a panel has (On...Clicked with no argument), named after the handler.
	public static void Buttons(Component panel, params string[] skip)
	{
		foreach (MethodInfo m in panel.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			if (!m.Name.StartsWith("On") || !m.Name.EndsWith("Clicked") || m.GetParameters().Length > 0 || skip.Contains(m.Name)) continue;
			if (panel.transform.Find(m.Name) != null) continue;
			Button(panel.transform, m.Name, panel.gameObject, m.Name);
		}
	}

	/// Fills each still-null public field of a placeholder type with a blank child named after the field (or a blank asset),
	/// and each field of a scene singleton's type with that singleton.
	public static void Fill(Component c, Dictionary<Type, Component> singletons, params string[] keepNull)
	{
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			if (keepNull.Contains(f.Name) || f.IsDefined(typeof(HideInInspector), true)) continue;
			Type t = f.FieldType;
			if (!typeof(UnityEngine.Object).IsAssignableFrom(t) || (UnityEngine.Object)f.GetValue(c) != null) continue;
			Component single = singletons.Values.FirstOrDefault(s => t.IsInstanceOfType(s) && s != c);
			if (single != null && !PlaceholderTypes.Contains(t))
			{
				f.SetValue(c, single);
				continue;
			}
			if (AssetTypes.Contains(t))
			{
				var asset = (UnityEngine.Object)Activator.CreateInstance(t == typeof(Texture) ? typeof(Texture2D) : t, true);
				asset.name = f.Name;
				f.SetValue(c, asset);
				continue;
			}
			if (!PlaceholderTypes.Contains(t)) continue;
			GameObject child = Obj(f.Name, c.transform);
			// A transform in the inspector is a piece of the 3D scene: it has a look of its own.
			if (t == typeof(Transform)) child.AddComponent<MeshRenderer>();
			f.SetValue(c, t == typeof(GameObject) ? (object)child : t == typeof(Transform) ? child.transform : child.AddComponent(t));
		}
	}

	public static T[] Children<T>(Component parent, string prefix, int count) where T : Component
	{
		return Enumerable.Range(0, count).Select(i => Child<T>(parent, prefix + i)).ToArray();
	}
}
