using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using System.IO;
using System.Linq;
using ru.galnenex.narde;
using ru.galnenex.logic;

public static class StaticHelpers
{
    #region Main Fields

    //sockets, server connection
    #region Sockets
#if !UNITY_IOS
    private static bool isSdkLowerHC = false;
    private static AndroidJavaObject unityPlayerActivity = null;
    private static AndroidJavaObject clipboard = null;
#endif

    #endregion

    //for server connection
    #region Network
    public static string NetworkProtocol;
    public static int SliceIndex;
    #endregion

    //other busines logic helpers
    #region BI
    public static String OpponentName;
    public static String MyName;
    public static String OppHash;
    public static String MyHash;
    public static String GameChatRoom;
    public static bool FDRolled = false;
    public static bool InfoOppPanelShown = false;
    public static bool InfoMyPanelShown = false;
    public static bool ReactMessageShow;
    public static bool EndGame = false;
    public static bool IsTournament = false;
    public static Dictionary<int, String> OutCommands = new Dictionary<int, string>();
    public static Sprite MyAvatar;
    public static Sprite OppAvatar;
    public static Sprite DefaultAvatar;
    public static Sprite DefaultTournamentAvatar;

    public static bool WasDCAtStart;
    public static bool Got33fromOpp = false;
    public static bool TimeSynced;
    public static int SyncTimerCounter = 0;
    public static string Last13Delivered = string.Empty;
    public static long TimeDeltaWithServer;
    public static float StartGameTimerDelay;
    public static float TimeoutBetweenConnectAttempt = 2f;
    public static float OvertimeGameTimer = 60f;
    public static float OvertimeGameCurrentTimer = 60f;
    public static float TournamentTimer = 90f;
    public static float TournamentCurrentTimer = 90f;
    public static long ServerTimestamp;

	public static bool NetworkIsConnected;

    public static int chatMsgId;
    public static List<String> ChatHistory = new List<string>(capacity: 100);
    public static int OpponentIndex;
    public static readonly int NameMaxLength = 20;
    public static bool ChatIsShow;
    public static bool IsPrivateGame = false;
    public static bool FastMove;
    public static DateTime OnlineStartTime;

    //internal package information
    public static UserData User = new UserData();

    public static bool InGame;
    public static bool CanSend130;
    public static IMoneyGame TournamentGame;
    #endregion

    #endregion

    #region Useful Methods
    public static void CopyClipboard(string text)
    {
    }
    
