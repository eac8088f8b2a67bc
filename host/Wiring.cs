// What the inspector wires on the scenes' and prefabs' objects: the animation events of their clips (and their buttons).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class GameHost
{
	static void WiringParts(string where)
	{
	}

	// Animation events (a clip's AnimationEvents), one line per prefab: the script beside the prefab's Animator, the states,
	// triggers or bools (comma-separated) whose clips send them, and the methods sent, in order (the last at the clip's end).
	static readonly (Type owner, string clips, string[] methods)[] ClipEvents =
	{
		(typeof(NewTimeModPop), "Exit", new[] { "OnExit" }),
		(typeof(PostCombatUI), "Exit", new[] { "OnExit" }),
		(typeof(ContractCompletedUI), "Exit", new[] { "OnExit" }),
		// Every figure's attack and channel clips: the hit, then the end of the clip.
		(typeof(CharacterAnimationHandler), "Attack0,Attack1,Attack2,Attack3,Attack4,Attack5,Attack6,Channel0,Channel1", new[] { "OnAttackHit", "OnAnimComplete" }),
	};

	// Wires what the scene or prefab being built made, as its inspector would (called by Done).
	static void Wire(List<Component> made)
	{
		foreach (var c in made.Distinct())
			foreach (var e in ClipEvents.Where(e => e.owner == c.GetType()))
			{
				var animator = c.GetComponent<Animator>() ?? c.gameObject.AddComponent<Animator>();
				foreach (var clip in e.clips.Split(',')) animator.AddClipEvents(clip, e.methods);
			}
	}
}
