// ButtonEventManager.cs
using UnityEngine;

/// <summary>
/// A component that receives press, move and release calls by name and forwards each one to its
/// event's listeners, passing itself so one handler can serve several buttons.
/// </summary>
public class ButtonEventManager : MonoBehaviour
{

    public const string EventTypeBegan = "EventTypeBegan";
    public const string EventTypeMove = "EventTypeMove";
    public const string EventTypeEnd = "EventTypeEnd";
           
    public delegate void EventListener(ButtonEventManager btn);           
    public event EventListener OnBegan;     
    public event EventListener OnMove;     
    public event EventListener OnEnd;

    public const int MouseButtonLeft = 0;
    public const int MouseButtonRight = 1;
    public const int MouseButtonMiddle = 2;
    public const int MouseButtonAny = -1;
    /// <summary>
    /// Uses 0 for left, 1 for right, 2 for middle, or -1 for any button; the default 0 means left
    /// only. MainEventManager applies this filter to mouse input only, so touches ignore it.
    /// </summary>
    public int mouseButtonEnable;
     
    private void OnBeganEventDispatch()
    {
        if(OnBegan != null)
            OnBegan(this);
    }

    private void OnMoveEventDispatch()
    {
        if(OnMove != null)
            OnMove(this);
    }


    private void OnEndEventDispatch()
    {
        if(OnEnd != null)
            OnEnd(this);
    }

    /// <summary>
    /// Any string other than the three constants is ignored without error.
    /// </summary>
    public void CallEventType(string evt)
    {
        switch(evt)
        {
            case EventTypeBegan:
                OnBeganEventDispatch();
                break;
            case EventTypeMove:
                OnMoveEventDispatch();
                break;
            case EventTypeEnd:
                OnEndEventDispatch();
                break;
        }
    }
     
    /// <summary>
    /// AddComponent adds a new instance on every call, so calling this twice on one object leaves
    /// two components, and MainEventManager's GetComponent reaches only the first.
    /// </summary>
    public static ButtonEventManager AddListenersTo(GameObject btn)
    {
        return btn.AddComponent<ButtonEventManager>();
    }                     

    public static ButtonEventManager AddListenersTo(string name, Transform tr)
    {
        // If tr has no child with this name, the method returns null and adds nothing.
        Transform child = tr.Find(name);
        if(!child) {
            return null;
        }
        return AddListenersTo(child.gameObject);
    }                    
  
}
