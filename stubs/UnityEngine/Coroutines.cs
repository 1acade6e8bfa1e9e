// Stands in for Unity's coroutines and yield instructions, run by the host's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction { internal Routine routine; }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	internal sealed class Routine
	{
		internal MonoBehaviour owner;
		internal string name;
		internal IEnumerator root;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal double until;
		internal int frame;
		internal bool done;
	}

	internal static class Coroutines
	{
		static readonly List<Routine> running = new List<Routine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Routine r = new Routine { owner = owner, name = name, root = routine };
			r.stack.Push(routine);
			running.Add(r);
			Advance(r);
			return new Coroutine { routine = r };
		}

		// Runs the routine to its next yield; a nested IEnumerator runs in place.
		static void Advance(Routine r)
		{
			while (!r.done)
			{
				if (!r.owner || !r.owner.gameObject.activeInHierarchy)
				{
					r.done = true;
					return;
				}
				IEnumerator top = r.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					r.done = true;
					return;
				}
				if (r.done) return;
				if (!more)
				{
					r.stack.Pop();
					if (r.stack.Count == 0) r.done = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested)
				{
					r.stack.Push(nested);
					continue;
				}
				r.wait = y;
				r.frame = Time.frameCount;
				if (y is WaitForSeconds w) r.until = Time.now + w.seconds;
				return;
			}
		}

		// After Update (endOfFrame false) and at the frame's end (true).
		internal static void Step(bool endOfFrame)
		{
			foreach (Routine r in running.ToArray())
			{
				if (r.done) continue;
				object w = r.wait;
				bool ready;
				if (w is WaitForEndOfFrame) ready = endOfFrame;
				else if (endOfFrame || r.frame >= Time.frameCount) ready = false;
				else if (w is WaitForSeconds) ready = Time.now >= r.until - 1e-9;
				else if (w is AsyncOperation op) ready = op.isDone;
				else if (w is Coroutine c) ready = c.routine.done;
				else ready = true;
				if (ready) Advance(r);
			}
			running.RemoveAll(r => r.done);
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Routine> which)
		{
			foreach (Routine r in running)
				if (r.owner == (object)owner && which(r)) r.done = true;
		}

		internal static void Clear() { running.Clear(); }
	}
}
