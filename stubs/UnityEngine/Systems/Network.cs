// Stand-in for UnityEngine's legacy networking (Network, NetworkPlayer, NetworkViewID, NetworkMessageInfo, BitStream, MasterServer, HostData, Ping; Unity 4 API): one local peer, nothing goes on the wire; network messages reach the scripts on the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ConnectionTesterStatus
	{
		Error = -2,
		Undetermined = -1,
		PublicIPIsConnectable = 2,
		PublicIPPortBlocked = 3,
		PublicIPNoServerStarted = 4,
		LimitedNATPunchthroughPortRestricted = 5,
		LimitedNATPunchthroughSymmetric = 6,
		NATpunchthroughFullCone = 7,
		NATpunchthroughAddressRestrictedCone = 8
	}

	public enum NetworkStateSynchronization
	{
		Off = 0,
		ReliableDeltaCompressed = 1,
		Unreliable = 2
	}

	public struct NetworkPlayer
	{
		internal int m_Index;

		internal NetworkPlayer(int index) { m_Index = index; }

		// This peer is the only one, on this machine.
		public string ipAddress { get { return "127.0.0.1"; } }
		public int port { get { return m_Index == Network.player.m_Index ? Network.ListenPort : 0; } }
		public string externalIP { get { return ipAddress; } }
		public int externalPort { get { return port; } }
		public string guid { get { return m_Index.ToString(); } }

		public static bool operator ==(NetworkPlayer lhs, NetworkPlayer rhs) { return lhs.m_Index == rhs.m_Index; }
		public static bool operator !=(NetworkPlayer lhs, NetworkPlayer rhs) { return lhs.m_Index != rhs.m_Index; }
		public override bool Equals(object other) { return other is NetworkPlayer && ((NetworkPlayer)other).m_Index == m_Index; }
		public override int GetHashCode() { return m_Index.GetHashCode(); }
		public override string ToString() { return m_Index.ToString(); }
	}

	public struct NetworkViewID
	{
		internal int m_Id;

		internal NetworkViewID(int id) { m_Id = id; }

		public static NetworkViewID unassigned { get { return new NetworkViewID(0); } }

		// Every view belongs to the one local peer.
		public bool isMine { get { return m_Id != 0; } }
		public NetworkPlayer owner { get { return Network.player; } }

		public static bool operator ==(NetworkViewID lhs, NetworkViewID rhs) { return lhs.m_Id == rhs.m_Id; }
		public static bool operator !=(NetworkViewID lhs, NetworkViewID rhs) { return lhs.m_Id != rhs.m_Id; }
		public override bool Equals(object other) { return other is NetworkViewID && ((NetworkViewID)other).m_Id == m_Id; }
		public override int GetHashCode() { return m_Id; }
		public override string ToString() { return m_Id == 0 ? "Unassigned ViewID" : "ViewID " + m_Id; }
	}

	public struct NetworkMessageInfo
	{
		internal NetworkPlayer m_Sender;
		internal double m_TimeStamp;
		internal NetworkView m_View;

		public NetworkPlayer sender { get { return m_Sender; } }
		public double timestamp { get { return m_TimeStamp; } }
		public NetworkView networkView { get { return m_View; } }
	}

	// A local stream: what is written can be read back in the same order.
	public sealed class BitStream
	{
		readonly List<object> m_Values = new List<object>();
		int m_ReadIndex;
		bool m_Writing;

		internal BitStream(bool writing) { m_Writing = writing; }

		public bool isWriting { get { return m_Writing; } }
		public bool isReading { get { return !m_Writing; } }

		// After writing, the same stream can be read from the start.
		internal void StartReading()
		{
			m_Writing = false;
			m_ReadIndex = 0;
		}

		public void Serialize(ref bool value) { value = Pass(value); }
		public void Serialize(ref int value) { value = Pass(value); }
		public void Serialize(ref float value) { value = Pass(value); }
		/// <summary>
		/// maxDelta is ignored in this stub and the value always goes into the stream; in Unity a
		/// float that changed by no more than maxDelta is not sent.
		/// </summary>
		public void Serialize(ref float value, float maxDelta) { value = Pass(value); }
		public void Serialize(ref Vector3 value) { value = Pass(value); }
		public void Serialize(ref Quaternion value) { value = Pass(value); }

		T Pass<T>(T value)
		{
			if (m_Writing)
			{
				m_Values.Add(value);
				return value;
			}
			if (m_ReadIndex < m_Values.Count && m_Values[m_ReadIndex] is T)
				return (T)m_Values[m_ReadIndex++];
			return value;
		}
	}

	public sealed class HostData
	{
		public bool useNat { get; set; }
		public string gameType { get; set; } = "";
		public string gameName { get; set; } = "";
		public int connectedPlayers { get; set; }
		public int playerLimit { get; set; }
		public string[] ip { get; set; } = new string[0];
		public int port { get; set; }
		public bool passwordProtected { get; set; }
		public string comment { get; set; } = "";
		public string guid { get; set; } = "";
	}

	public sealed class Network
	{
		static NetworkPeerType s_PeerType = NetworkPeerType.Disconnected;
		static int s_ListenPort;
		static int s_NextViewId;
		static readonly HashSet<int> s_DisabledGroups = new HashSet<int>();
		static readonly List<KeyValuePair<string, object>> s_Pending = new List<KeyValuePair<string, object>>();
		static GameObject s_Pump;

		// Calls sent with a buffered mode, kept for peers that join later (none do here).
		internal static readonly List<NetworkView.BufferedCall> s_Buffered = new List<NetworkView.BufferedCall>();

		public static NetworkPeerType peerType { get { return s_PeerType; } }
		public static bool isServer { get { return s_PeerType == NetworkPeerType.Server; } }
		public static bool isClient { get { return s_PeerType == NetworkPeerType.Client; } }

		// The local peer is player 0.
		public static NetworkPlayer player { get { return new NetworkPlayer(0); } }

		// The other peers: there are none.
		public static NetworkPlayer[] connections { get { return new NetworkPlayer[0]; } }

		internal static int ListenPort { get { return s_PeerType == NetworkPeerType.Server ? s_ListenPort : 0; } }

		public static string incomingPassword { get; set; } = "";
		public static int maxConnections { get; set; }
		public static NetworkLogLevel logLevel { get; set; }
		public static float sendRate { get; set; } = 15f;
		public static bool isMessageQueueRunning { get; set; } = true;
		public static int minimumAllocatableViewIDs { get; set; } = 100;
		public static string natFacilitatorIP { get; set; } = "";
		public static int natFacilitatorPort { get; set; } = 50005;
		public static string proxyIP { get; set; } = "";
		public static int proxyPort { get; set; } = 10980;
		public static bool useProxy { get; set; }

		// Game time, as the network clock.
		public static double time { get { return Time.time; } }

		/// <summary>
		/// useNat is ignored and no socket is opened: the port is only kept so that
		/// NetworkPlayer.port can report it while this peer is a server.
		/// </summary>
		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			if (s_PeerType != NetworkPeerType.Disconnected)
			{
				Debug.LogError("Failed to initialize network interface. Is the listen port already in use?");
				return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			}
			s_PeerType = NetworkPeerType.Server;
			s_ListenPort = listenPort;
			maxConnections = connections;
			Post("OnServerInitialized", null);
			return NetworkConnectionError.NoError;
		}

		// No other peer exists: the attempt fails (logged, returned, and told to the scripts as OnFailedToConnect).
		public static NetworkConnectionError Connect(string IP, int remotePort) { return ConnectTo(IP + ":" + remotePort); }
		public static NetworkConnectionError Connect(string IP, int remotePort, string password) { return ConnectTo(IP + ":" + remotePort); }
		public static NetworkConnectionError Connect(HostData hostData) { return Connect(hostData, ""); }

		public static NetworkConnectionError Connect(HostData hostData, string password)
		{
			if (hostData == null)
			{
				Debug.LogError("Network.Connect: no host data");
				return NetworkConnectionError.EmptyConnectTarget;
			}
			string ip = hostData.ip != null && hostData.ip.Length > 0 ? hostData.ip[0] : hostData.guid;
			return ConnectTo(ip + ":" + hostData.port);
		}

		public static NetworkConnectionError Connect(string GUID) { return ConnectTo("guid " + GUID); }
		public static NetworkConnectionError Connect(string GUID, string password) { return ConnectTo("guid " + GUID); }

		static NetworkConnectionError ConnectTo(string target)
		{
			if (s_PeerType != NetworkPeerType.Disconnected)
			{
				Debug.LogError("Network.Connect: this peer is already running as " + s_PeerType);
				return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			}
			Debug.LogWarning("Network.Connect to " + target + " failed: there is no other peer (one local peer)");
			Post("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
			return NetworkConnectionError.ConnectionFailed;
		}

		public static void Disconnect() { Disconnect(200); }

		public static void Disconnect(int timeout)
		{
			if (s_PeerType == NetworkPeerType.Disconnected)
				return;
			s_PeerType = NetworkPeerType.Disconnected;
			s_ListenPort = 0;
			s_Buffered.Clear();
			Post("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
		}

		// There is nobody to close.
		public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification)
		{
			if (target == player)
				Debug.LogError("Network.CloseConnection: can't close the connection to this peer itself");
		}

		public static int GetAveragePing(NetworkPlayer player) { return player == Network.player ? 0 : -1; }

		public static ConnectionTesterStatus TestConnection() { return TestConnection(false); }

		// The connection tester is a remote service and nothing is reached from here.
		public static ConnectionTesterStatus TestConnection(bool forceTest) { return ConnectionTesterStatus.Error; }

		public static NetworkViewID AllocateViewID() { return new NetworkViewID(NewViewId()); }

		internal static int NewViewId() { return ++s_NextViewId; }

		// Instantiates locally; the clone's views get new IDs in the group, and its scripts get OnNetworkInstantiate.
		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
		{
			Object clone = Object.Instantiate(prefab, position, rotation);
			GameObject go = clone as GameObject;
			if (go == null && clone is Component)
				go = ((Component)clone).gameObject;
			if (go == null)
				return clone;
			NetworkView first = null;
			foreach (NetworkView view in go.GetComponentsInChildren<NetworkView>(true))
			{
				view.viewID = AllocateViewID();
				view.group = group;
				if (first == null)
					first = view;
			}
			NetworkMessageInfo info = new NetworkMessageInfo();
			info.m_Sender = player;
			info.m_TimeStamp = time;
			info.m_View = first;
			EngineLoop.SendMessageTo(go, "OnNetworkInstantiate", info);
			return clone;
		}

		public static void Destroy(NetworkViewID viewID)
		{
			NetworkView view = NetworkView.Find(viewID);
			if (view == null)
			{
				Debug.LogError("Couldn't destroy object because the associate network view was not found");
				return;
			}
			Object.Destroy(view.gameObject);
		}

		public static void Destroy(GameObject gameObject)
		{
			if (gameObject != null)
				Object.Destroy(gameObject);
		}

		/// <summary>
		/// The player argument is ignored, so every buffered call is dropped, unlike Unity, which
		/// removes only the calls that this player sent.
		/// </summary>
		public static void RemoveRPCs(NetworkPlayer playerToRemove) { s_Buffered.Clear(); }
		/// <summary>
		/// The player argument is ignored here too: the buffered calls of the group are dropped
		/// whoever sent them.
		/// </summary>
		public static void RemoveRPCs(NetworkPlayer playerToRemove, int group) { s_Buffered.RemoveAll(c => c.group == group); }
		public static void RemoveRPCs(NetworkViewID viewID) { s_Buffered.RemoveAll(c => c.viewID == viewID); }
		public static void RemoveRPCsInGroup(int group) { s_Buffered.RemoveAll(c => c.group == group); }

		public static void SetSendingEnabled(int group, bool enabled)
		{
			if (enabled)
				s_DisabledGroups.Remove(group);
			else
				s_DisabledGroups.Add(group);
		}

		internal static bool SendingEnabled(int group) { return !s_DisabledGroups.Contains(group); }

		internal static void Reset()
		{
			s_PeerType = NetworkPeerType.Disconnected;
			s_ListenPort = 0;
			s_DisabledGroups.Clear();
			s_Pending.Clear();
			s_Pump = null;
			s_Buffered.Clear();
			incomingPassword = "";
			maxConnections = 0;
			isMessageQueueRunning = true;
		}

		// ---- messages to the scripts ----

		// Network events arrive on a later frame, as in Unity; a short-lived pump object delivers them.
		internal static void Post(string message, object value)
		{
			s_Pending.Add(new KeyValuePair<string, object>(message, value));
			if (s_Pump == null)
			{
				s_Pump = new GameObject("Network message pump");
				Object.DontDestroyOnLoad(s_Pump);
				s_Pump.AddComponent<NetworkMessagePump>();
			}
		}

		internal static void DeliverPending()
		{
			KeyValuePair<string, object>[] batch = s_Pending.ToArray();
			s_Pending.Clear();
			if (s_Pump != null)
			{
				Object.Destroy(s_Pump);
				s_Pump = null;
			}
			foreach (KeyValuePair<string, object> m in batch)
				foreach (GameObject go in EngineLoop.SceneGameObjects())
					if (go.activeInHierarchy)
						EngineLoop.SendMessageTo(go, m.Key, m.Value);
		}
	}

	// Lives from a network event to the next frame's Update, which hands the events to the scripts.
	internal sealed class NetworkMessagePump : MonoBehaviour
	{
		void Update()
		{
			Network.DeliverPending();
		}
	}

	public sealed class MasterServer
	{
		public static string ipAddress { get; set; } = "127.0.0.1";
		public static int port { get; set; } = 23466;
		public static int updateRate { get; set; }

		// Nothing is contacted: a server's registration succeeds, any other peer is refused.
		public static void RegisterHost(string gameTypeName, string gameName) { RegisterHost(gameTypeName, gameName, ""); }

		public static void RegisterHost(string gameTypeName, string gameName, string comment)
		{
			if (!Network.isServer)
			{
				Debug.LogError("It's not possible to register a host until it is running as a server.");
				Network.Post("OnMasterServerEvent", MasterServerEvent.RegistrationFailedNoServer);
				return;
			}
			Network.Post("OnMasterServerEvent", MasterServerEvent.RegistrationSucceeded);
		}

		public static void UnregisterHost() { }

		public static void RequestHostList(string gameTypeName)
		{
			// No master server is contacted: HostListReceived is always posted for a later frame,
			// yet PollHostList still gives an empty list.
			Network.Post("OnMasterServerEvent", MasterServerEvent.HostListReceived);
		}

		// Hosts of other peers: there are none.
		public static HostData[] PollHostList() { return new HostData[0]; }

		public static void ClearHostList() { }
	}

	// ICMP ping: this machine (loopback) answers at once; no other address is ever contacted, so it never answers.
	public sealed class Ping
	{
		readonly string m_Ip;
		bool m_Destroyed;

		public Ping(string address)
		{
			m_Ip = address ?? "";
		}

		public string ip { get { return m_Ip; } }

		public bool isDone { get { return !m_Destroyed && IsLoopback(m_Ip); } }

		// Round trip in milliseconds; -1 until done.
		public int time { get { return isDone ? 0 : -1; } }

		public void DestroyPing() { m_Destroyed = true; }

		static bool IsLoopback(string address)
		{
			return address == "localhost" || address == "::1" || address.StartsWith("127.");
		}
	}
}
