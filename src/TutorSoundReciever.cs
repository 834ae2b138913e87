/*
 * Plays tutorial sound cues through SoundManager, one public method per cue. It keeps the handle
 * of the looped button-wave sound so that loop can be stopped later.
 */
using UnityEngine;

public class TutorSoundReciever : MonoBehaviour {
	/// <summary>
	/// Handle of the playing loop, or null when no loop is playing.
	/// </summary>
	int? buttonWaveSoundLink;
	
	public void ButtonWave() {
		// An earlier loop is stopped first, so the stored handle is the only one playing.
		StopButtonWave();
		buttonWaveSoundLink = SoundManager.PlayLooped ("tutorButtonWave");
	}
	/// <summary>
	/// When no loop is playing, this only clears the handle.
	/// </summary>
	public void StopButtonWave() {
		if (buttonWaveSoundLink != null)
			SoundManager.Stop (buttonWaveSoundLink);
		buttonWaveSoundLink = null;
	}
	public void BuyNewKnives() {
		SoundManager.Play ("tutorBuyNewKnives");
	}
	public void TryNextModes() {
		SoundManager.Play ("tutorTryNextModes");
	}
	public void CollectCombo() {
		SoundManager.Play ("tutorCollectCombo");
	}
	public void ShopFirst() {
		SoundManager.Play ("tutorShopFirst");
	}
	public void ShopSecond() {
		SoundManager.Play ("tutorShopSecond");
	}
	public void ShopThird() {
		SoundManager.Play ("tutorShopThird");
	}
	public void Swipe() {
		SoundManager.Play ("tutorSwipe");
	}
	public void Tap() {
		SoundManager.Play ("tutorTap");
	}
}
