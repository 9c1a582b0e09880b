using UnityEngine;
using System;

public class OnTorchAnim : MonoBehaviour {
	
	public OnTorchAnim(){
	}
	
	public void StartTorch () {
		float initialPos = UnityEngine.Random.Range(0, 1f);
		Invoke("Active", initialPos);
	}
	
	void Active(){
		gameObject.SetActive(false);
		gameObject.SetActive(true);
		
	}
}
