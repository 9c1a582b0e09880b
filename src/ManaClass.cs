/*
 * Mana bottle that keeps current and maximum mana and mirrors them in a ProgressViewer. A liquid
 * sprite frame follows the fill percentage. Setting maxMana refills the bottle and picks the
 * sprite set. Spend and AddMana update the value, display, sound, glow and FX, but leave
 * everything untouched while the object is inactive. Awake starts the bottle hidden.
 */
using UnityEngine;

public class ManaClass : MonoBehaviour {
	
	//SPRITES
	int spriteActualID;
	public FX fxManager;
	
	public Sprite[] contentSpriteM50;
	public Sprite[] contentSpriteM150;
	public Sprite[] contentSpriteM250;	
	public Sprite[] glowSprite;
	public Sprite[] glowEmptySprite;
	public Sprite[] bottleSprite;

	Sprite[] contentDefault;	
	Sprite glowDefault;
	Sprite glowEmptyDefault;
	Sprite bottleDefault;
	
	public SpriteRenderer content;
	public SpriteRenderer glow;
	public SpriteRenderer glowEmpty;
	public SpriteRenderer bottle;
    public const string MANA_50 = "50";
    public const string MANA_150 = "150";
    public const string MANA_250 = "250";
	//MANA CONTROLES
	int _mana;
	int _maxMana;	
	public ProgressViewer manaProgress;//texto 
	public GameObject bubbleLabel;
	
	
	//RESETAR
	public void Reset(){
		manaProgress.Clear();
	}
	
	void Awake(){
		SetActive(false);
	}
	
	
	/// <summary>
	/// spriteActualID 0, 1 or 2 selects the content frames and indexes the glow, empty-glow and
	/// bottle arrays. Content starts on its last frame, the full bottle.
	/// </summary>
	void SetDefaultSprites(){
		if(spriteActualID == 0){
			contentDefault = contentSpriteM50;
		}else if(spriteActualID == 1){
			contentDefault = contentSpriteM150;
		}else if(spriteActualID == 2){
			contentDefault = contentSpriteM250;
		}
			
		glowDefault = glowSprite[spriteActualID];
		glowEmptyDefault = glowEmptySprite[spriteActualID];		
		bottleDefault = bottleSprite[spriteActualID];
		
		glow.sprite = glowDefault;
		glowEmpty.sprite = glowEmptyDefault;
		bottle.sprite = bottleDefault;
		content.sprite = contentDefault[contentDefault.Length-1];
	}
	
	public void SetActive(bool status){
		gameObject.SetActive(status);		
		manaProgress.gameObject.SetActive(status);
		
		if(status){
			fxManager.ShowFxMana();
		}else{
			fxManager.HideFxMana();	
		}
	}
	

	void ShowContent(){
		// The percentage times ten, minus one, picks the frame. Example: 37 of 50 is 0.74, giving
		// 7 and then index 6. Below 10% the index goes negative and the liquid is hidden; a full
		// bottle gives 9, clamped to the last frame.
		int pos = (int)(GetManaPercentage()*10);
		pos--;
		
		if(pos< 0){
			content.gameObject.SetActive(false);
			return;
		}else{
			content.gameObject.SetActive(true);			
		}
		

		if(pos >= contentDefault.Length){
			pos = contentDefault.Length-1;
		}
		
		content.sprite = contentDefault[pos];
	}
	

	public int mana {
		get {
			return _mana; 
		}
	}
	
	public int maxMana {
		get {
			return _maxMana; 
		}
		
		set { 
		
			_maxMana = value; 
			_mana = value;
			
			manaProgress.SetMaxValue(value);	
			manaProgress.SetValue(value);
			
				// Maximums 50 and 100 use set 0, 150 and 200 use set 1, and 250 uses set 2. Any
				// other value keeps the previous spriteActualID.
				switch (_maxMana){
					case 50:
						spriteActualID = 0;
					break;
					case 100:
						spriteActualID = 0;
					break;
					case 150:
						spriteActualID = 1;
					break;
					case 200:
						spriteActualID = 1;
					break;
					case 250:
						spriteActualID = 2;
					break;
			}			
			
			SetDefaultSprites();
					
		} 
	}
	
	public int GetManaUsed(){
		return _maxMana - _mana;
	}
	
	public float GetManaPercentage(){
		return (float)_mana / (float)_maxMana;
	}
	
	public float GetManaPercentageUsed(){
		return (float)GetManaUsed() / (float)_maxMana;
	}
	
	public bool Spend(int value){
		
		// While the bottle is hidden, every spend reports success and nothing is deducted.
		if(!gameObject.activeSelf){
			return true;	
		}
		
		// Spending exactly the remaining amount is allowed: mana 20, spend 20 leaves 0.
		if(_mana >= value){
			
			
			_mana -= value;
			manaProgress.SetValue(_mana);
			ShowContent();
			MayaSounds.playFX(MayaSounds.SPEND_MANA);
			StartGlow();
			CheckManaStatus();
			return true;
		}else{	
			// When mana is too low, the value stays as it was; the empty glow and bubble are shown
			// and false is returned.
			StartEmptyGlow();	
			bubbleLabel.SetActive(true);	
			CheckManaStatus();	
			return false;
		}
	}
	
	void StartEmptyGlow(){
		glowEmpty.gameObject.SetActive(true);
	}
	
	void StartGlow(){
		glow.gameObject.SetActive(true);
	}
	
	public void Empty(){
		// Only the display is reset here; the stored mana value is left as it is.
		manaProgress.ResetDisplay(20);		
	}
	
	public void AddMana(int value){
		
		if(!gameObject.activeSelf){
			return;	
		}
		
		int nextValue = _mana+value;
		
		// The result is clamped at the maximum, e.g. 45 + 20 with a maximum of 50 gives 50.
		if(nextValue > _maxMana){
			nextValue = _maxMana;
		}
		
		_mana = nextValue;
		manaProgress.SetValue(_mana);
		ShowContent();
		MayaSounds.playFX(MayaSounds.ADD_MANA);
		StartGlow();
		CheckManaStatus();
	}
	
	void CheckManaStatus(){
		// At 20 or more mana the normal FX show; below 20 the empty FX show.
		if(_mana >= 20){
			fxManager.ShowFxMana();
		}
		
		if(_mana < 20){
			fxManager.ShowFxManaEmpty();
		}
	}
	
	void Start () {
		StartGlow();
	}
	
	
	

}
