// Stand-in for the Steam client API (Steamworks): a signed-in user with a blank 184x184 avatar,
// and stats kept by name in memory. No Steam client or server is reached.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public struct CSteamID
    {
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
    }

    public static class SteamUser
    {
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
            Array.Clear(pubDest, 0, (int)(Side * Side * 4));
            return true;
        }
    }

    public static class SteamUserStats
    {
        static readonly Dictionary<string, double> stats = new Dictionary<string, double>();

        public static bool RequestCurrentStats() => true;
        public static bool RequestUserStats(CSteamID steamIDUser) => true;
        public static bool StoreStats() => true;
        public static bool GetStat(string pchName, out int pData)
        {
            bool ok = stats.TryGetValue(pchName, out double v);
            pData = (int)v;
            return ok;
        }
        public static bool GetStat(string pchName, out float pData)
        {
            bool ok = stats.TryGetValue(pchName, out double v);
            pData = (float)v;
            return ok;
        }
        public static bool SetStat(string pchName, int nData) { stats[pchName] = nData; return true; }
        public static bool SetStat(string pchName, float fData) { stats[pchName] = fData; return true; }
        public static bool ResetAllStats(bool bAchievementsToo) { stats.Clear(); return true; }
    }
}
