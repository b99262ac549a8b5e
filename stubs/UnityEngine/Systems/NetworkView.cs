// Stand-in for UnityEngine.NetworkView (Unity 4 legacy networking): one local peer owns every view; an RPC to All/AllBuffered (or Server, on the server) runs the [RPC] method on this object at once, one to Others reaches nobody.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
	public sealed class NetworkView : Behaviour
	{
		internal sealed class BufferedCall
		{
			public NetworkViewID viewID;
			public int group;
			public string name;
			public object[] args;
		}

		// Readonly, so Instantiate's copy keeps its own: each view has a distinct ID until one is assigned.
		readonly int m_OwnId = Network.NewViewId();

		[SerializeField] NetworkViewID m_ViewID;
		[SerializeField] Component m_Observed;
		[SerializeField] NetworkStateSynchronization m_StateSynchronization = NetworkStateSynchronization.ReliableDeltaCompressed;
		[SerializeField] int m_Group;

		public NetworkViewID viewID
		{
			get { return m_ViewID.m_Id != 0 ? m_ViewID : new NetworkViewID(m_OwnId); }
			set { m_ViewID = value; }
		}

		/// <summary>
		/// Always true in this stub; in Unity it is true only on the peer that owns the view.
		/// </summary>
		public bool isMine { get { return true; } }
		/// <summary>
		/// Always the local player here; in Unity it is the player who allocated the view's ID.
		/// </summary>
		public NetworkPlayer owner { get { return Network.player; } }
		public Component observed { get { return m_Observed; } set { m_Observed = value; } }
		public NetworkStateSynchronization stateSynchronization { get { return m_StateSynchronization; } set { m_StateSynchronization = value; } }
		public int group { get { return m_Group; } set { m_Group = value; } }

		// The live view with this ID, or null.
		public static NetworkView Find(NetworkViewID viewID)
		{
			foreach (Object o in Object.FindObjectsOfType(typeof(NetworkView)))
			{
				NetworkView v = (NetworkView)o;
				if (v.viewID == viewID)
					return v;
			}
			return null;
		}

		public void RPC(string name, RPCMode mode, params object[] args)
		{
			if (args == null)
				args = new object[0];
			if (!Network.SendingEnabled(m_Group))
				return;
			if (mode == RPCMode.AllBuffered || mode == RPCMode.OthersBuffered)
			{
				BufferedCall call = new BufferedCall();
				call.viewID = viewID;
				call.group = m_Group;
				call.name = name;
				call.args = (object[])args.Clone();
				Network.s_Buffered.Add(call);
			}
			bool local = mode == RPCMode.All || mode == RPCMode.AllBuffered || (mode == RPCMode.Server && Network.isServer);
			if (local)
				Invoke(name, args);
		}

		// Calls the [RPC] method of that name on the scripts of this object (private ones too);
		// a trailing NetworkMessageInfo parameter receives this call's info.
		void Invoke(string name, object[] args)
		{
			GameObject go = gameObject;
			if (go == null)
				return;
			bool found = false;
			foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
			{
				MethodInfo method = FindRpc(mb.GetType(), name, args);
				if (method == null)
					continue;
				found = true;
				object[] call = BuildArguments(method, args);
				if (call == null)
				{
					Debug.LogError("Sending RPC '" + name + "' failed because the number or type of parameters doesn't match the function");
					continue;
				}
				try
				{
					method.Invoke(mb, call);
				}
				catch (TargetInvocationException e)
				{
					Debug.LogException(e.InnerException ?? e);
				}
			}
			if (!found)
				Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to'" + go.name + "'");
		}

		MethodInfo FindRpc(Type type, string name, object[] args)
		{
			MethodInfo fallback = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || !m.IsDefined(typeof(RPC), true))
						continue;
					if (BuildArguments(m, args) != null)
						return m;
					if (fallback == null)
						fallback = m;
				}
			return fallback;
		}

		object[] BuildArguments(MethodInfo method, object[] args)
		{
			ParameterInfo[] ps = method.GetParameters();
			bool withInfo = ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(NetworkMessageInfo);
			if (ps.Length != args.Length && !withInfo)
				return null;
			object[] call = new object[ps.Length];
			for (int i = 0; i < args.Length; i++)
			{
				Type pt = ps[i].ParameterType;
				object a = args[i];
				if (a == null ? pt.IsValueType : !pt.IsInstanceOfType(a))
				{
					if (a == null || !(a is IConvertible) || !typeof(IConvertible).IsAssignableFrom(pt))
						return null;
					try { a = Convert.ChangeType(a, pt, CultureInfo.InvariantCulture); }
					catch (Exception) { return null; }
				}
				call[i] = a;
			}
			if (withInfo)
			{
				NetworkMessageInfo info = new NetworkMessageInfo();
				info.m_Sender = Network.player;
				info.m_TimeStamp = Network.time;
				info.m_View = this;
				call[ps.Length - 1] = info;
			}
			return call;
		}
	}
}
