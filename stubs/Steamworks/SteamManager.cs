// Stand-in for the SteamManager script that starts the Steam client API: here the stand-in API is
// always ready.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    public static bool Initialized => true;
}
