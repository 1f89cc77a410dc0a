// Stand-in for Unity's MonoBehaviour, Coroutine and yield instructions (UnityEngine): stepped by the stand-in's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal IEnumerator routine;
		internal float waitUntil;
		internal object waitFor;
		internal bool done;
	}

	public class MonoBehaviour : Behaviour
	{
		internal List<Coroutine> coroutines = new List<Coroutine>();
		internal List<KeyValuePair<string, float[]>> invokes = new List<KeyValuePair<string, float[]>>();
		internal bool awoken, started;
		internal int guiDepth;

		public bool useGUILayout = true;

		internal void ResetRuntime()
		{
			coroutines = new List<Coroutine>();
			invokes = new List<KeyValuePair<string, float[]>>();
			awoken = started = false;
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine();
			c.routine = routine;
			c.stack.Push(routine);
			coroutines.Add(c);
			Engine.Step(this, c);
			return c;
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName);
			return StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }));
		}

		public void StopCoroutine(IEnumerator routine)
		{
			coroutines.RemoveAll(c => c.routine == routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			coroutines.Remove(routine);
		}

		public void StopCoroutine(string methodName)
		{
			coroutines.RemoveAll(c => c.routine.GetType().Name.Contains("<" + methodName + ">"));
		}

		public void StopAllCoroutines()
		{
			coroutines.Clear();
		}

		public void Invoke(string methodName, float time)
		{
			invokes.Add(new KeyValuePair<string, float[]>(methodName, new[] { Engine.time + time, -1f }));
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			invokes.Add(new KeyValuePair<string, float[]>(methodName, new[] { Engine.time + time, repeatRate }));
		}

		public void CancelInvoke()
		{
			invokes.Clear();
		}

		public void CancelInvoke(string methodName)
		{
			invokes.RemoveAll(i => i.Key == methodName);
		}

		public bool IsInvoking(string methodName)
		{
			return invokes.Exists(i => i.Key == methodName);
		}

		public bool IsInvoking()
		{
			return invokes.Count > 0;
		}
	}
}
