/*
 * Forwards a message to the Unity console through Debug.Log.
 */
using UnityEngine;

public class Trace
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }
}
