using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The program's two scenes, built in code in place of Unity's scene files: the boot scene holds
/// the Startup object, which loads the main scene with the managers, the main canvas and the
/// Search view.
/// </summary>
public static class Scenes {
    public const string Boot = "Boot";
    public const string Main = "Main";

    public static void BuildBoot() {
        GameObject startupObject = new GameObject("Startup");
        startupObject.SetActive(false);
        Startup startup = startupObject.AddComponent<Startup>();
        startup.MainSceneName = Main;
        startup.debugCanvas = ViewManager.AddChild<Transform>(startupObject.transform, "debugCanvas").gameObject;
        startup.debugText = ViewManager.AddChild<Text>(startup.debugCanvas.transform, "debugText");
        startup.debugCanvas.SetActive(false);
        startupObject.SetActive(true);
    }

    public static void BuildMain() {
        GameObject managers = new GameObject("Managers");
        foreach (Type manager in new[] { typeof(ViewManager), typeof(LGRendererManager), typeof(LayoutManager), typeof(DownloadManager), typeof(DeviceManager), typeof(AudioManager) }) {
            managers.AddComponent(manager);
        }
        GameObject canvas = new GameObject("MainCanvas");
        canvas.SetActive(false);
        MainCanvasBridge bridge = canvas.AddComponent<MainCanvasBridge>();
        ViewManager.Layout(bridge);
        ViewManager.Layout(canvas.AddComponent<MessageManager>());
        canvas.SetActive(true);
        bridge.searchInputField.gameObject.AddComponent<VirtualKeyboardController>();
        ViewManager.PushView(ViewManager.ViewType.Search);
    }
}
