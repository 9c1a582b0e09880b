/*
 * Charge timer for the turtle helper. Setting initialTime starts a repeating tick that lowers
 * _timeCount by 0.1 × mm while isPlaying, and the radial progress fills as the count drops. At
 * zero the turtle becomes full, glows and raises EventOnStatusOK. Clicking a full turtle raises
 * EventOnTurfleMagic, SpendMagic restarts the countdown with the same initialTime, and Empty stops
 * the tick and runs the count back up to initialTime. The class also has helpers that rotate the
 * object about z toward a point.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class TortoiseClass : MonoBehaviour {
	public const string ON_TURTLE_MAGIC = "on_turtle_magic";
	public const string ON_STATUS_OK = "on_status_ok";

	public enum TypesTurtles{
		STONE,
		GOLD
	}

	GameObject turtleRayThin, turtleRay;
	LineRenderer lineRenderer,lineRendererThin;
	int lengthOfLineRenderer;
	ArrayList lightingPoints;
	bool isVisibleLighting;
	public GameObject glow;
	public Sprite[] allTurtles;
	public UnityEngine.UI.Image handUI;
	public SpriteRenderer theTurtle;
	public UnityEngine.UI.Image theTurtleProgress;
	public Transform turtleGlowRotation, turtleGlowStatic;
	public GameObject bubbleLabel;
	public bool isPlaying;
	public System.Action EventOnTurfleMagic;
	public System.Action EventOnStatusOK;

	string turtleType = string.Empty;
	public bool isFull=false;
	public int _initialTime;
	public float _timeCount;
	public float mm = 1f;
    public const string STONE = "Stone";
    public const string GOLD = "Gold";
	#region actions, UI and visual
	
	/// <summary>
	/// Passing true shows the hand only when the turtle is full; passing false always hides it.
	/// </summary>
	public void ShowHand( bool status = true){
		
		if(status){
			if(isFull){
				handUI.gameObject.SetActive(status);
			}
		}else{
			handUI.gameObject.SetActive(status);
		}


	}
		
	/// <summary>
	/// Unknown type strings fall back to the STONE sprite, index 0. The method also hides the glow
	/// and activates the object.
	/// </summary>
	void SetTurtle(){
		TypesTurtles tk = TypesTurtles.STONE;		
		glow.SetActive(false);
		
		if(turtleType == STONE){
			tk = TypesTurtles.STONE;
		}else if(turtleType == GOLD){
			tk = TypesTurtles.GOLD;
		}
		
		theTurtle.sprite = allTurtles[(int)tk];
		
		gameObject.SetActive(true);
	}
	
	public void OnClickTortoise(){
		CheckAction();
	}
	
	
	public void Reset(){
		theTurtleProgress.fillAmount = 0;
		glow.SetActive(false);
		CancelInvoke("OnUpdateTimer");
		ShowHand(false);
		isFull = false;
	}

	void Awake(){
		isPlaying = false;
		isFull = false;
	}
	
	
	public void ChangeTurtle( string type){
		MayaSounds.playFX(MayaSounds.GLOW_TURTLE);

		turtleType = type;
		SetTurtle();

	}
	
	public string GetTurtleType(){
		return turtleType;
	}
	
	public void LookAtWithAnimation(Transform target){
		LookAtWithAnimation(target.transform.position);	
	}
	
	public void LookAtWithAnimation(Vector3 finalPoint){
		
		
		Quaternion finalRotation;
		float angle = getAngle(finalPoint);
		// The value from getAngle goes straight into the quaternion's z component, with w fixed at
		// 1, so the rotation is about z only.
		finalRotation = new Quaternion(0, 0, angle, 1);
		
		TweenParms tp = new TweenParms();
		tp.Prop("rotation", finalRotation );
		
		HOTween.To(transform, 0.5f, tp);
		
	}
	
	public void LookAt(Transform target){
		float angle = getAngle(target.transform.position);
		Quaternion finalRotation = new Quaternion(0, 0, angle, 1);
		transform.rotation = finalRotation;	
	}
	
	float getAngle(Vector3 finalPoint){
		float Cathetus;
		float Hypotenuse;
		float arc;
		float angle;
		
		Cathetus = finalPoint.x - this.transform.position.x; 
		Hypotenuse = finalPoint.y - this.transform.position.y ;
		
		// Atan of dy/dx divided by PI gives half-turns between -0.5 and 0.5, then the sign of dx
		// picks the offset. Example: a target level and to the right gives arc 0, then 0.4997585,
		// and the final negation returns -0.4997585.
		arc = Mathf.Atan( Hypotenuse / Cathetus);
		angle = (arc / Mathf.PI);
		
		if(Cathetus < 0){ 
			angle = (angle + 0.4979962f) * -1;
		}else{
			angle = 0.4997585f -angle ;
		}
		
		angle = angle * -1;
		
		return angle;
	}
	#endregion


	#region TIME	
	public float timeCount{
		get{ return _timeCount; }
	}
	
	public int initialTime{
		get{	return this._initialTime; 	}
		set{ 		
			this._initialTime 	= value; 		
			
			// Zero is stored but neither resets the count nor starts the timer.
			if(value == 0){
				return;	
			}
			
			this._timeCount = _initialTime;
			
			if(!IsInvoking("OnUpdateTimer")){					
				// The first tick comes after 1 second, then every 0.1 second; the IsInvoking guard
				// keeps ticks from stacking.
				InvokeRepeating("OnUpdateTimer", 1, .1f); 
			}
			isPlaying = true;
		}
	}

	void OnUpdateTimer(){
		if(isPlaying){
			// With mm 1 and initialTime 30, about 300 ticks, roughly 30 seconds; Play(2) halves
			// that.
			this._timeCount-= 0.1f * mm;//SPEED 
			SetProgress();
			// OnCompleteTime clears isPlaying, so later ticks do nothing while the repeating
			// invoke keeps running.
			if(_timeCount <= 0){
				OnCompleteTime();
			}
		}		
	}
	
	public void Play(float multiply){
		mm = multiply;
		isPlaying = true;
	}
	
	public void Play(){
		mm = 1;
		isPlaying = true;
	}
	
	public void Pause(){
		isPlaying = false;
	}
	
	public float GetCountDownPercent(){
		// Gives 1 at the start of the countdown and 0 when it ends.
		return  _timeCount / _initialTime;
	}
	
	void SetProgress(){
		float p = GetCountDownPercent();
		// Fill rises from 0 to 1 as the count falls. The ring turns 360 × p degrees, and its
		// GlowEffect child gets the opposite angle.
		theTurtleProgress.fillAmount = 1-p;
		Vector3 v = Vector3.zero;
		v.z = 360 * (GetCountDownPercent() );
		
		turtleGlowRotation.eulerAngles = v;
		v.z = -v.z;
		turtleGlowRotation.FindChild("GlowEffect").eulerAngles = v;
		
		// Both glows are hidden within 0.2% of either end of the countdown.
		if(p <= 0.002 || p >= 0.998f){
			turtleGlowStatic.gameObject.SetActive(false);
			turtleGlowRotation.gameObject.SetActive(false);
		}else{
			turtleGlowStatic.gameObject.SetActive(true);
			turtleGlowRotation.gameObject.SetActive(true);
		}
	}
	
	void OnCompleteTime(){		
		isPlaying = false;
		isFull = true;
		
		glow.SetActive(true);
		MayaSounds.playFX(MayaSounds.TURTLE_OK);

		if(EventOnStatusOK != null){
			EventOnStatusOK();
		}

	}
	
	public void SpendMagic(){
		if(isFull){
			// Clear does not start OnUpdateTimer itself; the countdown resumes only if the
			// repeating invoke from initialTime is still active.
			Clear(_initialTime);
		}else{
			Debug.Log("TORTOISE IS NOT ACTIVE TO SPEND MAGIC");
			// The bubble is suppressed while GameSets forces help.
			if(!GameSets.Instance.isForceHelp){
				bubbleLabel.SetActive(true);
			}
		}
	}
	public void Clear(int seconds){	
		isPlaying = true;
		isFull = false;
		glow.SetActive(false);
		_initialTime 	= seconds; 
		_timeCount	 	= seconds; 
		
		ShowHand(false);
	}
	
	public void CheckAction(){
		if(isFull){
			if(EventOnTurfleMagic != null){
				EventOnTurfleMagic();
			}
		}else{
			if(!GameSets.Instance.isForceHelp){
				bubbleLabel.SetActive(true);
			}
		}		
	}

	void DownBars(){
		// Raises the count by 1 every 0.01 seconds until it reaches initialTime, which drains the
		// fill back to 0. Example: from 0 with initialTime 30, this takes 30 steps.
		_timeCount ++;
		
		if(_timeCount < initialTime){
			Invoke("DownBars",0.01f);
		}else{
			_timeCount = initialTime;
		}
		
		SetProgress();		
	}
	
	public void Empty(){
		
		isFull = false;		
		glow.SetActive(false);	
		
		// The tick stays stopped after this; only setting initialTime again restarts it.
		CancelInvoke("OnUpdateTimer");
		
		Invoke("DownBars",0.01f);		
	}
	#endregion
}
