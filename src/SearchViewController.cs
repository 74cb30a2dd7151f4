using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Search screen. Results arrive asynchronously, and the grid is laid out again when a search
/// response resolves.
/// </summary>
public class SearchViewController : ViewController {

	public Transform gridRoot;
	public GameObject emptyHintAreaRoot;
	public Text titleText;
	public GameObject subtitleRootObject;
	public GameObject clearButtonRootObject;
	public GameObject fixedHeader;
	public InputField inputField;

	void Awake () {

		// In portrait, ending an edit in the field also starts a search, besides the
		// MainCanvasBridge event subscribed below.
		if (ViewManager.GetOrientation() == ViewManager.OrientationMode.Portrait) {

			// add listener for when the user enters a search term
			if (inputField != null) {
				inputField.onEndEdit.AddListener(OnSearchTermEntered);
			}

			if (clearButtonRootObject != null) {
				clearButtonRootObject.SetActive(false);
			}
		}


		// Clears earlier results and resets to a single page before any search runs.
		LayoutManager.SetBrowserItemIDs(null);
		LayoutManager.SetActiveNavigationBarItem(ViewManager.ViewType.Search);
		LayoutManager.SetNumPages(1);

		if (titleText != null) {
			titleText.text = "What would you like to search for?";
		}

		if (subtitleRootObject != null) {
			subtitleRootObject.SetActive(false);
		}

		DownloadManager.OnRequestedDataResolved += RequestedDataResolved;
		MainCanvasBridge.OnSearchTermEntered += OnSearchTermEntered;

	}

	void OnDestroy () {

		// The static events are unsubscribed so a destroyed view is never called back.
		MainCanvasBridge.OnSearchTermEntered -= OnSearchTermEntered;
		DownloadManager.OnRequestedDataResolved -= RequestedDataResolved;
		if (fixedHeader != null) {
			Destroy(fixedHeader);
		}

	}

	// Actually layout the browser items
	public override void Refresh () {

		LayoutManager.LayoutBrowserItems(gridRoot);

		// We don't have any grid items yet, show the empty area hint
		if (emptyHintAreaRoot != null) {
			emptyHintAreaRoot.SetActive(gridRoot == null || gridRoot.childCount == 0);
		}
	}

	// We only want to refresh when we get results
	void RequestedDataResolved (string url) {

		// Every request resolves through this shared event. Only search responses refresh the
		// grid.
		if (url.Contains("http://library.renvoza.com/search/?")) {
			Refresh();
		}
	}

	// Called by the embedded virtual keyboard when the search term changes
	public void OnSearchTermChanged (string term) {

		// We want to disable the clear button if the field is empty.
		if (clearButtonRootObject != null) {
			clearButtonRootObject.SetActive(!string.IsNullOrEmpty(term));
		}
	}

	// Called by Carousel Panel as well as embedded virtual keyboard
	public void OnSearchTermEntered (string term) {

		// Terms entered while the on-screen keyboard is active are ignored.
		if (OnScreenKeyboard.GetActive()) {
			return;
		}

		// Update the title bar
		if (titleText) {
			titleText.text = "Showing results for: " + term;
		}

		if (subtitleRootObject != null) {
			subtitleRootObject.SetActive(true);
		}

		if (string.IsNullOrEmpty(term)) {
			LayoutManager.SetBrowserItemIDs(null);
			Refresh();
			return;
		}

		if (fixedHeader != null) {
			LayoutManager.AddFixedHeader(fixedHeader.transform);
		}

		// A leading '#' marks a tag search. "#red" queries "red" in the tag field only. Other
		// terms search name, description, author and tag.
		bool isTagSearch = term.Length > 0 && term[0] == '#';
		// if tag search is indicated, remove the indicator character and make the API query with "field" as "tag"
		if (isTagSearch) term = term.Substring(1);
		// The term is escaped so spaces and symbols stay intact in the query string.
		DownloadManager.RequestData("http://library.renvoza.com/search/?q=" + WWW.EscapeURL(term) + "&field=" + (isTagSearch ? "tag" : "name,description,author,tag"));
	}

	public void OnClear () {

		if (inputField != null) {
			inputField.text = string.Empty;
			inputField.Select();

			if (DeviceManager.GetIsProWorkstation()) {
				OnScreenKeyboard.Show(inputField);
			}
		}
	}

}
