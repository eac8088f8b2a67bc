// Stand-in for Unity's UnityEngine.Animator, RuntimeAnimatorController, AnimatorOverrideController, AnimationEvent and
// AudioSource/AudioClip: holders of parameters, the state asked to play and the play state; nothing animates or sounds.
// The clip events (Unity's AnimationEvents) that the host registers per prefab are sent as the clip would send them.
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object { }
	public class AnimatorOverrideController : RuntimeAnimatorController
	{
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public AnimatorOverrideController() { }
		public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }
	}

	public sealed class AnimationEvent
	{
	}

	public sealed class Animator : Behaviour
	{
		readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();
		readonly HashSet<string> m_Triggers = new HashSet<string>();
		// Clip events: the state, trigger or bool that starts a clip -> the methods its clip calls, in order.
		readonly Dictionary<string, string[]> m_ClipEvents = new Dictionary<string, string[]>();
		string m_Clip;
		float m_ClipEnd;

		// Seconds from one clip event to the next (the first comes this long after the clip starts).
		const float ClipEventStep = 0.25f;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;
		/// <summary>The state last asked for with Play (for the host and tests to read).</summary>
		public string currentState { get; private set; } = "";

		/// <summary>For the host, as a clip's AnimationEvents: when the state is played, the trigger set or the bool turned on,
		/// each method is sent to the scripts on this object, ClipEventStep (0.25 s) apart (e.g. a hit mid-clip, then its end).</summary>
		public void AddClipEvents(string stateOrTrigger, params string[] methods) { m_ClipEvents[stateOrTrigger] = methods; }

		/// <summary>The default state, whose clip plays when the animator's object becomes active.</summary>
		public const string EntryState = "Entry";
		internal void Enter() { StartClip(EntryState); }

		// Starts the clip's events unless that clip is still playing or the animator is off.
		void StartClip(string name)
		{
			string[] methods;
			if (!m_ClipEvents.TryGetValue(name, out methods) || !isActiveAndEnabled || m_Clip == name && Time.time < m_ClipEnd) return;
			m_Clip = name;
			m_ClipEnd = Time.time + methods.Length * ClipEventStep;
			for (int i = 0; i < methods.Length; i++)
				foreach (var c in gameObject.m_Components)
					if (c is MonoBehaviour) PlayerLoop.AddInvoke((MonoBehaviour)c, methods[i], (i + 1) * ClipEventStep, -1f);
		}

		public void SetTrigger(string name) { m_Triggers.Add(name); StartClip(name); }
		public void ResetTrigger(string name) { m_Triggers.Remove(name); }
		public bool IsTriggerSet(string name) { return m_Triggers.Contains(name); }
		public void SetBool(string name, bool value) { if (value && !GetBool(name)) StartClip(name); m_Params[name] = value; }
		public bool GetBool(string name) { object v; return m_Params.TryGetValue(name, out v) && v is bool && (bool)v; }
		public void SetFloat(string name, float value) { m_Params[name] = value; }
		public float GetFloat(string name) { object v; return m_Params.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
		public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
		public void Play(string stateName, int layer, float normalizedTime) { if (!string.IsNullOrEmpty(stateName)) { currentState = stateName; StartClip(stateName); } }
	}

	public sealed class AudioClip : Object
	{
		public float length { get; set; }
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void PlayDelayed(float delay) { isPlaying = true; }
		public void PlayOneShot(AudioClip clip) { }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
	}
}
