/*
 * Lets a running instance take commands from later launches through JSON files in an IPC folder
 * under persistentDataPath. IsInstanceAlreadyRunning uses a named mutex to pick the first process,
 * and a later one writes a file with SendMessage and then quits. The first process calls
 * ListenForMessages, whose watcher reports new files on a background thread. Those files are
 * queued on a hidden TaskExecutor, so ParseIPCFile reads, deletes and hands each message to the
 * callback on Unity's main thread.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using UnityEngine;
using System.Threading;

public static class IPC
{

    static FileSystemWatcher watcher;
    static TaskExecutor coroObj;
    const string extension = ".libraryipc";

    /// <summary>
    /// Set by ListenForMessages; ParseIPCFile calls it with action, type and id in that order.
    /// </summary>
    private static IPCCallback _ipcCallback;

    [Serializable]
    public struct IPCMessage
    {
        public string id;
        public string type;
        public string action;
    }

    internal static void StopListening()
    {

        if (coroObj && coroObj.gameObject)
        {
            UnityEngine.Object.Destroy(coroObj.gameObject);
            coroObj = null;
        }

        if (watcher != null)
        {
            watcher.EnableRaisingEvents = false;
            watcher = null;
        }
    }

    static string GetIPCPath()
    {
        return Path.Combine(Application.persistentDataPath , "IPC");
    }

    internal static void ListenForMessages(IPCCallback cb)
    {
        _ipcCallback = cb ;

        // The executor has to exist before the watcher is enabled, because _OnFileCreated
        // schedules onto it.
        coroObj = new GameObject("File System Watcher").AddComponent<TaskExecutor>();
        coroObj.gameObject.hideFlags = HideFlags.HideAndDontSave;
        UnityEngine.Object.DontDestroyOnLoad(coroObj.gameObject);

        string ipcPath = GetIPCPath();
        Debug.Log("ipc path:" + ipcPath);
        if (!Directory.Exists(ipcPath))
        {
            Directory.CreateDirectory(ipcPath);
        }
        else if (Directory.GetFiles(ipcPath).Length > 0)
        {
            //remove all existing messages , perhaps from a previous run
            foreach (string msgFile in Directory.GetFiles(ipcPath))
            {
                File.Delete(msgFile);
            }
        }

        Debug.Log("watching " + ipcPath);
        watcher = new FileSystemWatcher(ipcPath, "*" + extension);
        watcher.IncludeSubdirectories = false;
        watcher.Created += _OnFileCreated;
        watcher.EnableRaisingEvents = true;
    }

    internal static void _OnFileCreated(object source, FileSystemEventArgs e)
    {
        try
        {
            if (e.ChangeType == WatcherChangeTypes.Created)
            {
                // FileSystemWatcher raises this on a worker thread, so the parse is queued rather
                // than run here, because the Unity calls in ParseIPCFile must run on the main
                // thread.
                coroObj.ScheduleCoroutine(ParseIPCFile(e.FullPath));
            }
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }


    static Mutex singleInstanceMutex ;
    private const string singleInstanceGUID = "2ab1beae-48d3-48b5-b9f4-3adb6d50c04z" ;

    internal static bool IsInstanceAlreadyRunning()
    {
        bool createdNew = false;
        var mutexName = string.Format("Global\\{0}", singleInstanceGUID);
        // With the Global prefix the name is shared across sessions on Windows. createdNew is true
        // only for the first process, which then owns the mutex. The field keeps the mutex
        // referenced until StopSingleInstance releases it.
        singleInstanceMutex = new Mutex(initiallyOwned: true, name: mutexName, createdNew: out createdNew);
        if (!createdNew)
        {
            singleInstanceMutex = null;
        }
        return !createdNew;
    }

    internal static void StopSingleInstance()
    {
        if (singleInstanceMutex != null)
        {
            try
            {
                singleInstanceMutex.ReleaseMutex();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    private static IEnumerator ParseIPCFile(string path)
    {
        Debug.Log("ParseIPCFile " + path);
        // The first read waits 0.15 s. Later failed reads, such as a file the sender is still
        // writing, are retried below.
        yield return new WaitForSeconds(0.15f);

        IPCMessage message = new IPCMessage();
        bool success = false;
        int retries = 10;
        // The loop body runs nine times, as retries counts 9 down to 1. Each failed read waits
        // 0.05 s, and success stays true once any read has worked.
        while (--retries > 0)
        {
            try
            {
                message = JsonUtility.FromJson<IPCMessage>(File.ReadAllText(path));
                success = true;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            if(!success)
                yield return new WaitForSeconds(0.05f);
        }

        try{
        File.Delete(path);
        }catch(Exception e){
        Debug.LogException(e);
        }
        if (success)
        {
            Debug.Log("! received message: id is '" + message.id + "', type is '" + message.type + "', action is: '" + message.action + "'");
            if (_ipcCallback != null)
            {
                _ipcCallback(message.action, message.type, message.id);
            }
        }
        else
        {
            Debug.LogError("could not get ipc message");
        }
    }

    internal static void SendMessage(string action, string type, string id)
    {
        var message = new IPCMessage ();
        message.action = action;
        message.type = type;
        message.id = id;

        var jsonMessage = JsonUtility.ToJson(message);
        // Random.Range with ints excludes the upper bound, so names run from message-0 to
        // message-99999998 plus the extension. The listener's watcher only picks up files with
        // that extension.
        var filename = Path.Combine(GetIPCPath(), "message-" + UnityEngine.Random.Range(0, 99999999) + extension);
        File.WriteAllText(filename, jsonMessage);
		Debug.Log("Created IPC file at " + filename );
    }

    public delegate void IPCCallback(string action, string type, string id);
}
