/*
 * A pause menu that stops game time while shown and lets the player toggle sound effects, music,
 * hints and the Mayan number mode, saving each choice to UserData. Show reloads the saved settings
 * into the toggles before changing visibility and Time.timeScale. Each Set handler reads its
 * toggle, shows or hides that toggle's Off child, stores the flag and plays an on or off sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelPause : MonoBehaviour {

	public GoogleAnalyticsV3 googleAnalytics;
	public Toggle effects;
	public Toggle music;
	public Toggle hints;
	public Toggle mayan;
	public Button resume;
	public Button restart;
	
	void Start() {
		
		this.effects.isOn = UserData.Instance.soundFX;
		
		this.music.isOn = UserData.Instance.soundMusic;
		
		this.hints.isOn = UserData.Instance.showHint;
		
		this.mayan.isOn = UserData.Instance.isMayan;
	}
	
	public void Show(bool status) {
		// Calling Start here refreshes the toggles from UserData on every show, not only when the
		// component first starts.
		Start();
		this.gameObject.SetActive(status);
		if(status) {
			//Pause and Resume
			Time.timeScale = 0f;
		} else {
			//Resume
			Time.timeScale = 1f;
		}
	}
	
	public void SetEffect() {
		var playEffect = effects.isOn;
		
		Debug.Log("SetEffect: " + playEffect);
		
		// Each toggle has a child named Off that is visible while the option is off.
		effects.gameObject.transform.Find("Off").gameObject.SetActive(!playEffect);
		
		UserData.Instance.soundFX = playEffect;
		
		if(!playEffect) {
			MayaSounds.playFX(MayaSounds.OFF);
			MayaSounds.muteFX();
		} else {
			MayaSounds.playFX(MayaSounds.ON);
			MayaSounds.unmuteFX();
		}
	}
	
	public void SetMusic() {
		var playMusic = music.isOn;
		
		Debug.Log("SetMusic: " + playMusic);
		
		music.gameObject.transform.Find("Off").gameObject.SetActive(!playMusic);
		
		UserData.Instance.soundMusic = playMusic;
		
		if(!playMusic) {
			MayaSounds.muteMusic();
			MayaSounds.playFX(MayaSounds.OFF);
			MayaSounds.playMusic(MayaSounds.MAYAN_THEME);
		} else {
			MayaSounds.unmuteMusic();
			MayaSounds.playFX(MayaSounds.ON);
			MayaSounds.playMusic(MayaSounds.MAYAN_THEME);
		}
	}
	
	public void SetHints() {
		var showHints = hints.isOn;
		
		hints.gameObject.transform.Find("Off").gameObject.SetActive(!showHints);
		
		UserData.Instance.showHint = showHints;
		
		if(!showHints) {
			MayaSounds.playFX(MayaSounds.OFF);
		} else {
			MayaSounds.playFX(MayaSounds.ON);
		}
	}
	
	public void SetMayan() {
		var activeMayan = mayan.isOn;
		
		// On a Mayan level the mode is forced on, overriding the player's toggle.
		if(GameSets.Instance.isMayanLevel) {
			activeMayan = true;
			mayan.isOn = true;
		}
		
		mayan.gameObject.transform.Find("Off").gameObject.SetActive(!activeMayan);
		
		UserData.Instance.isMayan = activeMayan;
		
		if(!activeMayan) {
			MayaSounds.playFX(MayaSounds.OFF);
			GameData.NUMBER_MODE = GameData.NUMBER_MODE_ARABIGO;
		} else {
			MayaSounds.playFX(MayaSounds.ON);
			GameData.NUMBER_MODE = GameData.NUMBER_MODE_MAYAN;
		}
		
		// The mode change is logged only when the player could choose it, not when a Mayan level
		// forced it.
		if(!GameSets.Instance.isMayanLevel) {
			googleAnalytics.LogEvent("GameMode", "ChangeMode", GameData.NUMBER_MODE, 0);
		}
	}
}
