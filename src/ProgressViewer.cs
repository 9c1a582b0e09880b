/*
 * Drives a Text label and a filled Image from one integer through Show. SetValue jumps to a value
 * and stops any countdown in progress. ResetDisplay starts DownDisplay repeating every TICK
 * seconds. maxValue starts at 1 until SetMaxValue changes it.
 */
using UnityEngine;
using UnityEngine.UI;

// Shows a counter as a number and a fill; ResetDisplay counts the shown value down to 0.
public class ProgressViewer : MonoBehaviour
{
    const float TICK = 0.05f;

    public Text label;
    public Image fill;
    public GameObject ready;

    int maxValue = 1;
    int shownValue;
    int downStep = 1;

    public void SetMaxValue(int value)
    {
        maxValue = value;
    }

    public void SetValue(int value)
    {
        CancelInvoke("DownDisplay");
        Show(value);
    }

    public void ShowReady(bool status)
    {
        ready.SetActive(status);
        label.gameObject.SetActive(!status);
    }

    public void Clear()
    {
        CancelInvoke("DownDisplay");
        shownValue = 0;
        label.text = string.Empty;
        fill.fillAmount = 0f;
    }

    public void ResetDisplay(int steps)
    {
        // The step is sized so the countdown takes about `steps` ticks. For example, shownValue 95
        // with steps 10 gives ceil(9.5) = 10 per tick, which reaches 0 in ten ticks.
        downStep = Mathf.Max(1, Mathf.CeilToInt(shownValue / (float)steps));
        CancelInvoke("DownDisplay");
        InvokeRepeating("DownDisplay", TICK, TICK);
    }

    void DownDisplay()
    {
        Show(Mathf.Max(0, shownValue - downStep));

        if (shownValue == 0)
        {
            CancelInvoke("DownDisplay");
        }
    }

    void Show(int value)
    {
        shownValue = value;
        label.text = value.ToString();
        // A maxValue of 0 or less shows an empty fill instead of dividing by it.
        fill.fillAmount = maxValue > 0 ? Mathf.Clamp01((float)value / maxValue) : 0f;
    }
}
