/*
 * Floor-complete results panel. Show pauses the game by setting Time.timeScale to 0 while visible
 * and sets it to 1 when hidden. The map and share buttons forward to optional callbacks and do
 * nothing when those callbacks are unset.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PanelFloorComplete : MonoBehaviour {

	public Text title;
	public Text message;
	public Text label_1;
	public Text label_2;
	public Text label_3;

	public GameObject gem_1;
	public GameObject gem_2;
	public GameObject gem_3;

	public GameObject buttonOK;
	public GameObject buttonShare;

	public Action OnMap;
	public Action OnFacebook;

	public void Show(bool status){
		gameObject.SetActive(status);
		if(status){
			Time.timeScale = 0f;
		}
		else{
			Time.timeScale = 1f;
		}

	}

	public void OnButtonMAP(){
		if(OnMap == null) 
			return;
		OnMap();
	}

	public void OnButtonFacebook(){
		if(OnFacebook == null) 
			return;
		OnFacebook();
	}

	/// <summary>
	/// Yields null when go has no SpriteRenderer attached.
	/// </summary>
	public SpriteRenderer GetSprite(GameObject go){
		return go.GetComponent<SpriteRenderer>();
	}
}
