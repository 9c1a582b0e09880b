/*
 * Rebuilds the stage map from the player's level each time it is shown, scrolls to the current
 * stage and counts up the coins. Escape closes the first open panel of credits, settings and more
 * games, or else asks through the alert panel whether to quit. Side panels and play requests are
 * ignored while GameSets.breakWhileSharing is set; play requests go out through OnPlayByMap.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelMap : MonoBehaviour {

	public GoogleAnalyticsV3 googleAnalytics;
	public MapStage[] stages;
	public PanelAlert panelAlert;
	public Sprite[] spGems;
	public System.Action<int> OnPlayByMap;

	public ScrollRect scroll;
	public PanelSettings panelSettings;
	public PanelCredits panelCredits;
	public PanelMoreGames panelMoreGames;
	public GameObject buttonMoreGames;
	public Text coins;
	public Sprite playAloneSprite;
	public Sprite playSprite;
	public Animator helpAnimator;

	/// <summary>
	/// Target total, value on screen, and per-tick step of the coin count-up.
	/// </summary>
	int pointsCoins;
	int previousPointsCoins;
	int differencePointAmount;
	public PanelMap()
	{

	}
	
	void Update ()
	{

		KeyEvent ();
	}

	void KeyEvent()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if(panelCredits.gameObject.activeSelf)
			{
				panelCredits.Show(false);
				return;
			}

			if(panelSettings.gameObject.activeSelf)
			{
				panelSettings.Show(false);
				return;
			}

			if(panelMoreGames.gameObject.activeSelf)
			{
				panelMoreGames.Show(false);
				return;
			}

			panelAlert.title.text = Lang.Translate(Lang.Attention);
			// Removing before adding keeps exactly one OnQuitGame subscription however often
			// Escape is pressed.
			panelAlert.OnACCEPT  -= OnQuitGame;
			panelAlert.OnACCEPT  += OnQuitGame;
			panelAlert.SetMessage(Lang.Translate(Lang.AreYouSureQuit),true);

		}
	}

	private void  OnQuitGame()
	{
		Application.Quit();
	}

	public void AddCoinsPoints(int value)
	{
		pointsCoins = value;
		// A tenth of the gap, truncated, at least 1: from 0 to 250 the step is 25, reaching 250 in
		// ten 0.05-second ticks.
		differencePointAmount = (int)((pointsCoins - previousPointsCoins)/10f);
		if (differencePointAmount < 1)
			differencePointAmount = 1;
		float time = 0.05f;
		CancelInvoke ("AddingPointsCoinsByTime");
		InvokeRepeating("AddingPointsCoinsByTime",time,time);
	}
	
	private void AddingPointsCoinsByTime()
	{
		// Once the shown value reaches or passes the target, the timer stops and the exact target
		// is written, correcting an overshoot such as 110 when counting 0 to 105.
		if(previousPointsCoins < pointsCoins)
		{
			previousPointsCoins += differencePointAmount;
			coins.text = previousPointsCoins.ToString();
		}else{
			CancelInvoke ("AddingPointsCoinsByTime");
			previousPointsCoins = pointsCoins;
			coins.text = pointsCoins.ToString();
		}
	}

	public void Show(bool status)
	{
		// Showing resets the stage in GameSets and rebuilds the map; hiding stops the help
		// animation loop.
		if (status == true) {
			GameSets.Instance.stage = 0;
			Config ();
			SetCoins ();
		} else {
			CancelAnimatorButton();
		}
		buttonMoreGames.SetActive (false);
		gameObject.SetActive (status);
	}

	public	void SetCoins()
	{			
		// Only the first showing, while the coin text is empty, counts up; later ones set the
		// total directly.
		if (coins.text == string.Empty) {
			AddCoinsPoints(UserData.Instance.coins);
		} else {
			coins.text = UserData.Instance.coins.ToString ();
		}
	}

	public void OpenSettingPanel()
	{
		if (GameSets.Instance.breakWhileSharing)
		   return;
		panelSettings.Show(true);
		googleAnalytics.LogScreen("Settings");
	}
	
	public void OpenCreditsPanel()
	{
		if (GameSets.Instance.breakWhileSharing)
			return;
		panelCredits.Show(true);
		googleAnalytics.LogScreen("Credits");
	}
	
	public void OnClickPlay(int level)
	{
		if (GameSets.Instance.breakWhileSharing)
		   return;
         
		CancelAnimatorButton ();
		if (OnPlayByMap != null)
			OnPlayByMap (level);
	}

	public void CenterToItem(int position)
	{
		// Positions up to 2 become 0, then mirror over 11 steps: position 5 gives 6/11, about
		// 0.55, while 0 to 2 give 1, the top.
		if (position <= 2)
			position = 0;

		position = 11 - position;
		float normalPos = position / 11f;
		scroll.verticalNormalizedPosition = normalPos;
	}

	void OnAnimButtonHelp()
	{
	    helpAnimator.SetTrigger("OnClose");
		// Reschedules itself, so the trigger fires every 6 to 18 seconds until
		// CancelAnimatorButton stops it.
		float time = Random.Range (6f, 18f);
		Invoke ("OnAnimButtonHelp", time);
	}

	void CancelAnimatorButton()
	{
	  CancelInvoke ("OnAnimButtonHelp");
	}

	public void OnButtonMoreGames()
	{		
		if (GameSets.Instance.breakWhileSharing)
			return;

		panelMoreGames.Show (true);
		googleAnalytics.LogScreen("MoreGames");
	}

	private void SetImageAloneButtonPlay(Button play)
	{
		GameObject obPlay = play.transform.FindChild ("playImage").gameObject;
		GameObject obGlow = play.transform.FindChild ("playGlow").gameObject;
		GameObject obAlone = play.transform.FindChild ("playAlone").gameObject;
		obPlay.SetActive (false);
		obGlow.SetActive (false);
		obAlone.SetActive (true);
		 play.image = obAlone.GetComponent<Image>();
	}

	private void SetImageButtonPlay(Button play)
	{
		GameObject obPlay = play.transform.FindChild ("playImage").gameObject;
		GameObject obGlow = play.transform.FindChild ("playGlow").gameObject;
		Transform obAlone = play.transform.FindChild ("playAlone");

		obPlay.SetActive (true);
		obGlow.SetActive (true);
		if (obAlone != null)
			obAlone.gameObject.SetActive (false);
		play.image = obPlay.GetComponent<Image>();
	}

	public void Config()
	{


		float time = Random.Range (3f, 6f);
		Invoke ("OnAnimButtonHelp", time);
		int ID = 0;
		Image img = null;
		// finished means the level equals the gem sprite count. userStages is the stage holding
		// the next level, three per stage: level 4 gives ceil(5/3) = 2; it is capped at the stages
		// the gems cover, so 30 sprites and level 30 give 11, capped to 10.
		bool finished = UserData.Instance.level == spGems.Length;
		int userStages = (int)System.Math.Ceiling((double)((UserData.Instance.level+1)/3f));
		int totalStages = (int)(spGems.Length/3f);
		if(userStages >= totalStages)  userStages = totalStages;

		float normalGrey = (1/4f);
		foreach(MapStage m in stages)
		{
			bool inZero = m.level == 0;
			bool inMyCurrentStage = m.level == userStages;

			m.play.gameObject.SetActive(false);
			
			if(!inZero)
			{							
				
				Transform fade = m.door.transform.FindChild("lock");
				Transform torch = m.door.transform.FindChild("torch");
				Transform guyTorch = m.doorDestroyed.transform.parent.Find("GuyTorch");
				OnTorchAnim doorTorch = guyTorch.GetComponent<OnTorchAnim>();
				guyTorch.gameObject.SetActive(false);

				// True for stages before the current one, which get a destroyed door, lit torch
				// and play button; later stages keep door and lock.
				bool isPassed = m.level < userStages;

				if(finished)
				{
					m.guy.gameObject.SetActive(false);
					m.play.gameObject.SetActive(true);

					m.door.gameObject.SetActive(false);
					m.doorDestroyed.SetActive(true);		
					guyTorch.gameObject.SetActive(true);	
					doorTorch.StartTorch();
					fade.gameObject.SetActive(false);
				}else{
					m.guy.gameObject.SetActive(inMyCurrentStage);
					m.play.gameObject.SetActive(isPassed);					
					m.door.gameObject.SetActive(!isPassed);
					m.doorDestroyed.SetActive(isPassed);
					guyTorch.gameObject.SetActive(isPassed);
					if(isPassed)doorTorch.StartTorch();
					fade.gameObject.SetActive(!isPassed);	
				}

				// The current stage gets the figure, the glowing play button and the animated
				// torch; other stages use the plain play image.
				if(inMyCurrentStage && !finished)
				{
					m.guy.gameObject.SetActive(inMyCurrentStage);
					m.play.gameObject.SetActive(true);						
					fade.gameObject.SetActive(false);	
					m.shadow.gameObject.SetActive(false);	
					SetImageButtonPlay(m.play);
					guyTorch.gameObject.SetActive(inMyCurrentStage);
					doorTorch.StartTorch();
					torch.gameObject.SetActive(false);
				}
				else
				{	
						SetImageAloneButtonPlay(m.play);
						m.shadow.gameObject.SetActive(false);	
				}

				CenterToItem (userStages);	
				
			}else{
				m.guy.gameObject.SetActive(false);
				m.shadow.gameObject.SetActive(true);
				Transform _torch = m.guy.transform.parent.FindChild("torch");
				Transform guyTorchMayan = m.guy.transform.parent.FindChild("GuyTorchMayan");
				OnTorchAnim firstTorch = guyTorchMayan.GetComponent<OnTorchAnim>();
				guyTorchMayan.gameObject.SetActive(false);
				_torch.gameObject.SetActive(true);

				// When all levels are done, the level 0 stage gets the figure and glowing play
				// button, and the scroll targets one past the last stage.
				if(finished)
				{
					guyTorchMayan.gameObject.SetActive(true);
					firstTorch.StartTorch();
					_torch.gameObject.SetActive(false);
					m.play.gameObject.SetActive(true);
					m.guy.gameObject.SetActive(true);				
					m.shadow.gameObject.SetActive(false);	
					SetImageButtonPlay(m.play);			
					CenterToItem (userStages+1);	
				}

			}	

			// Stages past the current one are shaded darker in array order: alpha 0.4, 0.55, 0.7,
			// then about 0.85 onward.
			if(m.level > userStages)
			{
				m.shadow.gameObject.SetActive(true);
				normalGrey += 0.15f;
				Image sh = m.shadow.GetComponent<Image>();
				if(normalGrey >= (0.85f)) normalGrey =  (0.85f);
				Color c = sh.color;
				c.a = normalGrey;
				sh.color = c;
			}
			
	
			
			if( ! inZero)
			{
				for(int i= 1; i<=3; i++)
				{
					// Stage n uses gem IDs 3n-3 to 3n-1, so stage 2 uses 3, 4 and 5; the loop
					// stops at the first ID not below the player's level, so level 4 shows only
					// gem 3 there.
					ID =   (m.level*3) - (4 - i) ;
					if(i == 1)   img = m.gem_1;
					if(i == 2)   img = m.gem_2;
					if(i == 3)   img = m.gem_3;
					if(ID >= UserData.Instance.level)	break;

					if(img != null)
					{
						img.sprite = spGems[ID];
						OnGemGlowEffectPanelAnim animEffect = img.GetComponent<OnGemGlowEffectPanelAnim>();
						if(animEffect != null)
							animEffect.CreateEffect();
					}
				}
			}
				
		}	
	}

}
