using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's data and the levels' figures, kept across scenes.
/// </summary>
public class Main : MonoBehaviour
{
    public class UserData
    {
        public int nowlevel = 1;
        public string nowcar = "Bus1";
        public int money;
    }

    public class LevelData
    {
        public float Time;
        public float g1st;
        public float g2st;
        public float g3st;
        public int nowStars;
        public int money;
        public int exmoney;
        public bool isunlcok;
    }

    static Main sington;

    UserData userData = new UserData();

    List<LevelData> levels = new List<LevelData>();

    public static Main Sington()
    {
        if (sington == null)
        {
            sington = new GameObject("Main").AddComponent<Main>();
        }

        return sington;
    }

    void Awake()
    {
        // Resources/LevelData: a header, then a line a level: level, Time, g1st, g2st, g3st, money, exmoney.
        string[] lines = ((TextAsset)Resources.Load("LevelData")).text.Trim().Split('\n');
        for (int i = 1; i < lines.Length; i++)
        {
            string[] f = lines[i].Split(',');
            levels.Add(new LevelData
            {
                Time = int.Parse(f[1]), g1st = int.Parse(f[2]), g2st = int.Parse(f[3]), g3st = int.Parse(f[4]),
                money = int.Parse(f[5]), exmoney = int.Parse(f[6])
            });
        }
    }

    public UserData GetUserData()
    {
        return userData;
    }

    /// <summary>
    /// Levels count from 1; a level past the last gets figures of its own that no level keeps.
    /// </summary>
    public LevelData GetNowLevelData(int level)
    {
        return level >= 1 && level <= levels.Count ? levels[level - 1] : new LevelData();
    }
}
