// Stand-in for the LAN discovery script LANBroadcastService (game-modified community script): announces and finds game hosts by UDP on the loopback address 127.0.0.1 only, polled from Update.
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

public class LANBroadcastService : MonoBehaviour
{
	// One host heard while searching.
	public struct ReceivedMessage
	{
		public string strIP;
		public string hostName;
		public int diffcult;		// difficulty, or the mission index in mission games
		public string password;
	}

	public delegate void delJoinServer(ReceivedMessage message);
	public delegate void delStartServer();

	// Called for every announcement heard while searching (the same host again each interval).
	public delJoinServer delWhenServerFound;
	// Called once when a search has heard no host for searchTimeout seconds.
	public delStartServer delWhenServerMustStarted;

	// UDP port of the announcements; mission games use port + 1 + mission index.
	public static int port = 47770;

	public float announceInterval = 1f;
	public float searchTimeout = 5f;

	private const string MessageTag = "LANSERVER";
	private static readonly IPAddress Loopback = IPAddress.Loopback;

	private enum State { NotActive, Searching, Announcing }
	private State m_state = State.NotActive;

	private bool m_missionPortOffset = false;
	private int m_missionIndex = 0;

	private UdpClient m_socket;
	private float m_timer;
	private bool m_foundAny;
	private bool m_mustStartSent;

	private int CurrentPort()
	{
		return m_missionPortOffset ? port + 1 + m_missionIndex : port;
	}

	public void EnableMissionPortOffset(int missionIndex)
	{
		m_missionPortOffset = true;
		m_missionIndex = missionIndex;
	}

	public void DisableMissionPortOffset()
	{
		m_missionPortOffset = false;
		m_missionIndex = 0;
	}

	public void StartAnnounceBroadCasting()
	{
		StopAllLANFunction();
		m_socket = new UdpClient(new IPEndPoint(Loopback, 0));
		m_state = State.Announcing;
		m_timer = 0f;
		SendAnnouncement();
	}

	public void StartSearchBroadCasting()
	{
		StopAllLANFunction();
		try
		{
			UdpClient socket = new UdpClient();
			socket.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			socket.Client.Bind(new IPEndPoint(Loopback, CurrentPort()));
			m_socket = socket;
		}
		catch (SocketException e)
		{
			Debug.LogWarning("LANBroadcastService: cannot listen on 127.0.0.1:" + CurrentPort() + ": " + e.Message);
			return;
		}
		m_state = State.Searching;
		m_timer = 0f;
		m_foundAny = false;
		m_mustStartSent = false;
	}

	public void StopAllLANFunction()
	{
		m_state = State.NotActive;
		if (m_socket != null)
		{
			m_socket.Close();
			m_socket = null;
		}
	}

	void Update()
	{
		if (m_state == State.Announcing)
		{
			m_timer += Time.deltaTime;
			if (m_timer >= announceInterval)
			{
				m_timer = 0f;
				SendAnnouncement();
			}
		}
		else if (m_state == State.Searching)
		{
			ReceiveAnnouncements();
			// A callback may have stopped the search.
			if (m_state != State.Searching)
			{
				return;
			}
			m_timer += Time.deltaTime;
			if (!m_foundAny && !m_mustStartSent && m_timer >= searchTimeout)
			{
				m_mustStartSent = true;
				if (delWhenServerMustStarted != null)
				{
					delWhenServerMustStarted();
				}
			}
		}
	}

	void OnDestroy()
	{
		StopAllLANFunction();
	}

	// The announcement names the host player, the room's difficulty (or mission index) and the
	// password the host's server expects.
	private void SendAnnouncement()
	{
		string hostName = DataCache.CurrentPlayerInfo != null ? DataCache.CurrentPlayerInfo.GetPlayerName() : string.Empty;
		int diffcult = m_missionPortOffset ? m_missionIndex : UIShop.MultiDiffLeve;
		string password = Network.incomingPassword ?? string.Empty;
		string text = MessageTag + "\n" + (hostName ?? string.Empty) + "\n" + diffcult.ToString(CultureInfo.InvariantCulture) + "\n" + password;
		byte[] data = Encoding.UTF8.GetBytes(text);
		try
		{
			m_socket.Send(data, data.Length, new IPEndPoint(Loopback, CurrentPort()));
		}
		catch (SocketException e)
		{
			Debug.LogWarning("LANBroadcastService: announce failed: " + e.Message);
		}
	}

	private void ReceiveAnnouncements()
	{
		while (m_socket != null && m_socket.Available > 0)
		{
			IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
			byte[] data;
			try
			{
				data = m_socket.Receive(ref from);
			}
			catch (SocketException)
			{
				return;
			}
			string[] parts = Encoding.UTF8.GetString(data).Split('\n');
			int diffcult;
			if (parts.Length != 4 || parts[0] != MessageTag || !int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out diffcult))
			{
				continue;
			}
			ReceivedMessage message = new ReceivedMessage();
			message.strIP = from.Address.ToString();
			message.hostName = parts[1];
			message.diffcult = diffcult;
			message.password = parts[3];
			m_foundAny = true;
			if (delWhenServerFound != null)
			{
				delWhenServerFound(message);
			}
			if (m_state != State.Searching)
			{
				return;
			}
		}
	}
}
