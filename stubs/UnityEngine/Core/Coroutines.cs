// Stand-in for UnityEngine's yield instructions (Unity 4 API): YieldInstruction, WaitForSeconds, WaitForFixedUpdate, WaitForEndOfFrame, Coroutine, AsyncOperation.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	// A running coroutine; yielding it from another coroutine waits until it ends.
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal string m_methodName;
		internal bool m_done;
		internal bool m_running;		// inside MoveNext right now
		internal int m_waitKind;		// EngineLoop.Wait* constants
		internal int m_readyFrame;
		internal float m_resumeTime;
		internal object m_waitOn;		// WWW, AsyncOperation or Coroutine waited on
		internal readonly List<Coroutine> m_waiters = new List<Coroutine>();

		internal Coroutine() { }
	}

	// A background operation (LoadLevelAsync, UnloadUnusedAssets): yield it to wait until isDone.
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_isDone;
		internal float m_progress;

		public bool isDone { get { return m_isDone; } }
		public float progress { get { return m_progress; } }

		internal void Finish()
		{
			m_isDone = true;
			m_progress = 1f;
		}
	}
}
