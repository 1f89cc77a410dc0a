using UnityEngine;
using System.Collections.Generic;
using System.Runtime.InteropServices; // For DLL Import.
using System.Threading;

/* *
 * This script is placed on your gameobject in your godscene to store important debug information: errors and info
 * 
 * It is associated with the static errorLog to allow any file to report an error to the file
 * 
 * */


public class ErrorLogger : MonoBehaviour {
    public static List<string> log = new List<string>();
    public static List<string> info = new List<string>();
    public string output = string.Empty;
    public string stack = string.Empty;
	protected Dictionary<string, bool> pastErrors = new Dictionary<string, bool> ();
	protected static int frameCounter = 5; //for threads to clean their resources up

    public static object logLocker = new object();
    public static object threadListLocker = new object();
    public static List<Thread> threadList = new List<Thread>();

	void OnEnable()
    {   Application.RegisterLogCallback(HandleLog);
    }

    void OnDisable()
    { Application.RegisterLogCallback(null); }

    public static void AddThread(Thread t)
    { lock (threadListLocker) { threadList.Add(t); } }

    // Update is called once per frame.
	void Update () 
    {
	}

    void HandleLog(string logString, string stackTrace, LogType type)
    { //check if error - may not be necessary because of unhanded exception getting thrown by unity, but it never hurts to be safe with the nightmare of logging

        //check if LogType is "Error" or "Exception"
        if (type == LogType.Error || type == LogType.Exception)
        {   //check to see we haven't logged this error before, because it can be called every frame or anytime you hit the button or something
            if (!pastErrors.ContainsKey(logString))
            {
                //log an error
                LogError(logString);

                //log that we have logged this error
                pastErrors[logString] = true;
            }
        }
    }

    //2 ways to post a threaded error:
    //error: pass message, logged and shown as string as error message
    //exception: pass exception, logged and shown with exception object
    public static void HandleThreadedError(string logString)
    {
        LogError(logString);//call it normal so it collects shit for the error report
        Debug.LogError(logString);
    }
    public static void HandleThreadedException(System.Exception ex)
    {
        LogError(ex.Message);//call it normal so it collects shit for the error report
        Debug.LogException(ex);
    }

    public static void LogError(string logString)
    {
        lock (logLocker) //save the error message to log- later we'll process and log this all to file
        { log.Add(logString); }
    }

    public static void AddInfo(string logString)
    {
        lock (logLocker) //save a message with (usually) the autosave
        { info.Add(logString); }
    }

    public static void ShowError(string logString)
    {
        if (App.beta)
        {
            GeneralUI.popupDialog.Show("Error detected", "Error detected.  Please post a bug report on the beta test forum.  \nPlease attach to your report: 'Autosave.sav' & 'Autosave (End Turn).sav (My Docs\\My Games\\Order of Battle - Pacific\\SaveGames) and \n" +
                "'output_log.txt' (Order of Battle - Pacific_Data folder in the game's root folder). YOU CAN CONTINUE PLAYING AFTER MAKING YOUR REPORT.", "icon_error", delegate()
            {
                AddInfo(logString);
            }, 1);
        }
        else
            GeneralUI.popupDialog.Show("Error detected", logString, "icon_error");
    }
}
