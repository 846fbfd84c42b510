// Stand-in for Unity's legacy Animation: clips by name, the playing state and its advancing time; nothing moves.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum AnimationCullingType { AlwaysAnimate, BasedOnRenderers, BasedOnClipBounds, BasedOnUserBounds }

	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public class AnimationEvent
	{
		public float time;
		public string functionName;
	}

	public class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode;
		internal readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

		public void AddEvent(AnimationEvent evt) { m_Events.Add(evt); }
	}

	public class AnimationState
	{
		internal float m_StartTime;
		public AnimationClip clip;
		public string name;
		public float speed = 1f;
		public float time;
		public bool enabled;
		public float weight;
		public WrapMode wrapMode;

		public float length { get { return clip != null ? clip.length : 0f; } }

		public static implicit operator bool(AnimationState s) { return s != null; }
	}

	// A MonoBehaviour here only so the player loop ticks its Update.
	public class Animation : MonoBehaviour, IEnumerable
	{
		public AnimationClip clip;
		public List<AnimationClip> clips = new List<AnimationClip>();
		public AnimationCullingType cullingType;
		readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();

		AnimationState State(string name)
		{
			if (m_States.TryGetValue(name, out AnimationState s)) return s;
			AnimationClip c = clips.FirstOrDefault(x => x != null && x.name == name);
			if (c == null) return null;
			s = new AnimationState { clip = c, name = name, wrapMode = c.wrapMode };
			m_States[name] = s;
			return s;
		}

		public AnimationState this[string name] { get { return State(name); } }

		public IEnumerator GetEnumerator() { return clips.Where(c => c != null).Select(c => State(c.name)).ToList().GetEnumerator(); }

		public AnimationClip GetClip(string name) { return clips.FirstOrDefault(c => c != null && c.name == name); }

		public void AddClip(AnimationClip newClip, string newName)
		{
			if (newClip == null) return;
			RemoveClip(newName);
			AnimationClip c = newClip.name == newName ? newClip : new AnimationClip { name = newName, length = newClip.length, wrapMode = newClip.wrapMode };
			if (c != newClip) c.m_Events.AddRange(newClip.m_Events);
			clips.Add(c);
		}

		public void RemoveClip(string name)
		{
			clips.RemoveAll(c => c != null && c.name == name);
			m_States.Remove(name);
		}

		public void RemoveClip(AnimationClip c) { RemoveClip(c.name); }

		public bool Play() { return clip != null && Play(clip.name); }

		public bool Play(string name)
		{
			AnimationState s = State(name);
			if (s == null) return false;
			foreach (AnimationState other in m_States.Values) other.enabled = false;
			s.enabled = true;
			s.time = 0f;
			s.weight = 1f;
			s.m_StartTime = Time.time;
			return true;
		}

		public void CrossFade(string name) { Play(name); }

		public void CrossFade(string name, float fadeLength) { Play(name); }

		public void Stop()
		{
			foreach (AnimationState s in m_States.Values) s.enabled = false;
		}

		public void Stop(string name)
		{
			AnimationState s = State(name);
			if (s != null) s.enabled = false;
		}

		public void Sample() { }

		public bool IsPlaying(string name)
		{
			AnimationState s = State(name);
			return s != null && s.enabled && Playing(s);
		}

		public bool isPlaying { get { return m_States.Values.Any(s => s.enabled && Playing(s)); } }

		static bool Playing(AnimationState s)
		{
			WrapMode mode = s.wrapMode == WrapMode.Default ? s.clip.wrapMode : s.wrapMode;
			return mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever || s.time < s.length;
		}

		void Update()
		{
			foreach (AnimationState s in m_States.Values.Where(x => x.enabled).ToList())
			{
				float before = s.time;
				s.time += Time.deltaTime * s.speed;
				foreach (AnimationEvent e in s.clip.m_Events)
				{
					if (e.time > before && e.time <= s.time) SendMessage(e.functionName, SendMessageOptions.DontRequireReceiver);
				}
				if (!Playing(s)) s.enabled = false;
			}
		}
	}
}
