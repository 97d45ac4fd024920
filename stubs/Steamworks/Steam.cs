// Stand-in for the Steam client API (Steamworks): a signed-in user with a blank 184x184 avatar,
// and stats kept by name in a file in the data folder, as Steam keeps them for the player between
// starts. No Steam client or server is reached.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Steamworks
{
    public struct CSteamID
    {
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
    }

    public static class SteamUser
    {
        /// <summary>
        /// Always the fixed ID 1; Steam gives the signed-in user's own 64-bit ID.
        /// </summary>
        public static CSteamID GetSteamID() => new CSteamID(1);
    }

    public static class SteamFriends
    {
        public static string GetPersonaName() => "Player";
        /// <summary>The avatar's image handle (1: the blank avatar).</summary>
        public static int GetLargeFriendAvatar(CSteamID steamIDFriend) => 1;
    }

    public static class SteamUtils
    {
        const uint Side = 184;
        public static bool GetImageSize(int iImage, out uint pnWidth, out uint pnHeight)
        {
            bool ok = iImage == 1;
            pnWidth = ok ? Side : 0;
            pnHeight = ok ? Side : 0;
            return ok;
        }
        public static bool GetImageRGBA(int iImage, byte[] pubDest, int nDestBufferSize)
        {
            if (iImage != 1 || nDestBufferSize < Side * Side * 4) return false;
            // Fills the buffer with zeros, a fully transparent black image, where Steam copies the
            // avatar's real pixels.
            Array.Clear(pubDest, 0, (int)(Side * Side * 4));
            return true;
        }
    }

    public static class SteamUserStats
    {
        static string FilePath => Path.Combine(UnityEngine.Application.persistentDataPath, "SteamStats.txt");

        /// <summary>The stats in the file: one a line, name and value.</summary>
        static Dictionary<string, double> Read()
        {
            var stats = new Dictionary<string, double>();
            if (!File.Exists(FilePath)) return stats;
            foreach (string line in File.ReadAllLines(FilePath))
            {
                string[] p = line.Split('\t');
                stats[p[0]] = double.Parse(p[1], CultureInfo.InvariantCulture);
            }
            return stats;
        }

        static bool Write(Dictionary<string, double> stats)
        {
            Directory.CreateDirectory(UnityEngine.Application.persistentDataPath);
            File.WriteAllLines(FilePath, stats.Select(s => s.Key + "\t" + s.Value.ToString("R", CultureInfo.InvariantCulture)));
            return true;
        }

        static bool Set(string name, double value)
        {
            Dictionary<string, double> stats = Read();
            stats[name] = value;
            return Write(stats);
        }

        public static bool RequestCurrentStats() => true;
        public static bool RequestUserStats(CSteamID steamIDUser) => true;
        /// <summary>
        /// Uploads nothing here, since each SetStat has already written the file; Steam sends
        /// changed stats to its servers only on StoreStats.
        /// </summary>
        public static bool StoreStats() => true;
        public static bool GetStat(string pchName, out int pData)
        {
            bool ok = Read().TryGetValue(pchName, out double v);
            pData = (int)v;
            return ok;
        }
        public static bool GetStat(string pchName, out float pData)
        {
            bool ok = Read().TryGetValue(pchName, out double v);
            pData = (float)v;
            return ok;
        }
        public static bool SetStat(string pchName, int nData) => Set(pchName, nData);
        public static bool SetStat(string pchName, float fData) => Set(pchName, fData);
        public static bool ResetAllStats(bool bAchievementsToo) => Write(new Dictionary<string, double>());
    }
}
