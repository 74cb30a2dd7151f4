using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The stack of views under the main canvas. A pushed view hides the one below it; an overlay
/// stays over it. Each view is built with its layout before it wakes, as its prefab would be.
/// </summary>
public class ViewManager : Singleton<ViewManager> {
    public enum ViewType { Loading, Search, Settings, Info, MemoryManagement, Exit }
    public enum OrientationMode { Landscape, Portrait }

    /// <summary>
    /// The controller of each view, in ViewType's order.
    /// </summary>
    static readonly Type[] controllers = {
        typeof(LoadingViewController), typeof(SearchViewController), typeof(SettingsViewController),
        typeof(InfoViewController), typeof(MemoryManagementViewController), typeof(ViewController)
    };

    /// <summary>
    /// What each toggle of a layout calls when flipped, as its prefab wires it.
    /// </summary>
    static readonly Dictionary<string, string> toggleHandlers = new Dictionary<string, string> {
        { "audioToggle", "OnAudioAreaTouch" }, { "killToggle", "OnKillAreaTouch" },
        { "debugToggle", "OnDebugDisplayAreaTouch" }, { "hideSettingsNextTimeToggle", "SetHide" }
    };

    readonly List<ViewController> views = new List<ViewController>();

    public static OrientationMode GetOrientation() {
        return Screen.height > Screen.width ? OrientationMode.Portrait : OrientationMode.Landscape;
    }

    static ViewController GetTopView() {
        return instance.views[instance.views.Count - 1];
    }

    public static ViewType GetCurrentView() {
        return (ViewType)Enum.Parse(typeof(ViewType), GetTopView().name);
    }

    public static void PushView(ViewType type, bool overlay = false) {
        if (!overlay && instance.views.Count > 0) {
            GetTopView().gameObject.SetActive(false);
        }
        GameObject view = new GameObject(type.ToString());
        view.SetActive(false);
        view.transform.SetParent(MainCanvasBridge.instance.transform);
        Layout(view.AddComponent(controllers[(int)type]));
        if (type == ViewType.Exit) {
            AddChild<Button>(view.transform, "quitButton").onClick.AddListener(Application.Quit);
        }
        instance.views.Add(view.GetComponent<ViewController>());
        view.SetActive(true);
    }

    /// <summary>
    /// Destroys the top view and shows the one below; the last view stays.
    /// </summary>
    public static void PopView() {
        if (instance.views.Count < 2) {
            return;
        }
        ViewController top = GetTopView();
        instance.views.Remove(top);
        Destroy(top.gameObject);
        GetTopView().gameObject.SetActive(true);
    }

    public static void Refresh(bool all) {
        foreach (ViewController view in GetViews(all)) {
            view.Refresh();
        }
    }

    public static void Request(bool all) {
        foreach (ViewController view in GetViews(all)) {
            view.Request();
        }
    }

    static List<ViewController> GetViews(bool all) {
        return all ? new List<ViewController>(instance.views) : new List<ViewController> { GetTopView() };
    }

    public static T AddChild<T>(Transform parent, string name) where T : Component {
        return (T)AddChild(typeof(T), parent, name);
    }

    /// <summary>
    /// A child object holding a component of the type; a button gets a label.
    /// </summary>
    static Component AddChild(Type type, Transform parent, string name) {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent);
        if (type == typeof(Transform)) {
            return child.transform;
        }
        if (type == typeof(Button)) {
            AddChild<Text>(child.transform, "Text");
        }
        return child.AddComponent(type);
    }

    /// <summary>
    /// Gives the component a child named after each of its UI fields: arrays get one child per
    /// share network, four description texts, or one; the project's own components get their
    /// layout too.
    /// </summary>
    public static void Layout(Component component) {
        foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
            Type type = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
            if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) {
                continue;
            }
            if (!field.FieldType.IsArray) {
                field.SetValue(component, MakeChild(component, type, field.Name));
                continue;
            }
            int count = field.Name == "shareButtons" ? Enum.GetValues(typeof(ShareManager.SocialMediaType)).Length : field.Name == "buttonDescriptionTexts" ? 4 : 1;
            Array children = Array.CreateInstance(type, count);
            for (int i = 0; i < count; ++i) {
                children.SetValue(MakeChild(component, type, field.Name + i), i);
            }
            field.SetValue(component, children);
        }
    }

    static object MakeChild(Component component, Type type, string name) {
        if (type == typeof(GameObject)) {
            return AddChild(typeof(Transform), component.transform, name).gameObject;
        }
        Component made = AddChild(type, component.transform, name);
        string handler;
        if (type.Assembly == typeof(ViewManager).Assembly) {
            Layout(made);
        }
        else if (made is Toggle && toggleHandlers.TryGetValue(name, out handler)) {
            ((Toggle)made).onValueChanged.AddListener((UnityAction<bool>)Delegate.CreateDelegate(typeof(UnityAction<bool>), component, handler));
        }
        return made;
    }
}
