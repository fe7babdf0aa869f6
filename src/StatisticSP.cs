/*
 * Keeps single-player statistics in static fields backed by PlayerPrefs. The static constructor
 * loads every counter once, defaulting to 0, on first use of the class. Each setter updates its
 * field and then writes and saves its key at once. Getters return only the cached field, so
 * PlayerPrefs changes made elsewhere are not seen by this class while it stays loaded.
 */
using UnityEngine;

public static class StatisticSP
{
    private static int games;
    private static int wins;
    private static int mars;
    private static int koks;
    private static int scores;
    private static int aimars;
    private static int aikoks;
    private static int oin;

    /// <summary>
    /// Several keys differ from the property names: WinStreak uses "oin", Score uses "aiscore",
    /// LoseMars uses "aimars" and LoseKoks uses "aikoks". Renaming a key leaves values saved under
    /// the old key unread.
    /// </summary>
    static StatisticSP()
    {
        games = PlayerPrefs.GetInt("games", 0);
        wins = PlayerPrefs.GetInt("wins", 0);
        oin = PlayerPrefs.GetInt("oin", 0);
        mars = PlayerPrefs.GetInt("mars", 0);
        koks = PlayerPrefs.GetInt("koks", 0);
        scores = PlayerPrefs.GetInt("aiscore", 0);
        aimars = PlayerPrefs.GetInt("aimars", 0);
        aikoks = PlayerPrefs.GetInt("aikoks", 0);
    }

    public static int Games
    {
        set 
        {
            games = value;
            // Saving after each SetInt flushes per assignment, so Games++ reads the cached value
            // and persists the new one immediately.
            PlayerPrefs.SetInt("games", games);
            PlayerPrefs.Save();
        }
        get
        {
            return games;
        }
    }

    public static int Wins
    {
        set 
        { 
            wins = value;
            PlayerPrefs.SetInt("wins", wins);
            PlayerPrefs.Save();
        }
        get
        {
            return wins;
        }
    }

    public static int WinStreak
    {
        set
        {
            oin = value;
            PlayerPrefs.SetInt("oin", oin);
            PlayerPrefs.Save();
        }
        get
        {
            return oin;
        }
    }

    public static int Mars
    {
        set
        {
            mars = value;
            PlayerPrefs.SetInt("mars", mars);
            PlayerPrefs.Save();
        }
        get
        {
            return mars;
        }
    }

    public static int Koks
    {
        set
        {
            koks = value;
            PlayerPrefs.SetInt("koks", koks);
            PlayerPrefs.Save();
        }
        get
        {
            return koks;
        }
    }

    public static int Score
    {
        set 
        {
            scores = value;
            PlayerPrefs.SetInt("aiscore", scores);
            PlayerPrefs.Save();
        } 
        get
        {
            return scores;
        }
    }

    public static int LoseMars
    {
        set
        {
            aimars = value;
            PlayerPrefs.SetInt("aimars", aimars);
            PlayerPrefs.Save();
        }
        get
        {
            return aimars;
        }
    }

    public static int LoseKoks
    {
        set
        {
            aikoks = value;
            PlayerPrefs.SetInt("aikoks", aikoks);
            PlayerPrefs.Save();
        }
        get
        {
            return aikoks;
        }
    }
}
