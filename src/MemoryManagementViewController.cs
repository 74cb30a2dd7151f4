/*
 * Settings screen that shows and changes the app and cache folders kept by DownloadManager. A
 * picker callback or the restore action asks DownloadManager to move to the new folder, then
 * refreshes the shortened path label and shows a status word. Each label's status is written by
 * its own coroutine, which waits out the Loading view first, and a newer message cancels the
 * pending one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PygmyMonkey.FileBrowser;

public class MemoryManagementViewController : ViewController {

	public Text appDirectoryPathText;
	public Text appDirectoryMessageText;
	public Text cacheDirectoryPathText;
	public Text cachedirectoryMessageText;

	/// <summary>
	/// Hold the pending message coroutine for each label, so the Set methods can stop it before
	/// starting another.
	/// </summary>
	private IEnumerator appDirectoryMessageCoroutine;
	private IEnumerator cacheDirectoryMessageCoroutine;

	void Awake () {

		UpdateAppDirectoryUI();

		if (appDirectoryMessageText) {
			appDirectoryMessageText.text = string.Empty;
		}

		UpdateCacheDirectoryUI();

		if (cachedirectoryMessageText) {
			cachedirectoryMessageText.text = string.Empty;
		}
	}

	// Input Methods

	// Called by the actual image inside the image group itself
	public void OnUpdateAppDirectoryAreaTouch () {

		SetAppDirectoryMessage(string.Empty);

		FileBrowser.OpenFolderPanel (
			"Select app directory",
			DownloadManager.GetAppDirectoryPath(),
			null,
			( bool canceled, string directoryPath) => {

				// Cancelling leaves the setting and label untouched; only the message cleared
				// above is affected.
				if (!canceled) {
					if (DownloadManager.SetAppDirectory(directoryPath, true)) {

						// Succeeded
						UpdateAppDirectoryUI();
						SetAppDirectoryMessage("MIGRATED");
					} else {
						// Not a valid path
						SetAppDirectoryMessage("INVALID PATH");						
					}					
				}
			} );
	}

	// Called by the image block around the clickable content
	public void OnUpdateCacheDirectoryAreaTouch () {

		SetCacheDirectoryMessage(string.Empty);

		FileBrowser.OpenFolderPanel (
			"Select cache directory",
			DownloadManager.GetCacheDirectoryPath(),
			null,
			( bool canceled, string directoryPath) => {

				if (!canceled) {
					if (DownloadManager.SetCacheDirectory(directoryPath, true)) {

						// Succeeded
						UpdateCacheDirectoryUI();
						SetCacheDirectoryMessage("MIGRATED");
					} else {
						// Not a valid path
						SetCacheDirectoryMessage("INVALID PATH");						
					}					
				}
			} );
	}

	public void OnClearCacheAreaTouch () {

		DownloadManager.ClearCache();
	}

	public void OnRestoreDefaultsAreaTouch () {

		// The app and cache folders are restored independently, so a failure on one still lets the
		// other proceed, and each label gets its own status.
		if (DownloadManager.SetAppDirectory(DownloadManager.GetDefaultAppDirectoryPath(), true)) {

			UpdateAppDirectoryUI();
			SetAppDirectoryMessage("MIGRATED");
		}
		else {
			SetAppDirectoryMessage("DEFAULT PATH ERROR");
		}

		if (DownloadManager.SetCacheDirectory(DownloadManager.GetDefaultCacheDirectoryPath(), true)) {
			UpdateCacheDirectoryUI();
			SetCacheDirectoryMessage("MIGRATED");
		} else {
			SetCacheDirectoryMessage("DEFAULT PATH ERROR");
		}
	}

	// Visuals
	private void UpdateAppDirectoryUI () {

		appDirectoryPathText.text = FormatPath(DownloadManager.GetAppDirectoryPath());
	}

	private void UpdateCacheDirectoryUI () {

		cacheDirectoryPathText.text = FormatPath(DownloadManager.GetCacheDirectoryPath());

	}

	private void SetAppDirectoryMessage (string message) {

		// Stopping the previous coroutine means only the latest message is written, even if an
		// older one is still waiting for loading to end.
		if (appDirectoryMessageCoroutine != null) {
			StopCoroutine(appDirectoryMessageCoroutine);
			appDirectoryMessageCoroutine = null;
		}

		appDirectoryMessageCoroutine = DoMessage(appDirectoryMessageText, message);
		StartCoroutine(appDirectoryMessageCoroutine);

	}

	private void SetCacheDirectoryMessage (string message) {

		if (cacheDirectoryMessageCoroutine != null) {
			StopCoroutine(cacheDirectoryMessageCoroutine);
			cacheDirectoryMessageCoroutine = null;
		}

		cacheDirectoryMessageCoroutine = DoMessage(cachedirectoryMessageText, message);
		StartCoroutine(cacheDirectoryMessageCoroutine);
	}

	private IEnumerator DoMessage (Text messageText, string message) {

		if (messageText == null) {
			yield break;
		}
		// Wait until we're not loading anymore.
		while (ViewManager.GetCurrentView() == ViewManager.ViewType.Loading) {
			yield return null;
		}

		// Checked again after the wait, since Unity reports a destroyed Text as null and the view
		// may have gone meanwhile.
		if (messageText != null) {
			messageText.text = message;
		}
	}

	private string FormatPath (string path) {

		// Paths over 55 characters keep the first and last 25 characters with " ... " between, so
		// the result is 55 long; a 70-character path loses its middle 20 characters.
		if (path.Length > 55) {
			return path.Substring(0,25) + " ... " + path.Substring(path.Length - 25);
		}
		return path;

	}


}
