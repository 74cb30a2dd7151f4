using UnityEngine;

/// <summary>
/// Base for the scene's managers: the one instance is reachable through the static instance,
/// set in Awake.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
    public static T instance;

    protected virtual void Awake() {
        instance = this as T;
    }
}
