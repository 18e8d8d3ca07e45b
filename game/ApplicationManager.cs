/*
 * Bootstraps the application once: the first instance sets the frame rate, screen sleep and tween
 * timing, creates game time and starts the analytics session, and in debug builds mirrors log
 * messages to a file. Later duplicates remove themselves before Init can run again. The log file
 * is a static writer shared with the threaded log callback, which locks on it so that each entry
 * is written as one block even when messages come from other threads. Pause, quit and the
 * per-frame Update forward to analytics and to the achievement update.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

public class ApplicationManager : MonoBehaviour 
{
    static StreamWriter logFile;

    public static ApplicationManager Instance
    {
        get;
        private set;
    }

    //Use this for initialization
    void Awake() 
    {
        if (Instance)
        {
            Destroy(this);
            return;
        }
   
        Instance = this;
        DontDestroyOnLoad(this);

        Init();
    }

    void Init()
    {
        Application.targetFrameRate = 30;
		Screen.sleepTimeout = 0;
        iTween.Defaults.useRealTime = true;

        GameTime.Create();

        Statistics.Analytics.SessionStart();
        Statistics.Analytics.RegisterDeviceInfo();

        // Assigned the current time whenever the first instance runs Init.
        Persistence.InstallTime = DateTime.Now;

        // The file is opened before the callback is registered, so early messages already find a
        // writer; the callback also returns while the writer is still null.
        OpenLogFile();
        Application.RegisterLogCallbackThreaded(LogCallback);
    }

    static void OpenLogFile()
    {
        if (Debug.isDebugBuild)
        {
            string logFilePath = Application.persistentDataPath + "/log.txt";
            string prevFilePath = Application.persistentDataPath + "/prevlog.txt";
            // Rotates the last log: an older prevlog is deleted first, because File.Move throws
            // when the target file already exists.
            if(File.Exists(logFilePath))
            {
                //copying file is too lengthly operation
                if (File.Exists(prevFilePath))
                {
                    File.Delete(prevFilePath);
                }
                File.Move(logFilePath, prevFilePath);
            }
            logFile = new StreamWriter(logFilePath, false, Encoding.UTF8);
        }
    }

    static void LogCallback(string log, string callstack, LogType logType)
    {
        if (!Debug.isDebugBuild)
        {
            return;
        }

        if (null == logFile)
        {
            return;
        }

        lock (logFile)
        {
            // Plain Log entries get no prefix; other types start with their name, for example
            // "Warning ".
            if(logType != LogType.Log)
            {
                WriteLogType(logFile, logType);
            }
            logFile.WriteLine(log);
            // WriteLine already ends the message line, so this adds a blank line between the
            // message and its stack trace.
            logFile.Write(logFile.NewLine);
            logFile.Write(callstack);
            logFile.Write(logFile.NewLine);
            logFile.Flush();
        }
    }

    private static void WriteLogType(StreamWriter logFile, LogType logType)
    {
        logFile.Write(logType.ToString());
        logFile.Write(" ");
    }

    void OnApplicationPause(bool pause)
    {
        Statistics.Analytics.SessionPause(pause);
    }

    void OnApplicationQuit()
    {
        Statistics.Analytics.SessionFinish();
    }
	
	void Start()
	{
		FlashlightController.init();
	}

    void Update()
    {
        Achievement.UpdateAchievements();
    }

    private void LowMemoryWarning()
    {
        Debug.Log("LowMemoryWarning");
        CleanMemory();
    }

    private void CleanMemory()
    {
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        Debug.Log("Clean all memory");
    }
}
