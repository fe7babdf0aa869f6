/*
 * Defines the request parameter objects for the leaderboard and social server. Each subclass sets
 * its cmd in the constructor and keeps its arguments as fields. Each offers two encodings:
 * ToString builds a query string, and ToDictionary builds a key/value map. Most overrides of
 * ToDictionary take the base map of cmd and uid and append their own keys with AddRange.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

#region Params Classes

[Serializable]
public class RequestParams
{
    /// <summary>
    /// This is a field initializer, so it runs before every constructor body and captures
    /// AfApi.UUID when the object is created; reassigning AfApi.UUID later does not reach existing
    /// requests.
    /// </summary>
    public string uuid = AfApi.UUID;
    public string cmd;
    public string sig;

    /// <summary>
    /// This base map holds "cmd" and "uid"; subclasses that do not override it, GetScoreRequest and
    /// GetStatisticRequest, send just these two keys.
    /// </summary>
    public virtual Dictionary<string, object> ToDictionary()
    {
        return new Dictionary<string, object>
            {
                {"cmd", cmd},
                {"uid", uuid}
            };
    }
}

[Serializable]
public class SetScoreRequest : RequestParams
{
    private string Score;

    public SetScoreRequest(int score)
    {
        cmd = "set_score";
        // The score is kept as its decimal string, so the query and the map carry the same text;
        // for example, 1500 becomes "1500".
        Score = score.ToString();
    }

    /* Required params

    cmd (set_score)
    score (score value, decimal number)
    uuid (user ID)
    sig (signature)
    */

    public override string ToString()
    {
        return String.Format("cmd={0}&uid={1}&score={2}", cmd, uuid, Score);
    }

    public override Dictionary<string, object> ToDictionary()
    {
        var res = new Dictionary<string, object>
            {
                {"score", Score}
            };
        var parent = base.ToDictionary();
        // The override builds its own keys first and then appends them to a fresh base map, so the
        // result holds cmd, uid and score.
        parent.AddRange(res);
        return parent;
    }
}

public class GetTopRequest : RequestParams
{
    private string Count;

    public GetTopRequest(int count)
    {
        cmd = "get_top";
        Count = count.ToString();
    }

    /* Required params

    cmd (get_top)
    count (count of players in report)
    uuid (user ID)
    sig (signature)
    */

    public override string ToString()
    {
        return string.Format("cmd={0}&uid={1}&count={2}", cmd, uuid, Count);
    }

    public override Dictionary<string, object> ToDictionary()
    {
        var res = new Dictionary<string, object>
                    {
                        {"count", Count}
                    };
        var parent = base.ToDictionary();
        parent.AddRange(res);
        return parent;
    }
}

public class GetAroundRequest : RequestParams
{
    /// <summary>
    /// Unlike GetTopRequest, Count stays an int here, so ToDictionary stores an int value while
    /// ToString formats it as text.
    /// </summary>
    public int Count;

    /// <summary>
    /// Chaining to the parameterless constructor sets cmd to "around" before Count is assigned.
    /// </summary>
    public GetAroundRequest(int count) : this()
    {
        Count = count;
    }

    public GetAroundRequest()
    {
        cmd = "around";
    }

    /* Required params

    cmd (around)
    count (count of players in report)
    uuid (user ID)
    sig (signature)
    */

    public override string ToString()
    {
        return String.Format("cmd={0}&uid={1}&count={2}", cmd, uuid, Count);
    }

    public override Dictionary<string, object> ToDictionary()
    {
        var res = new Dictionary<string, object>
                    {
                        {"count", Count}
                    };
        var parent = base.ToDictionary();
        parent.AddRange(res);
        return parent;
    }
}

/// <summary>
/// The subclasses change only cmd. Their constructors first run GetAroundRequest(), which sets
/// "around", and then overwrite it. So new GetWeeklyRequest(10).ToString() gives
/// "cmd=weekly&amp;uid=…&amp;count=10" through the inherited methods.
/// </summary>
public class GetWeeklyRequest : GetAroundRequest
{
    public GetWeeklyRequest()
    {
        cmd = "weekly";
    }

    public GetWeeklyRequest(int count) : this()
    {
        Count = count;
    }
}

public class GetMonthlyRequest : GetAroundRequest
{
    public GetMonthlyRequest()
    {
        cmd = "monthly";
    }

    public GetMonthlyRequest(int count) : this()
    {
        Count = count;
    }
}

public class GetFriendsRequest : GetAroundRequest
{
    public GetFriendsRequest()
    {
        cmd = "friends";
    }

    public GetFriendsRequest(int count) : this()
    {
        Count = count;
    }
}

public class GetTournamentRequest : GetAroundRequest
{
    public GetTournamentRequest()
    {
        cmd = "tournament";
    }

    public GetTournamentRequest(int count) : this()
    {
        Count = count;
    }
}

public class GetScoreRequest : RequestParams
{
    public GetScoreRequest()
    {
        cmd = "get_score";
    }

    /* Required params
    
    cmd (get_score)
    uuid (user ID)
    sig (signature)
    */

    public override string ToString()
    {
        return String.Format("cmd={0}&uid={1}", cmd, uuid);
    }
}

public class SetUsernameRequest : RequestParams
{
    private string Username;
    private string IsGPS;

