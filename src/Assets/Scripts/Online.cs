/*
 * Holds the online session state and builds the server URLs the game uses, with static helpers
 * choosing between a fixed default host and the static server override, and between beta/test and
 * live paths. The URL fields below are computed from GetHost when an Online is constructed, so
 * server must be set before that for the override to reach them. DownloadPlayerBatches fills four
 * name lists from text files, and SetError records an error message with an optional retry
 * callback. The static helpers and DownloadPlayerBatches read and write App.online rather than the
 * instance they are called on.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

public class Online
{    
    public bool connected = false;
    public Player player = null;
    public Texture2D avatar;

    public const string GAME_NAME = "order_of_battle_pacific";
    public const string PBEM_SERVER_NAME = "PBEM2";
    public const string PBEM_SERVER_TEST_NAME = "PBEM2_test";

    private const string dlc_path = "order_of_battle/";

    /// <summary>
    /// Empty means no override. Any other value replaces the whole default host in every GetHost
    /// call.
    /// </summary>
    public static string server = string.Empty;

    public string login = string.Empty;
    public string password = string.Empty;
    public string email = string.Empty;

    public int kickTimeRequirement;

    public string IP = string.Empty;
    /// <summary>
    /// With no override and App.beta false, this ends in "PBEM2/order_of_battle_pacific/". The path
    /// is fixed at construction, so a later change to App.beta does not alter it.
    /// </summary>
    public string pbem_path = GetHost("http://www.publisher.example/") + GetServerName() + "/order_of_battle_pacific/";
    public string server_path = GetHost("http://www.publisher.example/") + "games_exchange/order_of_battle_pacific/";
    public string data_path = GetHost("http://www.studio.example/") + "data/" + App.appCode + "/";

    public CookieContainer cookieJar = new CookieContainer();    

    public List<string> developers = new List<string>();
    public List<string> betatesters = new List<string>();
    public List<string> publishers = new List<string>();
    public List<string> contributors = new List<string>();

    public int openChallenges = -1;
    public int ongoingGames = -1;

    public string serverVersion = "0.0.0";
    public string serverStatus = "Running";
    public DateTime serverTime = new DateTime(0);

    public string errorMessage = string.Empty;
    public bool errorRetry = false;
    public PopupDialog.YesFunc retryFunc = null;

    public static string GetHost(string host)
    {
        if (server != string.Empty)
        {
            return server;
        }
        return host;
    }

    public static string GetServerName()
    {
        if(App.beta)
        {
            return PBEM_SERVER_TEST_NAME;
        }
        return PBEM_SERVER_NAME;
    }

    /// <summary>
    /// Beta builds use a separate "beta/" folder under the same host instead of dlc_path.
    /// </summary>
    public static string GetDLCPath()
    {
        if(App.beta)
        {
            return GetHost("http://usercontent.publisher.example/") + "order_of_battle/beta/";
        }
        return GetHost("http://usercontent.publisher.example/") + dlc_path;
    }

    public static string GetPatchPath()
    {
        // Beta is checked before developer, so a build with both flags set gets "beta/". For
        // example, a 64-bit Windows developer build that is not beta yields data_path +
        // "patch/dev/pc_64/".
        string path = App.online.data_path + "patch/";

        if (App.beta)
        {
            path += "beta/";
        }
        else if(App.developer)
        {
            path += "dev/";
        }
        else
        {
            path += "live/";
        }

        if (Application.platform == RuntimePlatform.OSXPlayer)
        {
            path += "mac/";
        }
        else if (System.IntPtr.Size == 8)
        {
            path += "pc_64/";
        }
        else
        {
            path += "pc/";
        }

        return path;
    }

    /// <summary>
    /// Each list is cleared before its file is fetched, so a null stream from a failed download
    /// leaves that list empty instead of holding old names. Every line read, blank ones included,
    /// becomes one entry.
    /// </summary>
    public void DownloadPlayerBatches()
    {
        Stream data = null;
        StreamReader reader = null;

        data = HTTP.Get(App.online.data_path + "developers.txt");
        App.online.developers.Clear();
        if (data != null)
        {
            reader = new StreamReader(data);

            while (!reader.EndOfStream)
            {
                App.online.developers.Add(reader.ReadLine());
            }
        }

        data = HTTP.Get(App.online.data_path + "publishers.txt");
        App.online.publishers.Clear();
        if (data != null)
        {
            reader = new StreamReader(data);

            while (!reader.EndOfStream)
            {
                App.online.publishers.Add(reader.ReadLine());
            }
        }

        data = HTTP.Get(App.online.data_path + "contributors.txt");
        App.online.contributors.Clear();
        if (data != null)
        {
            reader = new StreamReader(data);

            while (!reader.EndOfStream)
            {
                App.online.contributors.Add(reader.ReadLine());
            }
        }

        data = HTTP.Get(App.online.data_path + "testers.txt");
        App.online.betatesters.Clear();
        if (data != null)
        {
            reader = new StreamReader(data);

            while (!reader.EndOfStream)
            {
                App.online.betatesters.Add(reader.ReadLine());
            }
        }
    }

    public static void SetError(string error)
    {
        SetError(error, null);
    }

    /// <summary>
    /// errorRetry mirrors whether retryFunc is non-null. The one-argument overload passes null, so
    /// it also clears any earlier retry callback.
    /// </summary>
    public static void SetError(string error, PopupDialog.YesFunc retryFunc)
    {
        Debug.Log("Set Error: " + error);
        App.online.errorMessage = error;
        App.online.retryFunc = retryFunc;
        if (retryFunc != null)
        {
            App.online.errorRetry = true;
        }
        else
        {
            App.online.errorRetry = false;
        }
    }
}
