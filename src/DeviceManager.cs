using System;
using UnityEngine;

/// <summary>
/// The machine: whether it is a pro workstation, the display's resolution and the network.
/// </summary>
public class DeviceManager : Singleton<DeviceManager> {
    public const int LGScreenWidth = 1536;
    public const int LGScreenHeight = 2048;

    public static event Action<bool> OnInternetConnectionStatusChanged;

    static NetworkReachability reachability;

    /// <summary>
    /// A pro workstation is started with -proworkstation.
    /// </summary>
    public static bool GetIsProWorkstation() {
        return Array.IndexOf(Environment.GetCommandLineArgs(), "-proworkstation") >= 0;
    }

    public static bool GetIsInternetConnected() {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    void Update() {
        NetworkReachability now = Application.internetReachability;
        if (now != reachability) {
            reachability = now;
            if (OnInternetConnectionStatusChanged != null) {
                OnInternetConnectionStatusChanged(GetIsInternetConnected());
            }
        }
    }
}
