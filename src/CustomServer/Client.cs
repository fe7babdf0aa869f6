/*
 * Bridges the game's pipe-separated string commands and Photon PUN. Outgoing commands enter
 * through RaiseEvent(string) and are parsed into a byte-keyed Hashtable. Matchmaking, room
 * creation, ping and rejoin bookkeeping are handled here; every other command is forwarded to the
 * room as a DATA event. Incoming PUN callbacks, raised events, operation responses and error
 * responses become PhotonDataStructure values that reach subscribers through OnDataReceived, while
 * connection state is mirrored into Status and MainSettings.MPState. Start must run before any
 * command, because it subscribes the handlers and builds the lobby, room and event options the
 * other methods share.
 */
using ru.galnenex.utils;
using System;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;
using ru.galnenex.narde;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace CustomServer
{
    public class Client : Photon.PunBehaviour
    {
        /// <summary>
        /// Raised by the Status setter with an object array holding the new status and the current
        /// serverName.
        /// </summary>
        public event NardiController.DChanged OnConnectStatusChanged;
        /// <summary>
        /// Raised with a one-element array holding the local player's new "balance" property value.
        /// </summary>
        public event NardiController.DChanged OnBalanceChanged;
        /// <summary>
        /// Single outlet for every decoded server, peer or local answer; all handlers below report
        /// through it.
        /// </summary>
        public event OnDataReceived OnDataReceived;

        private string status = string.Empty;
        /// <summary>
        /// The setter invokes OnConnectStatusChanged on every assignment, even when the value does
        /// not change; serverName is null until Connect(host, name) has run.
        /// </summary>
        public string Status
        {
            get { return status; }
            set
            {
                status = value;
                OnConnectStatusChanged(new object[] { value, serverName });
            }
        }

        private string[] connectParams = new string[2] { "192.168.88.39:4530", "Master" };

        private string id = string.Empty;

        /// <summary>
        /// Set by JOIN_GAME_LOCATION and cleared by a JoinGame response or a GameIdNotExists
        /// failure; while set, a successful Authenticate response calls JoinRoom instead of
        /// reporting Connected.
        /// </summary>
        private bool isJoining;

        private bool isCreate;

        /// <summary>
        /// Reset to false at the start of every RaiseEvent(string) call; while true, disconnects
        /// are not sent to analytics.
        /// </summary>
        private bool switchServer;

        /// <summary>
        /// Remembered room for rejoining: set by JOIN_GAME_LOCATION, cleared by LeaveRoom,
        /// CREATE_GAME and error 32748, and used by OnJoinedLobby when non-empty.
        /// </summary>
        private string roomId = string.Empty;


        private string serverName;

        /// <summary>
        /// Either 0 or 1: written by CREATE_GAME and stored in room property C1 by JOIN_GAME. The
        /// random-join filter C1 = 0 therefore excludes rooms created with 1.
        /// </summary>
        private int playWithFriends;

        /// <summary>
        /// True only between a random join started by CREATE_GAME and its success or failure
        /// callback, so FRIEND_GAME answers are sent only for those joins.
        /// </summary>
        private bool joinrandom;

        /// <summary>
        /// While true, OnJoinedLobby skips the automatic rejoin of roomId; OnJoinedRoom clears it.
        /// </summary>
        private bool customJoin1stTime;

        /// <summary>
        /// Reused by OpCustom and cleared at the start of each call.
        /// </summary>
        private Dictionary<byte, object> opParameters;

        NetworkingPeer peer;

        TypedLobby lobby;

        RoomOptions room;

        RaiseEventOptions eventOptions;

        RaiseEventOptions eventOptionsDirect;

        /// <summary>
        /// Shared empty payload for RaiseEvent(byte).
        /// </summary>
        Hashtable emptyHT;

        /// <summary>
        /// Zero-based player index from JOIN_GAME_LOCATION; JoinRoom sends it plus one.
        /// </summary>
        int humanMultiplayerIndex = -1;

        long[] deltaTimes = new long[3] { 0, 0, 0 };

        /// <summary>
        /// Copy of the last CREATE_GAME parameter table. JOIN_GAME reads max players from data
        /// index 2 and the bet from index 3, so it expects a CREATE_GAME first.
        /// </summary>
        Hashtable createParams;

        /// <summary>
        /// The id kept here is later sent as the authorization key by Authorization.
        /// </summary>
        public Client(string id)
        {
            this.id = id;

            peer = PhotonNetwork.networkingPeer;
            peer.DebugOut = DebugLevel.ALL;
        }

        /// <summary>
        /// Subscribes the handlers to the PhotonNetwork static events, then builds the shared
        /// options. The SQL lobby type is what allows JoinRandomRoom in CREATE_GAME to filter on
        /// the lobby-visible properties C0 and C1.
        /// </summary>
        void Start()
        {
            PhotonNetwork.OnEvent += OnEvent;
            PhotonNetwork.OnResponse += OnOperationResponse;
            PhotonNetwork.OnEventCall += OnEventHandler;
            PhotonNetwork.OnError += OnErrorResponse;
            PhotonNetwork.OnPlayerStatusChanged += OnPlayerStatusChanged;
            PhotonNetwork.OnSliceIndexChanged += OnSliceIndexChanged;

            peer = PhotonNetwork.networkingPeer;
            peer.DebugOut = DebugLevel.ALL;

            lobby = new TypedLobby("nardi", LobbyType.SqlLobby);
            // C0 carries the bet and C1 the friends flag; both start at 0 and are listed for the
            // lobby so matchmaking can filter on them.
            room = new RoomOptions()
            {
                CustomRoomProperties = new Hashtable()
                {
                    { "logicName", lobby.Name },
                    { "C0", 0 },
                    { "C1", 0 },

                },
                CustomRoomPropertiesForLobby = new string[2] { "C0", "C1" },
            };
            // Events raised with these options are encrypted and added to the room cache, so
            // players who join later also receive them.
            eventOptions = new RaiseEventOptions()
            {
                TargetActors = new int[1],
                Encrypt = true,
                CachingOption = EventCaching.AddToRoomCache
            };

            eventOptionsDirect = new RaiseEventOptions()
            {
                TargetActors = new int[0],
                Encrypt = true,
                CachingOption = EventCaching.AddToRoomCache
            };
            emptyHT = new Hashtable();



            opParameters = new Dictionary<byte, object>();
        }

        /// <summary>
        /// Only resets the join and create flags; it makes no network call.
        /// </summary>
        public void Connect()
        {
            isCreate = false;
            isJoining = false;
        }

        /// <summary>
        /// The master name clears the join and create flags and connects to the master server with
        /// the host, port and name from MainSettings. Any other name copies the current server
        /// address into GameServerAddress and calls ReconnectAndRejoin. MPState becomes Connecting
        /// in both cases.
        /// </summary>
        public void Connect(string host, string name)
        {
            serverName = name;
            if (name == MainSettings.MASTER)
            {
                isCreate = false;
                isJoining = false;
            }

            string[] hostArr = host.Split(':');

            // Set before connecting so the UUID goes out with authentication.
            PhotonNetwork.AuthValues = new AuthenticationValues(AfApi.UUID);

            if (name.Equals(MainSettings.MASTER))
            {
                PhotonNetwork.ConnectToMaster(MainSettings.HOST, MainSettings.PVP_PORT,
                    MainSettings.MASTER, "42");
            }
            else
            {
                PhotonNetwork.networkingPeer.GameServerAddress = PhotonNetwork.networkingPeer.ServerAddress;
                PhotonNetwork.ReconnectAndRejoin();
            }

            MainSettings.MPState = State.Connecting;
        }

        /// <summary>
        /// With custom set to true, OnJoinedLobby will not rejoin the stored roomId until
        /// OnJoinedRoom clears the flag.
        /// </summary>
        public void ConnectRoom(string room, bool custom = false)
        {
            Debug.Log("PhotonNetwork.JoinRoom: " + room);
            customJoin1stTime = custom;
            PhotonNetwork.JoinRoom(room);
        }

        /// <summary>
        /// Both players can name the same id, and JoinOrCreateRoom puts them in one two-player
        /// room. C0 and C1 are reset to 0 on the shared RoomOptions, which JOIN_GAME later
        /// overwrites again.
        /// </summary>
        public void ConnectTournamentRoom(string roomId)
        {
            Debug.Log("PhotonNetwork.JoinOrCreateRoom: " + roomId);
            customJoin1stTime = true;
            room.MaxPlayers = 2;
            room.CustomRoomProperties["C0"] = 0;
            room.CustomRoomProperties["C1"] = 0;
            PhotonNetwork.JoinOrCreateRoom(roomId, room, lobby);
        }


        public override void OnConnectedToPhoton()
        {
            Debug.Log("OnConnectedToPhoton");
        }

        /// <summary>
        /// Joining the typed lobby continues the sequence in OnJoinedLobby.
        /// </summary>
        public override void OnConnectedToMaster()
        {
            Debug.Log("OnConnectedToMaster");

            PhotonNetwork.JoinLobby(lobby);
        }

        /// <summary>
        /// Reports Connected first. It then rejoins the remembered room with the current
        /// SliceIndex, but only if roomId is set and no explicit join is pending.
        /// </summary>
        public override void OnJoinedLobby()
        {
            Debug.Log("OnJoinedLobby");
            Status = "Connected";

            if (!string.IsNullOrEmpty(roomId) && !customJoin1stTime)
            {
                Debug.Log("PhotonNetwork.ReJoinRoom: " + roomId);
                PhotonNetwork.ReJoinRoom(roomId, StaticHelpers.SliceIndex);
            }
        }


        /// <summary>
        /// B2PLAY with payload "0" is the same answer the CreateGame operation response sends;
        /// joins and a successful ping send "1".
        /// </summary>
        public override void OnCreatedRoom()
        {
            Debug.Log("OnCreatedRoom");
            joinrandom = false;
            if (!StaticHelpers.NetworkIsConnected)
            {
                Status = "Connected";
            }
            MainSettings.MPState = State.Connected;
            OnDataReceived(new PhotonDataStructure((short)TypeAnswer.B2PLAY, "1", new string[] { "0" }));
        }

        /// <summary>
        /// A failed random join from CREATE_GAME is reported as FRIEND_GAME with last payload "0";
        /// other failures are only logged.
        /// </summary>
        public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
        {
            Debug.LogError(U.ToString(codeAndMsg));
            if (joinrandom)
            {
                joinrandom = false;
                OnDataReceived(new PhotonDataStructure((short)TypeAnswer.FRIEND_GAME, "1", new string[] { string.Empty, string.Empty, string.Empty, "0" }));
            }
        }

        /// <summary>
        /// Reacts only to the local player's "balance" key; the value is cast to int, so it must
        /// arrive as an int.
        /// </summary>
        public override void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
        {
            PhotonPlayer player = playerAndUpdatedProps[0] as PhotonPlayer;
            Hashtable props = playerAndUpdatedProps[1] as Hashtable;

            if (PhotonNetwork.player.Equals(player) && props.ContainsKey("balance"))
            {
                Debug.LogError("Player Property Changed: " + props.ToStringFull());
                OnBalanceChanged(new object[] { (int)props["balance"] });
            }
        }

        /// <summary>
        /// A successful random join is reported as FRIEND_GAME with last payload "1". The game
        /// server address, room name and MultiplayerID are then recorded. MultiplayerID is the
        /// actor ID minus one, so actor 1 becomes index 0 and actor 2 becomes index 1.
        /// </summary>
        public override void OnJoinedRoom()
        {
            if (joinrandom)
            {
                joinrandom = false;
                OnDataReceived(new PhotonDataStructure((short)TypeAnswer.FRIEND_GAME, "1", new string[] { string.Empty, string.Empty, string.Empty, "1" }));
            }

            MainSettings.GameServer = PhotonNetwork.networkingPeer.GameServerAddress;
            Debug.LogError(MainSettings.GameServer);

            customJoin1stTime = false;

            Nardi.Instance.RoomUUID = PhotonNetwork.room.name;
            Debug.LogError("PhotonNetwork.player.ID: " + PhotonNetwork.player.ID);
            Nardi.Instance.MultiplayerID = PhotonNetwork.player.ID - 1;
            OnDataReceived(new PhotonDataStructure((short)TypeAnswer.B2PLAY, "1"));

            Debug.LogError("StaticHelpers.NetworkIsConnected: " + StaticHelpers.NetworkIsConnected);
            if (!StaticHelpers.NetworkIsConnected)
            {
                Debug.Log("OnJoinedRoom");
                Status = "Connected";
            }
        }

        public override void OnLobbyStatisticsUpdate()
        {
        }

        public override void OnReceivedRoomListUpdate()
        {
        }

        /// <summary>
        /// Analytics records the disconnect only while NetworkIsConnected is true and no server
        /// switch is flagged; status and MPState are updated either way.
        /// </summary>
        public override void OnDisconnectedFromPhoton()
        {
            Debug.LogError("DISCONNECT");
            if (StaticHelpers.NetworkIsConnected && !switchServer)
            {
                MainSettings.GA.LogEvent(new EventHitBuilder()
                    .SetEventCategory("Disconnect"));
            }
            Status = "Disconnected";
            MainSettings.MPState = State.Disconnected;
        }

        public override void OnConnectionFail(DisconnectCause cause)
        {
            Debug.LogError("OnConnectionFail");
            Debug.LogError(cause.ToString());
        }

        public override void OnFailedToConnectToPhoton(DisconnectCause cause)
        {
            Debug.LogError("OnFailedToConnectToPhoton");
            Debug.LogError(cause.ToString());
        }

        /// <summary>
        /// The payload holds the local index and then the leaving player's index, both zero-based.
        /// </summary>
        public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
        {
            Debug.LogError("OnPhotonPlayerDisconnected: " + otherPlayer);
            OnDataReceived(new PhotonDataStructure((short)TypeAnswer.OPPONENT_DISCONNECT, "1", new string[] { Nardi.Instance.MultiplayerID.ToString(), (otherPlayer.ID - 1).ToString() }));
        }

        /// <summary>
        /// A joining peer is reported through OnPlayerStatusChanged as CONNECT_DISCONNECT with
        /// result "1".
        /// </summary>
        public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
        {
            Debug.LogError("OnPhotonPlayerConnected: " + newPlayer.ToStringFull());
            OnPlayerStatusChanged(newPlayer.ID, true);
        }

        public void Disconnect()
        {
            PhotonNetwork.Disconnect();
        }

        public void StopPhotonThread()
        {
        }

        public void Service()
        {
        }

        /// <summary>
        /// roomId and SliceIndex are cleared first so a later lobby join does not rejoin this room.
        /// CLIENT_LEAVE_ROOM is raised before LeaveRoom, while the client is still in the room to
        /// send it.
        /// </summary>
        public void LeaveRoom()
        {
            roomId = string.Empty;
            StaticHelpers.SliceIndex = 0;
            RaiseEvent((byte)TypeQuery.CLIENT_LEAVE_ROOM);
            PhotonNetwork.LeaveRoom();
        }

        /// <summary>
        /// Every event goes out reliable and uses the shared encrypted, room-cached options.
        /// </summary>
        public void RaiseEvent(byte code, Hashtable content)
        {
            PhotonNetwork.RaiseEvent(code, content, true, eventOptions);
        }

        public void RaiseEvent(byte code)
        {
            RaiseEvent(code, emptyHT);
        }

        /// <summary>
        /// The input has the form "cmd|a|b|...". For example, "5|x|y" becomes CMD byte 5 with DATA
        /// {0:"x", 1:"y"}. Command string "112" is not logged. The listed commands are handled
        /// locally; every other command is forwarded as a DATA event.
        /// </summary>
        public void RaiseEvent(string args)
        {
            if (!args.Equals("112"))
            {
                Debug.LogError("[" + DateTime.Now.TimeOfDay.ToString() + "]: >>> " + args);
            }

            List<string> splitArgs = GetSplitArgs(args);
            Hashtable param = new Hashtable();

            param = GetCustomParamsHT(splitArgs);

            switchServer = false;

            // subParams holds the data items keyed from 0.
            var subParams = ExtClass.GetValue<Hashtable>(param, (byte)TypeQuery_X.DATA);
            switch ((TypeQuery)ExtClass.GetValue<byte>(param, (byte)TypeQuery_X.CMD))
            {
                case TypeQuery.CREATE_GAME:
                    createParams = new Hashtable();
                    foreach (DictionaryEntry de in param)
                    {
                        createParams.Add(de.Key, de.Value);
                    }

                    roomId = string.Empty;
                    StaticHelpers.SliceIndex = 0;

                    playWithFriends = 0;
                    // The game type sits at data index 4. A friends game answers FRIEND_GAME "0"
                    // at once and skips matchmaking; its room is created later by JOIN_GAME.
                    if (subParams.Count > 4 && (TypeGameType)int.Parse(ExtClass.GetValue<string>(subParams, 4)) == TypeGameType.FRIENDS)
                    {
                        playWithFriends = 1;
                        OnDataReceived(new PhotonDataStructure((short)TypeAnswer.FRIEND_GAME, "1", new string[] { string.Empty, string.Empty, string.Empty, "0" }));
                    }
                    else
                    {
                        // Otherwise a two-player random join runs with the SQL filter "C0 = bet
                        // AND C1 = 0". A bet of "50" gives "C0 = 50 AND C1 = 0", and a bet that
                        // does not parse becomes 0.
                        joinrandom = true;
                        int bet;
                        int.TryParse(ExtClass.GetValue<string>(ExtClass.GetValue<Hashtable>(createParams, (byte)TypeQuery_X.DATA), 3), out bet);
                        PhotonNetwork.JoinRandomRoom(
                            null, (byte)2, MatchmakingMode.RandomMatching, lobby,
                            string.Format("{0} = {1} AND {2} = 0", 
                                "C0", 
                                bet,
                                "C1"),
                            null
                        );
                    }

                    break;

                case TypeQuery.REGISTRATION_ID:
                    // Sends custom operation 249 with no parameters; its success reaches
                    // OnOperationResponse and is reported as PhotonDataStructure(-1).
                    peer.OpCustom((byte)249, new Dictionary<byte, object>(), true);
                    break;

                case TypeQuery.JOIN_GAME:
                    Debug.Log("playWithFriends: " + playWithFriends);

                    // Creates a room with an empty name, using max players and the bet from the
                    // stored CREATE_GAME data. Convert.ToByte throws for non-numeric text or
                    // values above 255.
                    room.MaxPlayers = Convert.ToByte(ExtClass.GetValue<string>(ExtClass.GetValue<Hashtable>(createParams, (byte)TypeQuery_X.DATA), 2));
                    room.CustomRoomProperties["C0"] = int.Parse(ExtClass.GetValue<string>(ExtClass.GetValue<Hashtable>(createParams, (byte)TypeQuery_X.DATA), 3));
                    room.CustomRoomProperties["C1"] = playWithFriends;
                    PhotonNetwork.CreateRoom(string.Empty, room, lobby);
                    break;

                case TypeQuery.CLIENT_PING:
                    {
                        // Answers only when the client is connected, ready, not offline, on the
                        // game server and NetworkIsConnected is true; otherwise the ping gets no
                        // answer.
                        bool connected = PhotonNetwork.connected;
                        bool ready = PhotonNetwork.connectedAndReady;
                        bool onGameServer = PhotonNetwork.Server == ServerConnection.GameServer;

                        var isconnected = connected && !PhotonNetwork.offlineMode && ready && onGameServer;

                        if (isconnected && StaticHelpers.NetworkIsConnected)
                        {
                            MainSettings.MPState = State.Connected;
                            OnDataReceived(new PhotonDataStructure((short)TypeAnswer.B2PLAY, "1", new string[] { "1" }));
                        }
                    }
                    break;

                case TypeQuery.OPPONENT_CONNECT:
                    Debug.Log("222: " + subParams.ToStringFull());
                    Status = "Connected";
                    MainSettings.MPState = State.Connected;
                    OnDataReceived(new PhotonDataStructure((int)TypeAnswer.B2PLAY, "1", new string[] { "1" }));
                    break;

                // Stores the target room and player index. The isJoining flag makes the next
                // successful Authenticate response call JoinRoom with them.
                case TypeQuery.JOIN_GAME_LOCATION:
                    Debug.Log("242: " + subParams.ToStringFull());
                    isJoining = true;
                    isCreate = false;
                    roomId = ExtClass.GetValue<string>(subParams, 0);
                    humanMultiplayerIndex = int.Parse(ExtClass.GetValue<string>(subParams, 1));
                    break;

                default:
                    // Unhandled commands go to the room as a DATA event carrying the whole parsed
                    // table, CMD included.
                    RaiseEvent((byte)TypeQuery.DATA, param);
                    break;
            }
        }

        /// <summary>
        /// Wraps the code and table in custom operation 100, whose response OnOperationResponse
        /// passes to OnCustomOperation. PHOTON_NUMBER holds a one-element int array containing 0.
        /// </summary>
        public void OpCustom(short eventCode, Hashtable param)
        {
            Debug.LogError(eventCode);
            Debug.LogError(param.ToStringFull());
            opParameters.Clear();
            opParameters[(byte)PhotonDataCode.PHOTON_TYPE_NUMBER] = eventCode;
            opParameters[(byte)PhotonDataCode.PHOTON_DATA] = param;
            opParameters[(byte)PhotonDataCode.PHOTON_NUMBER] = new int[1];

            peer.OpCustom((byte)100, opParameters, true);
        }

        /// <summary>
        /// GameIdNotExists and ServerFull become BACK_TO_CREATE "0". Code 32752 becomes RANDOM "0"
        /// only when parameter 0 equals 5008, and that parameter is cast to int. Code 32748 clears
        /// roomId and reports ANSWER_LEAVE_ROOM. Any other code is only logged.
        /// </summary>
        public void OnErrorResponse(OperationResponse operationResponse)
        {
            Debug.LogError(operationResponse.ToStringFull());
            switch (operationResponse.ReturnCode)
            {
                case (short)PhotonErrorCode.GameIdNotExists:
                case (short)PhotonErrorCode.ServerFull:
                    OnDataReceived(new PhotonDataStructure((short)TypeAnswer.BACK_TO_CREATE, "0"));
                    break;

                case 32752:
                    if ((int)operationResponse.Parameters[(byte)0] == 5008)
                    {
                        OnDataReceived(new PhotonDataStructure((short)TypeAnswer.RANDOM, "0"));
                    }
                    break;

                case 32748:
                    roomId = string.Empty;
                    OnDataReceived(new PhotonDataStructure((short)TypeAnswer.ANSWER_LEAVE_ROOM, "1"));
                    break;
            }
        }

        /// <summary>
        /// Successful Authenticate, JoinGame and CreateGame responses update Status and MPState. A
        /// failed GameIdNotExists clears isJoining and sends BACK_TO_CREATE; any other failure code
        /// disconnects.
        /// </summary>
        public void OnOperationResponse(OperationResponse operationResponse)
        {
            if (operationResponse.ReturnCode == 0)
            {
                switch (operationResponse.OperationCode)
                {
                    case OperationCode.Authenticate:
                        if (isJoining)
                        { JoinRoom(roomId, humanMultiplayerIndex); }
                        else
                        {
                            Debug.Log(string.Format("[OperationCode: {0}, ReturnCode: {1}]", operationResponse.OperationCode, operationResponse.ReturnCode));
                            Status = "Connected";
                            MainSettings.MPState = State.Connected;
                        }
                        break;

                    case OperationCode.JoinGame:
                        isJoining = false;
                        Debug.Log("Join");
                        Status = "Connected";
                        MainSettings.MPState = State.Connected;
                        OnDataReceived(new PhotonDataStructure((short)TypeAnswer.B2PLAY, "1", new string[] { "1" }));
                        break;

                    case OperationCode.CreateGame:
                        isCreate = false;
                        Debug.Log("227");
                        Status = "Connected";
                        MainSettings.MPState = State.Connected;
                        OnDataReceived(new PhotonDataStructure((short)TypeAnswer.B2PLAY, "1", new string[] { "0" }));
                        break;

                    case 100:
                        OnCustomOperation(operationResponse);
                        break;

                    case 249:
                        OnDataReceived(new PhotonDataStructure((short)-1));
                        break;
                }
            }
            else
            {
                Debug.LogError((PhotonErrorCode)operationResponse.ReturnCode);

                switch ((PhotonErrorCode)operationResponse.ReturnCode)
                {
                    case PhotonErrorCode.GameIdNotExists:
                        isJoining = false;
                        OnDataReceived(new PhotonDataStructure(
                            (int)TypeAnswer.BACK_TO_CREATE,
                            "0"
                        ));
                        break;

                    default:
                        Disconnect();
                        break;
                }
            }
        }

        /// <summary>
        /// The slice index is taken from any Hashtable event carrying it before the event is
        /// dispatched. Bool results become "1" or "0" through Convert.ToInt16, so true gives "1".
        /// PLAY_DICE sends a flag from key 2 and two ints from keys 3 and 4. Unknown codes pass the
        /// whole table to the Hashtable constructor.
        /// </summary>
        void OnEventHandler(byte eventCode, object content, int senderId)
        {
            Debug.LogFormat("EventCode: {0}, Content: {1}, SenderId: {2}", eventCode, content, senderId);
            Hashtable d = content as Hashtable;
            if (d != null && d.ContainsKey((byte)PhotonDataCodeUni.PHOTON_DATA_CODE_SLICE))
            {
                StaticHelpers.SliceIndex = (int)d[(byte)PhotonDataCodeUni.PHOTON_DATA_CODE_SLICE];
            }



            switch ((TypeQuery)eventCode)
            {

                //DO_RANDOM = 6
                case TypeQuery.DO_RANDOM:
                    OnDataReceived(new PhotonDataStructure((int)TypeAnswer.RANDOM, Convert.ToInt16(ExtClass.GetValue<bool>(d, 1)).ToString()));
                    break;

                //START_RANDOM = 9
                case TypeQuery.START_RANDOM:
                    OnDataReceived(new PhotonDataStructure((int)TypeAnswer.START_RANDOM, "1"));
                    break;

                //PLAY_DICE = 12
                case TypeQuery.PLAY_DICE:
                    OnDataReceived(
                        new PhotonDataStructure(
                            (int)TypeAnswer.DICE_ROLLED, Convert.ToInt16(ExtClass.GetValue<bool>(d, 1)).ToString(),
                            new string[]
                            {
                                ExtClass.GetValue<bool>(d, 2).ToString(),
                                ExtClass.GetValue<int>(d, 3).ToString(),
                                ExtClass.GetValue<int>(d, 4).ToString()
                            }
                        )
                    );
                    break;

                //START_GAME = 16
                case TypeQuery.START_GAME:
                    OnDataReceived(new PhotonDataStructure((int)TypeAnswer.START_GAME, "1"));
                    break;

                case TypeQuery.SWITCH_SERVER:
                    break;

                case TypeQuery.ANSWER_LEAVE_ROOM:
                    OnDataReceived(new PhotonDataStructure((int)TypeAnswer.ANSWER_LEAVE_ROOM, "1"));
                    break;

                case TypeQuery.GET_CAPITAL:
                    OnDataReceived(new PhotonDataStructure((int)TypeAnswer.GET_CAPITAL, "1"));
                    break;

                case TypeQuery.STEP:
                    OnDataReceived(new PhotonDataStructure((int)TypeAnswer.STEP, "1", new string[]
                    {
                        ExtClass.GetValue<int>(d, 2).ToString(),
                        ExtClass.GetValue<string>(d, 3)
                    }));
                    break;

                case TypeQuery.SKILL:
                    OnDataReceived(new PhotonDataStructure((int)TypeAnswer.SKILL, Convert.ToInt16(ExtClass.GetValue<bool>(d, 1)).ToString()));
                    break;

                default:
                    OnDataReceived(new PhotonDataStructure(d));
                    break;
            }
        }

        /// <summary>
        /// Passes the whole response parameter dictionary to the dictionary constructor, which
        /// reads Cmd from PHOTON_TYPE_NUMBER.
        /// </summary>
        void OnCustomOperation(OperationResponse operationResponse)
        {
            short responseCmd = (short)operationResponse.Parameters[(byte)PhotonDataCode.PHOTON_TYPE_NUMBER];
            OnDataReceived(new PhotonDataStructure(operationResponse.Parameters));
        }

        /// <summary>
        /// Connect starts Authorization; every other status code falls to the default branch and is
        /// treated as a disconnect.
        /// </summary>
        public void OnStatusChanged(StatusCode statusCode)
        {
            Debug.Log("OnStatusChanged: " + statusCode);
            switch (statusCode)
            {
                case StatusCode.Connect:
                    Authorization();
                    break;

                case StatusCode.Disconnect:
                case StatusCode.TimeoutDisconnect:
                case StatusCode.DisconnectByServerUserLimit:
                case StatusCode.DisconnectByServerLogic:
                default:
                    if (StaticHelpers.NetworkIsConnected && !switchServer)
                    {
                        MainSettings.GA.LogEvent(new EventHitBuilder()
                            .SetEventCategory("Disconnect")
                            .SetEventValue((int)statusCode)
                            .SetEventAction(statusCode.ToString()));
                    }
                    Status = "Disconnected";
                    MainSettings.MPState = State.Disconnected;
                    break;
            }
        }

        /// <summary>
        /// Result is "1" for active and "0" for inactive. The payload holds the other actor's index
        /// and then the local index, both actor IDs minus one.
        /// </summary>
        private void OnPlayerStatusChanged(int actorID, bool isActive)
        {
            OnDataReceived(new PhotonDataStructure(
                        (short)TypeAnswer.CONNECT_DISCONNECT,
                        Convert.ToInt32(isActive).ToString(),
                        new string[] { (actorID - 1).ToString(), (PhotonNetwork.player.ID - 1).ToString() }
                    ));
        }

        private void OnSliceIndexChanged(object sliceIndex)
        {
            StaticHelpers.SliceIndex = (int)sliceIndex;
        }

        public void DebugReturn(DebugLevel level, string message)
        {
        }

        /// <summary>
        /// Only event code 100 is forwarded; its parameter dictionary becomes a
        /// PhotonDataStructure.
        /// </summary>
        public void OnEvent(EventData eventData)
        {
            Debug.Log(string.Format("EVENT >>> code: {0} ", eventData.Code));
            if (eventData.Code == 100)
            {
                Debug.Log("COUNT: >>>>>> " + eventData.Parameters.Count);
                foreach (KeyValuePair<byte, object> pair in eventData.Parameters)
                {
                    Debug.Log("key: " + pair.Key + "   value: " + pair.Value);
                }
                OnDataReceived(new PhotonDataStructure(eventData.Parameters));
            }
        }

        /// <summary>
        /// Sends the id stored by the constructor under the authorization key. OnOperationResponse
        /// then either joins the stored room or reports Connected.
        /// </summary>
        private void Authorization()
        {
            Dictionary<byte, object> param = new Dictionary<byte, object>();
            param[(byte)PhotonDataCode.PHOTON_AUTHORIZATION_KEY_5] = id;
            peer.OpCustom(OperationCode.Authenticate, param, true);
        }

        /// <summary>
        /// param must hold a string[] under PHOTON_DATA, with max players at index 2 and the bet at
        /// index 3. Key 255 carries the room name in the operation and the max-player byte in the
        /// room properties.
        /// </summary>
        private void CreateRoom(string roomName, Dictionary<byte, object> param)
        {
            Dictionary<byte, object> opParams = new Dictionary<byte, object>();
            opParams[(byte)255] = roomName;
            Hashtable roomProps = new Hashtable();
            Debug.Log(U.ToString((string[])param[(byte)PhotonDataCode.PHOTON_DATA]));
            roomProps.Add("bet", ((string[])param[(byte)PhotonDataCode.PHOTON_DATA])[3]);
            roomProps.Add("friend_game", playWithFriends);
            roomProps.Add("logicId", 5);
            roomProps.Add((byte)255, Convert.ToByte(((string[])param[(byte)PhotonDataCode.PHOTON_DATA])[2]));
            opParams[(byte)248] = roomProps;

            peer.OpCustom(OperationCode.CreateGame, opParams, true);
        }

        /// <summary>
        /// Adds one to humanIndex, so zero-based index 0 is sent as 1.
        /// </summary>
        private void JoinRoom(string roomName, int humanIndex)
        {
            Dictionary<byte, object> param = new Dictionary<byte, object>()
            {
                {(byte)PhotonDataCode.PHOTON_PARAM_KEY, roomName},
                {(byte)PhotonDataCode.PHOTON_PARAM_KEY1, humanIndex +1 }
            };

            peer.OpCustom(OperationCode.JoinGame, param, true);
        }

        private List<string> GetSplitArgs(string args)
        {
            return new List<string>(args.Split('|'));
        }

        /// <summary>
        /// The first item becomes an Int16 type number and the rest become the data array; the
        /// first item is removed from the caller's list.
        /// </summary>
        private Dictionary<byte, object> GetCustomParamsDict(List<string> args)
        {
            var param = new Dictionary<byte, object>();
            param[(byte)PhotonDataCode.PHOTON_TYPE_NUMBER] = Convert.ToInt16(args[0]);
            args.RemoveAt(0);
            param[(byte)PhotonDataCode.PHOTON_DATA] = args.ToArray();
            return param;
        }

        /// <summary>
        /// The command goes through Int16 and is then cast to byte. In the default unchecked
        /// context "300" becomes 44. Data items are keyed 0, 1, ... in the order they appear.
        /// </summary>
        private Hashtable GetCustomParamsHT(List<string> args)
        {
            var param = new Hashtable();
            param.Add((byte)TypeQuery_X.CMD, (byte)Convert.ToInt16(args[0]));
            var ht = new Hashtable();
            for (int i = 1; i < args.Count; i++)
            {
                ht.Add((byte)(i - 1), args[i]);
            }
            param.Add((byte)TypeQuery_X.DATA, ht);
            return param;
        }

        /// <summary>
        /// Skips key 0 and reads keys 1 to Count-1. A table of 4 entries gives keys 1, 2 and 3 as
        /// three strings, and null values become empty strings.
        /// </summary>
        public static string[] GetResponseArgs(Dictionary<byte, object> parameters)
        {
            Hashtable args = (Hashtable)parameters[(byte)PhotonDataCode.PHOTON_DATA];
            string[] data = new string[args.Count - 1];
            for (int i = 0; i < data.Length; i++)
            {
                var item = args[(byte)(i + 1)];
                data[i] = item != null ? item.ToString() : string.Empty;
            }
            return data;
        }

        /// <summary>
        /// Skips keys 0 and 1, which hold the id and result in the Hashtable constructor, and reads
        /// keys 2 to Count-1. Four entries give two strings, and null values become empty strings.
        /// </summary>
        public static string[] GetResponseArgs(Hashtable parameters)
        {
            string[] data = new string[parameters.Count - 2];
            for (int i = 0; i < data.Length; i++)
            {
                var item = parameters[(byte)(i + 2)];
                data[i] = item != null ? item.ToString() : string.Empty;
            }
            return data;
        }
        /// <summary>
        /// Return codes compared by the response handlers; InvalidAuthentication is short.MaxValue
        /// (32767), and the codes after it count down by one.
        /// </summary>
        private enum PhotonErrorCode : short
        {
            OperationDenied = -3,
            OperationInvalid = -2,
            InternalServerError = -1,
            InvalidAuthentication = short.MaxValue,
            GameIdAlreadyExists = 32766,
            GameFull = 32765,
            GameClosed = 32764,
            AlreadyMatched = 32763,
            ServerFull = 32762,
            UserBlocked = 32761,
            NoMatchFound = 32760,
            RedirectRepeat = 32759,
            GameIdNotExists = 32758,
            MaxCcuReached = 32757,
            InvalidRegion = 32756,
            CustomAuthenticationFailed = 32755
        }
    }

    /// <summary>
    /// Decoded answer for subscribers. Cmd is the answer code, Result is usually "1", "0" or empty,
    /// CmdId is -1 when there is no id, and Payload holds string arguments.
    /// </summary>
    public struct PhotonDataStructure
    {
        public short Cmd;
        public string Result;
        public int CmdId;
        public string[] Payload;

        public PhotonDataStructure(short cmd, int id, string res, string[] payload)
        {
            Cmd = cmd; CmdId = id; Result = res; Payload = payload;
        }

        /// <summary>
        /// Cmd comes from key 0 and the inner table from key 1. Inside it, key 1 gives Result as
        /// "1" or "0", key 0 gives CmdId, and keys from 2 up form the Payload. Without an inner
        /// table, Result is "0", CmdId is -1 and Payload is empty.
        /// </summary>
        public PhotonDataStructure(Hashtable data)
        {
            Cmd = ExtClass.GetValue<short>(data, 0);
            var vars = ExtClass.GetValue<Hashtable>(data, 1);
            if (vars != null)
            {
                object r;
                vars.TryGetValue((byte)1, out r);
                Result = r != null ? Convert.ToInt32(Convert.ToBoolean(r)).ToString() : string.Empty;
                object id;
                vars.TryGetValue((byte)0, out id);
                CmdId = id != null ? Convert.ToInt32(id) : -1;
                Payload = Client.GetResponseArgs(vars);
            }
            else
            {
                Result = "0";
                CmdId = -1;
                Payload = new string[0];
            }
        }

        /// <summary>
        /// The PHOTON_TYPE_NUMBER value must be a boxed short for this cast. Unlike the Hashtable
        /// form, Result comes from inner key 0 and the payload from keys 1 and up, and CmdId is
        /// always -1.
        /// </summary>
        public PhotonDataStructure(Dictionary<byte, object> data)
        {
            Cmd = (short)data[(byte)PhotonDataCode.PHOTON_TYPE_NUMBER];
            object vars = null;
            data.TryGetValue((byte)PhotonDataCode.PHOTON_DATA, out vars);
            Hashtable d = vars as Hashtable;
            if (d != null)
            {
                object r;
                d.TryGetValue((byte)0, out r);
                Result = r != null ? Convert.ToInt32(Convert.ToBoolean(r)).ToString() : string.Empty;
                Payload = Client.GetResponseArgs(data);
            }
            else
            {
                Result = "0";
                Payload = new string[0];
            }
            CmdId = -1;
        }

        /// <summary>
        /// The shorter constructors below fill CmdId with -1 and, where they are not given, use an
        /// empty payload or empty result.
        /// </summary>
        public PhotonDataStructure(short cmd, string res, string[] payload)
            : this(cmd, -1, res, payload)
        {
        }

        public PhotonDataStructure(short cmd, int id, string[] payload)
            : this(cmd, id, string.Empty, payload)
        {
        }

        public PhotonDataStructure(short cmd, string res)
            : this(cmd, -1, res, new string[0]) { }

        public PhotonDataStructure(short cmd)
            : this(cmd, -1, string.Empty, new string[0]) { }

        /// <summary>
        /// Payload formatting is delegated to U.ToString.
        /// </summary>
        public override string ToString()
        {
            return string.Format("CMD {0}, Result {1}, ID {2}, PAYLOAD {3}", Cmd, Result, CmdId, U.ToString(Payload));
        }
    }
}
