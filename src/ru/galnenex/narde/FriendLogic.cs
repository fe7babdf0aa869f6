/*
 * Drives the friends screen of the menu: it reacts to button keys in Btn and to completion
 * messages in End, and turns both into global events through ParentAdvanced and commands through
 * TrySendCmd. Friend, online, offline and ignore lists live in Controller.Friends, while VK invite
 * candidates are cached in VKInvites and copied into the top20 snapshot only when top20IsDirty is
 * set. End also drives a reconnect chain: a network change with queued commands requests a late
 * reconnect, that reconnect requests a main connect, and a successful master-server connect
 * replays the queued commands.
 */
namespace ru.galnenex.narde
{
    using Newtonsoft.Json;
    using ru.galnenex.utils;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class FriendLogic : MenuLogicBase
    {
        /// <summary>
        /// Ids from the last import that had new entries; later imports are diffed against it so
        /// only new ids are posted.
        /// </summary>
        private long[] friendIds = new long[0];
        /// <summary>
        /// VK invite candidates from the last successful end_friends_app_get, shrunk by
        /// end_invite_friend and searched by end_entered_search.
        /// </summary>
        private List<VKFriendsResponseUserModel> VKInvites = new List<VKFriendsResponseUserModel>();
        /// <summary>
        /// Snapshot shown in the invite view; rebuilt from VKInvites only when top20IsDirty is set.
        /// </summary>
        private VKFriendsResponseUserModel[] top20 = new VKFriendsResponseUserModel[0];
        /// <summary>
        /// Set whenever VKInvites is replaced or an entry inside the snapshot range is removed, and
        /// cleared once the snapshot is rebuilt.
        /// </summary>
        private bool top20IsDirty;

        public FriendLogic()
        {
        }

        /// <summary>
        /// VK logins request both an import and the app-friend list, FB logins only an import. The
        /// list is then filled from whatever Controller.Friends already holds, and
        /// end_friends_response fills it again once the response arrives.
        /// </summary>
        public override void OnEnter(params object[] args)
        {
            switch (this.Controller.AuthType)
            {
                case AuthType.VK:
                    ParentAdvanced.DoGlobalEvent(this, "on_import_friends_vk");
                    ParentAdvanced.DoGlobalEvent(this, "on_get_app_friends_vk");
                    break;

                case AuthType.FB:
                    ParentAdvanced.DoGlobalEvent(this, "on_import_friends_fb");
                    break;
            }
            ParentAdvanced.DoGlobalEvent(this, "on_show_friends");
            this.TrySendCmd(140, new object[] { 0 });
            ParentAdvanced.DoGlobalEvent(this, "on_select", new object[] { "friends" });
            ParentAdvanced.DoGlobalEvent(this, "on_show_list_first");
            this.PopulateFriends();
        }

        /// <summary>
        /// args[0] must be the button key string; keys not matched here fall through to base.Btn
        /// after the click sound.
        /// </summary>
        public override void Btn(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
            string key = (string)args[0];
            switch (key)
            {
                // Only the click sound plays for this key.
                case "btn_InviteFriendBtn":
                    break;

                case "btn_SelectFriendsBtn":
                    ParentAdvanced.DoGlobalEvent(this, "on_select", new object[] { "friends" });
                    ParentAdvanced.DoGlobalEvent(this, "on_show_list");
                    this.PopulateFriends();
                    break;

                case "btn_SelectBlockedBtn":
                    ParentAdvanced.DoGlobalEvent(this, "on_select", new object[] { "blocked" });
                    ParentAdvanced.DoGlobalEvent(this, "on_show_list");
                    // The ignore array is passed as is, unsorted, unlike the friends list built by
                    // PopulateFriends.
                    ParentAdvanced.DoGlobalEvent(this, "on_populate_list", this.Controller.Friends.ignore);
                    break;

                case "btn_SelectInviteBtn":
                    switch (this.Controller.AuthType)
                    {
                        case AuthType.FB:
                            ParentAdvanced.DoGlobalEvent(this, "on_get_app_friends_fb");
                            break;

                        case AuthType.VK:
                            {
                                ParentAdvanced.DoGlobalEvent(this, "on_select", new object[] { "invite" });
                                ParentAdvanced.DoGlobalEvent(this, "on_show_invite");
                                // Rebuilding only when dirty lets repeated tab switches reuse the
                                // same snapshot. The copy takes every entry of VKInvites, so the
                                // snapshot length always equals the list count at rebuild time.
                                if (this.top20IsDirty)
                                {
                                    this.top20 = new VKFriendsResponseUserModel[this.VKInvites.Count];
                                    Array.Copy(this.VKInvites.ToArray(), 0, this.top20, 0, this.top20.Length);
                                    this.top20IsDirty = false;
                                }
                                // Conversion to FriendModel runs on every tab switch, even when
                                // the snapshot itself was reused.
                                FriendModel[] invites = new FriendModel[this.top20.Length];
                                for (int i = 0; i < invites.Length; i++)
                                {
                                    invites[i] = this.top20[i].ToFriendModel();
                                }
                                ParentAdvanced.DoGlobalEvent(this, "on_populate_invite", invites);
                                break;
                            }
                    }
                    break;

                default:
                    base.Btn(args);
                    break;
            }
        }

        public override void OnExit(params object[] args)
        {
            // Clearing the shared static flag on exit keeps a pending connection state from
            // outliving this screen.
            NardiUnityLogicAdvanced.isConnecting = false;
            ParentAdvanced.DoGlobalEvent(this, "on_hide_friends");
        }

        public override void End(params object[] args)
        {
            // args[0] is the completion key and args[1] the payload array; data is null when
            // args[1] is not an object[].
            UnityEngine.Debug.Log("-------------------------- " + args[0]);
            object[] data = args[1] as object[];
            string str = (string)args[0];
            switch (str)
            {
                case "end_main_connect":
                    Debug.Log(U.ToString(data));
                    // data[0] is the success flag and data[1] the server name; only a successful
                    // connect to the master server replays queued commands and reaches base.End.
                    if ((bool)data[0] && (string)data[1] == ServerConnection.MasterServer.ToString())
                    {
                        NardiUnityLogicAdvanced.isConnecting = false;
                        foreach (DelayedCmd cmd in NardiUnityLogicAdvanced.cmds)
                        {
                            this.TrySendCmd(cmd);
                        }
                        base.End(args);
                    }
                    break;

                case "end_friends_app_get":
                    if ((bool)data[0])
                    {
                        // Replaces the whole candidate list, so the snapshot must be marked dirty
                        // for the next invite view.
                        this.VKInvites = new List<VKFriendsResponseUserModel>(data[1] as VKFriendsResponseUserModel[]);
                        Debug.LogError(JsonConvert.SerializeObject(this.VKInvites));
                        Debug.LogError(this.VKInvites.Count);
                        this.top20IsDirty = true;
                    }
                    break;

                case "end_invite_vk_friend_to_app":
                    // data[0] must be a boxed int, otherwise the unboxing cast throws.
                    ParentAdvanced.DoGlobalEvent(this, "on_invite_friend_vk", new object[] { (int)data[0] });
                    break;

                case "end_friends_import":
                    // Imports are ignored when no login type is set, even on success.
                    if ((bool)data[0] && (this.Controller.AuthType != AuthType.None))
                    {
                        long[] imported = (long[])data[1];
                        // Except yields the distinct imported ids absent from friendIds: imported
                        // {1,2,3} against {1} gives {2,3}. Only then is friendIds replaced by the
                        // full import; an import with no new ids leaves it unchanged.
                        long[] newIds = Enumerable.ToArray<long>(Enumerable.Except<long>(imported, this.friendIds));
                        if (newIds.Length > 0)
                        {
                            this.friendIds = imported;
                            // The new ids are sent as strings together with AfApi.UUID and the
                            // numeric AuthType value.
                            ParentAdvanced.DoGlobalEvent(this, "on_afapi_request", new object[] { "import", new Dictionary<string, object> { 
                                { "cmd", "invite" },
                                { 
                                    "uid",
                                    AfApi.UUID
                                },
                                { "type", (int)this.Controller.AuthType },
                                { "ids", Enumerable.ToArray<string>(Enumerable.Select<long, string>(newIds, delegate (long x) {
                                    return x.ToString();
                                })) }
                            }, "POST" });
                        }
                    }
                    break;

                case "end_friends_response":
                    // data[1] is the JSON text; the deserialized model replaces Controller.Friends
                    // before the list is redrawn.
                    this.Controller.Friends = JsonConvert.DeserializeObject<FriendsResponseModel>((string)data[1]);
                    Debug.Log(JsonConvert.SerializeObject(this.Controller.Friends));
                    this.PopulateFriends();
                    break;

                case "end_remove_friend":
                    {
                        FriendViewItem item = (FriendViewItem)data[0];
                        FriendModel model = item.Model;
                        // Contains relies on FriendModel equality. The resulting 2 or 0 is the
                        // same value that end_friend_action treats as removing from the ignore
                        // list or from both friend lists.
                        int code = Enumerable.Contains<FriendModel>(this.Controller.Friends.ignore, model) ? 2 : 0;
                        this.TrySendCmd(136, new object[] { model.id, code });
                        break;
                    }

                case "end_friend_action":
                    if ((bool)data[0])
                    {
                        string[] reply = (string[])data[1];
                        // reply[0] is the action and reply[1] the friend id; int.Parse throws on
                        // non-numeric text.
                        int friendId = int.Parse(reply[1]);
                        int action = int.Parse(reply[0]);
                        // The row is removed from the view before the model arrays are updated,
                        // whatever the action value.
                        ParentAdvanced.DoGlobalEvent(this, "on_remove_friend_from_list", new object[] { friendId });
                        switch (action)
                        {
                            case 0:
                                this.Controller.Friends.friends_online = Enumerable.Where<FriendModel>(this.Controller.Friends.friends_online, delegate (FriendModel f) {
                                    return !f.id.Equals(friendId);
                                }).ToArray<FriendModel>();
                                this.Controller.Friends.friends_offline = Enumerable.Where<FriendModel>(this.Controller.Friends.friends_offline, delegate (FriendModel f) {
                                    return !f.id.Equals(friendId);
                                }).ToArray<FriendModel>();
                                break;

                            case 1:
                                {
                                    // Only online friends are searched, and SingleOrDefault throws
                                    // if two share the id. A friend found only offline gives null,
                                    // so the else branch sends command 140 instead of adding to
                                    // ignore locally.
                                    FriendModel blocked = Enumerable.SingleOrDefault<FriendModel>(this.Controller.Friends.friends_online, delegate (FriendModel f) {
                                        return f.id.Equals(friendId);
                                    });
                                    this.Controller.Friends.friends_online = Enumerable.Where<FriendModel>(this.Controller.Friends.friends_online, delegate (FriendModel f) {
                                        return !f.id.Equals(friendId);
                                    }).ToArray<FriendModel>();
                                    this.Controller.Friends.friends_offline = Enumerable.Where<FriendModel>(this.Controller.Friends.friends_offline, delegate (FriendModel f) {
                                        return !f.id.Equals(friendId);
                                    }).ToArray<FriendModel>();
                                    if (blocked != null)
                                    {
                                        List<FriendModel> list = new List<FriendModel>(this.Controller.Friends.ignore);
                                        list.Add(blocked);
                                        this.Controller.Friends.ignore = list.ToArray();
                                    }
                                    else
                                    {
                                        this.TrySendCmd(140, new object[] { 0 });
                                    }
                                    break;
                                }

                            case 2:
                                // Action 2 only drops the id from the ignore list; nothing is
                                // added back to the friend lists here.
                                this.Controller.Friends.ignore = Enumerable.Where<FriendModel>(this.Controller.Friends.ignore, delegate (FriendModel f) {
                                    return !f.id.Equals(friendId);
                                }).ToArray<FriendModel>();
                                break;
                        }
                    }
                    break;

                case "end_invite_friend":
                    {
                        FriendModel inviteModel = ((FriendViewItem)data[0]).Model;
                        // Single throws unless exactly one candidate has the invited id, so the
                        // later index check only guards IndexOf.
                        VKFriendsResponseUserModel candidate = Enumerable.Single<VKFriendsResponseUserModel>(this.VKInvites, delegate (VKFriendsResponseUserModel m) {
                            return m.id == inviteModel.id;
                        });
                        int index = this.VKInvites.IndexOf(candidate);
                        if (index > -1)
                        {
                            this.VKInvites.RemoveAt(index);
                            // A removal from the cached array, which holds every candidate,
                            // marks the invite list dirty.
                            if (index < this.top20.Length)
                            {
                                this.top20IsDirty = true;
                            }
                            ParentAdvanced.DoGlobalEvent(this, "on_invite_friend_vk", new object[] { inviteModel.id });
                        }
                        break;
                    }

                case "end_entered_search":
                    {
                        string searchName = data[0] as string;
                        // An empty or null search restores the full invite view instead of
                        // filtering.
                        if (!string.IsNullOrEmpty(searchName))
                        {
                            FriendModel[] modelArray;
                            // Matches when either name contains the text under current-culture
                            // ignore-case comparison, via ExtClass.Contains; an empty result still
                            // sends an empty array so the view clears.
                            VKFriendsResponseUserModel[] models = Enumerable.ToArray<VKFriendsResponseUserModel>(Enumerable.Where<VKFriendsResponseUserModel>(this.VKInvites, delegate (VKFriendsResponseUserModel vk) {
                                return ExtClass.Contains(vk.first_name, searchName, StringComparison.CurrentCultureIgnoreCase) || ExtClass.Contains(vk.last_name, searchName, StringComparison.CurrentCultureIgnoreCase);
                            }));
                            if (models.Length > 0)
                            {
                                modelArray = new FriendModel[models.Length];
                                for (int i = 0; i < models.Length; i++)
                                {
                                    modelArray[i] = models[i].ToFriendModel();
                                }
                            }
                            else
                            {
                                modelArray = new FriendModel[0];
                            }
                            ParentAdvanced.DoGlobalEvent(this, "on_populate_search_invite", modelArray);
                        }
                        else
                        {
                            ParentAdvanced.DoGlobalEvent(this, "on_show_invite");
                        }
                        break;
                    }

                case "end_internet_status_changed":
                    // A reconnect is scheduled only while delayed commands wait in the static
                    // queue; end_late_reconnect then starts the master connect that
                    // end_main_connect completes.
                    if (NardiUnityLogicAdvanced.cmds.Count > 0)
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_late_reconnect", new object[] { StaticHelpers.TimeoutBetweenConnectAttempt });
                    }
                    break;

                case "end_late_reconnect":
                    ParentAdvanced.DoGlobalEvent(this, "on_main_connect", new object[] { MainSettings.MasterServer, MainSettings.MASTER });
                    break;

                default:
                    base.End(args);
                    break;
            }
        }

