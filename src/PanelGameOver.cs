/*
 * Game-over panel. Show freezes game time while the panel is visible and sets the time scale to 1
 * on hiding, whatever its earlier value. The map button calls OnEventMap only when a callback is
 * set.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PanelGameOver : MonoBehaviour {

	public Text message;
	public Text label_1;
	public Text label_2;
	public Text label_3;

	public GameObject gem_1;
	public GameObject gem_2;
	public GameObject gem_3;

	public Action OnEventMap;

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
		if(OnEventMap == null)
			return;
		OnEventMap();
	}

	public SpriteRenderer GetSprite(GameObject go){
		return go.GetComponent<SpriteRenderer>();
	}
}
