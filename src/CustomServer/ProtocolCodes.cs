namespace CustomServer
{
    /// <summary>
    /// Commands of the realtime protocol. The client side: a command string "N|a|b" starts with N;
    /// 1, 2, 112, 222, 242 and REGISTRATION_ID are served by the client itself, every other
    /// command goes to the room as a DATA event. The server side: the event codes whose tables the
    /// client reads flat (6, 9, 12, 16, 17-21). Event codes must stay below 200.
    /// </summary>
    public enum TypeQuery : byte
    {
        CREATE_GAME = 1,
        JOIN_GAME = 2,
        CLIENT_LEAVE_ROOM = 3,
        DO_RANDOM = 6,
        START_RANDOM = 9,
        PLAY_DICE = 12,
        START_GAME = 16,
        SWITCH_SERVER = 17,
        ANSWER_LEAVE_ROOM = 18,
        GET_CAPITAL = 19,
        STEP = 20,
        SKILL = 21,
        CLIENT_PING = 112,
        DATA = 199,
        OPPONENT_CONNECT = 222,
        JOIN_GAME_LOCATION = 242,
        REGISTRATION_ID = 249
    }

    /// <summary>
    /// Command numbers of the answers (PhotonDataStructure.Cmd), the client's own and the server's.
    /// An answer to a query has that query's number; the answers to no query lie at 250 and up:
    /// the client's own below 260, what the room tells of itself from 260.
    /// </summary>
    public enum TypeAnswer : short
    {
        FRIEND_GAME = 1,
        B2PLAY = 2,
        RANDOM = 6,
        START_RANDOM = 9,
        DICE_ROLLED = 12,
        START_GAME = 16,
        ANSWER_LEAVE_ROOM = 18,
        GET_CAPITAL = 19,
        STEP = 20,
        SKILL = 21,
        ROOM_RECONNECT = 4,
        TURN_DELIVERED = 13,
        DOUBLE_REQUEST = 14,
        DOUBLE_RESPONSE = 15,
        GAME_STAT = 55,
        CHAT_MSG = 111,
        COUNT_PLAYERS = 130,
        TOURNAMENT_JOIN = 138,
        OPPONENT_DISCONNECT = 250,
        CONNECT_DISCONNECT = 251,
        BACK_TO_CREATE = 252,
        OPPONENT_NAMES = 260,
        PLAYERS_STAT = 261,
        PLAYERS_READY = 262,
        GAME_INIT = 263,
        END_TURN = 264,
        GAME_OVER = 265,
        REMATCH_INVITE = 266
    }

    /// <summary>
    /// Keys of a command table sent to the room: {CMD: (byte)N, DATA: {0: "a", 1: "b", ...}}.
    /// </summary>
    public enum TypeQuery_X : byte
    {
        CMD = 0,
        DATA = 1
    }

    /// <summary>
    /// The game type in field 4 of CREATE_GAME, the number of GameType.
    /// </summary>
    public enum TypeGameType
    {
        FRIENDS = 2
    }

    /// <summary>
    /// Parameter keys of the operations: custom operation 100 carries {PHOTON_TYPE_NUMBER: short
    /// cmd, PHOTON_DATA: table, PHOTON_NUMBER: int[1]}; a join names the room and the actor with
    /// the keys Photon uses for them.
    /// </summary>
    public enum PhotonDataCode : byte
    {
        PHOTON_AUTHORIZATION_KEY_5 = 5,
        PHOTON_TYPE_NUMBER = 201,
        PHOTON_DATA = 202,
        PHOTON_NUMBER = 203,
        PHOTON_PARAM_KEY1 = 254,
        PHOTON_PARAM_KEY = 255
    }

    /// <summary>
    /// Keys that any event table may carry.
    /// </summary>
    public enum PhotonDataCodeUni : byte
    {
        PHOTON_DATA_CODE_SLICE = 200
    }
}
