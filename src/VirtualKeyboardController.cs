using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// RequireComponent keeps an InputField on this object, which Awake fetches.
/// </summary>
[RequireComponent(typeof(InputField))]
public class VirtualKeyboardController : MonoBehaviour, IPointerClickHandler
{

	InputField inputField;

	// Use this for initialization
	void Awake () {


		inputField = GetComponent<InputField>();
		if (inputField) {
			inputField.onEndEdit.AddListener(OnEndEdit);
		}
	}

	// Opens the on-screen keyboard when the field is clicked
	public void OnPointerClick(PointerEventData eventData) {
		// The on-screen keyboard opens on click only on pro workstations.
		if (DeviceManager.GetIsProWorkstation()) {
			OnScreenKeyboard.Show(inputField);
		}
	}

	public void OnEndEdit (string value) {

		// Do nothing
	}

}
