/*
 * Shows or hides the credits panel by switching its own GameObject.
 */
using UnityEngine;

public class PanelCredits : MonoBehaviour {

	public PanelCredits()
	{

	}

	public void Show(bool status)
	{
		gameObject.SetActive (status);
	}

}
