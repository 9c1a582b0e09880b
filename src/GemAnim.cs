/*
 * Animation-event handlers that stop the "GemAnim" clip by setting its speed to 0. Each snaps the
 * Y rotation to exactly 180 or 0 degrees, then broadcasts ON_GEM_ROTATION through Messenger.
 */
using UnityEngine;

public class GemAnim : MonoBehaviour {
	public const string ON_GEM_ROTATION = "on_gem_ratation";
	
	public void OnComplete180(){
		
		animation["GemAnim"].speed = 0;
		transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, 180, transform.localEulerAngles.z);
		Messenger.Broadcast( ON_GEM_ROTATION );
	}
	

	public void OnComplete360(){
		animation["GemAnim"].speed = 0;
		transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, 0, transform.localEulerAngles.z);
		Messenger.Broadcast( ON_GEM_ROTATION );		
	}
}
