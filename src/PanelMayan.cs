/*
 * A modal panel that freezes game time while shown by setting Time.timeScale to 0, and restores 1
 * when hidden. Its two buttons forward to the OnContinue and OnBack callbacks, and do nothing when
 * those are unset.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PanelMayan : MonoBehaviour {

	public Text title;
	public Text message;
	public Text counter;
	public Action OnContinue;
	public Action OnBack;
	public Image gem;
	
	public void Show(bool status) {
		this.gameObject.SetActive(status);
		if(status) {
			//Pause and Resume
			Time.timeScale = 0f;
		} else {
			//Resume
			Time.timeScale = 1f;
		}
	}
	
	public void OnButtonContinue() {
		if(OnContinue == null) {
			return;
		}
		OnContinue();
	}
	
	public void OnButtonBack() {
		if(OnBack == null) {
			return;
		}
		OnBack();
	}
}
