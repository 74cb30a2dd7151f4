using UnityEngine;

/// <summary>
/// A hint that shows while its target focus is positive.
/// </summary>
public class FocusHintController : MonoBehaviour {
    public GameObject hintRootObject;

    public void SetTargetFocus(float target) {
        hintRootObject.SetActive(target > 0);
    }
}
