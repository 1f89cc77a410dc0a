// Stand-in for Unity's legacy Animation (UnityEngine): keeps clips and states by name; clips hold no curves, so nothing plays and it reports stopped.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length
		{
			get { return 0f; }
		}
	}

	public class AnimationState
	{
		internal AnimationClip clip;
		public float time;

		public float length
		{
			get { return clip == null ? 0f : clip.length; }
		}
	}

	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states;

		public AnimationClip clip;

		Dictionary<string, AnimationState> States
		{
			get { return states ?? (states = new Dictionary<string, AnimationState>()); }
		}

		public AnimationState this[string name]
		{
			get
			{
				AnimationState state;
				if(!States.TryGetValue(name, out state))
					States[name] = state = new AnimationState { clip = new AnimationClip { name = name } };
				return state;
			}
		}

		public bool isPlaying
		{
			get { return false; }
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			States[newName] = new AnimationState { clip = clip };
		}

		public bool Play(string animation)
		{
			return States.ContainsKey(animation);
		}

		public void CrossFade(string animation, float fadeLength)
		{
		}
	}
}
