using UnityEngine;

// Base of the Facebook components: keeps the status and the last response and draws them.
public class FBBase : MonoBehaviour
{
    public string status = "Ready";
    public string lastResponse = string.Empty;
    public Texture lastResponseTexture;

    protected virtual void Awake()
    {
        status = "Ready";
        lastResponse = string.Empty;
    }

    protected void AddCommonHeader()
    {
        GUILayout.Label("Status: " + status);
    }

    protected void AddCommonFooter()
    {
        GUILayout.Label(lastResponse);
        if (lastResponseTexture != null)
        {
            GUILayout.Label(lastResponseTexture);
        }
    }
}
