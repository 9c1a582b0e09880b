using System;
using System.Collections;
using UnityEngine;

// Beside FacebookConnect: fetches url and reports whether it answered without an error.
public class Connection : MonoBehaviour
{
    public string url = string.Empty;
    public Action<bool> OnConnectionStatus;

    public void CheckURL()
    {
        StartCoroutine(Check());
    }

    IEnumerator Check()
    {
        WWW www = new WWW(url);
        yield return www;

        bool status = string.IsNullOrEmpty(www.error);
        Debug.Log("Connection " + url + ": " + (status ? "OK" : www.error));
        if (OnConnectionStatus != null)
        {
            OnConnectionStatus(status);
        }
    }
}
