/*
 * Win panel whose OK button calls OnWinOK when a handler is set.
 */
using System;
using UnityEngine;

public class PanelWin : MonoBehaviour
{

	public Action OnWinOK;

	public void Show(bool status)
	{
		gameObject.SetActive(status);
	}

	public void OnClickOK()
	{
		if (OnWinOK != null)
		{
			OnWinOK();
		}
	}

}
