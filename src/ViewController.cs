/*
 * Base for screen controllers: subclasses override Refresh and Request, and shared handlers pop
 * the view or play sounds.
 */
using UnityEngine;
using UnityEngine.UI;

public class ViewController : MonoBehaviour {

	public virtual void Refresh () {}
	public virtual void Request () {}

	public void OnBackAreaTouch () {

		ViewManager.PopView();
		AudioManager.PlaySoundEffect(AudioManager.SoundEffectType.Cancel);
	}

	public void PlayClick () {
		AudioManager.PlaySoundEffect(AudioManager.SoundEffectType.Click);
	}

}
