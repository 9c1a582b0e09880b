/*
 * Queues label types and shows them one at a time. SetText appends a label and displays it only
 * when the queue was empty. Continue drops the front entry and shows the next one, or clears the
 * queue and hides the text when one or none remained. The sprite is chosen by using the enum value
 * as an index into the active language array.
 */
using UnityEngine;
using System.Collections.Generic;

public class Labels : MonoBehaviour {
	
	/// <summary>
	/// Enum order is the sprite index, so every language array needs its sprites in this same
	/// order, eleven entries in all.
	/// </summary>
	public enum TypesLabel{ NICE, AWESOME, HURRYUP, GEM, STAGECOMPLETE, FREEZE, STONE, GOLDEN, GREATJOB, MAYANTREASURE, TUTORIALCOMPLETE}
	public SpriteRenderer backgroundLight;
	public SpriteRenderer labelText;
    
	public Animator animator;
	
	public Sprite[] allLabels;
	
	public Sprite[] allLabels_EN;
	public Sprite[] allLabels_ES;
	public Sprite[] allLabels_PT;
	
	List<TypesLabel> QueueLabels =  new List<TypesLabel>();

	void SetLanguageArray(){

		switch (Lang.LANGUAGE_DEFAULT){
			case Lang.Languages.EN:
				allLabels = allLabels_EN;			
			break;
			case Lang.Languages.ES:
				allLabels = allLabels_ES;				
			break;
			case Lang.Languages.PT:
				allLabels = allLabels_PT;			
			break;
		}

		// An empty array for the chosen language falls back to English. A language matching no
		// case leaves allLabels unchanged.
		if(allLabels.Length <= 0){
			Debug.Log("LABELS FORZE TO EN");
			allLabels = allLabels_EN;
		}

	}	
	
	public void Continue(){
		
		if(QueueLabels.Count <= 1){			
			ResetLabels();
			labelText.gameObject.SetActive(false);
		}else{
			QueueLabels.Remove(QueueLabels[0]);
			ShowMessage();
		}			
	}
	
	void ShowMessage(){
		SetLanguageArray();
			
		TypesLabel val  = QueueLabels[0];
		
		labelText.sprite = allLabels[(int)val];
		labelText.gameObject.SetActive(true);
		
		backgroundLight.gameObject.SetActive(false);
		
		// These four closing labels use the "OnStageComplete" trigger and turn the background
		// light on; all others use "OnPlay" without it.
		if(val == TypesLabel.STAGECOMPLETE || val == TypesLabel.GREATJOB || val == TypesLabel.MAYANTREASURE || val == TypesLabel.TUTORIALCOMPLETE){
			animator.SetTrigger("OnStageComplete"); 
			backgroundLight.gameObject.SetActive(true);
		}else{
			animator.SetTrigger("OnPlay"); 	
			backgroundLight.gameObject.SetActive(false);
		}		
	}
	 
	public void SetText(TypesLabel id){		
			
		if(QueueLabels.Count > 0){			
			TypesLabel last =  QueueLabels[ QueueLabels.Count-1 ];			
			// A label equal to the last queued one is dropped, except GEM. Nothing is queued after
			// GREATJOB, STAGECOMPLETE or TUTORIALCOMPLETE until ResetLabels. Example: with queue
			// [NICE], SetText(NICE) is ignored, but two SetText(GEM) calls both add.
			if(id != last  || id == TypesLabel.GEM){//GEMAS PODEM BATER
				if( last != TypesLabel.GREATJOB && last != TypesLabel.STAGECOMPLETE && last != TypesLabel.TUTORIALCOMPLETE ){
					QueueLabels.Add(id);
				}
			}
		}else{
			QueueLabels.Add(id);
		}
		
		// Display starts only when the queue just went from empty to one entry; later labels wait
		// for Continue.
		if(QueueLabels.Count == 1){
			ShowMessage();
		}
	}
	
	public void ResetLabels(){
		QueueLabels.Clear();
	}
}
