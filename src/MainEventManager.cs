/*
 * Turns mouse or touch input into begin, move and end calls on the ButtonEventManager under the
 * pointer. Each frame casts a ray from CameraAttached and stores the result in hit. A press sends
 * begin and sets mouseMove, every frame while mouseMove is set sends move, and a release sends end
 * and clears it. Each call goes to whatever the ray hits in that frame, so a move or end can reach
 * a different button than the one pressed.
 */
using UnityEngine;

public class MainEventManager : MonoBehaviour
{
    private bool mouseMove;
    public RaycastHit hit;

    public bool eventsByMouse;

    public bool eventEnable;
    public bool drawRayEnable;
    public int mouseButtonSelected;

    public Camera CameraAttached;

    /// <summary>
    /// Forces mouse mode on, so touch handling runs only if something sets eventsByMouse to false
    /// after Awake. An override that skips base.Awake keeps the inspector values and may leave the
    /// camera unset.
    /// </summary>
    public virtual void Awake()
    {
        eventEnable = true;
        eventsByMouse = true;
        if(!CameraAttached)
        {
            CameraAttached = Camera.main;
            Debug.Log("Camera Main By Default Attached");
        }
    }
    
    
    /// <summary>
    /// Mouse mode takes priority; otherwise all touches are handled when multi-touch is enabled, or
    /// just the first touch when it is not.
    /// </summary>
    public virtual void Update()
    {
        if(!eventEnable) return;
        
        if(eventsByMouse)
        {
            MouseEvent();
        }
        else if(Input.multiTouchEnabled)
        {
            foreach(Touch touch in Input.touches)
            {
                TouchEvent(touch);
            }
        }
        else if(Input.touchCount > 0)
        {
            TouchEvent(Input.touches[0]);
        }
        
    }
    
    void OnBegan(RaycastHit hit)
    {                      
        Transform tr = hit.transform;
        UpdateButtonEventManager(ButtonEventManager.EventTypeBegan, tr);              
    }     
    
    void OnMove(RaycastHit hit)
    {        
        Transform tr = hit.transform;
        UpdateButtonEventManager(ButtonEventManager.EventTypeMove, tr);         
    }     

    void OnEnded(RaycastHit hit)
    {
        Transform tr = hit.transform;
        UpdateButtonEventManager(ButtonEventManager.EventTypeEnd, tr);                 
    }       

    public virtual void UpdateButtonEventManager(string eventType, Transform tr)
    {
        if(!tr) return;
        
        ButtonEventManager btn = tr.GetComponent<ButtonEventManager>();     
        if(btn)
        {
            if(eventsByMouse)
            {
                // A mouse event reaches the button only if mouseButtonEnable equals the button
                // chosen by GetMouseButtonEvent or is MouseButtonAny.
                if(btn.mouseButtonEnable == mouseButtonSelected || btn.mouseButtonEnable == ButtonEventManager.MouseButtonAny)
                {
                    btn.CallEventType(eventType);
                }
            }
            else
            {
                btn.CallEventType(eventType);
            }
        }
    }

    private void MouseEvent()
    {
        Ray ray = CameraAttached.ScreenPointToRay(Input.mousePosition);         
        DrawRay(Input.mousePosition);
        // Physics raycasts hit only colliders, so a button needs a collider to receive events.
        Physics.Raycast(ray.origin, ray.direction *  2000.00f, out hit);
        
        if (Input.GetMouseButtonDown(GetMouseButtonEvent()))
        {       
            OnBegan(hit);
            mouseMove = true;
        }
        
        if (Input.GetMouseButtonUp(GetMouseButtonEvent()))
        {     
            OnEnded(hit);
            mouseMove = false;
        }
        
        if(mouseMove)
        {
            OnMove(hit);
        }
    }
    
    
    /// <summary>
    /// Changes the selection only on a frame where a button is released, checking left, then right,
    /// then middle; on other frames it returns the last value. The press test in MouseEvent
    /// therefore listens to the most recently released button, which starts as the serialized
    /// value, 0 by default.
    /// </summary>
    private int GetMouseButtonEvent()
    {
        if(Input.GetMouseButtonUp(ButtonEventManager.MouseButtonLeft))
        {
            mouseButtonSelected = ButtonEventManager.MouseButtonLeft;
        }
        else if(Input.GetMouseButtonUp(ButtonEventManager.MouseButtonRight))
        {
            mouseButtonSelected = ButtonEventManager.MouseButtonRight;
        }
        else if(Input.GetMouseButtonUp(ButtonEventManager.MouseButtonMiddle))
        {
            mouseButtonSelected = ButtonEventManager.MouseButtonMiddle;
        }
        return mouseButtonSelected;
    }
    
    private void DrawRay(Vector3 position)
    {
        if(drawRayEnable)
        {
            Ray ray = CameraAttached.ScreenPointToRay(position);         
            Debug.DrawRay(ray.origin, ray.direction *  2000.00f, Color.red);
        }
    }
    
    /// <summary>
    /// mouseMove is a single flag shared by all touches, and hit is overwritten for each touch.
    /// With several fingers down, ending any touch stops move events for all of them.
    /// </summary>
    private void TouchEvent(Touch touch)
    {
        if(Input.touchCount >= 1)
        {
            Ray ray = CameraAttached.ScreenPointToRay(touch.position);          
            DrawRay(touch.position);
            Physics.Raycast(ray.origin, ray.direction *  2000.00f, out hit);

            if (touch.phase == TouchPhase.Began)
            {
                OnBegan(hit);
                mouseMove = true;
            }
            
            if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
            {       
                OnEnded(hit);
                mouseMove = false;
            }
            
            if(mouseMove)
            {
                OnMove(hit);
            }
        }
    }
}
