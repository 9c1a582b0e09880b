/*
 * Restarts the torch object after a random delay between 0 and 1 second by switching it off and on
 * again. This staggers torches that were started together.
 */
using UnityEngine;
using System;

public class OnTorchAnim : MonoBehaviour {
	
	public OnTorchAnim(){
	}
	
	public void StartTorch () {
		float delay = UnityEngine.Random.Range(0, 1f);
		Invoke("Active", delay);
	}
	
	void Active(){
		gameObject.SetActive(false);
		gameObject.SetActive(true);
		
	}
}
