using Facebook;
using UnityEngine;

/// <summary>
/// Example script of FB.Canvas.Pay() method usage.
/// </summary>
public class FBPay
{
    public string PayProduct = string.Empty;

    public void CallFBPay()
    {
        FB.Canvas.Pay(PayProduct);
    }
}
