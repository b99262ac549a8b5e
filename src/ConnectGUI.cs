/*
 * Drives a debug connection screen for the legacy Unity networking layer. While disconnected,
 * OnGUI offers hosting or searching either through the master server with NAT, or through LAN
 * broadcasts, and lists found hosts as join buttons; once connected it shows addresses, player
 * count and ping, plus disconnect and start controls. Start wires the LANBroadcastService
 * callbacks and points the master, facilitator and proxy servers at addresses from Global. Unity
 * network messages switch the shared playerCount and IsHostServer values between host and client
 * settings. The host pushes count updates, a version check and a character-data request to peers
 * as buffered RPCs, so players who join later also receive them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The attribute guarantees a NetworkView on this GameObject, which every networkView.RPC call
/// below relies on.
/// </summary>
[RequireComponent(typeof(NetworkView))]
public class ConnectGUI : MonoBehaviour
{
    // <summary>
    // 连接其他服务器用的ip
    // </summary>
    public string remoteIP = "127.0.0.1";
    // <summary>
    // 连接其他服务器用的port
    // </summary>
    public int remotePort = Global.GameListenPort;
    // <summary>
    // 本地监听端口
    // </summary>
    public int listenPort = Global.GameListenPort;
    // <summary>
    // 连接其他服务器用的GUID
    // </summary>
    public string remoteGUID = string.Empty;

    // <summary>
    // 显示当前连接状态
    // </summary>
    private string connectionInfo = string.Empty;
    // 当前服务器里人数
    public int playerCount;
    // <summary>
    // NAT测试用的时间
    // </summary>
    private float natCheckTimer;
    /// <summary>
    /// Seeds natCheckTimer in Start; Update counts that timer down by frame time.
    /// </summary>
    private float natCheckTime = 5.0f;
    // <summary>
    // 是否是服务器
    // </summary>
    public bool IsHostServer = false;

    /// <summary>
    /// Lets Update and network processing keep running while the window is unfocused.
    /// </summary>
    void Awake()
    {
        Application.runInBackground = true;
    }

    // <summary>
    // 局域网服务器用的列表
    // </summary>
    List<string> ServerList = null;
    // <summary>
    // 局域网服务器用的广播工具
    // </summary>
    LANBroadcastService m_lanBoroadcast = null;
    // <summary>
    // Nat系服务器用的检测工具
    // </summary>
    NetworkNatCheck m_natCheck = null;

    /// <summary>
    /// Expects a LANBroadcastService already on the same GameObject: GetComponent would return null
    /// otherwise, and subscribing its callbacks would throw. NetworkNatCheck, by contrast, is added
    /// here.
    /// </summary>
    void Start()
    {
        m_natCheck = gameObject.AddComponent<NetworkNatCheck>();
        m_lanBoroadcast = this.GetComponent<LANBroadcastService>();

        m_lanBoroadcast.delWhenServerFound += new LANBroadcastService.delJoinServer(OnFindServer);
        m_lanBoroadcast.delWhenServerMustStarted += new LANBroadcastService.delStartServer(OnStartServer);

        // Holds the IP strings of LAN hosts found by OnFindServer; OnGUI draws one join button per
        // entry.
        ServerList = new List<string>();

        //暂时使用现行方式
        MasterServer.ipAddress = Global.MasterServerIp;
        MasterServer.port = Global.MasterServerPort;
        Network.natFacilitatorIP = Global.FacilitatorServerIp;
        Network.natFacilitatorPort = Global.FacilitatorServerPort;
        Network.proxyIP = Global.ProxyServerIp;
        Network.proxyPort = Global.ProxyServerPort;

        // Starts as a non-host with a count of 1.
        ClearNetWorkParam();

        natCheckTimer = natCheckTime;

        Network.logLevel = NetworkLogLevel.Full;
    }

    /// <summary>
    /// These version-error fields are static, so they are shared by every instance;
    /// NetWorkCheckGameVersion sets them and Update clears the flag after showInfoTime seconds.
    /// </summary>
    static string hostServerVersion = string.Empty;
    static float showInfoTime = 10.0f;
    static bool needShowVersionError = false;
    static float showInfoTimer = 0.0f;
    void Update()
    {
        // With showInfoTime at 10, the mismatch box stays for about ten seconds of frame time,
        // then OnGUI stops drawing it.
        if (needShowVersionError)
        {
            showInfoTimer -= Time.deltaTime;
            if (showInfoTimer < 0.0f)
            {
                needShowVersionError = false;
            }
        }

        natCheckTimer -= Time.deltaTime;
    }

    // NAT及Facilitator服务器测试GUI
    void OnGUI()
    {
        // OnGUI can run more than once per frame, and button presses act within the same call. Row
        // n of the layout sits at y = 50 + 55·n.
        int locationX = 10;
        int locationY = 50;
        int btnWidth = 150;
        int btnHeigth = 55;

        GUI.Label(new Rect(0, 0, Screen.width, btnHeigth), "connectionTestResult:" + m_natCheck.connectionTestResult + "::" + m_natCheck.testMessage);
        GUI.Label(new Rect(0, 20, btnWidth * 3, btnHeigth), "UseNat:" + m_natCheck.useNat);

        // The disconnected branch offers hosting and searching; the else branch is the in-session
        // view.
        if (Network.peerType == NetworkPeerType.Disconnected)
        {
            // True as the third argument enables NAT punch-through. The host is registered under a
            // game type that includes Global.VERSION, so only clients with the same version string
            // see it in their host list.
            if (GUI.Button(new Rect(locationX, locationY + btnHeigth, btnWidth, btnHeigth), "WifiStartServer"))
            {
                //主机开始 同时初始化端口
                Network.InitializeServer(Global.MAX_NETWORK_PLAYER_NUM, listenPort, true);
                MasterServer.RegisterHost("FinalFury" + Global.VERSION, "room");
            }

            if (GUI.Button(new Rect(locationX, locationY + (btnHeigth * 2), btnWidth, btnHeigth), "WifiSearch"))
            {
                // Clearing first drops stale results. The request is answered asynchronously, and
                // PollHostList below picks up the results on later OnGUI calls.
                MasterServer.ClearHostList();
                MasterServer.RequestHostList("FinalFury" + Global.VERSION);
            }

            // LAN host without NAT: any running LAN search or announce is stopped before
            // announcing starts.
            if (GUI.Button(new Rect(locationX, locationY + (btnHeigth * 4), btnWidth, btnHeigth), "LocalStartServer"))
            {
                //主机开始 同时初始化端口
                Network.InitializeServer(Global.MAX_NETWORK_PLAYER_NUM, listenPort, false);
                m_lanBoroadcast.StopAllLANFunction();
                m_lanBoroadcast.StartAnnounceBroadCasting();
            }

            if (GUI.Button(new Rect(locationX, locationY + (btnHeigth * 5), btnWidth, btnHeigth), "LocalSearch"))
            {
                // Found servers are cleared so the list rebuilds from fresh broadcast replies.
                ServerList.Clear();
                m_lanBoroadcast.StopAllLANFunction();
                m_lanBoroadcast.StartSearchBroadCasting();
            }

            if (needShowVersionError)
            {
                GUI.Box(new Rect(locationX, locationY + (btnHeigth * 6), btnWidth, btnHeigth), "Version Error :  Server Version:" + hostServerVersion + "  local Version :" + Global.VERSION);
            }

            for (int i = 0; i < ServerList.Count; ++i)
            {
                // LAN server buttons share row 5 with LocalSearch, one column to the right per
                // entry: the first found server is drawn at x = 10 + 150 = 160.
                if (GUI.Button(new Rect(locationX + (btnWidth * (i + 1)), locationY + (btnHeigth * 5), btnWidth, btnHeigth), ServerList[i]))
                {
                    m_lanBoroadcast.StopAllLANFunction();

                    // Joins by IP with remotePort, since the broadcast supplies only the address.
                    Network.Connect(ServerList[i], remotePort);
                }
            }

            // Each master-server host gets row i starting from row 0, with its text in column 1
            // and its Connect button in column 3.
            HostData[] temp = MasterServer.PollHostList();
            for (int i = 0; i < temp.Length; i++)
            {
                HostData hostInfo = temp[i];

                string strTemp = hostInfo.gameName + " " + hostInfo.connectedPlayers + " / " + hostInfo.playerLimit;
                string strIP = "[";
                // A host can report several IP addresses; all of them are listed with the shared
                // port.
                foreach (string ip in hostInfo.ip)
                {
                    strIP += ip + ":" + hostInfo.port + " ";
                }
                strIP += "]";

                GUI.Label(new Rect(locationX + btnWidth, locationY + (btnHeigth * i), btnWidth * 5, btnHeigth), strTemp + strIP + strIP + hostInfo.comment);

                if (GUI.Button(new Rect(locationX + (btnWidth * 3), locationY + (btnHeigth * i), btnWidth, btnHeigth), "Connect"))
                {
                    if (strTemp == "Proxy")
                    {
                        Network.useProxy = true;
                    }
                    // Connecting with HostData rather than an IP lets the networking layer choose
                    // among the host's addresses.
                    Network.Connect(hostInfo);
                }
            }
        }
        else
        {
            string ping = "null";
            // Shows the ping to the first connection that is not the local player. On a client
            // that connection is the server; on a host it is just one of the clients.
            for (int i = 0; i < Network.connections.Length; ++i)
            {
                if (Network.player != Network.connections[i])
                {
                    ping = Network.GetAveragePing(Network.connections[i]).ToString();
                    break;
                }
            }

            GUI.Label(new Rect(locationX, locationY + btnHeigth, btnWidth * 3, btnHeigth), "Local IP/port: " + Network.player.ipAddress + "/" + Network.player.port);
            GUI.Label(new Rect(locationX, locationY + (btnHeigth * 2), btnWidth * 3, btnHeigth), " - External IP/port: " + Network.player.externalIP + "/" + Network.player.externalPort);
            GUI.Label(new Rect(locationX, locationY + (btnHeigth * 3), btnWidth * 3, btnHeigth), "PlayerCount: " + playerCount);
            GUI.Label(new Rect(locationX, locationY + (btnHeigth * 4), btnWidth * 3, btnHeigth), "Ping: " + ping);

            if (GUI.Button(new Rect(locationX, locationY + (btnHeigth * 5), btnWidth, btnHeigth), "Disconnect"))
            {
                ServerList.Clear();
                MasterServer.ClearHostList();
                // Waits up to 200 ms for the disconnect to go out, and a host also removes its
                // master-server registration.
                Network.Disconnect(200);
                if (IsHostServer)
                {
                    MasterServer.UnregisterHost();
                }
            }

            if (IsHostServer)
            {
                // The host may start once playerCount is at least 1.
                if (playerCount >= 1 && IsHostServer && GUI.Button(new Rect(locationX + btnWidth, locationY + (btnHeigth * 5), btnWidth, btnHeigth), "Start Game"))
                {
                    NetworkLevelLoad curInst = (NetworkLevelLoad)FindObjectOfType(typeof(NetworkLevelLoad));

                    //开局 本段网络就不让别人连接了
                    m_lanBoroadcast.StopAllLANFunction();
                    MasterServer.UnregisterHost();
                    // Unlike Disconnect, this step leaves the current players connected.
                    Network.maxConnections = -1;

                    // The level loader may be absent; in that case the lobby still closes to new
                    // players, but no level load starts.
                    if (curInst)
                    {
                        curInst.OnStartLoadNetWorkGame();
                    }
                }
            }
            else
            {
                // Clients see a button-styled label only, and its press result is ignored.
                GUI.Button(new Rect(locationX + btnWidth, locationY + (btnHeigth * 5), btnWidth, btnHeigth), "Waiting Start Game");
            }
        }

    }



    /// <summary>
    /// Unity calls this on the host after InitializeServer succeeds, which marks this instance as
    /// host with a count of 1.
    /// </summary>
    void OnServerInitialized()
    {
        InitServerWorkParam();
    }

    /// <summary>
    /// Runs on the host. The log shows the count before the increment. Both RPCs are buffered, so
    /// later joiners also receive them in order.
    /// </summary>
    void OnPlayerConnected(NetworkPlayer player)
    {
        Debug.Log("Player " + playerCount + " connected from " + player.ipAddress + ":" + player.port);

        // The count is incremented and broadcast before the version check is sent.
        AddPlayerCount();

        //让房间里的玩家升级状态和Host统一
        networkView.RPC("NetWorkCheckGameVersion", RPCMode.OthersBuffered, Global.VERSION);
        // AllBuffered makes every peer, the host included, answer with its own character data.
        networkView.RPC("SendNetWorkCharacterDataToAll", RPCMode.AllBuffered);
    }

    void OnPlayerDisconnected(NetworkPlayer player)
    {
        Debug.Log("Clean up after player " + player);

        SubPlayerCount();
    }

    /// <summary>
    /// Runs on a client when its link to the server ends, including after a version mismatch. The
    /// level loader is told first, then local state returns to non-host defaults.
    /// </summary>
    void OnDisconnectedFromServer()
    {
        NetworkLevelLoad curInst = (NetworkLevelLoad)FindObjectOfType(typeof(NetworkLevelLoad));
        if (curInst)
        {
            curInst.OnDisconnectedFromServer();
        }

        Debug.Log("OnDisconnectedFromServer");
        ClearNetWorkParam();
    }

    void OnFindServer(LANBroadcastService.ReceivedMessage message)
    {
        Debug.Log("OnFindServer:" + message.strIP);
        // Repeated replies from the same host are ignored, so each IP gets only one button.
        if (!ServerList.Contains(message.strIP))
        {
            ServerList.Add(message.strIP);
        }
    }

    void OnStartServer()
    {
        Debug.Log("OnStartServer:");
    }


    /// <summary>
    /// Client side: resets to count 1 and non-host; the host's buffered NetWorkUpdatePlayInfo
    /// carries the real count.
    /// </summary>
    void OnConnectedToServer()
    {
        Debug.Log("OnConnectedToServer");

        ClearNetWorkParam();
    }

    void ClearNetWorkParam()
    {
        playerCount = 1;
        IsHostServer = false;
    }

    void InitServerWorkParam()
    {
        playerCount = 1;
        IsHostServer = true;
    }

    void AddPlayerCount()
    {
        playerCount += 1;
        // OthersBuffered is used because the host already holds the new value. Each call adds
        // another buffered update, and later joiners replay them in order, ending on the latest
        // count.
        networkView.RPC("NetWorkUpdatePlayInfo", RPCMode.OthersBuffered, playerCount);
    }

    void SubPlayerCount()
    {
        // Mirrors AddPlayerCount for a departing player.
        playerCount -= 1;
        networkView.RPC("NetWorkUpdatePlayInfo", RPCMode.OthersBuffered, playerCount);
    }

    [RPC]
    void SendNetWorkCharacterDataToAll()
    {
        // Each peer answers with its own IP and its current weapon and armor. A slot with nothing
        // equipped falls back to the first entry of DataCache's table for the selected character
        // type. Peers without CurrentPlayerInfo send nothing.
        if (DataCache.CurrentPlayerInfo != null)
        {
            //头装备
            string SelectStringHat = DataCache.CurrentPlayerInfo.GetCurrentArmor(UICharacterSelect.SelectCharacterType, Armor.Category.Hat);
            if (SelectStringHat == null)
            {
                SelectStringHat = DataCache.m_stringArmor[(int)UICharacterSelect.SelectCharacterType, (int)Armor.Category.Hat][0];
            }

            //身体装备
            string SelectStringUpper = DataCache.CurrentPlayerInfo.GetCurrentArmor(UICharacterSelect.SelectCharacterType, Armor.Category.Upper);
            if (SelectStringUpper == null)
            {
                SelectStringUpper = DataCache.m_stringArmor[(int)UICharacterSelect.SelectCharacterType, (int)Armor.Category.Upper][0];
            }

            //足装备
            string SelectStringPants = DataCache.CurrentPlayerInfo.GetCurrentArmor(UICharacterSelect.SelectCharacterType, Armor.Category.Pants);
            if (SelectStringPants == null)
            {
                SelectStringPants = DataCache.m_stringArmor[(int)UICharacterSelect.SelectCharacterType, (int)Armor.Category.Pants][0];
            }


            //当前武器
            string SelectStringWeapon = DataCache.CurrentPlayerInfo.GetCurrentWeapon(UICharacterSelect.SelectCharacterType);
            if (SelectStringWeapon == null)
            {
                SelectStringWeapon = DataCache.m_stringWeapon[(int)UICharacterSelect.SelectCharacterType][0];
            }

            // The reply is keyed by the sender's own IP address and buffered for all peers,
            // including those that join later.
            networkView.RPC("ReceiveNetWorkCharacterInitData", RPCMode.AllBuffered, Network.player.ipAddress, SelectStringWeapon, SelectStringHat, SelectStringUpper, SelectStringPants);
        }
    }

    [RPC]
    void NetWorkUpdatePlayInfo(int playerNum)
    {
        // Overwrites the local count with the host's value.
        playerCount = playerNum;
    }

    [RPC]
    void NetWorkCheckGameVersion(string GameVersion)
    {
        // Compares the host's version with the local one. On a mismatch the client disconnects and
        // records the host version for the error box.
        if (GameVersion != Global.VERSION)
        {
            Network.Disconnect(200);
            needShowVersionError = true;
            hostServerVersion = GameVersion;
            showInfoTimer = showInfoTime;
        }
    }

    [RPC]
    void ReceiveNetWorkCharacterInitData(string playerID, string weapon, string hat, string upper, string pants)
    {
        // The data is dropped when no NetworkLevelLoad is active.
        if (NetworkLevelLoad.ACTIVE)
        {
            NetworkLevelLoad.ACTIVE.ProcessNetWorkCharacterInitData(playerID, weapon, hat, upper, pants);
            Debug.Log("playerID:" + playerID + "weapon:" + weapon + "hat:" + hat + "upper:" + upper + "pants:" + pants);
        }
    }
}