        private void PopulateFriends()
        {
            if (this.Controller.Friends != null)
            {
                // Order is online friends in the lobby sorted by username, then online friends in
                // game sorted by username, then all offline friends sorted by username. Online
                // friends with any other status are left out: lobby {b,a}, in game {c}, offline
                // {e,d} gives a, b, c, d, e.
                FriendModel[] friends = Enumerable.ToArray<FriendModel>(Enumerable.Concat<FriendModel>(Enumerable.Concat<FriendModel>(Enumerable.OrderBy<FriendModel, string>(Enumerable.Where<FriendModel>(this.Controller.Friends.friends_online, delegate (FriendModel s) {
                    return s.status == FriendOnlineStatus.Lobby;
                }), delegate (FriendModel f) {
                    return f.username;
                }), Enumerable.OrderBy<FriendModel, string>(Enumerable.Where<FriendModel>(this.Controller.Friends.friends_online, delegate (FriendModel s) {
                    return s.status == FriendOnlineStatus.Ingame;
                }), delegate (FriendModel f) {
                    return f.username;
                })), Enumerable.OrderBy<FriendModel, string>(this.Controller.Friends.friends_offline, delegate (FriendModel f) {
                    return f.username;
                })));
                ParentAdvanced.DoGlobalEvent(this, "on_populate_list", friends);
            }
        }
    }
}