    public static void GetUserData(NardiController controller,AuthType at,string json)
    {
        switch (at)
        {
            case AuthType.VK:
                var VKData = JsonConvert.DeserializeObject<VKUserDataModel>(json, new JsonSerializerSettings{ DefaultValueHandling = DefaultValueHandling.Populate });
                if (VKData != null)
                {
                    controller.UserId           = VKData.id.ToString();
                    controller.UserFirstName    = VKData.first_name;
                    controller.UserLastName     = VKData.last_name;
                    controller.UserName         = VKData.first_name + " " + VKData.last_name;
                    controller.UserAvatarUrl    = VKData.photo_200;
                    controller.UserInterests    = VKData.interests;

                    if (VKData.occupation != null)
                    {
                        controller.UserOccupationName = VKData.occupation.name;
                        controller.UserOccupationType = VKData.occupation.type;
                    }

                    switch (VKData.sex)
                    {
                        case 1:
                            controller.UserGender = UserData.GenderEnum.Female;
                            break;
                        case 2:
                            controller.UserGender = UserData.GenderEnum.Male;
                            break;
                        default:
                            controller.UserGender = UserData.GenderEnum.Unknown;
                            break;
                    }

                    DateTime birthDate = DateTime.MinValue;
                    DateTime.TryParseExact(VKData.bdate, "d.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out birthDate);

                    if (birthDate > DateTime.MinValue)
                    {
                        DateTime today = DateTime.Today;
                        int age = today.Year - birthDate.Year;

                        if (birthDate > today.AddYears(-age)) age--;

                        controller.UserBirthday = birthDate;
                        controller.UserAge      = age;
                    }
                }
                break;

            case AuthType.FB:
                var FBData = JsonConvert.DeserializeObject<FBDataModel>(json, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Populate });
                if (FBData != null)
                {
                    controller.UserId = FBData.id;
                    controller.UserFirstName = FBData.first_name;
                    controller.UserLastName  = FBData.last_name;
                    controller.UserName      = FBData.first_name + " " + FBData.last_name;
                    controller.UserAvatarUrl = FBData.picture != null ? FBData.picture.data != null ? FBData.picture.data.url : string.Empty : string.Empty;
                    controller.UserEMail     = FBData.email;

                    switch (FBData.gender)
                    {
                        case "female":
                            controller.UserGender = UserData.GenderEnum.Female;
                            break;
                        case "male":
                            controller.UserGender = UserData.GenderEnum.Male;
                            break;
                        default:
                            controller.UserGender = UserData.GenderEnum.Unknown;
                            break;
                    }            
                }
                break;
            
            case AuthType.GPGS:
                var GPData = JsonConvert.DeserializeObject<GPDataModel>(json, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Populate });
                if (GPData != null)
                {
                    controller.UserId = GPData.id;

                    if (GPData.name != null)
                    {
                        controller.UserFirstName = GPData.name.givenName;
                        controller.UserLastName  = GPData.name.familyName;
                        controller.UserName      = GPData.name.givenName + " " + GPData.name.familyName;
                    }
                    else
                    {
                        controller.UserName = GPData.displayName;
                    }

                    controller.UserAvatarUrl = GPData.image != null ? GPData.image.url : string.Empty;
                    controller.UserInterests = GPData.occupation != null ? GPData.occupation : string.Empty;

                    if (GPData.organizations != null)
                    {
                        GPDataModelOrganizations org = GPData.organizations.Single(g => g.primary == true);
                        controller.UserOccupationName = org.name;
                        controller.UserOccupationType = org.type;
                    }

                    switch (GPData.gender)
                    {
                        case "female":
                            controller.UserGender = UserData.GenderEnum.Female;
                            break;
                        case "male":
                            controller.UserGender = UserData.GenderEnum.Male;
                            break;
                        default:
                            controller.UserGender = UserData.GenderEnum.Unknown;
                            break;
                    }

                    DateTime birthDate = DateTime.MinValue;
                    DateTime.TryParseExact(GPData.birthday, "yyyy-MM-d", CultureInfo.InvariantCulture, DateTimeStyles.None, out birthDate);

                    if (birthDate > DateTime.MinValue)
                    {
                        DateTime today = DateTime.Today;
                        int age = today.Year - birthDate.Year;

                        if (birthDate > today.AddYears(-age)) age--;

                        controller.UserBirthday = birthDate;
                        controller.UserAge      = age;

                        Debug.Log("Age: " + age);
                    }
                }
                break;

            case AuthType.GC:
                var GCData = JsonConvert.DeserializeObject<GCDataModel>(json, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Populate });
                if (GCData != null)
                {
                    controller.UserId = GCData.id;
                    controller.UserName = GCData.name;
                }
                break;
        }
    }

    public static T Last<T>(this T[] array)
    {
        return array[array.Length - 1];
    }

    public static void SaveTextureToFile(Texture2D texture, string filename)
    {
        try
        {
            File.WriteAllBytes(Application.persistentDataPath + "/" + (filename.EndsWith(".jpg") ? filename : filename + ".jpg"), texture.EncodeToJPG());
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    public static Sprite LoadTextureFromFile(string filename, Sprite defaultAvatar)
    {
        Sprite retval = defaultAvatar;

        try
        {
            byte[] avatarByteArray = File.ReadAllBytes(Application.persistentDataPath + "/" + (filename.EndsWith(".jpg") ? filename : filename + ".jpg"));
            Texture2D fbAvatar = new Texture2D(50, 50);
            fbAvatar.filterMode = FilterMode.Trilinear;
            fbAvatar.LoadImage(avatarByteArray);
            fbAvatar.filterMode = FilterMode.Trilinear;
            retval = Sprite.Create(fbAvatar, new Rect(0.0f, 0.0f, fbAvatar.width, fbAvatar.height), new Vector2(0.5f, 0.5f));
        }
        catch (Exception ex)
        {
            retval = defaultAvatar;
            Debug.LogException(ex);
        }

        return retval;
    }

    public static Texture2D TryLoadTextureFromFile(string filename)
    {
        Texture2D retval = null;

        try
        {
            byte[] avatarByteArray = File.ReadAllBytes(Application.persistentDataPath + "/" + (filename.EndsWith(".jpg") ? filename : filename + ".jpg"));
            retval = new Texture2D(50, 50);
            retval.LoadImage(avatarByteArray);
        }
        catch (Exception ex)
        {
            retval = null;
            Debug.LogException(ex);
        }

        return retval;
    }
    #endregion

    #region Event Handlers
    public static void AddListenerToButton(Button b, Action<string> callBack)
    {
        b.onClick.AddListener(delegate { callBack.Invoke(b.name); });
    }

    #endregion
}
