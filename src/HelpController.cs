using UnityEngine;

// The tutorial's state: the help panel, an image per tip, the current tip and its step counter.
public class HelpController : MonoBehaviour
{
    public static int LimitPoints;

    public PanelHelp panelHelp;
    public Sprite[] images;
    public int tip;
    public int counter;

    public string GetMessage()
    {
        return Lang.Translate(tip, Lang.HelpMessages);
    }
}
