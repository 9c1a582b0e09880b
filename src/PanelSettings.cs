/*
 * Settings panel that mirrors UserData flags into toggles when shown and writes each toggle change
 * back. Each of the five flag handlers reads its toggle, shows the toggle's Off child while it is
 * off, stores the flag in UserData.Instance and plays the on or off sound. Effects and music also
 * mute or unmute, and the mayan toggle switches GameData.NUMBER_MODE and logs the change to
 * analytics. Language toggles set UserData.Instance.language and Lang only when switched on.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelSettings : MonoBehaviour {
	public GoogleAnalyticsV3 googleAnalytics;
	public Toggle effects;
	public Toggle music;
	public Toggle hints;
	public Toggle mayan;
	public Toggle help;
	
	public Toggle langEN;
	public Toggle langES;
	public Toggle langPT;
	
	public Button close;

	/// <summary>
	/// Only the toggles' isOn values are set here; the Off children for these five are refreshed by
	/// the handlers, while the language ones are reset by SetLanguageInit.
	/// </summary>
	private void SetPanel(){
		this.effects.isOn = UserData.Instance.soundFX;
		this.music.isOn   = UserData.Instance.soundMusic;
		this.hints.isOn   = UserData.Instance.showHint;
		this.mayan.isOn   = UserData.Instance.isMayan;
		this.help.isOn    = UserData.Instance.showHelp;

		SetLanguageInit ();
	}
	
	/// <summary>
	/// The panel is refreshed from stored settings only when opened; hiding it leaves the toggles
	/// as they are.
	/// </summary>
	public void Show( bool status ){
		gameObject.SetActive ( status );
		if( status ) SetPanel ( );
	}

	public void SetHelp(){
		bool isOn = help.isOn;
		this.help.gameObject.transform.Find ("Off").gameObject.SetActive ( ! isOn );
		UserData.Instance.showHelp = isOn;

		if( ! isOn ){
			MayaSounds.playFX ( MayaSounds.OFF );
		}else{
			MayaSounds.playFX ( MayaSounds.ON );
		}
	}

	public void SetEffect(){
		bool isOn = effects.isOn;
		this.effects.gameObject.transform.Find ("Off").gameObject.SetActive ( ! isOn );
		UserData.Instance.soundFX = isOn;

		if( ! isOn ){
			MayaSounds.playFX ( MayaSounds.OFF );
			MayaSounds.muteFX ( );
		}else{
			MayaSounds.playFX ( MayaSounds.ON );
			MayaSounds.unmuteFX ( );
		}
	}

	public void SetMusic(){
		bool isOn = music.isOn;
		this.music.gameObject.transform.Find ("Off").gameObject.SetActive ( ! isOn );
		UserData.Instance.soundMusic = isOn;

		// Both branches call playMusic with MAYAN_THEME; the off branch does so after muteMusic.
		if ( ! isOn ){
			MayaSounds.muteMusic ( );
			MayaSounds.playFX ( MayaSounds.OFF );
			MayaSounds.playMusic ( MayaSounds.MAYAN_THEME );
		}else{
			MayaSounds.unmuteMusic ( );
			MayaSounds.playFX ( MayaSounds.ON );
			MayaSounds.playMusic ( MayaSounds.MAYAN_THEME );
		}
	}

	public void SetHints(){
		bool isOn = hints.isOn;
		this.hints.gameObject.transform.Find ("Off").gameObject.SetActive ( ! isOn );
		UserData.Instance.showHint = isOn;

		if( ! isOn ){
			MayaSounds.playFX ( MayaSounds.OFF );
		}else{
			MayaSounds.playFX ( MayaSounds.ON );
		}
	}

	public void SetMayan(){
		bool isOn = mayan.isOn;
		this.mayan.gameObject.transform.Find ("Off").gameObject.SetActive ( ! isOn );
		UserData.Instance.isMayan = isOn;

		// Turning the toggle off selects NUMBER_MODE_ARABIGO, and turning it on selects
		// NUMBER_MODE_MAYAN; the mode is kept in GameData, separate from the UserData flag.
		if( ! isOn ){
			MayaSounds.playFX ( MayaSounds.OFF );
			GameData.NUMBER_MODE = GameData.NUMBER_MODE_ARABIGO;
		}else{
			MayaSounds.playFX ( MayaSounds.ON );
			GameData.NUMBER_MODE = GameData.NUMBER_MODE_MAYAN;
		}

		// The category and action are fixed; the new mode is sent along with a value of 0.
		googleAnalytics.LogEvent ( "GameMode", "ChangeMode", GameData.NUMBER_MODE, 0);
	}


	public void OnPanelSettings_Help(){
		SetHelp ( );
	}

	public void OnPanelSettings_Effect(){
		SetEffect ( );
	}

	public void OnPanelSettings_Music(){
		SetMusic ( );
	}
	
	public void OnPanelSettings_Hints(){
		SetHints ( );
	}
	
	public void OnPanelSettings_Mayan(){
		SetMayan ( );
	}

	/// <summary>
	/// Language handlers act only when their toggle is switched on, so turning a toggle off updates
	/// its Off marker without changing the language.
	/// </summary>
	public void OnPanelSettings_EN(){
		bool isOn = langEN.isOn;
		this.langEN.gameObject.transform.Find ("Off").gameObject.SetActive ( ! isOn );

		if( isOn ) 
			SetLanguage ( Lang.Languages.EN.ToString() );

	}
	public void OnPanelSettings_ES(){
		bool isOn = langES.isOn;
		this.langES.gameObject.transform.Find ("Off").gameObject.SetActive ( ! isOn );

		if( isOn ) 
			SetLanguage ( Lang.Languages.ES.ToString() );
	}
	public void OnPanelSettings_PT(){
		bool isOn = langPT.isOn;
		this.langPT.gameObject.transform.Find ("Off").gameObject.SetActive ( ! isOn );

		if( isOn ) 
			SetLanguage ( Lang.Languages.PT.ToString() );
	}

	/// <summary>
	/// Stores the enum name (EN, ES or PT) in UserData and applies it to Lang.
	/// </summary>
	private void SetLanguage( string lang ){
		UserData.Instance.language = lang;
		Lang.SetLanguageByString ( lang );
	}

	/// <summary>
	/// Starts with every Off marker shown, then selects one toggle from Lang.LANGUAGE_DEFAULT
	/// rather than from UserData.Instance.language; any value other than ES or PT falls back to EN.
	/// </summary>
	private void SetLanguageInit(){

		this.langEN.gameObject.transform.Find ("Off").gameObject.SetActive ( true );
		this.langES.gameObject.transform.Find ("Off").gameObject.SetActive ( true );
		this.langPT.gameObject.transform.Find ("Off").gameObject.SetActive ( true );
	
		if (Lang.LANGUAGE_DEFAULT == Lang.Languages.ES) {
			this.langES.isOn = true;
			this.langES.gameObject.transform.Find ("Off").gameObject.SetActive ( false );
		}else if (Lang.LANGUAGE_DEFAULT == Lang.Languages.PT) {
			this.langPT.isOn = true;
			this.langPT.gameObject.transform.Find ("Off").gameObject.SetActive ( false );
		}else{
			this.langEN.isOn = true;
			this.langEN.gameObject.transform.Find ("Off").gameObject.SetActive ( false );
		}
	}


}