    public SetUsernameRequest(string username, bool isGPS)
    {
        cmd = "set_username";
        Username = username;
        // The flag is sent as "1" for true and "0" for false under the key "native".
        IsGPS = isGPS ? "1" : "0";
    }

    /* Required params

    cmd (set_username)
    username (player name; unencoded string)
    native 1 – gps, 0 – name. For convert we need additional param
    uuid (user ID)
    sig (signature)
    */

    public override string ToString()
    {
        // Only this query form escapes the name with Uri.EscapeDataString, so a space becomes %20;
        // ToDictionary below passes the raw name.
        return string.Format("cmd={0}&uid={1}&username={2}&native={3}", cmd, uuid,
                             Uri.EscapeDataString(Username), IsGPS);
    }

    public override Dictionary<string, object> ToDictionary()
    {
        var res = new Dictionary<string, object>

                    {
                        {"username", Username},
                        {"native", IsGPS},
                    };
        var parent = base.ToDictionary();
        parent.AddRange(res);
        return parent;
    }
}

public class GetStatisticRequest : RequestParams
{
    public GetStatisticRequest()
    {
        cmd = "get_statistic";
    }

    /* Required params

    cmd (get_statistic)
    uuid (user ID)
    sig (signature)
    */

    public override string ToString()
    {
        return String.Format("cmd={0}&uid={1}", cmd, uuid);
    }
}

public class GetServersRequest : RequestParams
{
    /* Содержит все ip всех серверов для всех платформ и соответственно версий.
     
     Параметры : 
    cmd (get_servers)
    game (nardi)
    platform [android|ios|wp] 
    version [1x.x.x] 
    */
    private string game;
    private string os;
    private string ver;

    public GetServersRequest(string os, string ver)
    {
        cmd = "get_servers";
        game = "nardi";
        this.os = os;
        this.ver = ver;
    }

    public override string ToString()
    {
        return string.Format("cmd={0}&game={1}&platform={2}&version={3}", cmd, game, os, ver);
    }

    /// <summary>
    /// This map does not start from the base map, and ToString also omits uid, so neither encoding
    /// carries the user ID. game is fixed to "nardi", and platform and version are passed through
    /// as given.
    /// </summary>
    public override Dictionary<string, object> ToDictionary()
    {
        return new Dictionary<string, object>
                    {
                        {"cmd", cmd},
                        {"game", game},
                        {"platform", os},
                        {"version", ver}
                    };
    }
}

[Serializable]
public class SetStatisticRequest : RequestParams
{
    private string Games;
    private string WinStreak;
    private string Wins;
    private string Mars;
    private string LoseMars;
    private string Koks;

    public SetStatisticRequest(int wins, int mars, int lose_mars, int games, int win_streak)
    {
        cmd = "set_statistic";
        Games = games.ToString();
        WinStreak = win_streak.ToString();
        Wins = wins.ToString();
        Mars = mars.ToString();
        LoseMars = lose_mars.ToString();
    }

    /* Required params

    cmd (set_statistic)
    values
    uuid (user ID)
    sig (signature)
    */

    public override string ToString()
    {
        // The constructor's argument order (wins, mars, lose_mars, games, win_streak) differs from
        // the output order. For example, SetStatisticRequest(3,1,0,5,2) yields
        // values=game:5,win_streak:2,win:3,mars:1,lose_mars:0.
        return string.Format("cmd={0}&uid={1}&values=game:{2},win_streak:{3},win:{4},mars:{5},lose_mars:{6}", cmd, uuid, Games, WinStreak, Wins, Mars, LoseMars);
    }

    public override Dictionary<string, object> ToDictionary()
    {
        // The map packs all counters into one "values" string, in the same format as ToString.
        var res = new Dictionary<string, object>
                    {
                        {"values", string.Format("game:{0},win_streak:{1},win:{2},mars:{3},lose_mars:{4}", Games, WinStreak, Wins, Mars, LoseMars)}
                    };
        var parent = base.ToDictionary();
        parent.AddRange(res);
        return parent;
    }
}

[Serializable]
public class BindAuthTypeRequest : RequestParams
{
    private string UID;
    private string AType;
    private string Username;

    public BindAuthTypeRequest(string username, string uid, AuthType atype)
    {
        cmd = "bind";
        UID = uid;
        Username = username;
        // The enum is sent as its integer value in text form, under acc_type.
        AType = ((int)atype).ToString();
    }

    /* Required params

    cmd (bind)
    acc_type (Authentication Type)
    acc_id (account ID)
    username (player name; unencoded string)
    uuid (user ID)
    sig (signature)
    */

    public override string ToString()
    {
        // As in SetUsernameRequest, only this string form escapes the username; acc_id is inserted
        // as given.
        return string.Format("cmd={0}&uid={1}&acc_type={2}&acc_id={3}&username={4}", cmd, uuid, AType, UID, Uri.EscapeDataString(Username));
    }

    public override Dictionary<string, object> ToDictionary()
    {
        var res = new Dictionary<string, object>
                    {
                        {"acc_type", AType},
                        {"acc_id", UID},
                        {"username", Username},
                    };
        var parent = base.ToDictionary();
        parent.AddRange(res);
        return parent;
    }
}

#endregion
