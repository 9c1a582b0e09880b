/*
 * Countdown panel that ticks once per second through Invoke, raises OnTimeIsOut when the count
 * runs out, and then hides itself. It shows two costs scaled by the current stage and hides
 * button30 when the player's coins fall short of its cost.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

/// <summary>
/// Panel time is up.
/// </summary>
public class PanelTimeIsUp : MonoBehaviour {
	
	public Text stage;
	public Text labelCoins10;
	public Text labelCoins30;
	public Button button10;
	public Button button30;
	public Text counter;

	private int time	= 0;
	public  Action OnTimeIsOut;

	/// <summary>
	/// Runs on every activation, so each showing restarts from GameData.TIMEISUP_TIME. Costs are
	/// the rate times the stage; for example, a rate of 5 at stage 3 shows 15.
	/// </summary>
	private void  OnEnable(){
		time = GameData.TIMEISUP_TIME;

		int valor10sec = GameData.TIMEISUP_COINS_10SEC * GameSets.Instance.stage;
		int valor30sec = GameData.TIMEISUP_COINS_30SEC * GameSets.Instance.stage;

		this.labelCoins10.text = valor10sec.ToString ();
		this.labelCoins30.text = valor30sec.ToString ();

		this.button30.gameObject.SetActive ( true );

		Invoke ( "CountDown" , 1 );
		this.stage.text = string.Format ( Lang.Translate ( Lang.StageFormat ) , GameSets.Instance.stage);
		SetTimer ( );
	}

	/// <summary>
	/// Show(true) activates the object, which runs OnEnable and re-enables button30 first. Only
	/// then is the coin check applied, so this order must be kept.
	/// </summary>
	public void Show (bool status){
		if ( ! status ) Cancel();
		gameObject.SetActive (status);

		int coins = UserData.Instance.coins;
		int valor = GameData.TIMEISUP_COINS_30SEC * GameSets.Instance.stage;
		
		if( coins < valor ) 
			this.button30.gameObject.SetActive ( false );
		
	}

	private void SetTimer(){
		this.counter.text = time.ToString();
	}

	/// <summary>
	/// Each tick cancels any pending tick before scheduling the next one. With a start time of 2,
	/// the counter shows 2, then 1 and 0 on later ticks, and the tick after 0 fires OnTimeIsOut
	/// about three seconds after opening.
	/// </summary>
	private void CountDown ( ){
		Cancel ();
		if ( time > 0 ){
			time --;
			SetTimer ( );
			Invoke ( "CountDown" , 1 );
		} else {
			Cancel ();
			if ( OnTimeIsOut != null ) OnTimeIsOut ();
			Show ( false );
		}
	}
	
	private void Cancel(){
		CancelInvoke ( "CountDown" );
	}
	

}
