/*
 * Runs a hexagonal number-gem puzzle session in Unity. It builds the board of GemClass objects
 * under a container and reads mouse or touch input to pick two gems. It merges them when
 * Core.ValidateRowCol accepts the pair and their face values add up to no more than Types.Black.
 * Gems that turn black arrive through the Messenger OnBlack handler, and once the explode
 * container is empty the Update loop drops the remaining gems into the gaps and spawns new ones
 * from the top, sometimes as rocks or treasure gems. Collecting the level's treasure quota starts
 * a bonus coroutine, coin settlement and the stage popups, while a clock, mana, a freezer and a
 * tortoise feed time and points. A help mode steps helpController through numbered tips with fixed
 * grids, and much of the sequencing relies on Invoke by method name with delays and on fields
 * shared with the GameSets and UserData singletons.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;

using Holoville.HOTween;
using Holoville.HOTween.Core; 
using System.Linq;

/// <summary>
/// Single MonoBehaviour that owns board state, input, scoring, popups and the tutorial flow; most
/// of its private methods are reached either from Update, from panel and power-up events, or from
/// Invoke and StartCoroutine calls that use the method name as a string, so renaming a method
/// silently breaks those calls.
/// </summary>
public class MayanTreasureTutorial : MonoBehaviour 
{
    /// <summary>
    /// Set by TresureEarned when the stored level already equals the new treasure index;
    /// SetFinalValues reads it to pay the smaller repeat reward and clears it.
    /// </summary>
    private bool wasEearned;
    /// <summary>
    /// Number of consecutive progress popups in the current run: EndStageProgressOpenPopUP
    /// increments it, OnPlayByMap resets it to 0, and SetFinalValues multiplies
    /// GameData.COIN_XTRA_FOR_CONTINUES by it and forces it back to 1 on repeats or when it drops
    /// to zero.
    /// </summary>
    public int mmGemsContinues = 0;    
    public FacebookConnect fbConnect;
    public AdsController adsController;
    /// <summary>
    /// Counts popups and map returns; OnUnityAds loads an ad only when this reaches
    /// GameData.MAX_COUNTER_ADS and then resets it to 0.
    /// </summary>
    public int counterAds = 0;
    public GoogleAnalyticsV3 googleAnalytics;
    public FX fxManager;    
    public HelpController helpController;
    /// <summary>
    /// Index of the treasure being played in the Mayan run; ShowPanelStageMayan resets it to 0,
    /// ChangeLevelMayan advances it, and SetMayanPanelData shows the win panel once it reaches
    /// spGems.Length.
    /// </summary>
    public int mayanTreasureActualID = 0;      
    /// <summary>
    /// True from FallingByList until every entry of GameSets.Instance.ListFalling reports
    /// destroyed; OnBegan ignores presses while it is set.
    /// </summary>
    public bool isFalling;
    /// <summary>
    /// Pair found by the latest SearchHints call, handed to ActivateHint by SearchHintByTime and
    /// cleared when RepeatingHints restarts the hint timer.
    /// </summary>
    private GemClass gBegan;
    private GemClass gEnded;    
    /// <summary>
    /// Set in OnPanelMapPlay as the inverse of the forced-help flag; once true in help mode,
    /// AddPoints stops adding to the panel and SetGridByLevel returns without touching the board.
    /// </summary>
    private bool isTutorialComplete;
    /// <summary>
    /// While true, CreateNewGems does not spawn treasure or rock gems outside help mode, and
    /// SetMagic and SetBomb return at once; the bonus phase and tutorial tips set it so the board
    /// refills with plain gems only.
    /// </summary>
    private bool forceAddSimpleGems;
    /// <summary>
    /// True from the start of AddPointsByPowerUps until ChangeLevel or ChangeLevelMayan runs; it
    /// blocks CheckHasAnyMove, alert mode, mana and clock rewards, and shaking of new gems.
    /// </summary>
    private bool isCompleteStage;
    /// <summary>
    /// The first continue builds the grid through WaitCreateDisplayHexa, which clears this flag;
    /// later continues rebuild through OnRecreateWallByLevel.
    /// </summary>
    public bool isFirst = true;    
    /// <summary>
    /// Chosen per platform in SetTypeEventMode; UpdateEvents checks mouse first, and on a platform
    /// in neither list no pointer input is read at all.
    /// </summary>
    private bool isByMouse;
    private bool isByTouch; 
	
	public Canvas canvasGui;
	public PanelTop panelTop;
	public PanelMarket panelMarket;	
	public PanelMap panelMap;	
	public PanelProgressPopUP panelProgressPopUP;
	public PanelPause panelPause;
	public PanelFloorComplete panelFloorComplete;
	public PanelGameOver panelGameOver;
	public PanelTimeIsUp panelTimeIsUp;	
	public PanelAlert panelAlert;
	public PanelMayan panelMayan;
	public PanelWin panelWin;	
	//---------------------------------------------------------
	public Labels labelText;	
    /// <summary>
    /// Seconds of active play: AddTimerPlaying adds Time.time minus timerPlayingMark and moves the
    /// mark, and callers reset the mark with SetTimerMark on resume so paused time is not counted;
    /// SetFinalValues adds the total to GameSets.Instance.time.
    /// </summary>
    public float timerPlayingTotal;
    private float timerPlayingMark;
    public GameObject snake;
    //--------------------------------------------------
    public int counterGemsTreasure;
    /// <summary>
    /// Countdown of non-rock explosions until the next treasure gem may spawn; OnCompleteExplotion
    /// decrements it through the property.
    /// </summary>
    public int _counterNextGemAppear;               
    /// <summary>
    /// Starting value of that countdown, used as the denominator of the progress bar.
    /// </summary>
    public int _totalNextGemAppear;
    /// <summary>
    /// Clamps the countdown at zero and refreshes the progress bar, but only while more treasures
    /// remain to be placed, so the bar is left alone once the quota is on the board.
    /// </summary>
    public int counterNextGemAppear
    {
        get { return _counterNextGemAppear;}
        set 
        {
            // A negative value is stored as 0, so CreateNewGems sees the countdown as finished
            // rather than below zero.
            if ( value < 0 )            
                _counterNextGemAppear = 0;             
            else            
                _counterNextGemAppear = value;              
            
            if ( counterGemsTreasure < maxGemsCollectedTotal )
                SetPercentNextGem();
        }
    }                
    
    /// <summary>
    /// Treasures still to collect; _maxGemsCollected falls from maxGemsCollectedTotal toward zero
    /// as SetGemCounter runs.
    /// </summary>
    private int _maxGemsCollected;
    private int maxGemsCollectedTotal;
    /// <summary>
    /// Every assignment rewrites the "collected/total" label, so with a total of 3 and 1 left it
    /// reads "2/3"; reaching zero or below ends the level through TresureEarned, any other value
    /// clears GameSets.Instance.cancelPause so pausing is allowed again.
    /// </summary>
    public int maxGemsCollected
    {
        get { return _maxGemsCollected; }
        set 
        {            
            _maxGemsCollected = value;

			int gemsCollected = maxGemsCollectedTotal - _maxGemsCollected;
			
			panelTop.gemsCounter_txt.text = gemsCollected + "/" + maxGemsCollectedTotal;
			
            if ( _maxGemsCollected <= 0 )                
                TresureEarned();                
            else
                GameSets.Instance.cancelPause = false;                                
        }
    }
    
    //---------------------------
    private Sprite treasureSpriteLevel;       
    /// <summary>
    /// Indexed by treasure id for the popup images; spGems.Length is used throughout as the number
    /// of treasures, both as the win limit and as the clamp for treasure indices.
    /// </summary>
    public Sprite[] spTreasures;    
    public Sprite[] spGems;
    public Sprite none;
    public Sprite empty;

    private GameObject MT;    
    
    /// <summary>
    /// Falling table kept by FallingNow when refilling is suspended; WaitToCreateAllGems later
    /// rebuilds the board from it and then drops it.
    /// </summary>
    Hashtable rememberTableALL;

    /// <summary>
    /// While true, FallingNow keeps its table instead of spawning gems and OnCompleteExplodeBlacks
    /// does not add to counterGems; RemoveAllGemsInGame sets it before clearing the board and
    /// continues or WaitToCreateAllGems clear it.
    /// </summary>
    public bool stopCreateGemsWhenFalling;

    /// <summary>
    /// Hint arrow created once by CreateHintArrow and moved between two gems by ShowHint.
    /// </summary>
    private GameObject hint;

    /// <summary>
    /// Gate for pointer input, pausing, freezer and tortoise taps and the timed hint; OnBlack turns
    /// it off while gems explode and UpdateBlackExploding turns it back on once they are gone.
    /// </summary>
    public bool eventEnabled
    {
        get
        {
            return _eventEnabled;
        }
        set
        {
            _eventEnabled = value;
        }
    }
    /// <summary>
    /// Set true by CheckForTutorialVariables; while false, taps on rocks, magic gems and bombs are
    /// refused without spending mana.
    /// </summary>
    private bool IS_SPEND_MANA_ACTIVE = false;    

    private bool isPaused;
    /// <summary>
    /// Read by CreateNewGems to skip magic and bomb placement and by CheckHasAnyMove to skip the
    /// no-move check; TresureEarned and SetTreasureEarnedValues assign it.
    /// </summary>
    private bool newTreasureEarned;
     
    private GameObject gem;
    private GameObject displayExplode;
    private GameObject displayGems;    

    private GemClass _gemBeganClass = null;
    /// <summary>
    /// Setting the first selected gem also copies it to gemBeganClass2 and records the name of the
    /// first gem in its column, which SetMagic later turns into a magic gem after a large chain;
    /// assigning null leaves gemComboName as it was.
    /// </summary>
    public GemClass gemBeganClass
    {        
        get
        {
            return _gemBeganClass;
        }
        set
        {
            _gemBeganClass = value;
            gemBeganClass2 = value;
            if ( _gemBeganClass )
                gemComboName = dp.GetFirstGemNameInCol( _gemBeganClass.col );
        }
    }
    
    /// <summary>
    /// Mirror of the first selection kept by the gemBeganClass setter.
    /// </summary>
    public GemClass gemBeganClass2;
    /// <summary>
    /// Second selected gem; Control compares it with the first and Null clears both.
    /// </summary>
    public GemClass gemEndedClass;

    /// <summary>
    /// Pair the hint arrow is animating between; OnFinishHintMove keeps looping while both are set
    /// and stops once either is null.
    /// </summary>
    private GemClass gHintBegan = null;
    private GemClass gHintEnded = null;

    /// <summary>
    /// Slot name chosen as the target for SetMagic; it is cleared after a magic is placed or a
    /// treasure is earned.
    /// </summary>
    public string gemComboName;    
    /// <summary>
    /// GemBomb entries queued by ApplyMagic when the magic was paid with mana; SetBomb turns each
    /// into a bomb after the next refill and empties the list.
    /// </summary>
    private ArrayList gemBombNameList; 

    private string ENTER = "\n";

    /// <summary>
    /// Map from slot names to board positions, filled by CreateDisplayHexa and queried for columns,
    /// last rows and falling targets.
    /// </summary>
    private DisplayPoints dp;
    /// <summary>
    /// Latest raycast result, shared by MouseEvent and TouchEvent with OnBegan and OnEnded.
    /// </summary>
    private RaycastHit hit;

    /// <summary>
    /// True while a press is held; each frame it causes OnEnded to run with the current hit, so
    /// dragging onto a second gem completes the pair without releasing.
    /// </summary>
    public bool mousemove;

    private bool _eventEnabled;
    /// <summary>
    /// Set by OnBlack and polled by UpdateBlackExploding until the explode container is empty.
    /// </summary>
    private bool isUpdateExploding;

    /// <summary>
    /// Number of gems that went black in the last wave; five or more makes CreateNewGems call
    /// SetMagic, and the value sets the magic gem's strength.
    /// </summary>
    public int counterBlacks = 0;
    /// <summary>
    /// Running total of black gems this level; ResetProgressGems sets it back to 0.
    /// </summary>
    public int counterGems = 0;        
    private int _counterRocks;
    public int counterRocks 
    {
        get
        {
            return _counterRocks;
        }
        set
        {
            _counterRocks = value;
        }
    }
    private int _counterMagics;
    public int counterMagics
    {
        get
        {
            return _counterMagics;
        }
        set
        {
            _counterMagics = value;
        }
    }
    /// <summary>
    /// Incremented each time mana is spent on a rock, magic gem or bomb.
    /// </summary>
    private int _counterManaUses;
    public int counterManaUses
    {
        get
        {
            return _counterManaUses;
        }
        set
        {
            _counterManaUses = value;
        }
    }

    /// <summary>
    /// Last treasure or magic gem removed through RemoveCoinAndMoveAffectedGems; CreateNewGems and
    /// SetTreasureEarnedValues clear it.
    /// </summary>
    private GemClass gLastCoin;
    
	/// <summary>
	/// Names of gems that turned black in the current wave; FallingNow turns it into fall and
	/// refill data and then empties it.
	/// </summary>
	public ArrayList lisNamesExplodes;		
	public ClockClass clock;
	/// <summary>
	/// True once the clock has run out; while set, points, added seconds, gem shaking and the
	/// no-move check are all suppressed.
	/// </summary>
	public bool theTimeIsOut;
	public ManaClass mana;
	public TortoiseClass tortoise;
	public FreezerClass freezer;
    /// <summary>
    /// Freeze overlay created by AddIceFX; RemoveIceFx destroys it and also cancels the clock's
    /// frozen state.
    /// </summary>
    private Transform iceFx;
    /// <summary>
    /// Lets the HURRYUP label appear only once per level; ChangeLevel and InitGame set it back to
    /// true.
    /// </summary>
    private bool isHurry = true;

    public string treasureActual;
    /// <summary>
    /// Index of the treasure being played; three treasures form a stage, so stage is ceil((id + 1)
    /// / 3) and id % 3 == 0 after an increment marks a stage boundary.
    /// </summary>
    public int treasureActualID;    
    /// <summary>
    /// HitControlGem accepts input only while this equals GameData.STATUS_PLAYING.
    /// </summary>
    public string GAME_STATUS;    
    /// <summary>
    /// While true, new gems are plain random ones and, after they are created, the level's grid
    /// layout is applied on top of them.
    /// </summary>
    private bool isCreateFirstLevel = true;
    //------------------------------
    private int offsetGemsY;
    private int offsetGemsX;
    //-------------------------------         

    private bool magicByManaSpended = false;

	/// <summary>
	/// Builds a 45-entry pool where number i appears 10 - i times, so 1 appears nine times, 2 eight
	/// times and 9 once (9 + 8 + ... + 1 = 45), making low numbers more common in the pool before
	/// it is shuffled.
	/// </summary>
	void SetRandomNumbers()
    {
		GemClass.RANDOM_NUMBERS_ARRAY = new int[45];

		int index = 0;
		for (int i = 1; i <= 9; i++)
		{
			int j = 10 - i;
			for (int k = 1; k <= j; k++)
			{
				GemClass.RANDOM_NUMBERS_ARRAY[index] = i;
				index++;
			}
		}
		
        GemClass.RANDOM_NUMBERS_ARRAY = Shuffle(GemClass.RANDOM_NUMBERS_ARRAY);        
	}
	
	/// <summary>
	/// Fisher–Yates shuffle in place: each position i swaps with a random index from i to the end,
	/// since the integer Random.Range excludes its upper bound; the same array is returned.
	/// </summary>
	private int[] Shuffle( int[] data )
	{
		for ( int i = 0; i < data.Length; i++ )
		{
			int temp = data[i];
			int randomIndex = UnityEngine.Random.Range( i, data.Length );
			data[i] = data[randomIndex];
			data[randomIndex] = temp;
		}
		
		return data;
	}
	
	/// <summary>
	/// Linear search of spGems by sprite name; when nothing matches, a new empty Sprite is returned
	/// instead of null.
	/// </summary>
	Sprite GetGemSpriteByName( string str )
	{				
		Sprite gem = new Sprite();
		
		foreach ( Sprite sp in this.spGems )
		{
			if ( sp.name == str )
			{
				gem = sp;
				break;
			}
		}
		
		return gem;
	}
		
	/// <summary>
	/// Progress bar value is countdown divided by total, so 6 left of 20 gives 0.3; the bar starts
	/// full when the countdown is reset and empties as gems explode, a zero total gives 0, and it
	/// is pinned at 1 once every treasure is on the board.
	/// </summary>
	void SetPercentNextGem()
	{		
		float x = 0;

		if ( _totalNextGemAppear <= 0 )
			x = 0; 
		else
			x = counterNextGemAppear / (float) _totalNextGemAppear;
		
        if ( counterGemsTreasure >= maxGemsCollectedTotal )
            x = 1f;

        panelTop.SetGemProgress(x);
    }        
        
    #region TIMER EVENTS
    /// <summary>
    /// Time-up handling runs only when SearchHints still finds a move; the search also stores that
    /// pair in gBegan and gEnded.
    /// </summary>
    void OnClockTimerComplete()
    {        
        if ( SearchHints() == false )
            return;

        if ( theTimeIsOut == false )
            TimeIsUpAlert();
    }		
    /// <summary>
    /// Alert mode is skipped while the stage-complete bonus is running.
    /// </summary>
    void OnClockAlertStart()
    {
        if ( isCompleteStage )
            return;

        GameInAlertMode( true );
    }
    void OnClockAlertStop()
    {        
        GameInAlertMode( false );        
    }    
    #endregion

    #region PAUSE/RESUME
    /// <summary>
    /// Stops the hint timer and pauses every gem, bomb and timer; input stays off until
    /// SetPauseModeOFF.
    /// </summary>
    void SetPauseModeON()
    {        
        this.isPaused = true;
        this.GAME_STATUS = GameData.STATUS_PAUSE;
        
        this.eventEnabled = false;
        
        RepeatingHints( false );
        PauseResumeGems( false );
    }
    /// <summary>
    /// Shows the tortoise and freezer hands again when hints are on, then re-enables input,
    /// restarts the hint timer and resumes gems and timers.
    /// </summary>
    void SetPauseModeOFF()
    {        
		bool isShowHint = GetIsShowHint();
        if ( isShowHint )
        {
            tortoise.ShowHand( isShowHint );
            freezer.ShowHand( isShowHint );
        }
        
        this.isPaused = false;
        this.GAME_STATUS = GameData.STATUS_PLAYING;
        
        this.eventEnabled = true;
        
        RepeatingHints( true );
        PauseResumeGems( true );
    }
    #endregion        
    
    #region  START/RESTART GAME ALTERNATIVE
    /// <summary>
    /// Restart path for every continue after the first: clears the combo and bomb queues, marks the
    /// next refill as a first level so the grid layout is applied, and refills the board after 0.75
    /// s from the table kept while it was cleared.
    /// </summary>
    void OnRecreateWallByLevel()
    {                     
        RepeatingHints();
        
        this.gemComboName = null;        
        this.gemBombNameList.Clear();
                                
        this.isCreateFirstLevel = true;

        ResetProgressGems();        
        Invoke( "WaitToCreateAllGems", 0.75f );
        
        this.GAME_STATUS = GameData.STATUS_PLAYING;
    }
    #endregion
	
	#region EFFECTS
    #region FREEZER FX
    /// <summary>
    /// Loads the freeze overlay prefab from Resources and keeps its transform so RemoveIceFx can
    /// destroy it.
    /// </summary>
    void AddIceFX()
    {
        GameObject e = Resources.Load( Types.IceFX ) as GameObject;
        e = Instantiate( e ) as GameObject;	
        this.iceFx = e.transform;
        this.iceFx.name ="IceFix";
    }    
    /// <summary>
    /// Clock and freeze visuals are reset only when an overlay exists; the reference is cleared in
    /// either case.
    /// </summary>
    void RemoveIceFx()
    {
        if ( iceFx )
        {
            Destroy( iceFx.gameObject );
            clock.CancelFrozzenEffect();
            fxManager.ShowFxTimeFreeze(false);
        }
        this.iceFx = null;
    }
    #endregion    
    #endregion     
    
    /// <summary>
    /// Stops refilling first so the fall after these explosions keeps its table instead of
    /// spawning, then runs ApplyMagic on every gem in a slot without granting resources.
    /// </summary>
    private void RemoveAllGemsInGame()
    {
        this.stopCreateGemsWhenFalling = true;

        ArrayList table = GetAllGems();
        
        if ( table.Count > 0 )
        {
            foreach( GemClass g in table )
            {
                ApplyMagic( g, false );
            }
        }
    }
    /// <summary>
    /// Stops shaking and hints, hides both helper hands and removes the freeze overlay.
    /// </summary>
    private void RemoveFxInGame()
    {
        ShakeAllGems(false);       
        RepeatingHints(false);        
        tortoise.ShowHand(false);
        freezer.ShowHand(false);
        RemoveIceFx();
    }

    #region START LEVEL    
    /// <summary>
    /// Advances the Mayan treasure, clears the board, cancels the pending move check, banks play
    /// time and opens the next Mayan panel after 2 s.
    /// </summary>
    private void ChangeLevelMayan()
    {
        Debug.Log("### ChangeLevelMayan ###");
        mayanTreasureActualID++;
        this.forceAddSimpleGems = false;

        RemoveAllGemsInGame();
        CancelInvoke( "CheckHasAnyMove" );

        AddTimerPlaying();        
        Invoke( "MayanEndStageCompleteOpenPopUP", 2f );

        RemoveIceFx();
        isCompleteStage = false;
    }     

    /// <summary>
    /// Picks the label after a treasure: Mayan runs always show GREATJOB; otherwise, because
    /// treasureActualID was already advanced, id % 3 == 0 means a stage just ended (finishing
    /// treasure 2 gives id 3), which shows MAYANTREASURE only when both the stored level and the id
    /// equal spGems.Length, else STAGECOMPLETE.
    /// </summary>
    private void CheckLabelsCompleteGreatJob()
    {        
        RemoveFxInGame();

        eventEnabled = false;                           
                
        int mod = treasureActualID % 3;        
        
        if ( GameSets.Instance.isMayanLevel )
        {
            labelText.SetText( Labels.TypesLabel.GREATJOB );      
            return;
        }
        
        if ( mod == 0 )
        {
            bool levelMayanActive = UserData.Instance.level == spGems.Length;
            Debug.Log( "treasureActualID: " + treasureActualID );
            Debug.Log( "UserData.Instance.level : " + UserData.Instance.level );
            Debug.Log( "levelMayanActive : " + levelMayanActive );

            if ( levelMayanActive && treasureActualID == spGems.Length )            
                labelText.SetText( Labels.TypesLabel.MAYANTREASURE );
            else
                labelText.SetText( Labels.TypesLabel.STAGECOMPLETE );
        }
        else
        {
            labelText.SetText( Labels.TypesLabel.GREATJOB );             
        }        
    } 
    
    /// <summary>
    /// Clears the board and banks play time, then after 2 s opens the floor-complete popup at a
    /// stage boundary or, mid-stage, pauses the timers and opens the progress popup.
    /// </summary>
    private void ChangeLevel()
    {
        Debug.Log("### ChangeLevel ###");
		panelTop.ResetGemStatus();
        this.forceAddSimpleGems = false;
        this.isHurry = true;
        
        RemoveAllGemsInGame();
        CancelInvoke( "CheckHasAnyMove" );

        int mod = treasureActualID % 3;        
        
        AddTimerPlaying();        

        if ( mod == 0 )
        {            
            Invoke( "EndStageCompleteOpenPopUP", 2f );            
            RemoveIceFx();
        }
        else
        {
            clock.Pause();
            tortoise.Pause();
            freezer.Pause();
            Invoke( "EndStageProgressOpenPopUP", 2f );
		}
        
        isCompleteStage = false;       
    }         
    #endregion 

    #region OPEN POPUP    
    /// <summary>
    /// Entry point after InitGame and after the tutorial ends; help mode shows tip 1 with an
    /// infinite clock and no mana or freezer and waits for OnHelpTip1, otherwise the Mayan panel or
    /// the progress popup opens with the default hint delay.
    /// </summary>
    void StageProgressOpenPopUP()
    {        
        if ( IsHelpMode() )
        {            
            GameData.TIME_HINT = GameData.TIME_HINT_HELP;
            this.forceAddSimpleGems = true;
            LevelsHelp.counter = 0;
            helpController.tip = 0;
            helpController.counter = 1;
            helpController.panelHelp.title.text = string.Format( Lang.Translate(Lang.TipFormat),"1");
            helpController.panelHelp.OnOK += OnHelpTip1;
            helpController.panelHelp.SetMessage( helpController.GetMessage(), true );
            helpController.panelHelp.SetImage( helpController.images[ helpController.tip ] );            
            clock.SetInfinite( true );
            mana.SetActive( false );
            freezer.SetActive( false );
        }
        else
        {
            this.forceAddSimpleGems = false;
            GameData.TIME_HINT = GameData.TIME_HINT_DEFAULT;
            if ( GameSets.Instance.isMayanLevel )
            {
                ShowPanelStageMayan();
            }
            else
            {
                EndStageProgressOpenPopUP();
            }
        }
    }    
    void ShowPanelStageMayan()
    {
        mayanTreasureActualID = 0;        
        SetMayanPanelData();
     }
    /// <summary>
    /// Shows the win panel once every treasure is done; otherwise resets the treasure countdown for
    /// this Mayan step and fills the panel with the treasure's sprite, name and an "n/total"
    /// counter.
    /// </summary>
    void SetMayanPanelData()
    {
	
        panelTop.SetGemProgress( 1f );
        
        if ( mayanTreasureActualID >= spGems.Length )
        {
            Debug.Log( "YOU WIN" );
            googleAnalytics.LogScreen("Winner");
            panelWin.Show(true);
            panelWin.OnWinOK+= OnWin;
            return;
        }        
                
        panelMayan.Show(true);

        // Setting the countdown through the property also refreshes the progress bar.
        _totalNextGemAppear = Treasure.GetNextTotalGemsByLevel( mayanTreasureActualID );
        this.counterNextGemAppear = _totalNextGemAppear;        
        Debug.Log("MAYAN - TOTAL GEMS TO COLLECT: " + this.counterNextGemAppear );
        
        panelMayan.counter.text = (mayanTreasureActualID + 1) + "/" + spGems.Length;        
        string name = Treasure.GetTreasureObjectById( mayanTreasureActualID ).name;
        panelMayan.gem.sprite = this.spTreasures[ mayanTreasureActualID ];         
        panelMayan.gem.material.SetFloat( "_EffectAmount", 0f );
        panelMayan.title.text = name.ToUpper();        
        
         googleAnalytics.LogScreen("MayanLevel " + name.ToUpper());                
        googleAnalytics.LogEvent("MayanLevel","Gem " + (mayanTreasureActualID + 1),name.ToUpper(), 0 );
    }

    /// <summary>
    /// Shows the stage progress popup: settles coins for a continued run, resets the treasure
    /// countdown and fills the three treasure slots of the stage, then clears the session coins,
    /// score and time for the next treasure.
    /// </summary>
    void EndStageProgressOpenPopUP()
    {        
        panelProgressPopUP.Show(true);
        labelText.ResetLabels();
        
        if ( this.mmGemsContinues > 0 )
        {
            Debug.Log("mmGemsContinues: " + mmGemsContinues);
            SetFinalValues( true );
        }
        
        counterAds++;
 

        // Three treasures per stage: ids 0–2 give stage 1 and id 3 gives ceil(4 / 3) = 2.
        GameSets.Instance.stage = (int) Math.Ceiling( (float) (treasureActualID + 1) / 3.0f );
        googleAnalytics.LogScreen("Level " + GameSets.Instance.stage + " GemID " + treasureActualID );
        
        _totalNextGemAppear = Treasure.GetNextTotalGemsByLevel( treasureActualID );        
        panelTop.SetGemProgress(1f);
        
        this.counterNextGemAppear = _totalNextGemAppear;
        
        int stage = GameSets.Instance.stage;
        int numberOfGem = 0;
        int index = treasureActualID;           
        panelProgressPopUP.title.text = string.Format( Lang.Translate(Lang.StageFormat), stage );
        panelProgressPopUP.counter.text = string.Empty;
        
        // Slot i shows treasure stage * 3 - (4 - i), so stage 2 shows ids 3, 4 and 5; the slot
        // matching treasureActualID glows and sets the "n/3" counter.
        for (int i = 1; i <= 3; i++ )
        {
            numberOfGem = (stage * 3) - (4 - i);
            float efx = 0;
            GameObject curr = null;
            GameObject glow = null;
            
            if ( i == 1 )
            {
                curr = panelProgressPopUP.gem_1; glow = panelProgressPopUP.glow_1;
                glow.SetActive( numberOfGem == index );
                if ( numberOfGem == index )
                {
                    panelProgressPopUP.counter.text = "1/3";                   
                }                
            }
            if ( i == 2 )
            {
               curr = panelProgressPopUP.gem_2; glow = panelProgressPopUP.glow_2;
               glow.SetActive( numberOfGem == index );
               if ( numberOfGem == index )
               {
                   panelProgressPopUP.counter.text = "2/3";
                   
                   if ( this.mmGemsContinues > 0 )
                   {
                       panelProgressPopUP.SetCoinsEarned( GameSets.Instance.coins );
                   }
               }
            }
            if ( i == 3 )
            {
                curr = panelProgressPopUP.gem_3; glow = panelProgressPopUP.glow_3;
                glow.SetActive( numberOfGem == index );
                if (numberOfGem == index)
                {
                    panelProgressPopUP.counter.text = "3/3";
                    
                    if (this.mmGemsContinues > 0)
                    {
                        panelProgressPopUP.SetCoinsEarned(GameSets.Instance.coins);
                    }
                }
            }
            
            // Treasures below the saved level get effect amount 0 and the rest get 1, which the
            // material uses to tell earned from unearned.
            if ( numberOfGem < UserData.Instance.level )
                efx = 0;
            else
                efx = 1;
            
            Image image1 = curr.GetComponent<Image>();
            image1.sprite = spTreasures[ numberOfGem ];
            image1.material.SetFloat( "_EffectAmount", efx);

            OnGemGlowEffectPanelAnim glow1 = curr.GetComponent<OnGemGlowEffectPanelAnim>();
            glow1.SetChangeAnimatorByID( i );
        }
        
        // Counted after settlement, so the next popup in the same run pays the continue bonus.
        this.mmGemsContinues++;

        GameSets.Instance.coins = 0;
        GameSets.Instance.score = 0;
        GameSets.Instance.time = 0;
        
        panelTop.ResetPoints();
        Debug.Log("Reset coins and score");
    }

    /// <summary>
    /// Converts the session into coins: score times COIN_BY_POINTS_PERCENT times stage, plus
    /// COIN_GEM_EARN per collected treasure, plus on success a treasure bonus scaled by stage (1.25
    /// from stage 4, 1.5 from stage 8) and a continue bonus; the whole sum is multiplied by mm
    /// before being added to the saved coins.
    /// </summary>
    void SetFinalValues( bool isEarn = false )
    {
        int gemsCollected = maxGemsCollectedTotal - _maxGemsCollected;
        
        GameSets.Instance.score = panelTop.GetPoints();        
        float coinPercent = GameData.COIN_BY_POINTS_PERCENT * GameSets.Instance.stage;
        GameSets.Instance.coins += (int) ( GameSets.Instance.score * coinPercent );        
        GameSets.Instance.coins += ( gemsCollected * GameData.COIN_GEM_EARN );        
        
        float mm = 1;
        
        if ( isEarn )
        {
            float times = 1;
            
            if ( GameSets.Instance.stage >= 4 )
                times = 1.25f;

            if ( GameSets.Instance.stage >= 8 )
                times = 1.5f;

            int extra = GameData.COIN_TREASURE_EARN_FIRSTTIME;
            
            // Replaying an already earned treasure pays COIN_TREASURE_EARN with no stage scaling,
            // resets the continue count to 1 and scales the final sum by 0.35, so 200 session
            // coins become 70.
            if ( wasEearned || treasureActualID < UserData.Instance.level )
            {                
                wasEearned = false;
                extra = GameData.COIN_TREASURE_EARN;
                times = 1;                
                mmGemsContinues = 1;
                mm = 0.35f;
            }            
            
            GameSets.Instance.coins += (int) (extra * times);
        }
        else
        {            
            // On game over the continue count drops by one but not below 1, and replays also get
            // the 0.35 scaling.
            mmGemsContinues--;
            if ( mmGemsContinues <= 0 )
                mmGemsContinues = 1;  

            if (treasureActualID < UserData.Instance.level)
            {
                mmGemsContinues = 1;
                mm = 0.35f;
            }
        }

        if ( isEarn )
            GameSets.Instance.coins += (GameData.COIN_XTRA_FOR_CONTINUES * mmGemsContinues);            
        
        GameSets.Instance.time += (int) this.timerPlayingTotal;

        if ( UserData.Instance.isMayan )        
            GameSets.Instance.coins += GameData.COINS_MAYAN_LEVEL;            
        
        // The scaling applies to everything accumulated in GameSets.Instance.coins, including
        // coins added earlier in this call.
        GameSets.Instance.coins = (int) ( GameSets.Instance.coins * mm );
        UserData.Instance.coins += GameSets.Instance.coins;        
    }
               
    /// <summary>
    /// Settles coins as a success, disables the script and fills the floor-complete panel with the
    /// stage's three treasures and a score, coins and time summary.
    /// </summary>
    void FloorComplete()
    {        
        SetFinalValues( true );        

        counterAds++;

        int stage = GameSets.Instance.stage;
        int numberOfGem = 0;         
        panelFloorComplete.title.text = string.Format( Lang.Translate(Lang.StageCompleteFormat), stage );
        panelFloorComplete.Show(true);
        SetScriptEnable(false);

        // Same slot rule as the progress popup: stage 3 shows ids 6, 7 and 8.
        for (int i = 1; i <= 3; i++ )
        {
            numberOfGem = (stage * 3) - (4 - i);            
            name = Treasure.GetTreasureObjectById( numberOfGem ).name;
            float efx = 0;
            GameObject curr = panelFloorComplete.gem_1;
            
            if ( i == 1 )
                curr = panelFloorComplete.gem_1;
            if ( i == 2 )
                curr = panelFloorComplete.gem_2;
                
            if ( i == 3 )
                curr = panelFloorComplete.gem_3;
            
            if ( numberOfGem < UserData.Instance.level )
                efx = 0;
            else
                efx = 1;

            Image image1 = curr.GetComponent<Image>();
            image1.sprite = spTreasures[ numberOfGem ];
            image1.material.SetFloat("_EffectAmount", efx);
            
            OnGemGlowEffectPanelAnim glow = curr.GetComponent<OnGemGlowEffectPanelAnim>();
            glow.SetChangeAnimatorByID( i );
        }        
        
		string message = string.Empty;
        
        string pointsStr = StringUtils.GetZeros(GameSets.Instance.score,"0000");
        string pointsFormatted = string.Format( Lang.Translate(Lang.ScoreFormat), pointsStr );
        string coinsFormatted = string.Format( Lang.Translate(Lang.CoinsFormat), GameSets.Instance.coins );
        string timeFormatted = string.Format( Lang.Translate(Lang.TimeFormat), StringUtils.ToDigitalTimer(GameSets.Instance.time) );
		message += pointsFormatted + ENTER;
		message += coinsFormatted + ENTER;
		message += timeFormatted;
		
		panelFloorComplete.message.text = message;
    }
    #endregion

    #region CREATE GEMS
    /// <summary>
    /// Resumes refilling and rebuilds the board from the table kept while the board was being
    /// cleared; without a kept table it only logs.
    /// </summary>
    void WaitToCreateAllGems()
    {        
        this.stopCreateGemsWhenFalling = false;
        if ( rememberTableALL != null )
        {
            CreateNewGems( rememberTableALL );        
            this.rememberTableALL = null;
        }
        else
        {
            Debug.Log("rememberTableALL is NULL");
        }
    }
    
    /// <summary>
    /// Invoked 2 s after ChangeLevel at a stage boundary.
    /// </summary>
    void EndStageCompleteOpenPopUP()
    {        
        FloorComplete();

        panelTop.Show( false );
        
        labelText.ResetLabels();
    }
    /// <summary>
    /// Invoked 2 s after ChangeLevelMayan.
    /// </summary>
    void MayanEndStageCompleteOpenPopUP()
    {
        panelTop.Show( false );
        
        labelText.ResetLabels();
        
        SetMayanPanelData();        
    }
    #endregion    
    
    #region EXECUTE
    /// <summary>
    /// Pauses or resumes only gems that are bombs, leaving other gems untouched.
    /// </summary>
    void PauseResumeBombs( bool status )
    {
        ArrayList table = GetAllGems();
        
        foreach(GemClass g in table)
        {
            if ( g.IsBomb() )
            {
                g.PauseResumeBomb( status );
            }
        }
    }
	/// <summary>
	/// HURRYUP shows only on the first alert of a level; every alert start shakes the gems and
	/// plays the alert sound, and alert stop only stops the shaking.
	/// </summary>
	void GameInAlertMode( bool status )
	{
        if ( status )
        {
            if ( isHurry )
			{
                isHurry = false;
				labelText.SetText( Labels.TypesLabel.HURRYUP );
			}
            
            ShakeAllGems( true );
            MayaSounds.playFX(MayaSounds.ALERT_GAME);
        }
        else
        {
            ShakeAllGems( false );
        }
    }	
	
	
    /// <summary>
    /// Each gem is put back at its rest position before the shaking flag changes.
    /// </summary>
    void ShakeAllGems( bool status )
    {
        ArrayList table = GetAllGems();
        foreach(GemClass g in table)
        {            
            g.ResetPosition();
            g.shaking = status;
        }
    }
    
    /// <summary>
    /// On resume the timers restart only while time has not run out; in help mode only the tortoise
    /// restarts, and only from tip index 4 on.
    /// </summary>
    void PauseResumeGems(bool active)
    {
        MayaSounds.playFX( MayaSounds.PAUSE );
        
        ArrayList table = GetAllGems();
        foreach(GemClass g in table)
        {            
            g.PauseResumeBomb( active );            
            if ( active == false )
            {
                g.Pause();
            }
            else
            {
                g.Play();
            }
        }
        
        if ( active == false )
        {
            tortoise.Pause();
            clock.Pause();
            freezer.Pause();
        }
        else
        {
            if ( theTimeIsOut == false )
            {
                if ( IsHelpMode() == false )
                {
                    freezer.Play();
                    clock.Play();
                    tortoise.Play();
                }
                else if ( helpController.tip >= 4 )
                {
                    tortoise.Play();
                }
            }
        }
    }
    #endregion
   
    #region INITIAL EVENTS
    /// <summary>
    /// Input is switched off before the tortoise magic so no selection can start while its gems
    /// explode.
    /// </summary>
    void OnTortoiseTurtleMagic()
    {
        if ( this.eventEnabled == false )
            return;
        
        eventEnabled = false;
        ApplyMagicByTortoise();
    }
    void OnTortoiseStatusOK()
    {
        tortoise.ShowHand( this.GetIsShowHint() );
    }
    
    /// <summary>
    /// Works only while input is enabled and the game is not paused; a charged, running freezer
    /// freezes the clock, pauses bombs and adds the overlay, otherwise its bubble label is shown.
    /// </summary>
    void OnFreezerClicked()
    {
        if ( this.eventEnabled == false )
            return;
		
		if (isPaused)
			return;
			
		if ( freezer.status &&
             freezer.isPlaying )
        {
            clock.Frozzen();
            AddIceFX();            
            PauseResumeBombs( false );                       
			freezer.Activate();
            fxManager.ShowFxTimeFreeze(true);
            labelText.SetText( Labels.TypesLabel.FREEZE );
            googleAnalytics.LogEvent("Freeze","Spend","Time", 0);
        }
        else
        {
            freezer.bubbleLabel.SetActive( true );
        }        
    }
    /// <summary>
    /// Undoes the freeze: unfreezes the clock, removes the overlay and resumes bombs.
    /// </summary>
    void OnFreezerComplete()
    {        
        clock.UnFrozzen();
        RemoveIceFx();
        PauseResumeBombs( true );
    }
    void OnFreezerEmpty()
    {        
    }
    void OnFreezerReady()
    {
        freezer.ShowHand( this.GetIsShowHint() );
    }

    /// <summary>
    /// Subscribes to clock, tortoise and freezer events; StartAwake calls it once.
    /// </summary>
    void AddListeners()
    {   
        clock.EventOnTimerComplete += OnClockTimerComplete;
		clock.EventOnTimerAlertStart += OnClockAlertStart;
		clock.EventOnTimerAlertStop += OnClockAlertStop;
		//----             
        tortoise.EventOnTurfleMagic += OnTortoiseTurtleMagic;        
        tortoise.EventOnStatusOK += OnTortoiseStatusOK;

        freezer.EventOnClicked += OnFreezerClicked;
        freezer.EventOnComplete += OnFreezerComplete;
        freezer.EventOnEmpty += OnFreezerEmpty;
        freezer.EventOnReady += OnFreezerReady;	
    }

    /// <summary>
    /// Enables mana spending, doubles the hint delay from level 9 on when hints are shown, and
    /// picks Mayan or Arabic numbering from the user setting.
    /// </summary>
    void CheckForTutorialVariables()
    {
        IS_SPEND_MANA_ACTIVE = true;
        bool isShowHint = this.GetIsShowHint();
		
		if ( isShowHint &&
             UserData.Instance.level >= 9 )		
            GameData.TIME_HINT = GameData.TIME_HINT_DEFAULT * 2;
        
        if ( UserData.Instance.isMayan )            
            GameData.NUMBER_MODE = GameData.NUMBER_MODE_MAYAN;
        else
            GameData.NUMBER_MODE = GameData.NUMBER_MODE_ARABIGO;
    }
   
    void OnHandleMap()
    {
         panelFloorComplete.Show( false );
         panelMap.Show( true );
        
         SetScriptEnable( false );
    }
    #endregion

    /// <summary>
    /// Starts a fresh play-time total at the current time.
    /// </summary>
    void InitTimerPlaying()
    {
        this.timerPlayingTotal = 0;
        SetTimerMark();
    }
    void AddTimerPlaying()
    {
        this.timerPlayingTotal += UnityEngine.Time.time - this.timerPlayingMark;
        SetTimerMark();
    }
    void SetTimerMark()
    {
        this.timerPlayingMark = UnityEngine.Time.time;

    }
    /// <summary>
    /// Applies market upgrades before a level: the last used turtle type and its starting time,
    /// mana capacity, freeze duration, and clock seconds with a bonus of three, two or one times
    /// CLOCK_ADD_FIRSTSTAGES for stages 1 to 3, capped at MAX_TIMER_PLAY; the clock and freezer are
    /// started here.
    /// </summary>
    void ConfigurateGameByAddOns()
    {
        string turtleType = UserData.Instance.lastTurtleUsed;
        int initialTime = 0;
        
        if ( turtleType == "Gold" )
        {            
            initialTime = panelMarket.marketTurtleGolden.value;
            tortoise.ChangeTurtle( turtleType );
            tortoise.initialTime = initialTime;
        }

        if (turtleType == "Stone")
        {
            initialTime = panelMarket.marketTurtleStone.value;
            tortoise.ChangeTurtle(turtleType);
            tortoise.initialTime = initialTime;
        }
        
        if ( IsHelpMode() )
        {
            tortoise.Pause();
        }
        
        mana.maxMana = panelMarket.marketManaBottle.value;       
        
        int extra  = 0;

        if ( GameSets.Instance.stage == 1 )        
            extra = GameData.CLOCK_ADD_FIRSTSTAGES * 3;
        else if ( GameSets.Instance.stage == 2 )        
            extra = GameData.CLOCK_ADD_FIRSTSTAGES * 2;
        else if ( GameSets.Instance.stage == 3 )        
            extra = GameData.CLOCK_ADD_FIRSTSTAGES * 1;

        int seconds = panelMarket.marketStageTime.value + extra;

        if ( seconds > GameData.MAX_TIMER_PLAY )		
            seconds = GameData.MAX_TIMER_PLAY;

        clock.initialTime = seconds;
        
        theTimeIsOut = false;
        
        clock.Play();
        
		freezer.timeFreezing = panelMarket.marketTimeFreeze.value;
        freezer.StartFreeze();
    }
    
    /// <summary>
    /// Starts a Mayan step with an infinite clock and no mana or freezer; the board is built after
    /// 0.5 s, either fresh or rebuilt for the next treasure.
    /// </summary>
    void OnMayanContinue()
    {
        Debug.Log("GameSets.Instance.stage: " + GameSets.Instance.stage );
        
        this.stopCreateGemsWhenFalling = false;
        this.eventEnabled = true;

        GameSets.Instance.cancelPause = false;
        clock.SetInfinite( true );        
        mana.SetActive( false );
        freezer.SetActive( false );
        
        if ( isFirst )
        {
            Invoke( "WaitCreateDisplayHexa", 0.5f);
        }
        else
        {                                    
            Invoke( "OnRecreateWallByLevel", 0.5f );
        }
        
        panelMayan.Show( false );
        
        SetTimerMark();
        
        panelTop.Show( true );         
        
        ConfigurateGameByAddOns();
    }
    /// <summary>
    /// Asks for confirmation; OnMayanBackAccepted removes this subscription when accepted.
    /// </summary>
    void OnMayanBack()
    {
        panelAlert.title.text = Lang.Translate( Lang.Attention );
        panelAlert.OnACCEPT += OnMayanBackAccepted;        
        panelAlert.SetMessage( Lang.Translate( Lang.AreYouSureQuit ), true );
    }
    
    void OnPopUpBack()
    {
        panelAlert.title.text = Lang.Translate( Lang.Attention );
        panelAlert.OnACCEPT += OnBackAccepted;        
        panelAlert.SetMessage( Lang.Translate( Lang.AreYouSureQuit ), true );
    }
    /// <summary>
    /// Starts a regular level: timers, mana and the freezer are enabled except in help mode, and
    /// the board is built or rebuilt after 0.5 s.
    /// </summary>
    void OnPopUpContinue()
    {                
        this.stopCreateGemsWhenFalling = false;
        this.eventEnabled = true;

        GameSets.Instance.cancelPause = false;
        
        if ( IsHelpMode() == false )
        {
            clock.SetInfinite( false );        
            mana.SetActive( true );
            freezer.SetActive( true );
        }

        if ( isFirst )
        {
            Invoke( "WaitCreateDisplayHexa", 0.5f);
        }
        else
        {                                    
            Invoke( "OnRecreateWallByLevel", 0.5f );
        }

        panelProgressPopUP.Show( false );

        SetTimerMark();
        
        panelTop.Show( true );        
        
        ConfigurateGameByAddOns();
    }

    /// <summary>
    /// Wires popup buttons to their handlers; StartAwake calls it once.
    /// </summary>
    void SetEventsPaneles()
    {
        panelProgressPopUP.OnContinue += OnPopUpContinue;
        panelProgressPopUP.OnBack += OnPopUpBack;
        panelMayan.OnContinue += OnMayanContinue;
        panelMayan.OnBack += OnMayanBack;        
        panelFloorComplete.OnMap += OnHandleMap;        
        panelFloorComplete.OnFacebook += OnHandleFacebook;
        panelTimeIsUp.OnTimeIsOut += OnPanelTimeIsUpOverTimeIsOut;        
        panelGameOver.OnEventMap += OnPanelGameOverButtonMAP;        
    }    
    
    void OnHandleFacebook()
    {
		Debug.Log("OnHandleFacebook");
		fbConnect.ExecFBInit();
    }
    
    /// <summary>
    /// Stage 0 starts the Mayan run on the last treasure with Mayan numbering forced; any other
    /// stage starts at the stored level, or at the stage's first treasure when the whole stage is
    /// already earned.
    /// </summary>
    void OnPlayByMap( int stage )
    {
        googleAnalytics.LogEvent("GameMode","Play",GameData.NUMBER_MODE, 0);
		if ( stage != 0 )
		{        
			GameSets.Instance.isMayanLevel = false;        
			this.mmGemsContinues = 0;
			int treasureActual = UserData.Instance.level;            
			// Stage 2 with level 7: begin 3, end 6 ≤ 7, so play starts at treasure 3; stage 3 with
			// level 7: end 9 > 7, so play starts at treasure 7.
			int gemIDBegin = (stage * 3) - 3;            
			int gemIDEnd = gemIDBegin + 3;            
			if ( gemIDEnd <= treasureActual )            
			{
				treasureActual = gemIDBegin;
			}            
		
			Debug.Log( "######## LEVEL ACTUAL = " + treasureActual );
			this.treasureActualID = treasureActual;
			GameSets.Instance.stage = stage;

			googleAnalytics.LogScreen("Level " + stage );
			
			OnPanelMapPlay(); 
		}
		else
		{
			Debug.Log("IS MAYAN LEVEL");
            GameSets.Instance.isMayanLevel = true;
			
			Debug.Log("Force Mayan Mode in LAST LEVEL");
            GameData.NUMBER_MODE = GameData.NUMBER_MODE_MAYAN;
            OnPanelPause_Mayan(); 
			
			this.treasureActualID = spGems.Length - 1;
            GameSets.Instance.stage = stage;
            googleAnalytics.LogScreen("MayanLevel " + stage );
			OnPanelMapPlay(); 
		}
    }
    
    /// <summary>
    /// Polled from Update; when UserData reports ready, it runs StartAwake once, clears the ready
    /// flag and disables the script until InitGame enables it again.
    /// </summary>
    void VerifyIsReady()
    {
        if ( UserData.Instance.isReady == true )
        {
            UserData.Instance.isReady = false;
            this.eventEnabled = false;
            SetScriptEnable( false );
            StartAwake();
        }
    }
    /// <summary>
    /// Toggling enabled stops or resumes Update and, through Unity, also calls OnDisable and
    /// OnEnable, which drop and restore the ad subscription.
    /// </summary>
    void SetScriptEnable(bool value)
    {
        this.enabled = value;
    }

    /// <summary>
    /// Multitouch is turned off so only one finger drives selection; desktop and editor platforms
    /// use the mouse, Android and iOS use touch.
    /// </summary>
    void SetTypeEventMode()
    {
        Input.multiTouchEnabled = false;

        if (
            Application.platform == RuntimePlatform.WindowsPlayer ||
            Application.platform == RuntimePlatform.FlashPlayer ||
            Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.OSXEditor ||
            Application.platform == RuntimePlatform.OSXWebPlayer
          )
            this.isByMouse = true;
        else
            this.isByMouse = false;

        if ( 
            Application.platform == RuntimePlatform.Android ||
            Application.platform == RuntimePlatform.IPhonePlayer
          )          
            this.isByTouch = true;          
        else
            this.isByTouch = false;
        
    }
    
    #region INITIAL
    /// <summary>
    /// Paired with OnDisable so the ad callback is subscribed only while the script is enabled.
    /// </summary>
    void OnEnable()
    {
        adsController.OnAdsIsReady += OnUnityAdsIsReady;
    }

    void OnDisable()
    {
        adsController.OnAdsIsReady -= OnUnityAdsIsReady;
    }
    
    /// <summary>
    /// One-time setup: map, market and effects panels, hint arrow, panel and Messenger events, the
    /// random number pool and treasure data, then the containers, DisplayPoints and Magic.Display,
    /// which later board code depends on.
    /// </summary>
    void StartAwake()
    {        
        googleAnalytics.LogScreen("Initialized " + UserData.Instance.language ); 
        
        SetTypeEventMode();
        VerifyMusicStatus();
        
        panelMap.spGems = spTreasures;
        panelMap.OnPlayByMap += OnPlayByMap;
        panelMap.Show(true);   
        
        panelMarket.Initialize();
        
        fxManager.SetEffectList();

        CreateHintArrow();
        SetEventsPaneles();
        SetEvents();

        panelTop.Show( false );
        panelMarket.Show( false );             
        
        SetRandomNumbers();
        Treasure.SetTreasuresByGems();
		
        CheckForTutorialVariables();
        
        this.isPaused = false;
        this.newTreasureEarned = false;
        this.theTimeIsOut = false;
        this.magicByManaSpended = false;
        
        offsetGemsX = 231;
        offsetGemsY = 328;
        
        this.gemBombNameList = new ArrayList();        
        this.GAME_STATUS = GameData.STATUS_PLAYING;
        AddListeners();
        
        CreateContainersDisplays();        

        dp = new DisplayPoints();
        Magic.Display = displayGems.transform;
        
        lisNamesExplodes = new ArrayList();
        mousemove = false;
        
        isUpdateExploding = false;        
        fbConnect.SetPanelComplete( panelFloorComplete );
        fbConnect.SetAlert( panelAlert );
    }
  	
    /// <summary>
    /// The theme always starts; the user's music setting only decides whether it is muted.
    /// </summary>
    void VerifyMusicStatus()
    {
        bool isUnMute = UserData.Instance.soundMusic;
        
        if ( isUnMute == false )
        {
			MayaSounds.muteMusic();
            MayaSounds.playMusic( MayaSounds.MAYAN_THEME );
            googleAnalytics.LogEvent("GameMusic","MusicStatus","OFF", 0);
        }
        else
        {
            MayaSounds.unmuteMusic();
            MayaSounds.playMusic( MayaSounds.MAYAN_THEME );
            googleAnalytics.LogEvent("GameMusic","MusicStatus","ON", 0);
        }
    }
    #endregion        
        
    #region MAIN GAME UPDATE   
    /// <summary>
    /// Waits until every exploding gem moved under displayExplode has been destroyed, then runs the
    /// fall and refill once and re-enables input.
    /// </summary>
    void UpdateBlackExploding()
    {
        if ( isUpdateExploding )
        {
            int childCount = displayExplode.transform.childCount;
            
            if ( childCount == 0 )
            {                
                OnCompleteExplodeBlacks();                
                isUpdateExploding = false;
                eventEnabled = true;
                prevTotal = childCount;
            }
            else if ( childCount != prevTotal )
            {
                prevTotal = childCount;
            }
        }
    }
    int prevTotal = 0;

    /// <summary>
    /// Enumerable.All is true for an empty list, so an empty falling list also ends the falling
    /// state at once.
    /// </summary>
    void UpdateFalling()
    {        
        if ( this.isFalling )
        {            
            if ( GameSets.Instance.ListFalling.All( fn => fn.destroyed == true ) )
            {
                GameSets.Instance.ListFalling.Clear();             
                this.isFalling = false;                
            }
        }
    }    

    void UpdateEvents()
    {
        if ( eventEnabled )
        {
            if ( isByMouse)
            {
                MouseEvent();
            }
            else if (isByTouch)
            {
                TouchEvent();
            }
        }        
    }
	
	
    /// <summary>
    /// Order each frame: ready check, end of explosions, pointer input, end of falling, then the
    /// Escape key.
    /// </summary>
    void Update()
    {
        VerifyIsReady();
        UpdateBlackExploding();
        UpdateEvents();
        UpdateFalling();
        KeyEvent();
    }
    
    /// <summary>
    /// Escape toggles pause while this object is active.
    /// </summary>
    void KeyEvent()
    {
        if ( Input.GetKeyDown(KeyCode.Escape) && (this.gameObject.activeSelf == true) )
        {
           OnPauseByKey();
        }
    }
    void OnPauseByKey()
    {
        if ( this.isPaused )
        {
            Debug.Log("OnPauseByKEY CLOSE");            
            OnPanelPause_Resume();
        }
        else
        {
            OnPanelPause_Pause();
        }
    }
    #endregion     
    
    #region EXPLOSIONS              
    /// <summary>
    /// Rock explosions do not count down toward the next treasure gem.
    /// </summary>
    void OnCompleteExplotion(GemClass gObject)
    {        
        if ( gObject.IsRock() == false )
            counterNextGemAppear--;
        
        gObject.HideFX();
        Destroy(gObject.gameObject);        
    }    
	#endregion        
        
    #region HINTS
    //--- HINT
    void RepeatingHints( bool status = true )
    {        
        if ( status == false )
        {
            CancelInvoke( "SearchHintByTime" );
            
            if ( hint != null )
            {
                HOTween.Kill( hint.transform );
                hint.SetActive( false );
            }
        }
        else if (GetIsShowHint())
        {
            CancelInvoke( "SearchHintByTime" );
            
            if ( hint != null )
            {
                HOTween.Kill( hint.transform );
                hint.SetActive( false );
            }
                                   
            this.gBegan = null;
            this.gEnded = null;
            
            this.gHintBegan = null;
            this.gHintEnded = null;            
            
            Invoke( "SearchHintByTime", GameData.TIME_HINT );
        }                 
    }
    /// <summary>
    /// Ignored while input is off; otherwise shows the best arrow for the pair SearchHints finds.
    /// </summary>
    void SearchHintByTime()
    {        
        if ( eventEnabled == false )
            return;

        if ( SearchHints() )
        {
            ActivateHint( gBegan, gEnded );            
        }
    }    
    #endregion    
    
    #region HANDLERS
    /// <summary>
    /// Subscribes the gem Messenger events for explosions, special-gem removal, blacks and bomb
    /// activation.
    /// </summary>
    void SetEvents()
    {        
        Messenger<GemClass>.AddListener( GemClass.EventOnCompleteExplotion, OnCompleteExplotion );
        Messenger<GemClass>.AddListener( GemClass.EventOnRemoveBomb, OnRemoveCoinBomb );
        Messenger<GemClass>.AddListener( GemClass.EventOnRemoveRock, OnRemoveCoinRock );
        Messenger<GemClass>.AddListener( GemClass.EventOnRemoveMagic, OnRemoveCoinMagic );
        Messenger<GemClass>.AddListener( GemClass.EventOnRemoveTreasure, OnRemoveCoinTreasure );                
        Messenger<GemClass>.AddListener( GemClass.EventOnBlack, OnBlack );
        Messenger<GemClass>.AddListener( GemClass.EventOnBombActivate, OnEventBombActivate );
    }
      
    /// <summary>
    /// Any exception while unsubscribing is logged through Trace and not rethrown.
    /// </summary>
    void RemoveEvents()
    {                
        try
        {
            Messenger<GemClass>.RemoveListener( GemClass.EventOnCompleteExplotion, OnCompleteExplotion );            
            Messenger<GemClass>.RemoveListener( GemClass.EventOnRemoveBomb, OnRemoveCoinBomb );
            Messenger<GemClass>.RemoveListener( GemClass.EventOnRemoveRock, OnRemoveCoinRock );
            Messenger<GemClass>.RemoveListener( GemClass.EventOnRemoveMagic, OnRemoveCoinMagic );
            Messenger<GemClass>.RemoveListener( GemClass.EventOnRemoveTreasure, OnRemoveCoinTreasure ); 
            Messenger<GemClass>.RemoveListener( GemClass.EventOnBlack, OnBlack );
            Messenger<GemClass>.RemoveListener( GemClass.EventOnBombActivate, OnEventBombActivate );
        }
        catch (Exception e)
        {
            Trace.Log("CATCH: System.Exception : " + e.ToString());
        }        
    }
    #endregion
    #region INIT DISPLAY
    /// <summary>
    /// Builds the 13-row, 7-column board for the first level and marks later continues as rebuilds.
    /// </summary>
    void WaitCreateDisplayHexa()
    {
        CreateDisplayHexa( 13, 7 );
        isFirst = false;        
    }
    
    /// <summary>
    /// Re-enables the script, resets alert, hurry and tortoise glow state, clears the session
    /// counters and starts the play timer before the first popup.
    /// </summary>
    void InitGame()
    {
        Debug.Log("### INIT GAME ###");
        
        SetScriptEnable( true );
       
        clock.isAlert = false;
        this.isHurry = true;
        tortoise.turtleGlowStatic.gameObject.SetActive( false );
        tortoise.turtleGlowRotation.gameObject.SetActive( false );
        
        GameSets.Instance.coins = 0;
        GameSets.Instance.score = 0;
        GameSets.Instance.time = 0;
        
        panelTop.ResetPoints();
        
        InitTimerPlaying();
        
        StageProgressOpenPopUP();        
    }
    
    /// <summary>
    /// Both containers share the game layer and the position (0, -15, -25), so gems moved between
    /// them keep the same placement.
    /// </summary>
    void CreateContainersDisplays()
    {
        displayExplode = new GameObject("DisplayExplode");
        displayExplode.layer = LayerMask.NameToLayer( "LayerGame" );

        displayGems = new GameObject("DisplayGems");        
        displayGems.layer = LayerMask.NameToLayer( "LayerGame" );
        Vector3 thePosition = new Vector3(0, -15, -25);
        
        displayGems.transform.position = thePosition;                        
        
        displayExplode.transform.position = thePosition;         
    }

    //---------------------- CREATE FIST DISPLAY ------------------
    void CreateDisplayHexa( int rows, int cols )
    {
        // Columns alternate: even columns hold rows 1, 3, ..., 13 and odd columns rows 2, 4, ...,
        // 12 shifted down by 44 units, so 13 rows by 7 columns gives 3 × 7 + 4 × 6 = 45 slots
        // named "r{row}c{col}" and registered in dp.
        GameObject gemGO = Resources.Load( Types.TypeSelected ) as GameObject;
        
        Vector3 originPosition = gemGO.transform.localPosition;        
        
        int counter = 0;
        int oddColOffset = 44;
        
        int firstRow;
        int x = 0;
        int lastRow = 0;

        float forecastX = 0;
        float forecastY = 0;
        float forecast = 0;
        
        for (x = 1; x <= cols; x++)
        {
            forecastY = 0;
            if (x % 2 == 0)            
            {
                forecast = 0;
                lastRow = rows;
                firstRow = 1;
            }            
            else
            {
                forecast = oddColOffset;
                lastRow = rows - 1;
                firstRow = 2;
            }            

            for (int i = firstRow; i <= lastRow; i += 2 )
            {                
                counter++;
                gemGO = Instantiate( gemGO ) as GameObject;
                gemGO.transform.parent = displayGems.transform; 
                gemGO.name = "r" + i + "c" + x;                
                                
                GemClass gClass = GetGemClass( gemGO );
                
                if ( IsHelpMode() )                
                    gClass.ToDefault();                
                else
                    gClass.ToRandom();
                
                // x is the column index times the gem width minus offsetGemsX; y goes downward by
                // the odd-column shift plus the row index times the height, then offsetGemsY is
                // added.
                originPosition.x = ( ( gClass.width * forecastX ) - offsetGemsX );
                originPosition.y = ( ( forecast + ( gClass.height * forecastY ) ) * -1 ) + offsetGemsY;
                originPosition.z = 0;
                
                dp.AddPoint( i, x, new Vector2(originPosition.x, originPosition.y ) );                                

                gClass.row = i;
                gClass.col = x;
                gClass.originV2.x = originPosition.x;
                gClass.originV2.y = originPosition.y;
                gemGO.transform.localPosition = originPosition;                
                gClass.ZoomIn();                
                forecastY++;
            }            
            forecastX++;
         }        

        //-----
        if ( IsHelpMode() )
        {
            SetGridByLevelHelp( LevelsHelp.GetLevel() ); 
        }
        else
        {
            if ( GameSets.Instance.isMayanLevel )
            {
                SetGridByLevel( Levels.GetLevelByID( mayanTreasureActualID ) ); 
            }
            else
            {
                SetGridByLevel( Levels.GetLevelByID( treasureActualID ) );
            }
        }
        //-----
        isCreateFirstLevel = false;
    }   
    #endregion
    #region INPUT
    /// <summary>
    /// Casts a ray every frame; press starts a selection, release ends it, and while held OnEnded
    /// runs every frame, so on the press frame OnEnded sees the same gem and Control drops it as
    /// the second pick.
    /// </summary>
    void MouseEvent()
    {
        Ray ray = Camera.main.ScreenPointToRay( Input.mousePosition );
        Physics.Raycast( ray, out hit );        
        if ( Input.GetMouseButtonDown( 0 ) )
        {
            OnBegan( hit, Input.mousePosition );
            mousemove = true;
        }

        if ( Input.GetMouseButtonUp( 0 ) )
        {
            OnEnded( hit, Input.mousePosition );
            mousemove = false;
        }
        
        if ( mousemove == true )
        {
            OnEnded( hit, Input.mousePosition );
        }
    }
    
    /// <summary>
    /// Handles only single-touch input, with the same begin, drag and end flow as the mouse.
    /// </summary>
    void TouchEvent()
    {       
        if (Input.touchCount == 1)        
        {            
            Touch touch = Input.touches[0];
            Ray ray = Camera.main.ScreenPointToRay( touch.position );
            Physics.Raycast( ray, out hit );
            
            if (touch.phase == TouchPhase.Began)            
            {
                OnBegan(this.hit, touch.position );
                mousemove = true;
            }
            if ( touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled )            
            {
                OnEnded( this.hit, touch.position );
                mousemove = false;
            }
            
            if ( mousemove == true )
            {
                OnEnded( this.hit, touch.position );
            }
        }
    }    
    
    /// <summary>
    /// Only plain gems can be selected; taps on rocks, magic gems and bombs spend mana for their
    /// action (destroy, trigger, disable) and return false, and treasures and help gems are refused
    /// outright.
    /// </summary>
    bool VerifyGemBeganEvent( GemClass gClass )
    {
        if ( gClass.IsTreasure() )
            return false;
        
        if ( gClass.IsHelp() )
            return false;
        
        if ( IsHelpMode() )
        {            

            // In help tip index 3 each tap counts; when the counter reaches 6 from its start of 1
            // the tip advances and tip 5 is shown.
            if ( helpController.tip == 3 )
            {
                helpController.counter++;
                
                if ( helpController.counter >= 6 )
                {
                    helpController.counter = 1;
                    helpController.tip++;
                    helpController.panelHelp.OnOK += OnHelpTip5;
                    helpController.panelHelp.title.text = string.Format( Lang.Translate(Lang.TipFormat), "5");
                    helpController.panelHelp.SetMessage( helpController.GetMessage(), true );
                    helpController.panelHelp.SetImage( helpController.images[ helpController.tip ] ); 
                }
            }            
        }

        if ( gClass.IsGem() )
        {        
            return true;            
        }    
        else if ( gClass.IsRock() )
        {                                    
            if ( IS_SPEND_MANA_ACTIVE == false )
                return false;
            
            if ( mana.Spend( ManaCost.DESTROY_ROCK ) )
            {
                counterManaUses++;
                gClass.RockDestroy();
            }
                                    
            return false;
        }            
        else if ( gClass.IsMagic() )
        {
            if ( IS_SPEND_MANA_ACTIVE == false )
                return false;            
            
            if ( mana.Spend( ManaCost.USE_MAGIC ) )
            {
                magicByManaSpended = true;
                counterManaUses++;
                ApplyMagic( gClass, true );                                  
            }
                                    
            return false;
        }
        else if ( gClass.IsBomb() )
        {
            if ( IS_SPEND_MANA_ACTIVE == false )
                return false;            

            if ( mana.Spend( ManaCost.DISABLE_BOMB ) )
            {
                counterManaUses++;
                gClass.ChangeBombDisabled();
            }
                                    
            return false;
        }
        
        return false;
    }

    /// <summary>
    /// Turns the non-special gems in the bomb's area, whose size comes from ComboResources for its
    /// face, into rocks, then fires the bomb.
    /// </summary>
    void OnEventBombActivate( GemClass gemClass )
    {
        ClearAll();

        int value = ComboResources.GetMagicByCombo( gemClass.faceID );
		ArrayList table = Magic.GetListAffected( gemClass, value );
        BombTo( table, Types.Black );    
        gemClass.ApplyBomb();
    }
    
    // SET BEGIN GEM
    bool HitControlGem( RaycastHit hit )
    {        
        // A hit counts only while playing and only on an object carrying a GemClass.
        if ( this.GAME_STATUS != GameData.STATUS_PLAYING )
            return false;
        
        Transform theGem = hit.transform;
        if ( theGem == null )        
            return false;
        
        if ( GetGemClass( theGem.gameObject ) == null )
        {   
            return false;
        }                
        
        return true;
    }        
    
    /// <summary>
    /// Presses are ignored while gems fall, move back or explode; a refused gem shakes, clears the
    /// selection and plays the error sound, otherwise it fills the first free selection slot.
    /// </summary>
    void OnBegan( RaycastHit hit, Vector3 position )
    {        
        if ( isFalling )
            return;

        this.RepeatingHints(); 
        
        if ( HitControlGem ( hit ) == false )
            return;
        
        Transform theGem = hit.transform;           
        GemClass gClass = GetGemClass( theGem.gameObject );        
            
        if ( gClass.isGoingOrigin )                
            return;

        if ( gClass.isExploding )
            return;            
        
        tortoise.LookAtWithAnimation( gClass.transform.position );
        
        if ( VerifyGemBeganEvent(gClass) == false )
        {            
            gClass.Shake();
            Null(false);
            MayaSounds.playFX(MayaSounds.ERROR); 
            return;
        }
        
        if ( gemBeganClass == null )
        {                        
            gemBeganClass = gClass;
        }
        else if ( !gemEndedClass )
        {	
            gemEndedClass = gClass;
        }
        
        Control("Began");            
    }
    
    /// <summary>
    /// Passing over a special gem cancels the whole selection; otherwise the gem under the pointer
    /// becomes the second pick if that slot is free.
    /// </summary>
    void OnEnded( RaycastHit hit, Vector3 position )
    {                        
        if ( HitControlGem ( hit ) == false )
            return;
        
        Transform theGem = hit.transform;           
        GemClass gClass = GetGemClass( theGem.gameObject );  
        
        if ( gClass.IsSpecial() )
        {
            Null();
            return;
        }        
        
        if( !gemBeganClass )
            return;
        
        if ( !gemEndedClass )
        {	
            gemEndedClass = gClass;
        }
        
        Control("Ended");
    }
    
    /// <summary>
    /// On press a second gem equal to the first cancels the selection and a different one is
    /// validated, while a first pick only lights up; on drag the same gem just clears the second
    /// slot, a different one is validated.
    /// </summary>
    void Control(string eventType)
    {
        if (eventType == "Began")
        {
            if ( gemEndedClass )
            {
                if ( gemBeganClass && gemEndedClass )
                {
                    if ( gemBeganClass == gemEndedClass )
                    {                        
                        Null();
                    }
                    else
                    {                        
                        ValidateRowCol();
                    }
                }
            }
            else
            {                
                gemBeganClass.TurnOnOffBackLight( true );                
            }
        }
        else
        {
            if ( !gemBeganClass && !gemEndedClass )
                return;
            
            if ( gemEndedClass == gemBeganClass )            
                gemEndedClass = null;              
            else            
                ValidateRowCol();             
        }
    }    
    #endregion    
    
    #region UTIL

    #region SETTERS AND CLEARS    
    /// <summary>
    /// Sets the first gem's backlight to the given state before clearing both selections.
    /// </summary>
    void Null(bool status = false)
    {
        if (gemBeganClass)
        {
            gemBeganClass.TurnOnOffBackLight(status);            
        }
        
        this.gemBeganClass = null;
        this.gemEndedClass = null;
    }
    
    void ClearAll()
    {
        Core.sameColor.Clear();        
    }    
    #endregion
    
    #region VALIDATE EVENT
    /// <summary>
    /// An accepted pair is merged and the selection cleared; a rejected pair makes the second gem
    /// the new first selection, so the player can chain taps.
    /// </summary>
    void ValidateRowCol()
    {        
        if ( Core.ValidateRowCol( this.gemBeganClass, this.gemEndedClass ) )
        {
            this.mousemove = false;        
            gemEndedClass.TurnOnOffBackLight( false );            
            ChangeGemsValidated();            
            Null( true );
        }
        else
        {
            gemBeganClass.TurnOnOffBackLight( false );
            gemBeganClass = gemEndedClass;
            gemBeganClass.TurnOnOffBackLight( true );
            gemEndedClass = null;
        }
    }    
    
    /// <summary>
    /// Values add up: 3 and 4 make 7, which the first gem takes, and every gem Core groups with the
    /// second (same face) also becomes 7; a sum above Types.Black is a wrong move and clears the
    /// selection.
    /// </summary>
    void ChangeGemsValidated()
    {
        int idBegan = gemBeganClass.faceID;
        int idEnded = gemEndedClass.faceID;      
        
        int transformID = idBegan + idEnded;
        
        if ( transformID <= Types.Black )
        {
            this.gemBeganClass.ChangeAt( transformID );
            ShowRay( gemBeganClass );
            ChangeAllGemsByID( gemEndedClass, transformID );
        }
        else
        {
            gemBeganClass.WrongMove();
            Debug.Log("WRONG_MOVE");
            Null();
        }
    }
    /// <summary>
    /// Each rock in the group found by Core is destroyed for POINTS_PER_GEM while time remains,
    /// with the total capped at MAX_VALUE_POINTS, and the group size then grants the combo
    /// resources.
    /// </summary>
    void ChangeAllRocksByLastLineToBlack( GemClass endedClass)
    {
        Core.SetSameColorByRock( endedClass, displayGems );
        
        GemClass gem;
        int points = 0;
        for (int i = 0; i < Core.sameColor.Count; i++ )
        {
            gem = ( GemClass ) Core.sameColor[i];            
            gem.RockDestroy();

            if ( theTimeIsOut == false)
                points += GameData.POINTS_PER_GEM;
        }

        if ( points > GameData.MAX_VALUE_POINTS )
            points = GameData.MAX_VALUE_POINTS;         

        AddPoints( points );
        AddResourcesByTotalGem( Core.sameColor.Count, true );
    }
    /// <summary>
    /// Awards POINTS_PER_GEM per changed gem, capped at MAX_VALUE_POINTS; a result below
    /// Types.Black adds only combo points for the group plus the first gem, while reaching Black
    /// grants the full combo resources; a move check is rescheduled 2 s later.
    /// </summary>
    void ChangeAllGemsByID( GemClass endedClass, int id )
    {
        Core.SetSameColorBy( endedClass, endedClass.faceID, displayGems );
        
        GemClass gem;
        int points = 0;
        for (int i = 0; i < Core.sameColor.Count; i++ )
        {
            gem = ( GemClass ) Core.sameColor[i];
						
            gem.ChangeAt( id );
			
            ShowRay( gem );
            
            if ( theTimeIsOut == false )            
                points += GameData.POINTS_PER_GEM;
        }
        
        if ( points > GameData.MAX_VALUE_POINTS )
            points = GameData.MAX_VALUE_POINTS;
        
        AddPoints( points );
        
        if ( id < Types.Black )
        {
            Combo v = ComboResources.GetResourcesByCombo( Core.sameColor.Count + 1 );                
            AddPoints( v.points );        
        }
        else
        {
            AddResourcesByTotalGem( Core.sameColor.Count + 1, true );
        }

        CancelInvoke( "CheckHasAnyMove" );
        Invoke( "CheckHasAnyMove", 2.0f );

        ClearAll();
    }
    
    /// <summary>
    /// Adds the combo's points, shows AWESOME for 10 or more gems and NICE for 5 to 9, and grants
    /// mana and clock seconds only outside the stage-complete bonus, the seconds only while time
    /// remains.
    /// </summary>
    void AddResourcesByTotalGem(int totalBlackGems, bool showLabel = true)
    {
        Combo v = ComboResources.GetResourcesByCombo( totalBlackGems );
        
        if ( showLabel )
        {
            if (totalBlackGems >= 10)
                labelText.SetText( Labels.TypesLabel.AWESOME );            
            else if (totalBlackGems >= 5)
                labelText.SetText( Labels.TypesLabel.NICE );            
        }
        
        AddPoints(v.points);        
        
        if ( isCompleteStage == false )
        {
            mana.AddMana(v.mana);        

            if ( theTimeIsOut == false )            
                clock.AddSeconds(v.seconds);            
        }
        
        ClearAll();
    }
    #endregion

    #region UPDATERS
    /// <summary>
    /// Nothing is added after time runs out; in help mode points count until the tutorial
    /// completes, and reaching HelpController.LimitPoints clears the board and shows the final tip
    /// after 2.5 s.
    /// </summary>
    void AddPoints(int points)
    {        
        if ( this.theTimeIsOut == true )
            return;
        
        if ( this.IsHelpMode() )
        {
            if ( isTutorialComplete == false )
            {
                panelTop.AddPoints(points);
            }
            
            if ( HelpController.LimitPoints > 0 &&
                 panelTop.GetPoints() >= HelpController.LimitPoints )           
            {
               panelTop.ResetPoints();
               Debug.Log("FINISH TUTORIAL");
               isTutorialComplete = true;
               
               labelText.SetText( Labels.TypesLabel.TUTORIALCOMPLETE );
               tortoise.Pause();
               
               RemoveAllGemsInGame();

               Invoke( "InvokeFinishTutorial", 2.5f );               
            }            
        }
        else
        {
            panelTop.AddPoints(points);
        }
    }

	
    void ResetProgressGems()
    {
        this.counterGems = 0;
    }
    #endregion    
    #endregion
    
    #region COMPLETED BLACK EXPLODE
    /// <summary>
    /// Records the wave size and, unless refilling is suspended, adds it to the level total before
    /// the fall.
    /// </summary>
    void OnCompleteExplodeBlacks()
    {        
        this.counterBlacks = lisNamesExplodes.Count;
        
        if ( stopCreateGemsWhenFalling == false )
        {
            this.counterGems += this.counterBlacks;                
        }
        
        Null(false);
        FallingNow();
    }
    /// <summary>
    /// The table is stored before the fall so a suspended refill can reuse it; when refilling is
    /// active it is dropped and new gems are created at once.
    /// </summary>
    void FallingNow()
    {
        Hashtable theTable = Core.GetGemsToMoveByStringList( lisNamesExplodes, dp );
        this.rememberTableALL = theTable;
        ArrayList arrayALL = (ArrayList)theTable["array"];
        lisNamesExplodes.Clear();
        FallingByList( arrayALL );

        if ( stopCreateGemsWhenFalling == false )
        {
            this.rememberTableALL = null;
            CreateNewGems( theTable );        
        }
    }        
    #endregion
    
    #region EXPLODERS        
    /// <summary>
    /// Moving the gem under displayExplode removes it from the board container, so board lookups no
    /// longer find it and UpdateBlackExploding can wait for the explode container to empty.
    /// </summary>
    void OnBlack( GemClass gemClass )
    {        
        gemClass.transform.parent = displayExplode.transform;
        isUpdateExploding = true;        
        this.eventEnabled = false;
        
        lisNamesExplodes.Add( gemClass.name );
    }    
    #endregion 
		
    #region FALLING GEMS TO BLACK INPLACE
    /// <summary>
    /// Each surviving gem gets its target row, its new slot name and origin from dp and is renamed
    /// to that slot, so later lookups by name find it in its new place before it tweens there over
    /// 0.25 s.
    /// </summary>
    void FallingByList(ArrayList arrayALL)
    {        
        MayaSounds.playFX( MayaSounds.ROCK_FALLING1);
        
        foreach( Hashtable entry in arrayALL )
        {            
            int rowFinal = int.Parse( entry["row"].ToString() );
            string srtName = entry["name"].ToString();     
            
            Transform gemGO = displayGems.transform.Find( srtName );            
            GemClass gemClass = GetGemClass( gemGO.gameObject );
            gemClass.SetMoveToRow( rowFinal );
            
            string name = gemClass.GetNameWhereGo();                        
            Vector2 point = dp.GetPointByName( name );
            
            gemClass.originV2.x = point.x;
            gemClass.originV2.y = point.y;            
            
            gemClass.row = gemClass.GetNewRow();
            gemClass.name = name;            
            
            gemClass.GoToOrigin( 0.25f );
        }                        
        
        isFalling = true;
        fxManager.HideAllFx();        
        // Sounds
        MayaSounds.playFX( MayaSounds.ROCK_FALLING3 );
    }    
    #endregion
    
    #region CREATE FALLING GEMS ON TOP
    /// <summary>
    /// Starts the bonus coroutine 0.75 s later and clears the wave, combo and last-removed state.
    /// </summary>
    void SetTreasureEarnedValues()
    {
        newTreasureEarned = false;
        Invoke("WaitNewTreasureEarned", 0.75f);        
        counterBlacks = 0;        
        gemComboName = null;        
        gLastCoin = null;
    }    
    
    /// <summary>
    /// For each column key of the form "prefix_N" with a count, the column's slots from dp are
    /// reversed and the first count of them are filled; the gem type depends on first level, forced
    /// simple gems, help mode and the treasure countdown.
    /// </summary>
    void CreateNewGems(Hashtable theTable)
    {        
        GameObject gemGO = Resources.Load( Types.TypeSelected ) as GameObject;
        
        Hashtable counter = (Hashtable)theTable["counter"];
        
        foreach(DictionaryEntry de in counter )
        {
            string colName = de.Key.ToString();
            
            string[] names = colName.Split( "_"[0] );
            int colNumber = int.Parse( names[1] );
            
            int total = (int) de.Value;
            
            // GET ALL COL
            ArrayList arrayRowCol = dp.GetAllRowColByCol( colNumber );
            arrayRowCol.Reverse();
            
            int cont = 0;
            
            foreach(RowCol rc in arrayRowCol)
            {
                cont++;
                if ( cont > total )                
                    break;                    
                
                Vector2 originV2 = dp.GetPointByName( rc.name );
                                
                gemGO = Instantiate( gemGO ) as GameObject;
                gemGO.transform.parent = displayGems.transform;                                
                GemClass gemClass = GetGemClass( gemGO );
                
                if ( isCreateFirstLevel == false &&
                     forceAddSimpleGems == false &&
                     IsHelpMode() == false )
                {
                    if ( counterNextGemAppear <= 0 )
                    {
                        if ( counterGemsTreasure < maxGemsCollectedTotal )
                            AddNewTreasureGem( gemClass );
                        else
                            AddGemOrRock( gemClass );
                    }
                    else
                    {                        
                        AddGemOrRock( gemClass );
                    }
                }
                else if ( IsHelpMode() )
                {                        
                    if (helpController.tip < 4)                    
                    {
                        gemClass.ToDefault();
                    }                        
                    else
                    {                          
                        if (forceAddSimpleGems )
                        {
                            gemClass.ToRandom();
                        }
                        else
                        {
                            AddGemOrRock( gemClass );
                        }
                    }                                                
                }
                else
                {
                    gemClass.ToRandom();
                }
                
                gemClass.originV2.x = originV2.x;
                gemClass.originV2.y = originV2.y;
                
                Vector3 originPosition = new Vector3();
                
                originPosition.x = originV2.x;
                // New gems start above the board and tween down: with 3 to create, the first
                // starts 3 heights above offsetGemsY, the second 2 and the third 1.
                originPosition.y = ( gemClass.height * ( total + 1 - cont ) ) + offsetGemsY;
                originPosition.z = 0;
                gemGO.transform.localPosition = originPosition;
                
                gemGO.name = rc.name;
                
                gemClass.row = rc.row;
                gemClass.col = rc.col;
                
                gemClass.GoToOrigin( 0.25f );

                // New gems join the shaking when the clock is in alert, time remains and the stage
                // is not completing.
                if ( this.isCompleteStage == false )
                    if ( this.clock.isAlert )
                        if ( theTimeIsOut == false )
                            gemClass.shaking = true;                
            }
        }

        // FIRST LOAD
        if ( isCreateFirstLevel )
        {
            // The first refill of a level applies the grid layout on top of the random gems, for
            // the Mayan or regular treasure.
            if ( IsHelpMode() )
            {
                SetGridByLevelHelp( LevelsHelp.GetLevel() ); 
            }
            else
            {                                                
                SetGridByLevel( Levels.GetLevelByID( GameSets.Instance.isMayanLevel ? mayanTreasureActualID : treasureActualID ) );
            }
            
            isCreateFirstLevel = false;
        }                
            
        // MATCH CHECK        
        CancelInvoke( "CheckHasAnyMove" );
        CheckHasAnyMove();
        
        // Magic after a wave of at least five blacks and queued bombs are placed only when no
        // treasure was just earned.
        if ( newTreasureEarned == false )
        {
            if ( counterBlacks >= 5 )
            {
                SetMagic();
            }
            
            SetBomb();        
        }
        
        if ( gLastCoin )
        {
            gLastCoin = null;
        }
    }

    void AddGemOrRock( GemClass gClass )
    {
        if ( this.GetStatusAddRocks() )
            gClass.ToRock();
        else
            gClass.ToRandom();
    }

    /// <summary>
    /// Rock chance grows with progress: percent = (treasureActualID + 1) / treasure count + 0.05,
    /// capped at 1, and a rock appears when a draw from 1 to 999 is below 300 × percent; with 30
    /// treasures and id 5 that is 0.25, so values below 75 give rocks, about 7.4 %.
    /// </summary>
    bool GetStatusAddRocks()
    {
        int i = UnityEngine.Random.Range(1, 1000);
        
        int iTreasureActual = treasureActualID + 1;        
        float percent = (float) iTreasureActual / (float) Treasure.GetTreasuresList().Count;
        percent += 0.05f;

        if ( percent > 1 )
            percent = 1.0f;            

        int result = (int) ( 300 * percent );
        return i < result;
    }

    /// <summary>
    /// Starts the bonus coroutine by name with a 0.5 s pause between its steps.
    /// </summary>
    void WaitNewTreasureEarned()
    {
        StartCoroutine( "AddPointsByPowerUps", 0.5f );
    }
    
    /// <summary>
    /// Turns what is left into points: seconds × MM_SECONDS, mana × MM_MANA, FREEZE_FULL for a
    /// charged freezer and TORTOISE_FULL for a full tortoise, pausing between steps; remaining
    /// rocks, bombs and magic gems are then blasted without labels and the level changes 2 s later,
    /// or at once when none remain.
    /// </summary>
    IEnumerator AddPointsByPowerUps( float delay )
    {        
        isCompleteStage = true;
        isHurry = false;
	            
        int pointsExtra = 0;
        int secondsLeft = 0;
        
        // SECONDS
        secondsLeft = (int) clock.timeCount;
        if ( secondsLeft > 0 )        
            pointsExtra = secondsLeft * GameData.MM_SECONDS;                        

        clock.Empty();
        AddPoints( pointsExtra );
        
        yield return new WaitForSeconds(delay);
        // MANA
        if ( mana.mana > 0 )
        {
            pointsExtra = mana.mana * GameData.MM_MANA;                

            AddPoints( pointsExtra );
            mana.Empty();
            yield return new WaitForSeconds(delay);            
        }
        
        // FREEZE
        if ( freezer.status )
        {
            pointsExtra = GameData.FREEZE_FULL;
            AddPoints( pointsExtra );
            yield return new WaitForSeconds(delay);
        }
        freezer.Empty();        
        
        // TORTOISE        
        if ( tortoise.isFull )
        {
            pointsExtra = GameData.TORTOISE_FULL;
            AddPoints( pointsExtra ); 
            tortoise.Empty();
            yield return new WaitForSeconds(delay);
        }
        else
        {
            tortoise.Empty();            
        }
        
        StopCoroutine("AddPointsByPowerUps");
        
        ArrayList onlySpecial = GetAllGemsByType( "ROCK" );
        onlySpecial.AddRange( GetAllGemsByType( "BOMB" ) );
        onlySpecial.AddRange( GetAllGemsByType( "MAGIC" ) );
        
        bool hasSpecialGems = onlySpecial.Count > 0;
        
        if ( hasSpecialGems )
        {
            this.forceAddSimpleGems = true;
            MagicAny( onlySpecial );

            if ( GameSets.Instance.isMayanLevel )
                Invoke( "ChangeLevelMayan", 2f );                            
            else        
                Invoke( "ChangeLevel", 2f );            
        }
        else if ( GameSets.Instance.isMayanLevel )
        {
            ChangeLevelMayan();
        }
        else
        {
            ChangeLevel();
        }        
    }          

    /// <summary>
    /// Turns the recorded combo slot into a magic gem whose strength is the wave size, cancelling a
    /// bomb there first; missing slots and forced simple gems skip it.
    /// </summary>
    void SetMagic()
    {
        if ( forceAddSimpleGems )
            return;
        
        Transform gemGO = displayGems.transform.FindChild( gemComboName );                           
        
        if ( gemGO == null )
            return;
        
        GemClass gemClass= gemGO.GetComponent<GemClass>();
        
        if ( gemClass == null )
            return;       

        // DISABLE BOMB
        if ( gemClass.IsBomb() )
            gemClass.CancelBomb();   
        
        gemClass.SetMagicTexture( counterBlacks );
        gemComboName = null;          
    }
    
    /// <summary>
    /// Places a treasure and restarts the countdown with a larger total: regular levels use the
    /// level's base plus 10 per treasure placed so far, so a base of 20 becomes 40 for the second
    /// treasure; Mayan steps use TOTAL_NEXTGEMS_MAYANMODE plus 5 per treasure id.
    /// </summary>
    void AddNewTreasureGem( GemClass gem )
    {
        counterGemsTreasure++;
        gem.SetTreasureTexture( treasureSpriteLevel );
        
        if ( GameSets.Instance.isMayanLevel )
        {           
            this._totalNextGemAppear = GameData.TOTAL_NEXTGEMS_MAYANMODE;
            this._totalNextGemAppear += (5 * treasureActualID);
        }
        else
        {
            this._totalNextGemAppear = Treasure.GetNextTotalGemsByLevel( treasureActualID );       
            this._totalNextGemAppear += ( 10 * counterGemsTreasure );        
        }
        Debug.Log( "---> AddNewTreasureGem (" + counterGemsTreasure + ") TOTAL GEMS TO COLLECT: " + this._totalNextGemAppear );
        
        this.counterNextGemAppear = _totalNextGemAppear;        
    }
    
    /// <summary>
    /// Attaches a hand marker to the transform with a fixed local offset and depth.
    /// </summary>
    GameObject AddHandTo( Transform tr )
    {
        GameObject h = Resources.Load( Types.Hand ) as GameObject;	
        h = Instantiate( h ) as GameObject;
        h.name = "Hand";
        h.transform.parent = tr;
        h.transform.localPosition = new Vector3(0, 14, -50 );
        return h;
    }
    
    /// <summary>
    /// Sets the hand's offset relative to the gem's inner instance, then reparents it to that
    /// instance's parent; Unity keeps the world position when the parent changes, so the hand stays
    /// in place without following the inner instance.
    /// </summary>
    GameObject AddHandTo( GemClass gClass )
    {
        GameObject h = Resources.Load( Types.Hand ) as GameObject;	
        h = Instantiate( h ) as GameObject;
        h.name = "Hand";
        h.transform.parent = gClass.GetGemInstance();
        h.transform.localPosition = new Vector3(0, 14, 0 );
        h.transform.parent = gClass.GetGemInstance().parent.transform;
        return h;
    }    
    #endregion
    
    #region  SET/CANCEL BOMBS AND MAGICS
    /// <summary>
    /// Bombs queued by ApplyMagic are started on their recorded slots, skipping magic and treasure
    /// gems, and the queue is emptied.
    /// </summary>
    void SetBomb()
    {
        if ( forceAddSimpleGems )
            return;
        
        foreach( GemBomb bomb in gemBombNameList)
        {
            Transform gemGO = displayGems.transform.FindChild( bomb.name );                           
            GemClass gemClass = gemGO.GetComponent<GemClass>();            
                
            if ( gemClass.IsMagic() || gemClass.IsTreasure() )
                continue;                                                                                    

            gemClass.StartBomb( bomb.faceID, GemClass.TIME_BOMB );
        }
        
        gemBombNameList.Clear();    
    }        
    #endregion
    
    #region TREASURE EARNED
    /// <summary>
    /// Outside help mode it pauses the timers, advances the treasure (capped at spGems.Length),
    /// raises the saved level when this treasure is new, and shows the completion label after 1 s;
    /// in help tip index 2 three treasures rebuild the grid before tip 4 is shown.
    /// </summary>
    void TresureEarned()
    {                
        RepeatingHints( false );
        
        if ( IsHelpMode() == false )
        {
            clock.Pause();
            tortoise.Pause();
            freezer.Pause();
            treasureActualID++;
            
            if ( treasureActualID >= spGems.Length )
                treasureActualID = spGems.Length;            
            
            if ( UserData.Instance.level == treasureActualID )
                wasEearned = true;
            
            if ( UserData.Instance.level < treasureActualID )
            {
                UserData.Instance.level = treasureActualID;                
                wasEearned = false;
                
                Debug.Log("XXXXXXXX TreasureEarned XXXXXXXXX");
                googleAnalytics.LogScreen("TreasureEarned " + UserData.Instance.level );                
            }
            
            this.newTreasureEarned = true;            
            
            SetTreasureEarnedValues();          
            
            Invoke( "CheckLabelsCompleteGreatJob", 1 );
        }
        else
        {
            if ( helpController.tip == 2 )
            {
                helpController.counter++;
                
                if ( helpController.counter <= 3 )
                {                                        
                    Invoke( "WaitToSetGridByLevelHelp", 1.5f );
                }
                else
                {
                    helpController.counter = 1;
                    helpController.tip++;
                    helpController.panelHelp.OnOK += OnHelpTip4;
                    helpController.panelHelp.title.text = string.Format( Lang.Translate(Lang.TipFormat),"4");
                    helpController.panelHelp.SetMessage( helpController.GetMessage(), true );
                    helpController.panelHelp.SetImage( helpController.images[ helpController.tip ] );                                         
                }
            }             
        }    
    }

    void WaitToSetGridByLevelHelp()
    {
        SetGridByLevelHelp( LevelsHelp.GetLevel() );    
    }    
    #endregion
    
    #region MAGIC REMOVE COINS
    /// <summary>
    /// Each call restarts the 0.5 s before the snake is hidden.
    /// </summary>
    void ShowSnake()
    {        
        CancelInvoke( "HideSnake" );
        Invoke( "HideSnake", 0.5f);                
        snake.SetActive( true );                            
    }              
    void HideSnake()
    {
        snake.SetActive( false );        
    }       
    
    //=================== COINS
    void OnRemoveCoinBomb( GemClass gemClass )
    {
        // Special gems act only when they reach the last row of their column.
        gemClass.isLastRow = dp.IsLastRowInCol( gemClass.row, gemClass.col );
        
        if ( gemClass.isLastRow )
        {
            ShowRay( gemClass );
            gemClass.ApplyMagicToBlack();   
            ShowSnake();
        }
    }
    /// <summary>
    /// A rock reaching the last row destroys every rock Core groups with it.
    /// </summary>
    void OnRemoveCoinRock( GemClass gemClass )
    {
        gemClass.isLastRow = dp.IsLastRowInCol( gemClass.row, gemClass.col );
        
        if ( gemClass.isLastRow )
        {
            ShowRay( gemClass );
            ShowSnake();
            ApplyMagicROCKS( gemClass );             
        }
    }    
    void OnRemoveCoinMagic( GemClass gemClass )
    {        
        gemClass.isLastRow = dp.IsLastRowInCol( gemClass.row, gemClass.col );
        if ( gemClass.isLastRow )
        {
            ShowRay( gemClass );            
            RemoveCoinAndMoveAffectedGems( gemClass );
            ShowSnake();            
        }
    }
    /// <summary>
    /// A treasure reaching the last row adds SECONDS_BY_TREASURE and, 1.15 s later, counts as
    /// collected, which may end the level through maxGemsCollected.
    /// </summary>
    void OnRemoveCoinTreasure( GemClass gemClass )
    {
        gemClass.isLastRow = dp.IsLastRowInCol( gemClass.row, gemClass.col );
        if ( gemClass.isLastRow )
        {
            ShowRay( gemClass );
            RemoveCoinAndMoveAffectedGems( gemClass );
            Invoke( "SetGemCounter", 1.15f );
            clock.AddSeconds( GameData.SECONDS_BY_TREASURE );			
            ShowSnake();			
        }
    }
    void SetGemCounter()
    {        
        maxGemsCollected--;
		labelText.SetText(Labels.TypesLabel.GEM);
    }
    
    /// <summary>
    /// The coin is recorded for the explode list, remembered as the last coin, and blasts its area
    /// with resources.
    /// </summary>
    void RemoveCoinAndMoveAffectedGems(GemClass gemClass)
    {        
        lisNamesExplodes.Add( gemClass.name );
        gLastCoin = gemClass;        
        ApplyMagic( gemClass, true );
    }
    #endregion
    
    #region FX RAY
    
    void ShowRay(GemClass gemClass)
    {
        fxManager.AddFxToGem( gemClass );
    }
    #endregion

    #region CHAMPION   
    void ApplyMagicROCKS( GemClass theRockSelected )
    {
        ChangeAllRocksByLastLineToBlack( theRockSelected );
    }
    #endregion    
    
    #region MAGIC
    void ApplyMagicALL()
    {                
        counterBlacks = 0;        
        ArrayList magic = Magic.GetListAffected( null, 1 );
        MagicTo(magic);
    }        
    
    /// <summary>
    /// When the magic was paid with mana, a bomb is queued at the first slot of this gem's column
    /// with the gem's face; the area size comes from its face, and resources count the area plus
    /// the gem itself.
    /// </summary>
    void ApplyMagic(GemClass gCoinClass, bool addResources = false)
    {        
        if ( magicByManaSpended == true )
        {
            string name = dp.GetFirstGemNameInCol( gCoinClass.col );                      
            GemBomb bomb = new GemBomb();
            
            // SAVE FIRST OPEN GEM
            bomb.name = name;
            bomb.faceID = gCoinClass.faceID;            
            gemBombNameList.Add( bomb );
        }
        
        magicByManaSpended = false;

        ArrayList magicList;
        int value = ComboResources.GetMagicByCombo( gCoinClass.faceID );            
        magicList = Magic.GetListAffected( gCoinClass, value );
        
        if ( addResources )        
            AddResourcesByTotalGem( magicList.Count + 1, true );        
        
        gCoinClass.ApplyMagicToBlack();        
        ShowRay( gCoinClass );
        
        MagicTo( magicList );
    }
    
    /// <summary>
    /// Blackens the listed gems, skipping blocked, black and treasure gems and disabling bombs;
    /// each magic gem in the list adds its own area, without duplicates, to a list processed by a
    /// recursive call.
    /// </summary>
    void MagicTo(ArrayList list)
    {
        ArrayList newMagicList = new ArrayList();
        
        foreach( string name in list )
        {
            Transform gemGO = displayGems.transform.Find( name );
            
            if ( !gemGO )            
                continue;            
            
            GemClass gemClass = GetGemClass( gemGO.gameObject );
            bool isBlocked = gemClass.IsBlocked();
            bool isBlack = gemClass.IsBlack();
            bool isTreasure = gemClass.IsTreasure();
            bool isMagic = gemClass.IsMagic();
            bool isBomb = gemClass.IsBomb();
            
            if ( isBlocked )            
                continue;
            
            if ( isBlack )            
                continue;            
            
            if ( isTreasure )            
                continue;
            
            if ( isMagic )
            {                
                int value = ComboResources.GetMagicByCombo( gemClass.faceID );
                
                ArrayList newMagic = Magic.GetListAffected( gemClass, value );
                foreach(string newGems in newMagic)
                {
                    if (newMagicList.Contains( newGems ))                    
                        continue;                    
                    else
                        newMagicList.Add( newGems );
                }

                gemClass.ApplyMagicToBlack();
            }
            else if ( isBomb )
            {
                gemClass.ChangeBombDisabled();
            }
            else
            {
                gemClass.ApplyMagicToBlack();            
                ShowRay( gemClass );
            }
        }
        
        if ( newMagicList.Count > 0 )
        {
            MagicTo(newMagicList);
        }
    }
    
    /// <summary>
    /// Turns each gem found in the list into a rock unless it is special; the number argument is
    /// not used in the body.
    /// </summary>
    void BombTo(ArrayList list, int number = 0)
    {        
        foreach( string name in list )
        {
            Transform gemGO = displayGems.transform.Find( name );
            
            if ( !gemGO )            
                continue;            
            
            GemClass gemClass = GetGemClass( gemGO.gameObject );
            
            if ( gemClass.IsSpecial() )
                continue;
            
            gemClass.ToRockByMagic();
        }
    }    
    #endregion    
    
    GemClass GetGemClass( GameObject gem )
    {
        return gem.GetComponent<GemClass>();
    }
    
    
    #region LABELS OUTPUT
    /// <summary>
    /// Ends play: stops shaking and bombs, disables input and hints; when the saved coins cannot
    /// pay for ten extra seconds at this stage the alert leads straight to game over, otherwise the
    /// time purchase panel opens.
    /// </summary>
    void TimeIsUpAlert()
    {
        MayaSounds.playFX(MayaSounds.GAME_OVER);        
        ShakeAllGems( false );        
        
        ArrayList table = GetAllGems();        
        foreach(GemClass g in table)
        {
            if ( g.IsBomb() )
            {
                g.PauseResumeBomb( false );
            }
        }
        
        eventEnabled = false;
        
        theTimeIsOut = true;        
        RepeatingHints( false );

        int coins = UserData.Instance.coins;
        int value = GameData.TIMEISUP_COINS_10SEC * GameSets.Instance.stage;

        if ( coins < value )
        {            
            panelAlert.title.text = Lang.Translate(Lang.TimeIsUp);
            panelAlert.OnOK -= OnAlertTimeIsUp;
            // Removing before adding keeps at most one subscription of this handler.
            panelAlert.OnOK += OnAlertTimeIsUp;
            panelAlert.SetMessage( Lang.Translate(Lang.NotEnoughtCoins) + ENTER + Lang.Translate(Lang.BuyMore), true );
        }
        else
        {
            panelTimeIsUp.Show(true);
        }
        
        AddTimerPlaying();
    }
    
    void OnAlertTimeIsUp()
    {
        panelAlert.OnOK -= OnAlertTimeIsUp;
        OnPanelTimeIsUpOverTimeIsOut();
    }
    
    /// <summary>
    /// Clears the board and shows the game-over panel after 2 s, replacing any pending one.
    /// </summary>
    void ShowPanelGameOver()
    {
        this.RemoveAllGemsInGame();

        CancelInvoke( "ShowPanelGameOverComplete" );
        Invoke( "ShowPanelGameOverComplete", 2f );
    }

    void ShowPanelGameOverComplete()
    {        
        SetFinalValues( false );

        int stage = GameSets.Instance.stage;
        int numberOfGem = 0;         
        panelGameOver.Show(true);
        SetScriptEnable(false);

        // The first slot of the three: Mayan runs round the treasure down to a multiple of 3, so 7
        // gives 6, while regular play uses the stage start, stage * 3 - 3.
        int gemIDBegin = GameSets.Instance.isMayanLevel ? mayanTreasureActualID - mayanTreasureActualID % 3 : (stage * 3) - 3;            
        for (int i = 1; i <= 3; i++ )
        {
            numberOfGem = gemIDBegin + (i - 1);
            float efx = 0;
            GameObject curr = null;
            
            if ( i == 1 )
                curr = panelGameOver.gem_1;                
            if ( i == 2 )
                curr = panelGameOver.gem_2;                
            if ( i == 3 )
                curr = panelGameOver.gem_3;                                                    
            
            if ( numberOfGem < UserData.Instance.level )
                efx = 0;
            else
                efx = 1;

            Image image1 = curr.GetComponent<Image>();
            image1.sprite = spTreasures[ numberOfGem ];
            image1.material.SetFloat("_EffectAmount", efx);
            
            OnGemGlowEffectPanelAnim glow = curr.GetComponent<OnGemGlowEffectPanelAnim>();
            glow.SetChangeAnimatorByID( i );
        }

		string message = string.Empty;
        
        string pointsStr = StringUtils.GetZeros( GameSets.Instance.score, "0000" );
        string pointsFormatted = string.Format( Lang.Translate(Lang.ScoreFormat), pointsStr );
        string coinsFormatted = string.Format( Lang.Translate(Lang.CoinsFormat), GameSets.Instance.coins );
        string timeFormatted = string.Format( Lang.Translate(Lang.TimeFormat), StringUtils.ToDigitalTimer(GameSets.Instance.time) );
		
		message += pointsFormatted + ENTER;
		message += coinsFormatted + ENTER;
		message += timeFormatted;
            
		panelGameOver.message.text = message;
        
        googleAnalytics.LogEvent("GameOver", "TreasureID " + UserData.Instance.level, "Level " + GameSets.Instance.stage, (long)UserData.Instance.coins );                
    }
    #endregion    
    #region SHUFFLE
    /// <summary>
    /// Gives every plain gem a new random value with a rotation, leaving special gems as they are.
    /// </summary>
    void Shuffle()
    {
        ArrayList table = GetAllGems();        
        
        if ( table.Count > 0 )
        {
            foreach( GemClass g in table )
            {
                if ( g.IsGem() )
                {
                    g.ToRandomAndRotateY();
                }
            }
        }
    }
    #endregion       
    #region FLAGS ACTIONS
    /// <summary>
    /// Stone turtles blacken the bottom row; gold turtles also clear rocks, bombs and magic gems;
    /// in help tip index 4 the third use moves on to tip 6.
    /// </summary>
    void ApplyMagicByTortoise()
    {        
        string typeTurtle = tortoise.GetTurtleType();
        
        switch ( typeTurtle )
        {
            case "Stone" : MagicStone();           
                                      tortoise.SpendMagic();
                                      labelText.SetText( Labels.TypesLabel.STONE );
                                      break;
            case "Gold" : MagicGoldCombo();
                                       break;
        }

        magicByManaSpended = false;
        
        if ( IsHelpMode() && helpController.tip == 4 )
        {            
            helpController.counter++;
            
            if ( helpController.counter >= 4 )
            {                                    
                helpController.counter = 1;
                helpController.tip++;
                helpController.panelHelp.OnOK += OnHelpTip6;
                helpController.panelHelp.title.text = string.Format( Lang.Translate(Lang.TipFormat),"6");
                helpController.panelHelp.SetMessage( helpController.GetMessage(), true );
                helpController.panelHelp.SetImage( helpController.images[ helpController.tip ] ); 
            }            
        }
        
        if ( !IsHelpMode() )
        {
            googleAnalytics.LogEvent("Tortoise "+typeTurtle,"Spend","Magic", 0 );
        }
    }
    
    /// <summary>
    /// Bottom row first, then rocks and bombs are blackened and magic gems are triggered, each
    /// group granting resources.
    /// </summary>
    void MagicGoldCombo()
    {
        MagicStone();        
        
        ArrayList onlyRocks = GetAllGemsByType("ROCK");
        if ( onlyRocks.Count > 0 )
        {
            MagicObsidian( onlyRocks );
        }
        
        ArrayList onlyBombs = GetAllGemsByType("BOMB");
        if ( onlyBombs.Count > 0 )
        {
            MagicObsidian( onlyBombs );
        }       
        
        ArrayList onlyMagics = GetAllGemsByType("MAGIC");
        if ( onlyMagics.Count > 0 )
        {
            MagicGold( onlyMagics );
        }                
        
        this.labelText.SetText( Labels.TypesLabel.GOLDEN );
        tortoise.SpendMagic();
    }

    /// <summary>
    /// Blackens the gem in every column's last slot; resources count every last-row slot, including
    /// slots where no gem was found.
    /// </summary>
    void MagicStone()
    {
        ArrayList lastRowLis = dp.GetAllRowColInLastRow();
        foreach(RowCol lastRow in lastRowLis)
        {
            Transform gemGO = displayGems.transform.Find( lastRow.name );
            if ( gemGO != null )
            {
                GemClass gemClass = GetGemClass( gemGO.gameObject );                
                gemClass.ApplyMagicToBlack();
                ShowRay( gemClass );
            }
        }
        
        AddResourcesByTotalGem( lastRowLis.Count, true );
        ShowSnake();        
    }

    /// <summary>
    /// Cancels any bomb before blackening, so these gems explode without their bomb effect.
    /// </summary>
    void MagicObsidian( ArrayList gems)
    {
        foreach( GemClass gClass in gems)
        {
            gClass.CancelBomb();            
            gClass.ApplyMagicToBlack();
            ShowRay( gClass );
        }
        
        AddResourcesByTotalGem( gems.Count, true );
    }

    void MagicGold( ArrayList onlyMagics)
    {
        foreach( GemClass magic in onlyMagics)
        {
            ApplyMagic( magic );            
        }
        
        AddResourcesByTotalGem( onlyMagics.Count, true );
    }

    
    /// <summary>
    /// Triggers every listed gem's magic and grants resources without a label.
    /// </summary>
    void MagicAny( ArrayList gems)
    {
        foreach( GemClass gClass in gems)
        {
            ApplyMagic( gClass );            
        }
        
        AddResourcesByTotalGem( gems.Count, false );
    }

    #endregion    
    #region HINTS. GEMS CHANGES
    void Hint(
              GemClass gBegan,
              GemClass gEnded
             )
    {
    }

    /// <summary>
    /// Counts the group each gem would create if it took the other's value and starts the arrow
    /// from the gem with the larger group; ties start from gBegan.
    /// </summary>
    void ActivateHint(GemClass gBegan, GemClass gEnded)
    {
        Core.GetSameNumberByHexa( gBegan, gEnded.faceID, displayGems );
        int count1 = Core.sameNumbers.Count;
        Core.sameNumbers.Clear();

        Core.GetSameNumberByHexa( gEnded, gBegan.faceID, displayGems );
        int count2 = Core.sameNumbers.Count;
        Core.sameNumbers.Clear();
        
        if ( count1 >= count2 )
        {
            BestHint( gBegan, gEnded);            
        }
        else
        {
            BestHint( gEnded, gBegan );
        }
    }
    
    void BestHint( GemClass gBegan, GemClass gEnded )
    {
        gHintBegan = gBegan;
        gHintEnded = gEnded;
        ShowHint();
    }

    /// <summary>
    /// Moves the arrow from the first gem to the second over 1 s after a 0.3 s delay;
    /// OnFinishHintMove repeats it while both hint gems remain.
    /// </summary>
    public void ShowHint()
    {
        if ( GetIsShowHint() == false )
            return;
        
        GemClass gB = gHintBegan;
        GemClass gE = gHintEnded;
        
        if ( !gB )
            return;
        if ( !gE )
            return;        
        

        hint.transform.localPosition = new Vector3( gB.transform.localPosition.x, gB.transform.localPosition.y, hint.transform.localPosition.z );
        
        hint.SetActive( true );
        Animator m = hint.GetComponent<Animator>();        
        m.SetTrigger("OnStart");
        
        TweenParms parms = new TweenParms();        
        parms.Ease( EaseType.Linear );        
        parms.Delay(0.3f);
        parms.Prop( "localPosition", new Vector3( gE.transform.localPosition.x, gE.transform.localPosition.y, hint.transform.localPosition.z ) )
            .OnComplete( OnFinishHintMove );        
        
        HOTween.To( hint.transform, 1.0f, parms );
    }
    
    /// <summary>
    /// Creates the arrow under this object at depth -50 and hides it until a hint is shown.
    /// </summary>
    void CreateHintArrow()
    {
        hint = Resources.Load( Types.Hint ) as GameObject;
        hint = Instantiate( hint ) as GameObject;
        hint.name = "Hint";
        hint.transform.parent = this.transform;
        hint.transform.localPosition = new Vector3( hint.transform.localPosition.x, hint.transform.localPosition.y, -50 );
        hint.SetActive( false );
    }
    
    /// <summary>
    /// While both hint gems exist the arrow replays after 0.3 s; otherwise it hides and the hint
    /// timer restarts.
    /// </summary>
    void OnFinishHintMove()
    {        
        if ( gHintBegan != null && gHintEnded != null )
        {
            Animator m = hint.GetComponent<Animator>();
            m.SetTrigger("OnFinish");            
            Invoke( "ShowHint", 0.3f );            
        }
        else
        {
            hint.SetActive( false );
            RepeatingHints( true );
        }
    }    
    
    /// <summary>
    /// A hint counts only while input is enabled and both gems exist and are not special.
    /// </summary>
    bool CheckHint()
    {
        if ( this.eventEnabled == false )
            return false;
        
        bool status = ( gHintBegan && gHintEnded );       
        if ( !status )
            return false;

        if ( gHintBegan.IsSpecial() )
            return false;
        
        if ( gHintEnded.IsSpecial() )
            return false;
        
        return status;
    }    
    #endregion
    //------------------------------ LOGICS ENDS ---------------------------------
    
    void CheckHasAnyMove()
    {        
        // Skipped during the stage bonus, right after a treasure and after time out; with no
        // moves, help mode rebuilds or advances its tips, and regular play resets the power-ups,
        // pauses and shows a game-over alert.
        if ( this.isCompleteStage )
            return;
        
        if ( this.newTreasureEarned )
            return;

        if ( this.theTimeIsOut )
            return;            
        
        bool hasMove = SearchHints();
        if ( !hasMove )
        {
            RepeatingHints( false );
            if ( IsHelpMode() )
            {
                if ( isTutorialComplete )
                    return;
                
                // In tip index 0 the grid is rebuilt twice more; on the fourth time with no moves
                // the tip advances to tip 2.
                if ( helpController.tip == 0 )
                {
                    helpController.counter++;
                    
                    if ( helpController.counter > 3 )
                    {                        
                        helpController.counter = 1;
                        helpController.tip++;
                        helpController.panelHelp.OnOK += OnHelpTip2;
                        helpController.panelHelp.title.text = string.Format( Lang.Translate(Lang.TipFormat), "2");
                        helpController.panelHelp.SetMessage( helpController.GetMessage(), true );
                        helpController.panelHelp.SetImage( helpController.images[ helpController.tip ] );                        
                    }
                    else
                    {                        
                        SetGridByLevelHelp( LevelsHelp.GetLevel() );
                    }                                          
                }
                else if ( helpController.tip == 1 )
                {                    
                    ArrayList onlyBombs = GetAllGemsByType( "BOMB" );
                    ArrayList onlyMagics = GetAllGemsByType( "MAGIC" );                    
                    ArrayList onlyRocks = GetAllGemsByType( "ROCK" );
                    
                    int totalSpecial = onlyBombs.Count + onlyMagics.Count + onlyRocks.Count;                    
                    
                    // Tip index 1 advances only once no rock, bomb or magic gem remains on the
                    // board.
                    if ( totalSpecial == 0 )
                    {                        
                        helpController.counter = 1;
                        helpController.tip++;
                        helpController.panelHelp.OnOK += OnHelpTip3;
                        helpController.panelHelp.title.text = string.Format( Lang.Translate(Lang.TipFormat),"3");
                        helpController.panelHelp.SetMessage( helpController.GetMessage(), true );
                        helpController.panelHelp.SetImage( helpController.images[ helpController.tip ] );                        
                    }
                }
                else if ( helpController.tip == 2 )
                {
                    Debug.Log("+++++ SAME LEVEL 2");
                    SetGridByLevelHelp( LevelsHelp.GetSameLevel() );
                }
                else if ( helpController.tip == 4 )
                {
                    Debug.Log("+++++ SAME LEVEL 4");
                    SetGridByLevel( LevelsHelp.GetSameLevel() );
                }
                else if ( helpController.tip == 5 )
                {
                    Debug.Log("+++++ SAME LEVEL 5");
                    SetGridByLevel( LevelsHelp.GetSameLevel() );
                }
            }
            else
            {                
                ResetComponents();                
                SetPauseModeON();                
                AddTimerPlaying();
                panelAlert.OnOK += OnNoMoreMoves;
                panelAlert.title.text = Lang.Translate(Lang.GameOver);
                panelAlert.SetMessage( Lang.Translate(Lang.NoMoreMoves), true );
            }
        }
    }

    /// <summary>
    /// Shows the last tip and waits for OnHelpTip7.
    /// </summary>
    void InvokeFinishTutorial()
    {
        helpController.counter = 1;
        helpController.tip++;
        helpController.panelHelp.OnOK += OnHelpTip7;
        helpController.panelHelp.title.text = Lang.Translate(Lang.TutorialComplete);
        helpController.panelHelp.SetMessage( helpController.GetMessage(), true );
        helpController.panelHelp.SetImage( helpController.images[ helpController.tip ] );               
        googleAnalytics.LogScreen("TutorialComplete");        
    }

    #region HELP SYSTEM
    /// <summary>
    /// Each tip handler first unsubscribes itself, so one OK press triggers it once.
    /// </summary>
    void OnHelpTip1()
    {
        helpController.panelHelp.OnOK -= OnHelpTip1;
        OnPopUpContinue();
    }

    /// <summary>
    /// Rebuilds the tutorial grid, then marks magic gems, rocks and bombs with hands 2, 3 and 4 s
    /// later.
    /// </summary>
    void OnHelpTip2()
    {
        helpController.panelHelp.OnOK -= OnHelpTip2;
        SetGridByLevelHelp( LevelsHelp.GetLevel() );
        
        Invoke( "AddHandToSpecialGemsMagic", 2 ); 
        Invoke( "AddHandToSpecialGemsRock", 3 );        
        Invoke( "AddHandToSpecialGemsBomb", 4 );
    }

    void AddHandToSpecialGemsMagic()
    {
        ArrayList onlyMagics = GetAllGemsByType( "MAGIC" );
        
        if ( onlyMagics.Count > 0 )
        {
            foreach( GemClass g in onlyMagics )
            {
                AddHandTo( g );
            }
        }
    }
    void AddHandToSpecialGemsRock()
    {
        ArrayList onlyRocks = GetAllGemsByType( "ROCK" );
        
        if ( onlyRocks.Count > 0 )
        {
            foreach( GemClass g in onlyRocks )
            {
                AddHandTo( g );
            }
        }
    }
    void AddHandToSpecialGemsBomb()
    {
        ArrayList onlyBombs = GetAllGemsByType( "BOMB" );
        
        if ( onlyBombs.Count > 0 )
        {
            foreach( GemClass g in onlyBombs )
            {
                AddHandTo( g );
            }
        }
    }    

    void OnHelpTip3()
    {
        helpController.panelHelp.OnOK -= OnHelpTip3;
        SetGridByLevelHelp( LevelsHelp.GetLevel() );
    }

    /// <summary>
    /// Enables mana and resets the bottom gem r13c4 to its default look for the next tip.
    /// </summary>
    void OnHelpTip4()
    {
        mana.SetActive( true );
        helpController.panelHelp.OnOK -= OnHelpTip4;
        SetGridByLevelHelp( LevelsHelp.GetLevel() );

        string name = "r13c4";
        Debug.Log( "r13c4" );
        Transform gemGO = displayGems.transform.Find( name );
        if ( gemGO != null )
        {
            GemClass gemClass = GetGemClass( gemGO.gameObject );
            gemClass.ToDefault();
        }
    }
    
    /// <summary>
    /// Starts the tortoise with 10 and fixes the bottom gems r13c2, r13c4 and r13c6 to 1, 2 and 1.
    /// </summary>
    void OnHelpTip5()
    {
        tortoise.Play( 10f );
        helpController.panelHelp.OnOK -= OnHelpTip5;
        SetGridByLevel( LevelsHelp.GetLevel() );        
        ChangeBottomGemsDefaultTo(1,2,1);        
    }    

    /// <summary>
    /// Sets the tutorial's point goal to the current points plus MAX_POINT_TRAINING_MODE and allows
    /// special gems again.
    /// </summary>
    void OnHelpTip6()
    {
        tortoise.mm = 1f;
        this.forceAddSimpleGems = false;
        helpController.panelHelp.OnOK -= OnHelpTip6;
        HelpController.LimitPoints = panelTop.GetPoints() + GameData.MAX_POINT_TRAINING_MODE;
        SetGridByLevel( LevelsHelp.GetLevel() );        
        ChangeBottomGemsDefaultTo(1,2,1);        
    }    

    /// <summary>
    /// Ends the tutorial for good by clearing both help flags before opening the regular popup.
    /// </summary>
    void OnHelpTip7()
    {
        helpController.panelHelp.OnOK -= OnHelpTip7;
        GameSets.Instance.isForceHelp = false; 
        UserData.Instance.showHelp = false;               
        StageProgressOpenPopUP();
    }    
    #endregion HELP

    //------------------------------------------------------
    void OnNoMoreMoves()
    {
        // Resumes the game state before the game-over sequence clears the board.
        SetPauseModeOFF();
        
        panelAlert.OnOK -= OnNoMoreMoves;
        OnPanelTimeIsUpOverTimeIsOut();    
    }
    //------------------------------------------------------
    #region  SEARCHERS
    bool SearchHints()
    {        
        // Tries target sums in the order 10, 9, 8, 7, 5, 3, 6, 4 and, within each, the larger
        // first value first, so for 10 it tries 5+5, 4+6, 3+7, 2+8, 1+9; the first pair found is
        // stored in gBegan and gEnded.
        ArrayList results;        
        //============= 5
        results = GetHintFor( 5, 10 );
        if ( results.Count == 2 )
        {            
            gBegan = (GemClass) results[0];
            gEnded = (GemClass) results[1];            
            Hint( gBegan, gEnded );
            return true;
        }

        results = GetHintFor( 4, 10 );
        if ( results.Count == 2 )
        {            
            gBegan = (GemClass) results[0];
            gEnded = (GemClass) results[1];                        
            Hint( gBegan, gEnded );
            return true;
        }
        
        results = GetHintFor( 3, 10 );
        if ( results.Count == 2 )
        {            
            gBegan = (GemClass) results[0];
            gEnded = (GemClass) results[1];                        
            Hint( gBegan, gEnded );
            return true;
        }
        
        results = GetHintFor( 2, 10 );
        if ( results.Count == 2 )
        {            
            gBegan = (GemClass) results[0];
            gEnded = (GemClass) results[1];                        
            Hint( gBegan, gEnded );
            return true;
        }

        results = GetHintFor( 1, 10 );
        if ( results.Count == 2 )
        {            
            gBegan = (GemClass) results[0];
            gEnded = (GemClass) results[1];
            Hint( gBegan, gEnded );
            return true;
        }
        //----------------------------------------------------
        //====================== 4
        results = GetHintFor( 4, 9 );
        if ( results.Count == 2 )
        {            
            gBegan = (GemClass) results[0];
            gEnded = (GemClass) results[1];                        
            Hint( gBegan, gEnded );
            return true;
        }
                
        results = GetHintFor( 3, 9 );
        if ( results.Count == 2 )
        {            
            gBegan = (GemClass) results[0];
            gEnded = (GemClass) results[1];                        
            Hint( gBegan, gEnded );
            return true;
        }
        
        results = GetHintFor( 2, 9 );
        if ( results.Count == 2 )
        {            
            gBegan = (GemClass) results[0];
            gEnded = (GemClass) results[1];                        
            Hint( gBegan, gEnded );
            return true;
        }

        results = GetHintFor( 1, 9 );
        if ( results.Count == 2 )
        {            
            gBegan = (GemClass) results[0];
            gEnded = (GemClass) results[1];
            Hint( gBegan, gEnded );
            return true;
        }        
        //----------------------------------------------------        
        //====================== 4
        results = GetHintFor( 4, 8 );
        if ( results.Count == 2 )
        {            
            gBegan = (GemClass) results[0];
            gEnded = (GemClass) results[1];                        
            Hint( gBegan, gEnded );
            return true;
        }
                
        results = GetHintFor( 3, 8 );
        if ( results.Count == 2 )
        {            
            gBegan = (GemClass) results[0];
            gEnded = (GemClass) results[1];                        
            Hint( gBegan, gEnded );
            return true;
        }
        
        results = GetHintFor( 2, 8 );
        if ( results.Count == 2 )
        {            
            gBegan = (GemClass) results[0];
            gEnded = (GemClass) results[1];                        
            Hint( gBegan, gEnded );
            return true;
        }

        results = GetHintFor( 1, 8 );
        if ( results.Count == 2 )
        {            
            gBegan = (GemClass) results[0];
            gEnded = (GemClass) results[1];
            Hint( gBegan, gEnded );
            return true;
        }         
        //----------------------------------------------------                
        //-------------- 3
        results = GetHintFor( 3, 7 );
        if ( results.Count == 2 )
        {            
            gBegan = (GemClass) results[0];
            gEnded = (GemClass) results[1];                        
            Hint( gBegan, gEnded );
            return true;
        }
        
        results = GetHintFor( 2, 7 );
        if ( results.Count == 2 )
        {            
            gBegan = (GemClass) results[0];
            gEnded = (GemClass) results[1];                        
            Hint( gBegan, gEnded );
            return true;
        }
        
        results = GetHintFor( 1, 7 );
        if ( results.Count == 2 )
        {            
            gBegan = (GemClass) results[0];
            gEnded = (GemClass) results[1];                        
            Hint( gBegan, gEnded );
            return true;
        }        
        //--------------
        //-------------- 2
        results = GetHintFor( 2, 5 );
        if ( results.Count == 2 )
        {            
            gBegan = (GemClass) results[0];
            gEnded = (GemClass) results[1];                        
            Hint( gBegan, gEnded );
            return true;
        }        
        
        results = GetHintFor( 1, 5 );
        if ( results.Count == 2 )
        {            
            gBegan = (GemClass) results[0];
            gEnded = (GemClass) results[1];                        
            Hint( gBegan, gEnded );
            return true;
        }

        //------------------- 1
        results = GetHintFor( 1, 3 );
        if ( results.Count == 2 )
        {            
            gBegan = (GemClass) results[0];
            gEnded = (GemClass) results[1];                        
            Hint( gBegan, gEnded );
            return true;
        }        

        //-------------- 3 || 1
        results = GetHintFor( 3, 6 );
        if ( results.Count == 2 )
        {            
            gBegan = (GemClass) results[0];
            gEnded = (GemClass) results[1];                        
            Hint( gBegan, gEnded );
            return true;
        }        
        
        results = GetHintFor( 2, 6 );
        if ( results.Count == 2 )
        {            
            gBegan = (GemClass) results[0];
            gEnded = (GemClass) results[1];                        
            Hint( gBegan, gEnded );
            return true;
        }

        results = GetHintFor( 1, 6 );
        if ( results.Count == 2 )
        {            
            gBegan = (GemClass) results[0];
            gEnded = (GemClass) results[1];                        
            Hint( gBegan, gEnded );
            return true;
        }        
        //-------------- 2
        results = GetHintFor( 2, 4 );
        if ( results.Count == 2 )
        {            
            gBegan = (GemClass) results[0];
            gEnded = (GemClass) results[1];                        
            Hint( gBegan, gEnded );
            return true;
        }        
        
        results = GetHintFor( 1, 4 );
        if ( results.Count == 2 )
        {            
            gBegan = (GemClass) results[0];
            gEnded = (GemClass) results[1];                        
            Hint( gBegan, gEnded );
            return true;
        }        
                
        return false;                
    }                      
      
    /// <summary>
    /// Returns plain, unblocked gems with the given face value among the board's children.
    /// </summary>
    ArrayList SearchGemsByNumber( int id )
    {        
        ArrayList table = new ArrayList();        
        int childCount = displayGems.transform.childCount;
        for( int i = 0; i < childCount; i++ )
        {
            Transform gemGO = displayGems.transform.GetChild( i );
            
            if ( !gemGO)            
                continue;
            
            GemClass gClass = gemGO.GetComponent<GemClass>();            
            
            if ( !gClass)            
                continue;

            if ( gClass.faceID == id )
            {                                
                if ( (gClass.IsGem() == true) && (gClass.IsBlocked() == false) )
                {
                    table.Add( gClass );
                }
            }
        }

        return table;
    }
    
    /// <summary>
    /// Looks for a plain, unblocked, non-help gem with value theNumber - id inside the area
    /// Magic.GetListAffected returns for size 5 around each gem of value id; the result holds two
    /// gems or none.
    /// </summary>
    ArrayList GetHintFor( int id, int theNumber )
    {
        ArrayList table = new ArrayList();
        ArrayList gemsListByColor = SearchGemsByNumber( id );
        int pairFaceID = theNumber - id;        
        foreach( GemClass gClass in gemsListByColor )
        {
            ArrayList affected = Magic.GetListAffected(gClass, 5); // 3x3        
            foreach( string name in affected )
            {
                Transform gemGO = displayGems.transform.Find( name );
                GemClass theGem = GetGemClass( gemGO.gameObject );
                
                if ( theGem.IsGem() &&
                     theGem.IsBlocked() == false &&
                     theGem.IsHelp() == false &&
                     theGem.faceID == pairFaceID )
                {
                    table.Add( gClass );
                    table.Add( theGem );
                    return table;
                }
            }
        }
                
        return table;        
    }
    
    ArrayList GetAllGemsBlocked()
    {        
        ArrayList onlyBlocked = new ArrayList();       
        ArrayList table = GetAllGems();
        
        foreach( GemClass g in table )
        {                        
            if ( g.IsBlocked() )
            {                
                onlyBlocked.Add( g );
            }            
        }

        return onlyBlocked;
    }

    ArrayList GetAllGemsByType( string type )
    {        
        ArrayList gemsOfType = new ArrayList();       
        ArrayList table = GetAllGems();        
        
        foreach( GemClass g in table )
        {                        
            if ( g.type == type )
            {                
                gemsOfType.Add( g );
            }            
        }

        return gemsOfType;
    }
    
    /// <summary>
    /// Lists gems by dp's slot names, so only gems sitting in a named slot are returned and
    /// exploding ones are left out.
    /// </summary>
    ArrayList GetAllGems()
    {
        ArrayList listAllPoints = dp.GetListAllPoints();
        ArrayList table = new ArrayList();                
        
        foreach( string name in listAllPoints )
        {
            Transform gemGO = displayGems.transform.Find( name );

            if ( !gemGO )            
                continue;            
            
            GemClass gClass = GetGemClass( gemGO.gameObject );
            table.Add( gClass );
        }
        
        return table;
    }    
    #endregion  
    //+++++ GRID DISPLAY
    void SetGridByLevel( int[,] data )
    {
        // Applies a 6×7 layout matched to slot names in Levels.grid and sets the treasure quota:
        // one for Mayan steps, the treasure's value for regular ones; a missing slot stops the
        // rest of that row.
        if ( IsHelpMode() && isTutorialComplete )
            return;
        
        RepeatingHints( true );
        
        if (GameSets.Instance.isMayanLevel)
        {
            panelTop.SetGem( GetGemSpriteByName( Treasure.GetTreasureObjectById( mayanTreasureActualID ).name ) );
            maxGemsCollectedTotal = 1;
            // Setting the quota through the property also resets the collected label to "0/total".
            maxGemsCollected = maxGemsCollectedTotal;
            counterGemsTreasure = 0;
            
			panelTop.ShowGemStatus( true );
			
            treasureSpriteLevel = this.spGems[ mayanTreasureActualID ];
        }
        else
        {
            panelTop.SetGem( GetGemSpriteByName( Treasure.GetTreasureObjectById( treasureActualID ).name ) );            
            maxGemsCollectedTotal = Treasure.GetTreasureObjectById( treasureActualID ).value;
            maxGemsCollected = maxGemsCollectedTotal;            
            counterGemsTreasure = 0;                        
			
            panelTop.ShowGemStatus( true );
            
            // if TreasureActual is last
			int treasure = this.treasureActualID;
			if ( treasure >= spGems.Length )			
				treasure = spGems.Length - 1;
			
            treasureSpriteLevel = this.spGems[ treasure ];
        }
        
        for (int i = 0; i < 6; i++)
        {
            for (int j = 0; j < 7; j++)
            {
                int type = data[i,j];
                string name = Levels.grid[i,j];
                Transform gemGO = displayGems.transform.Find( name );
                if ( gemGO == null)
                    break;                
                
                GemClass gClass = GetGemClass( gemGO.gameObject );                                
                
                // SET FOR EXIT HELP
                
                if ( IsHelpMode() )
                {                                        
                    gClass.type = "GEM";
                    gClass.status = "ENABLED";
                    if ( type == Levels.IsTreasure )
                    {
                        counterGemsTreasure++;
                        gClass.SetTreasureTexture( treasureSpriteLevel );                        
                    }
                    else
                    {
                        gClass.ToRandom();
                    }
                }
                else
                {                                    
                    if ( type == Levels.IsRock )
                    {
                        gClass.ToRock();
                    }
                    else if ( type == Levels.IsBlocked )
                    {
                        gClass.ToRock();
                    }
                    else if ( type == Levels.IsMagic )
                    {
                        // Random.Range with integers excludes the maximum, so magic strength is 6
                        // to 19 and bomb time values 5 to 19.
                        int value = UnityEngine.Random.Range(6, 20);
                        gClass.SetMagicTexture( value );
                        
                    }
                    else if ( type == Levels.IsBomb )
                    {
                        int value = UnityEngine.Random.Range(5, 20);                        
                        gClass.StartBomb( value, GemClass.TIME_BOMB );                        
                    }
                    else if ( type == Levels.IsTreasure )
                    {
                        counterGemsTreasure++;
                        gClass.SetTreasureTexture( treasureSpriteLevel );                        
                    }
                }
            }
        }          
    }

    /// <summary>
    /// Each argument sets the value of one bottom slot; 0 leaves that slot alone.
    /// </summary>
    void ChangeBottomGemsDefaultTo( int r13c2 = 0, int r13c4 = 0, int r13c6 = 0 )
    {        
        string name = string.Empty;
        Transform gemGO;
        
        // r13c2
        if ( r13c2 != 0 )
        {
            name = "r13c2";
            gemGO = displayGems.transform.Find( name );
            if ( gemGO != null )
            {
                GemClass gClass = GetGemClass( gemGO.gameObject );                
                gClass.status = "ENABLED";
                gClass.ForceFrontChangeTexture( r13c2 );
            }
        }
        
        //'r13c4'
        if ( r13c4 != 0 )
        {
            name = "r13c4";
            gemGO = displayGems.transform.Find( name );
            if ( gemGO != null )
            {
                GemClass gClass = GetGemClass( gemGO.gameObject );                
                gClass.status = "ENABLED";
                gClass.ChangeAt( r13c4 );                
                gClass.ForceFrontChangeTexture( r13c4 );
            }
        }
        
        // 'r13c6'
        if ( r13c6 != 0 )
        {
            name = "r13c6";
            gemGO = displayGems.transform.Find( name );
            if ( gemGO != null )
            {
                GemClass gClass = GetGemClass( gemGO.gameObject );                
                gClass.status = "ENABLED";
                gClass.ChangeAt( r13c6 );
                gClass.ForceFrontChangeTexture( r13c6 );
            }            
        }
    }
    
    /// <summary>
    /// Help layouts use codes: LevelsHelp.IsDefault keeps the default gem, positive values set that
    /// number and negative values select a special type by absolute value; the treasure icon is a
    /// random id from 1 to spGems.Length - 1.
    /// </summary>
    void SetGridByLevelHelp( int[,] data )
    {        
        RepeatingHints( true );
        
        int id = UnityEngine.Random.Range(1, spGems.Length);        
        panelTop.SetGem( GetGemSpriteByName( Treasure.GetTreasureObjectById( id ).name ) );        
        
        maxGemsCollectedTotal = 1;
        maxGemsCollected = 1;
        counterGemsTreasure = 0;
        
        if ( id >= spGems.Length )
            id = spGems.Length - 1;        
        
        treasureSpriteLevel = this.spGems[ id ];
        
        if ( helpController.tip == 2 )
        {
			panelTop.ShowGemStatus( true );
			panelTop.SetGemProgress( 0 );            
            ChangeBottomGemsDefaultTo( r13c4: 2 );
        }
        else
        {
			panelTop.ShowGemStatus( false );			
        }
        
        for (int i = 0; i < 6; i++)
        {
            for (int j = 0; j < 7; j++)
            {                
                int type = data[i,j];
                string name = LevelsHelp.grid[i,j];
                
                Transform gemGO = displayGems.transform.Find( name );
                
                if ( gemGO == null)
                    break;                
                
                GemClass gClass = GetGemClass( gemGO.gameObject );
                
                if ( type == LevelsHelp.IsDefault )
                {                    
                    gClass.ToDefault();
                }
                else if ( type > 0 )
                {
                    gClass.status = "ENABLED";
                    gClass.ChangeAt( type );
                }
                else
                {                    
                    type = Math.Abs( type );                    
                    if ( type == Levels.IsRock )
                    {
                        gClass.type = "GEM";
                        gClass.status = "ENABLED";
                        gClass.ToRock();
                    }                    
                    else if ( type == Levels.IsMagic )
                    {                        
                        int value = UnityEngine.Random.Range(6, 20);              
                        gClass.type = "MAGIC";
                        gClass.status = "ENABLED";
                        gClass.SetMagicTexture( value );                      
                    }
                    else if ( type == Levels.IsBomb )
                    {
                        int value = UnityEngine.Random.Range(5, 20);                                                
                        gClass.type = "BOMB";
                        gClass.status = "ENABLED";
                        gClass.StartBomb( value, GemClass.TIME_BOMB );           
                    }                    
                    else if ( type == Levels.IsTreasure)
                    {                      
                        counterGemsTreasure++;                        
                        gClass.type = "TREASURE";
                        gClass.status = "ENABLED";
                        gClass.SetTreasureTexture( treasureSpriteLevel );
                    }                    
                }                                
            }
        }                  
    }
    
    // <<<<================= PAUSE MENU EVENTS >>>
    public void OnPanelPause_Pause()
    {
        // Pausing is refused while input is off or while cancelPause is set.
        if ( this.eventEnabled == false )
            return;

        if ( GameSets.Instance.cancelPause )
            return;
        
        SetPauseModeON();
        panelPause.Show(true);
        AddTimerPlaying();        
    }
    public void OnPanelPause_Resume()
    {
        panelPause.Show(false);
        SetTimerMark();        
        SetPauseModeOFF();
    }
    public void OnPanelPause_Effect()
    {
        panelPause.SetEffect();
    }    
    public void OnPanelPause_Music()
    {        
        panelPause.SetMusic();
    }
    public void OnPanelPause_Hints()
    {        
        panelPause.SetHints();
        
        // With hints on the timer restarts; with hints off the arrow is hidden.
        if (GetIsShowHint())
        {
            RepeatingHints( true );
            if ( hint != null )           
                return;        
        }
        else
            hint.gameObject.SetActive( false );            
    }              
    
    /// <summary>
    /// Switches the numbering setting and redraws every plain gem in the new style.
    /// </summary>
    public void OnPanelPause_Mayan()
    {                
        panelPause.SetMayan();
        
        ChangeNumberType();                                    
    }
    
    void ChangeNumberType()
    {
        ArrayList allGems = GetAllGems();
        
        if ( allGems.Count > 0 )
        {            
            foreach( GemClass g in allGems )
            {                
                if ( g.IsGem() == true && g.IsHelp() == false )
                {
                    if ( UserData.Instance.isMayan )
                    {
                        g.ArabigoToMayan();
                    }
                    else
                    {
                        g.MayanToArabigo();
                    }
                }
            }            
        }        
    }
    
    public void OnPanelPause_Restart()
    {
        panelAlert.title.text = Lang.Translate( Lang.Attention );
        panelAlert.OnACCEPT += OnRestartAccepted;        
        panelAlert.SetMessage( Lang.Translate( Lang.AreYouSureQuit ), true );
    }
    
    /// <summary>
    /// Marks time as out so no points or checks run while the board clears, then returns to the map
    /// after 2 s.
    /// </summary>
    void OnRestartAccepted()
    {
        panelAlert.OnACCEPT -= OnRestartAccepted;
        panelPause.Show(false);        
        theTimeIsOut = true;     
        SetPauseModeOFF();
        RemoveIceFx();
        freezer.Disabled();
        RemoveAllGemsInGame();
        Invoke("CancelGame", 2f );
    }

    void OnMayanBackAccepted()
    {
        panelAlert.OnACCEPT -= OnMayanBackAccepted;
        panelMayan.Show(false);        
        theTimeIsOut = true;        
        freezer.Disabled();
        CancelGame();
    }
    
    void OnBackAccepted()
    {
        panelAlert.OnACCEPT -= OnBackAccepted;
        panelProgressPopUP.Show(false);        
        theTimeIsOut = true;             
        freezer.Disabled();
        CancelGame();
    }

    /// <summary>
    /// Hides the top panel, shows the map, disables the script and resets power-ups.
    /// </summary>
    void CancelGame()
    {
        panelTop.Show(false);
        panelMap.Show(true);
        
        SetScriptEnable(false);
        theTimeIsOut = false;
        ResetComponents();
    }
    /// <summary>
    /// Charges TIMEISUP_COINS_10SEC times the stage from saved coins, adds TIMEISUP_10 seconds and
    /// resumes with a fresh timer mark.
    /// </summary>
    public void OnPanelTimeIsUp_10Seconds()
    {        
        int value = GameData.TIMEISUP_COINS_10SEC * GameSets.Instance.stage;
        UserData.Instance.coins -= value;
        Debug.Log("COINS : " + UserData.Instance.coins);
        
        clock.AddSeconds( GameData.TIMEISUP_10 );
		googleAnalytics.LogEvent("TimeIsUp","TreasureID " + treasureActualID, "Seconds " + GameData.TIMEISUP_10, (long) UserData.Instance.coins );		
        theTimeIsOut = false;
        panelTimeIsUp.Show( false );
        
        SetTimerMark();
        SetPauseModeOFF();        
    }
    /// <summary>
    /// Same as the 10-second purchase with the 30-second price and time.
    /// </summary>
    public void OnPanelTimeIsUp_30Seconds()
    {
        int value = GameData.TIMEISUP_COINS_30SEC * GameSets.Instance.stage;
        UserData.Instance.coins -= value;
        Debug.Log("COINS : " + UserData.Instance.coins);        

        clock.AddSeconds( GameData.TIMEISUP_30 );
		googleAnalytics.LogEvent("TimeIsUp","TreasureID " + treasureActualID, "Seconds " + GameData.TIMEISUP_30, (long) UserData.Instance.coins );
        theTimeIsOut = false;
        panelTimeIsUp.Show( false );
        
        SetTimerMark();
        SetPauseModeOFF();        
    }    
    
    void ResetComponents()
    {
        tortoise.Reset();
        freezer.Reset();
        clock.Reset();
        mana.Reset();
		panelTop.ResetGemStatus();        
    }    
    
    //------------------------------ GAME OVER ------ 
    void OnPanelTimeIsUpOverTimeIsOut()
    {        
        // Clears effects, power-ups and hints, then the board, before the game-over panel.
        Debug.Log("--- GAME OVER --- GAME OVER ---");        
        RemoveFxInGame();        
        ResetComponents();        
        RepeatingHints( false );        
        ShowPanelGameOver();                                
    }
    void OnPanelGameOverButtonMAP()
    {
        Debug.Log("OnPanelGameOverButtonMAP");
        panelGameOver.Show( false );              
        panelTop.Show( false );
        panelMap.Show ( true );              
        OnUnityAds();     
    }
       
    /// <summary>
    /// Help mode for this run follows the user's showHelp setting.
    /// </summary>
    public void OnPanelMapPlay()
    {
        GameSets.Instance.isForceHelp = UserData.Instance.showHelp;
        isTutorialComplete = !GameSets.Instance.isForceHelp;
        
        panelMap.Show(false);
        InitGame();
    }        

    /// <summary>
    /// Blocked while a share is in progress.
    /// </summary>
    public void OnPanelMapMarket()
    {
        if ( GameSets.Instance.breakWhileSharing )
            return;

        panelMarket.Show( true );
        panelMap.Show( false );
        googleAnalytics.LogScreen("Market");
        panelMarket.OnEventBack += OnBackMarket;
    }
    
    void OnBackMarket()
    {
        panelMarket.OnEventBack -= OnBackMarket;
        panelMarket.Show ( false );
        panelMap.Show( true );
                 
    }    
    
    /// <summary>
    /// Starts the tutorial on stage 1, treasure 0, regardless of saved settings.
    /// </summary>
    public void OnForceTutorial()
    {
        int stage = 1;
        GameSets.Instance.isMayanLevel = false;
        
        int gemIDBegin = (stage * 3) - 3;                                                    
        this.treasureActualID = gemIDBegin;
        GameSets.Instance.stage = stage;
        panelMap.Show(false);
        
        GameSets.Instance.isForceHelp = true;
        this.isTutorialComplete = false;
        InitGame();       
    }
    
    /// <summary>
    /// Help mode always shows hints; otherwise the user setting decides.
    /// </summary>
    bool GetIsShowHint()
    {       
        if ( IsHelpMode() )
            return true;
        
        return UserData.Instance.showHint;
    }    
    bool IsHelpMode()
    {                
        if ( GameSets.Instance.isForceHelp )
            return true;

        return UserData.Instance.showHelp;
    }

    public void OnWin()
    {
        panelWin.OnWinOK -= OnWin;
        panelWin.Show(false);
        panelTop.Show(false);            
        panelMap.Show(true);
        SetScriptEnable(false);
        theTimeIsOut = false;
    }    

    #region UNITY ADS
    void OnUnityAdsIsReady()
    {
        Debug.Log( "(++++++++++++MayanTreasureTutorial.OnUnityAdsIsReady" );
        adsController.isLoading = false;
    }    
    /// <summary>
    /// No ads up to level STAGES_NO_ADS; after that an ad loads once counterAds reaches
    /// MAX_COUNTER_ADS, and the counter starts again from 0.
    /// </summary>
    void OnUnityAds()
    {
        Debug.Log("...OnUnityAds(): STAGE: " + GameSets.Instance.stage );
        Debug.Log("...OnUnityAds(): ADS: " + GameData.STAGES_NO_ADS );
        if ( UserData.Instance.level <= GameData.STAGES_NO_ADS )
        {
            Debug.Log( "...STAGES_NO_ADS()" );
            return;
        }

        Debug.Log( "...OnUnityAds()" );
        counterAds++;
        
        if ( counterAds < GameData.MAX_COUNTER_ADS )
        {
            Debug.Log( "...MENOR QUE ()" );
            return;
        }
        
        counterAds = 0;
        
        Debug.Log("OnUnityAdsLoading...LoadDefaultVideoPictureAds()");
        adsController.isLoading = false;
        adsController.LoadDefaultVideoPictureAds(true);
    }    
    #endregion
}
