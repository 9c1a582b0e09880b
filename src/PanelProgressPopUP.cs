/*
 * Pop-up panel that pauses the game by setting Time.timeScale to 0 while shown and restores 1 when
 * hidden. Its two buttons forward to the OnContinue and OnBack actions, and SetCoinsEarned reveals
 * a translated coins message.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

/// <summary>
/// Panel progress pop up.
/// </summary>
public class PanelProgressPopUP : MonoBehaviour
{
	public Text title;
	public Text message;
	public Text label_1;
	public Text label_2;
	public Text label_3;
	public Text counter;

	public GameObject gem_1;
	public GameObject gem_2;
	public GameObject gem_3;
	public GameObject glow_1;
	public GameObject glow_2;
	public GameObject glow_3;

	public Action OnContinue;
	public Action OnBack;

	public GameObject coinsEarned;
	public Text coinsEarned_txt;

	/// <summary>
	/// Show the specified status.
	/// </summary>
	/// <param name="status">If set to <c>true</c> status.</param>
	public void Show (bool status){
		gameObject.SetActive (status);
		// Every call hides and clears the coins text, so SetCoinsEarned must follow Show(true) for
		// the message to be seen.
		coinsEarned.SetActive (false);
		coinsEarned_txt.text = string.Empty;
		if(status)Time.timeScale = 0;
		else	  Time.timeScale = 1;
	}

	public void OnButtonContinue(){
		if ( OnContinue != null ) OnContinue();
	}
	public void OnButtonBack(){
		if ( OnBack != null ) OnBack();
	}

	public void SetCoinsEarned( int coins ){
		coinsEarned.SetActive (true);
		// The coin count is passed as the first format argument of the translated EarnedCoins
		// string.
		coinsEarned_txt.text = string.Format (Lang.Translate (Lang.EarnedCoins), coins.ToString ());
		Debug.Log ("_____________Coins Added = " + coins);
	}
}
