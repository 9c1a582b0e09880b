/*
 * Drives one tile of a grid puzzle board. It holds the tile's kind (type), state (status), face
 * number and grid cell, swaps face textures loaded from Resources, and animates flips, falls,
 * zooms, shakes and explosions with HOTween and iTween. A flip tweens the child "Gem" around Y
 * between 0 and 180 degrees, and OnCompleteRotation then snaps the angle, explodes a black gem
 * that is not in help status, and calls OnOriginComplete. OnOriginComplete broadcasts removal
 * events for special kinds through Messenger. Bombs count down in a coroutine that raises
 * bombStatus until a blinking phase ends in EventOnBombActivate, and magic, bomb and treasure
 * tiles get a random idle glow scheduled with Invoke.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine.UI;

public class GemClass : MonoBehaviour
{
	/// <summary>
	/// Values for type. The Is* checks compare against these strings by equality.
	/// </summary>
	public const string TYPE_GEM = "GEM";
	public const string TYPE_BOMB = "BOMB";
	public const string TYPE_MAGIC = "MAGIC";
	public const string TYPE_ROCK = "ROCK";
	public const string TYPE_TREASURE = "TREASURE";

	/// <summary>
	/// Values for status. IsSpecial treats every status other than ENABLED as special.
	/// </summary>
	public const string STATUS_HELP = "HELP";
	public const string STATUS_BLOCKED = "BLOCKED";
	public const string STATUS_ENABLED = "ENABLED";
	public const string STATUS_DISABLED = "DISABLED";
	public const string STATUS_BOMB_DISABLED = "BOMB_DISABLED";
	public const string STATUS_WAS_MAGIC = "WAS_MAGIC";


    /// <summary>
    /// Effect object handed in by AddFXToExplode. HideFX turns it off after each flip and before an
    /// explosion.
    /// </summary>
    private GameObject theFx;
    private GameObject explotion;
    /// <summary>
    /// Records the direction of the current flip: false when it starts at 0 degrees and heads to
    /// 180, true when it heads back to 0. OnCompleteRotation reads it to snap the final angle.
    /// </summary>
    private bool zero;
    /// <summary>
    /// When true, OnCompleteRotation explodes the tile whatever its face is, then clears the flag.
    /// </summary>
    private bool isForceExplode = false;
	
	/// <summary>
	/// Pool of face ids that ToRandom draws from. It must be assigned and non-empty before ToRandom
	/// runs, because an empty array makes the index lookup throw.
	/// </summary>
	public static int[] RANDOM_NUMBERS_ARRAY;
	public bool isGoingOrigin = false;
	public bool isExploding = false;
	private float scaleInit = 1f;
	/// <summary>
	/// Backing field for faceID. Writing it directly skips the EventOnBlack broadcast that the
	/// property setter can fire.
	/// </summary>
	public int _faceID = 0;
	/// <summary>
	/// Face that ApplyMagicToBlack saves before it turns the tile black.
	/// </summary>
	public int faceIDMagic = 0;
	public bool isRotating = false;
	public string type = TYPE_GEM;
	public string status = STATUS_ENABLED;
	public int row;
	public int col;
	
	/// <summary>
	/// Only its y is used, as the resting height that GoToOrigin tweens to and OnOriginComplete
	/// snaps to.
	/// </summary>
	public Vector2 originV2;
	
	/// <summary>
	/// The two faces of the flippable child. Which one faces the viewer depends on the child's Y
	/// angle, as worked out in GetFaceOnTop.
	/// </summary>
	public Transform front;
	public Transform back;
    public Transform treasure;
	public float height = 86f;
	public float width = 77f;
	
	public bool isLastRow = false;
	
	private bool _shaking = false;
	/// <summary>
	/// Setting true restarts the Shaking coroutine and setting false stops it. The coroutine loops
	/// while this flag holds, so the flag is changed through this property.
	/// </summary>
	public bool shaking {
		get {
			return this._shaking;
		}
		set {			
			this._shaking = value;			
			if (value) {
				this.StopCoroutine("Shaking");
				this.StartCoroutine("Shaking");
			} else {
				this.StopCoroutine("Shaking");
			}
		}
	}
	
	/// <summary>
	/// Rest offset of the child. ResetPosition returns to it and Shaking jitters around it.
	/// </summary>
	private Vector2 shakingV2;
	
	/// <summary>
	/// Target row set by SetMoveToRow. A value of 0 means no pending move, so GetNameWhereGo falls
	/// back to the current row.
	/// </summary>
	private int _goToRow = 0;
	
	private Transform gem;

	private string typeAnimExplotionSelected;
	
	/// <summary>
	/// Stage passed to the bomb texture lookup. The countdown raises it from 1 up to 8, and the
	/// blinking phase toggles it between 7 and 8.
	/// </summary>
	private int bombStatus = 1;
	/// <summary>
	/// Delay between countdown steps, one eighth of the time given to StartBomb.
	/// </summary>
	private float timeBomb;
	
	public static readonly string EventOnCompleteExplotion = "EventOnCompleteExplotion";
    public static readonly string EventOnRotateComplete = "EventOnRotateComplete";
	public static readonly string EventOnRemoveBomb = "EventOnRemoveBomb";
	public static readonly string EventOnRemoveMagic = "EventOnRemoveMagic";
	public static readonly string EventOnRemoveRock = "EventOnRemoveRock";
	public static readonly string EventOnRemoveTreasure = "EventOnRemoveTreasure";
	public static readonly string EventOnBlack = "EventOnBlack";
	public static readonly string EventOnBombActivate = "EventOnBombActivate";

	public static readonly string TypeAnimExplotion = "Anim/Explotion";
	public static readonly string TypeAnimExplotionRock = "Anim/Rock";
	
	/// <summary>
	/// Block only checks whether this is at or below zero. NeverBlock sets it to 0 so that Block
	/// just shakes.
	/// </summary>
	public static float TIME_BLOCK = 15f;
    public static float TIME_BOMB = 15f;
	
    /// <summary>
    /// Ticks left in the bomb blinking phase. A value of 20 means blinking has not started, and
    /// InitCoroutineBomb and PauseResumeBomb use this to choose how to resume.
    /// </summary>
    private int counterBombGlow = 20;
	
	/// <summary>
	/// Guards InitCoroutineBomb against starting the countdown twice.
	/// </summary>
	private bool isCoroutineActive = false;

	/// <summary>
	/// When set, each tween-starting method calls Pause right after it starts its tween.
	/// </summary>
	public bool pauseStatus = false;

	#region FX_GLOW
	
	private GameObject glowDefault;
	
	/// <summary>
	/// Plain gems just cancel any pending glow. Other kinds look up the glow child once and cache
	/// it: GlowTreasure under the treasure sprite, or GlowGem under the tile for bombs and magic.
	/// The method then schedules AddFXGlowAnimation after a random 5 to 12 seconds. Because
	/// AddFXGlowAnimation calls back here, the glow repeats as a loop. If no child is found, the
	/// method logs and returns without scheduling.
	/// </summary>
	private void SetAnimationFxGlow() {		
		if (this.IsGem()) {
			this.CancelInvoke("AddFXGlowAnimation");
		} else {
			
			if (this.glowDefault == null) {

                Transform child = null;
                if (this.IsTreasure())
                {
                    child = this.treasure.transform.Find("GlowTreasure");
                }
                else if (this.IsBomb() || this.IsMagic())
                {
				    child = this.gameObject.transform.Find("GlowGem");
                }

                if (child != null)
                {
                    this.glowDefault = child.gameObject;
                }
                else
                {
                    Debug.Log("NULL GLOW");
                    return;
                }
			}
			
			// Cancels any pending call so that only one glow timer is ever pending.
			if (this.IsInvoking("AddFXGlowAnimation")) {
				this.CancelInvoke("AddFXGlowAnimation");
			}
	
			
			float time = UnityEngine.Random.Range(5f, 12f);
			this.Invoke("AddFXGlowAnimation", time);
			
		}
	}
	
	/// <summary>
	/// Breaks the glow loop and hides the glow at once.
	/// </summary>
	private void DestroyFxGlow() {
        if (this.IsInvoking("AddFXGlowAnimation")) {
			this.CancelInvoke("AddFXGlowAnimation");
		}
		this.CancelFXGlowAnimation();
	}
	
	
	/// <summary>
	/// Shows the glow for 0.5 seconds and reschedules the next one through SetAnimationFxGlow.
	/// </summary>
	private void AddFXGlowAnimation() {
		if (this.glowDefault == null) {return;}
		this.glowDefault.SetActive(true);
		this.Invoke("CancelFXGlowAnimation", 0.5f);
		this.SetAnimationFxGlow();
	}
	
	private void CancelFXGlowAnimation() {
		if (this.glowDefault != null) {
			this.glowDefault.SetActive(false);
		}
	}
	#endregion
	
	
	
	public Transform GetGemInstance() {
		return this.gem;
	}
	
	/// <summary>
	/// Assigning Types.Black fires EventOnBlack unless status is HELP. Methods that must not
	/// announce this write _faceID instead.
	/// </summary>
	public int faceID {
		get {
			return this._faceID;
		}
		set {
			this._faceID = value;
			if ((this.IsBlack()) && (this.status != GemClass.STATUS_HELP)) {
				this.SendBroadCastOnBlack();
			}
		}
	}
	
	
	/// <summary>
	/// Resets state and finds the child "Gem" along with its Front, Back and Treasure children.
	/// Most other methods use these references, so a prefab without a "Gem" child fails on the next
	/// line.
	/// </summary>
	void Awake() {
        this.pauseStatus = false;
		this.isRotating = false;
		this.isForceExplode = false;
		this.isExploding = false;
		this.shaking = false;
		
		type = TYPE_GEM;
		status = STATUS_ENABLED;
		faceIDMagic = 0;
		_goToRow = 0;
        this.isLastRow = false;
		
		this.originV2 = new Vector2();
		
		this.gem = this.transform.Find("Gem");
		this.front = this.gem.transform.Find("Front");	
		this.back = this.gem.transform.Find("Back");
		this.treasure = this.gem.transform.Find("Treasure");
		
		
		this.shakingV2 = new Vector2();
		this.shakingV2.x = 0f;
		this.shakingV2.y = 0f;
		
		this.height = 86f;
		this.width = 77f;
		this.SetAnimTypeExplotion(TypeAnimExplotion);
	}
	
	
	/// <summary>
	/// Puts the child back at the shakingV2 offset and keeps its z, which undoes the jitter left by
	/// Shaking.
	/// </summary>
	public void ResetPosition() {
		Vector3 localPosition = this.gem.localPosition;
		localPosition.x = this.shakingV2.x;
		localPosition.y = this.shakingV2.y;
		this.gem.transform.localPosition = localPosition;
	}
	
	
	private void SetAnimTypeExplotion(string type) {
		this.typeAnimExplotionSelected = type;
	}
	
	/// <summary>
	/// Scales the whole tile evenly. TurnOnOffBackLight uses 0.9 for lit and 1 for normal.
	/// </summary>
	public void ResetZoom(float n) {
		transform.localScale = new Vector3(n, n, n);
	}
	
	public void TurnOnOffBackLight(bool status) {
		if (status) {
			this.ResetZoom(0.9f);
		} else {
			this.ResetZoom(1f);
		}
	}
	
	public void SetMoveToRow(int r = 0) {
		_goToRow = r;
	}
	
	/// <summary>
	/// Builds the destination cell name. For row 3 and col 2 it gives "r5c2" when _goToRow is 5,
	/// and "r3c2" when _goToRow is 0, so row 0 cannot serve as a target.
	/// </summary>
	public string GetNameWhereGo() {
		
		string name;
		
		if (_goToRow != 0) {
			name = "r" + _goToRow + "c" + col;
		} else {
			name = "r" + row + "c" + col;
		}
		
		return name;
	}
	
	public int GetNewRow() {
		return _goToRow;
	}
	
	public bool IsBlocked() {
		return status == STATUS_BLOCKED;
	}
	
	public bool IsDisabled() {
		return status == STATUS_DISABLED;
	}

	public bool IsHelp() {
		return status == STATUS_HELP;
	}
	
	public bool IsGem() {
		return type == TYPE_GEM;
	}
	public bool IsBomb() {
		return type == TYPE_BOMB;
	}	
	public bool IsMagic() {
		return type == TYPE_MAGIC;
	}
	public bool IsTreasure() {
		return type == TYPE_TREASURE;
	}	
	/// <summary>
	/// True for any kind other than gem, and for a gem whose status is anything but ENABLED.
	/// </summary>
	public bool IsSpecial() {
		return (!this.IsGem()) || (!this.IsEnabled());
	}
	
	public bool IsEnabled() {
		return this.status == STATUS_ENABLED;
	}
	
	public bool IsBlack() {
		return this.faceID == Types.Black;
	}
	
	public bool IsRock() {
		return type == TYPE_ROCK;
	}
	
	/// <summary>
	/// Assigns through the faceID property, so EventOnBlack can fire before the textures change.
	/// </summary>
	public void ToBlack() {
		faceID = Types.Black;
		
		ChangeTexture(this.front, Types.Black);
		ChangeTexture(this.back, Types.Black);
	}
	
	/// <summary>
	/// Affects plain gems only. It writes _faceID directly so no black broadcast fires, and
	/// ChangeTexture ignores the id once type is rock. It shows both faces and hides the treasure
	/// sprite.
	/// </summary>
	public void ToRock() {
		if (IsGem()) {
			MayaSounds.playFX(MayaSounds.TO_ROCK);
			this.type = TYPE_ROCK;
			this._faceID = 0;
			ChangeTexture(this.front, 0);
			ChangeTexture(this.back, 0);
			
			this.front.gameObject.SetActive(true);
			this.back.gameObject.SetActive(true);
            this.treasure.gameObject.SetActive(false);
		}
	}


	/// <summary>
	/// A help tile is first turned into a gem with BOMB_DISABLED status so that the branch below
	/// runs. InitRotationY runs while the type is still gem, so the number sound for the old face
	/// plays. The rock texture then goes on the hidden face, which is still hidden because the
	/// tween starts after a delay.
	/// </summary>
	public void ToRockByMagic () {
		if (IsHelp()) {
			this.type = TYPE_GEM;
			this.status = STATUS_BOMB_DISABLED;
		}

		if (IsGem()) {
			this.InitRotationY(0.4f, true);
			MayaSounds.playFX(MayaSounds.TO_ROCK);
			this.type = TYPE_ROCK;
			this._faceID = 0;
			Transform firstFace = this.GetFaceOnBack();
			ChangeTexture(firstFace, 0);
		 }
	}
	/// <summary>
	/// Resets the tile to a help-status gem with face 0. ChangeTexture picks one of three random
	/// default textures for face 0.
	/// </summary>
	public void ToDefault() {
		this.type = TYPE_GEM;
		this.status = STATUS_HELP;
		this._faceID = 0;
		ChangeTexture(this.front, 0);
		ChangeTexture(this.back, 0);
	}
	
	/// <summary>
	/// Swaps both faces to the texture that Types names for the current face in this numbering,
	/// loaded through Resources.Load.
	/// </summary>
	public void MayanToArabigo() {
		string name = Types.GetTextureByArabigo(faceID);
		this.front.renderer.material.mainTexture = Resources.Load(name) as Texture;
		this.back.renderer.material.mainTexture = Resources.Load(name) as Texture;
	}
	
	public void ArabigoToMayan() {
		string name = Types.GetTextureByMayan(faceID);
		this.back.renderer.material.mainTexture = Resources.Load(name) as Texture;
		this.front.renderer.material.mainTexture = Resources.Load(name) as Texture;
	}
	
	/// <summary>
	/// Picks a random index, where Random.Range on ints excludes the upper bound. For an array
	/// {1,2,3} the index is 0 to 2. The pick goes through faceID, so drawing Black broadcasts
	/// EventOnBlack. For gems, the hidden face is switched off after both faces are painted.
	/// </summary>
	public int ToRandom() {
		
		int num = UnityEngine.Random.Range(0, GemClass.RANDOM_NUMBERS_ARRAY.Length);
		
		num = GemClass.RANDOM_NUMBERS_ARRAY[num];
		
		faceID = num;
		
		
		ChangeTexture(this.front, num);
		ChangeTexture(this.back, num);

		if (IsGem()) {
			this.front.gameObject.SetActive(true);
			this.back.gameObject.SetActive(true);
			this.GetFaceOnBack().gameObject.SetActive(false);
            this.treasure.gameObject.SetActive(false);
		}

		return num;
	}


    /// <summary>
    /// Delegates to SetTreasureTexture and returns the new face id, which is 0.
    /// </summary>
    public int ToTresaure(Sprite sp)
    {
        _faceID = 0;
        SetTreasureTexture(sp);
        return 0;
    }
	
	public static void NeverBlock() {
		GemClass.TIME_BLOCK = 0f;
	}
	
	/// <summary>
	/// Returns false with no effect while flipping. A non-gem, or a gem when TIME_BLOCK is 0 or
	/// less, shakes and returns false. An unblocked gem becomes BLOCKED with a grey texture and
	/// returns true, and an already blocked gem returns false.
	/// </summary>
	public bool Block() {
		if (this.isRotating) { return false;}
        if (!this.IsGem())
        {
			this.Shake();
			return false;
		}
		if (GemClass.TIME_BLOCK <= 0f) {
			this.Shake();
			return false;
		}
		if (this.IsBlocked() == false) {
			this.status = STATUS_BLOCKED;
			this.ToBlackAndWhite();
			return true;
		}	
		return false;
	}
	
	/// <summary>
	/// Drops the lit scale, hides the back face and puts the black-and-white texture for the face
	/// on the visible side.
	/// </summary>
	private void ToBlackAndWhite() {
		this.TurnOnOffBackLight(false);
		if (this.gem == null) {return;}
		
		Transform firstFace = this.GetFaceOnBack();
		Transform secondFace = this.GetFaceOnTop();
		
		firstFace.gameObject.SetActive(false);
		
		string name = Types.GetTextureByBW(faceID);
		secondFace.renderer.material.mainTexture = Resources.Load(name) as Texture;
	}
	
	/// <summary>
	/// Restores the colour texture for the current face on the visible side.
	/// </summary>
	private void ToColor() {
		if (this.gem == null) {return;}
		
		Transform secondFace = this.GetFaceOnTop();
		
		string name = Types.GetTextureBy(faceID);
		if (secondFace != null) {
			secondFace.renderer.material.mainTexture = Resources.Load(name) as Texture;
		}
	}
	
	public void ForceFrontChangeTexture(int id) {
		Transform transformInstance = this.GetFaceOnTop();
		ChangeTexture(transformInstance, id);
	}
	
	/// <summary>
	/// Chooses a texture name by kind. Magic and plain tiles use a random "default1" to "default3"
	/// for id 0, since Random.Range(1, 4) yields 1 to 3. Rock ignores id. Bomb combines id with
	/// bombStatus and also stores id into _faceID. The name is computed even when face is null, but
	/// nothing is loaded then.
	/// </summary>
	private void ChangeTexture(Transform face, int id) {
		string name;
		if (this.IsMagic()) {
			if (id == 0) {
				int randomNum = UnityEngine.Random.Range(1, 4);
				string t = "default" + randomNum;
				name = Types.GetTextureBy(t);
			} else {
				name = Types.GetTextureMagicCoinByNumber(id);
			}
		} else if (this.IsRock()) {
			name = Types.GetTextureRock();
		} else if (this.IsBomb()) {
			name = Types.GetTextureBombByMagic(id, this.bombStatus);
			this._faceID = id;
		} else {
			if (id == 0) {
				int randomNum = UnityEngine.Random.Range(1, 4);
				string t = "default" + randomNum;
				name = Types.GetTextureBy(t);
			} else {
				name = Types.GetTextureBy(id);
			}
		}
		
		if (face != null) {
			face.renderer.material.mainTexture = Resources.Load(name) as Texture;
		}
	}
	
	/// <summary>
	/// An angle of exactly 0 means front is on top, and any other angle, including mid-tween, means
	/// back. The exact comparison relies on OnCompleteRotation snapping the angle to 0 or 180.
	/// </summary>
	public Transform GetFaceOnTop() {
		Transform f;
		if (this.gem.localEulerAngles.y == 0f) {
			f = this.front;
		} else {
			f = this.back;
		}	
		return f;
	}
	
	public Transform GetFaceOnBack() {
		Transform f;
		if (this.gem.localEulerAngles.y == 0f) {
			f = this.back;
		} else {
			f = this.front;
		}	
		return f;
	}
	
	/// <summary>
	/// Sets faceID, which may broadcast black, then paints the hidden face and flips it into view.
	/// </summary>
	public void SetFaceByRotation(int id) {
        faceID = id;
		if (this.gem == null) {return;}
		
		Transform firstFace = this.GetBackOrFront();
		ChangeTexture(firstFace, id);

		this.InitRotationY(0.4f, true);	
	}
	
	/// <summary>
	/// Same choice as GetFaceOnBack: the face that is hidden at the current angle.
	/// </summary>
	private Transform GetBackOrFront() {
		Transform f;
		if (this.gem.localEulerAngles.y == 0f) {
			f = this.back;
		} else {
			f = this.front;
		}	
		return f;
	}
	
    /// <summary>
    /// Treasure tiles are left alone. Any other tile becomes an enabled magic tile whose new
    /// texture goes on the hidden face, then it flips and starts the idle glow.
    /// </summary>
    public void SetMagicTexture(int id) {
		if (this.IsTreasure()) {
			return;
		}
		this.type = TYPE_MAGIC;
		this.status = STATUS_ENABLED;
		this._faceID = id;
		
		if (this.gem.localEulerAngles.y == 0f) {
			this.ChangeTexture(this.back, id);
		} else {
			this.ChangeTexture(this.front, id);
		}

		this.InitRotationY(0.4f, true);
		
		this.SetAnimationFxGlow();
	}
	
    /// <summary>
    /// Hides both faces and shows the sprite instead. InitRotationY skips the tween for treasure
    /// because the sprite does not flip.
    /// </summary>
    public void SetTreasureTexture(Sprite sprite)
    {
        type = TYPE_TREASURE;
        status = STATUS_ENABLED;
        this._faceID = 0;
		
		this.front.gameObject.SetActive(false);
		this.back.gameObject.SetActive(false);

        this.treasure.gameObject.SetActive(true);
		treasure.GetComponent<SpriteRenderer>().sprite = sprite;
		
		this.SetAnimationFxGlow();
	}


    /// <summary>
    /// With the default time of 5, timeBomb is 0.625. Starting from bombStatus 1, seven steps reach
    /// 8 after about 4.4 seconds, and then 20 blink ticks of 0.1 seconds take about 2 seconds
    /// before EventOnBombActivate. bombStatus is not reset here, so the count resumes from its
    /// current value.
    /// </summary>
    public void StartBomb(int id, float time = 5f)
    {
		if (this.IsTreasure()) {
			return;
		}

		if (this.IsHelp()) {
			this.status = STATUS_ENABLED;	
		}

        this.type = TYPE_BOMB;
		MayaSounds.playFX(MayaSounds.CRUNCH);
		this.timeBomb = time;
        this.timeBomb = this.timeBomb/8;
        
        this._faceID = id;	
		if (this.gem.localEulerAngles.y == 0f) {
			this.ChangeTexture(this.back, id);
		} else {
			this.ChangeTexture(this.front, id);
		}
		
		this.InitRotationY(0.4f, true);
		this.SetAnimationFxGlow();
		
		this.InitCoroutineBomb();
	}
	
	public void WaitForBombActivateComplete() {
		Messenger<GemClass>.Broadcast(EventOnBombActivate, this);
	}
	
	/// <summary>
	/// Stops the countdown and blinking, then announces activation at once.
	/// </summary>
	public void ForzeBomb() {
		this.CancelBomb();
		Messenger<GemClass>.Broadcast(EventOnBombActivate, this);
	}
	
	/// <summary>
	/// Leaves counterBombGlow and bombStatus unchanged, so a later InitCoroutineBomb resumes from
	/// the same stage.
	/// </summary>
	public void CancelBomb() {
		this.CancelInvoke("GlowBomb");
		this.isCoroutineActive = false;
		this.StopCoroutine("WaitForBombActivate");
	}
	
	public void CancelBlocked() {
	}
	
	/// <summary>
	/// Setting faceID to Black may broadcast before the flip. The type becomes gem only after the
	/// tween is queued, so the flip plays only the rotate sound, and when it ends
	/// OnCompleteRotation sees a black enabled gem and explodes it.
	/// </summary>
	public void BombDestroy() {
		if (this.IsBomb()) {
			faceID = Types.Black;
			this.InitRotationY(0.4f, true);
			this.type = TYPE_GEM;
			this.status = STATUS_ENABLED;
		}
	}
	
	/// <summary>
	/// Explodes at once with the rock animation, with no flip.
	/// </summary>
	public void RockDestroy() {
		if (this.IsRock()) {
			faceID = Types.Black;
			this.status = STATUS_ENABLED;
			MayaSounds.playFX(MayaSounds.ROCK_FALLING2);
			this.InitExplotion(TypeAnimExplotionRock);
		}
	}
	
	/// <summary>
	/// Hides the sprite, sets cancelPause on GameSets, turns the tile into an enabled black gem and
	/// plays the board-level treasure animation.
	/// </summary>
	private void TreasureDestroy() {

        this.treasure.gameObject.SetActive(false);

		GameSets.Instance.cancelPause = true;
		faceID = Types.Black;
		this.type = GemClass.TYPE_GEM;
		this.status = GemClass.STATUS_ENABLED;

		this.AnimationTreasureGem();
	}
	
	
	/// <summary>
	/// Performs one countdown step, then restarts itself by name with timeBomb. Starting by name is
	/// what lets StopCoroutine("WaitForBombActivate") halt the chain.
	/// </summary>
	private IEnumerator WaitForBombActivate(float delay) {
		
		yield return new WaitForSeconds(delay);
		bombStatus++;
		if (bombStatus < 8) {
			this.ChangeTexture(this.front, this.faceID);
			this.ChangeTexture(this.back, this.faceID);
			this.StopCoroutine("WaitForBombActivate");
			this.StartCoroutine("WaitForBombActivate", this.timeBomb);
		} else {
			this.counterBombGlow = 20;
			this.InvokeRepeating("GlowBomb", 0.1f, 0.1f);
		}		
	
	}

	/// <summary>
	/// Runs every 0.1 seconds. Going from 20 to 19 gives an odd count and stage 7, and 18 gives
	/// stage 8, so the texture alternates. At 0 the counter returns to 20, the repeat stops and
	/// activation is broadcast.
	/// </summary>
	private void GlowBomb() {
		this.counterBombGlow--;			
		
		if (this.counterBombGlow <= 0) {
			this.counterBombGlow = 20;
			this.CancelInvoke("GlowBomb");
			this.WaitForBombActivateComplete();
		} else if (this.counterBombGlow % 2 == 0) {
			this.bombStatus = 8;
		} else {
			this.bombStatus = 7;
		}
		this.ChangeTexture(this.front, this.faceID);
		this.ChangeTexture(this.back, this.faceID);
	}
	
		
	/// <summary>
	/// Repaints both faces with the current face and flips the tile.
	/// </summary>
	public void WrongMove() {
		this.ChangeTexture(this.front, this.faceID);
		this.ChangeTexture(this.back, this.faceID);
		this.InitRotationY(0.4f, true);
	}
	
	/// <summary>
	/// Passing true resumes through InitCoroutineBomb. Passing false stops the countdown and, if
	/// blinking has begun, stops the blinking but keeps the counter, so resuming continues the
	/// blinking.
	/// </summary>
	public void PauseResumeBomb(bool status) {
		if (this.IsBomb()) {
			if (status) {												
				this.InitCoroutineBomb();
			} else {
				this.StopCoroutine("WaitForBombActivate");
				this.isCoroutineActive = false;
				if (this.counterBombGlow < 20) {
					this.CancelInvoke("GlowBomb");
				}
			}
		}
	}
	
	/// <summary>
	/// If blinking had begun, the blinking resumes. Otherwise a fresh countdown step starts with
	/// timeBomb.
	/// </summary>
	private void InitCoroutineBomb() {
		if (this.isCoroutineActive) {
			return;
		}
		
		this.isCoroutineActive = true;
		this.StopCoroutine("WaitForBombActivate");
		if (this.counterBombGlow < 20) {
			this.InvokeRepeating("GlowBomb", 0.1f, 0.1f);
		} else {
			this.StartCoroutine("WaitForBombActivate", this.timeBomb);
		}
	}
	
	public void ToRandomAndRotateY() {		
		this.ToRandom();
		this.InitRotationY(0.4f, true);
	}

	/// <summary>
	/// Marks the tile as rotating and shows the hidden face so that both faces exist during the
	/// turn. It removes any "Hand" child and applies the lit scale. It then tweens Y between 0 and
	/// 180 over 0.5 seconds with back easing, after a random delay of up to maxTime.
	/// </summary>
	public void InitRotationY(float maxTime = 0.4f, bool theLight = true) {
		this.isRotating = true;
		
		this.GetFaceOnBack().gameObject.SetActive(true);
		
		Transform hand = this.gem.Find("Hand");
		if (hand) {
			GameObject.Destroy(hand.gameObject);
		}
		
		this.TurnOnOffBackLight(theLight);
		
		if (this.gem.localEulerAngles.y == 0f) {
			zero = false;
		}
		else
		{
			zero = true;
		}

		TweenParms parms = new TweenParms()
			.Ease(EaseType.EaseInOutBack)
			.Delay(UnityEngine.Random.Range(0f, maxTime));


		if (this.gem.localEulerAngles.y == 0f) {
			this.zero = false;
			parms
			.Prop("localEulerAngles", new Vector3(gem.localEulerAngles.x, 180f, gem.localEulerAngles.z))
			.OnComplete(this.OnCompleteRotation);
		} else {
            this.zero = true;
			parms
			.Prop("localEulerAngles", new Vector3(gem.localEulerAngles.x, 0f, gem.localEulerAngles.z))
			.OnComplete(this.OnCompleteRotation);
		}
		
        // The treasure sprite does not turn, so completion runs right away.
        if (!this.IsTreasure())
        {
            HOTween.To(this.gem, 0.5f, parms);
        }
        else
        {
            this.OnCompleteRotation();
        }
		// A positive face plays the rotate sound. Gems also play a number sound, with faces 7 to
		// 10 sharing one.
		if (this.faceID > 0) {
			MayaSounds.playFX(MayaSounds.ROTATE);
		}
		if (this.IsGem()) {
			switch (this.faceID) {
			case 2:
				MayaSounds.playFX(MayaSounds.N2);
				break;
			case 3:
				MayaSounds.playFX(MayaSounds.N3);
				break;
			case 4:
				MayaSounds.playFX(MayaSounds.N4);
				break;
			case 5:
				MayaSounds.playFX(MayaSounds.N5);
				break;
			case 6:
				MayaSounds.playFX(MayaSounds.N6);
				break;
			case 7:
				MayaSounds.playFX(MayaSounds.N7);
				break;
			case 8:
				MayaSounds.playFX(MayaSounds.N7);
				break;
			case 9:
				MayaSounds.playFX(MayaSounds.N7);
				break;
			case 10:
				MayaSounds.playFX(MayaSounds.N7);
				break;
			default:
				break;
			}
		}

		// HOTween.Pause with no target pauses every tween, not only this tile's.
		if (this.pauseStatus) {
			this.Pause();
		}
	}

	/// <summary>
	/// Pause and Play act on all HOTween tweens and also record the state in pauseStatus.
	/// </summary>
	public void Pause() {
		this.pauseStatus = true;
		HOTween.Pause();
	}

	public void Play() {
		this.pauseStatus = false;
		HOTween.Play();
	}
	
	/// <summary>
	/// Kills the tweens on the child and hides the effect. It snaps the angle to exactly 0 or 180
	/// so that the equality checks in GetFaceOnTop hold. Ending at 180 also switches off the face
	/// that is now behind.
	/// </summary>
	private void OnCompleteRotation() {
		HOTween.Kill(this.gem);
        this.HideFX();
		if (this.gem != null) {
			if (!zero) {
				this.GetFaceOnBack().gameObject.SetActive(false);
				this.gem.localEulerAngles = new Vector3(gem.localEulerAngles.x, 180, gem.localEulerAngles.z);
			} else {
				this.gem.localEulerAngles = new Vector3(gem.localEulerAngles.x, 0f, gem.localEulerAngles.z);
			}
		}

		this.isRotating = false;

        // A forced explosion runs before any face checks, then still fires the removal broadcasts.
        if (this.isForceExplode)
        {
            this.InitExplotion();
            this.OnOriginComplete();
            this.isForceExplode = false;
            return;
        }

        // OnOriginComplete runs after InitExplotion and sends the removal broadcast for special
        // kinds.
        if ((this.IsBlack()) && (this.IsGem()) && (!this.IsHelp()))
        {
			this.InitExplotion();
			this.OnOriginComplete();
		} else {
			this.OnOriginComplete();
			this.TurnOnOffBackLight(false);
		}
		
	}

	/// <summary>
	/// Always turns to 180 and does not set isRotating or play sounds.
	/// </summary>
	public void InitRotationYInit(float maxTime = 0.4f) {
		
		this.GetFaceOnBack().gameObject.SetActive(true);
		
		
		TweenParms parms = new TweenParms()
			.Ease(EaseType.EaseInOutBack)
			.Delay(UnityEngine.Random.Range(0f, maxTime))
			.Prop("localEulerAngles", new Vector3(gem.localEulerAngles.x, 180f, gem.localEulerAngles.z))
			.OnComplete(this.OnCompleteRotationInit);
		
		HOTween.To(this.gem, 0.5f, parms);
		
		if (this.pauseStatus) {
			this.Pause();
		}
	}
	
	/// <summary>
	/// Snaps the angle to 180, hides the face now behind and sets the front's z scale to -1.
	/// </summary>
	private void OnCompleteRotationInit() {
		HOTween.Kill(this.gem);
        this.HideFX();
		this.gem.localEulerAngles = new Vector3(gem.localEulerAngles.x, 180f, gem.localEulerAngles.z);
		this.GetFaceOnBack().gameObject.SetActive(false);
		
		this.ResetFrontScaleZ(-1f);
	}
	
	private void ResetFrontScaleZ(float value) {
		Vector3 newScale = this.front.transform.localScale;
		newScale.z = value;
		this.front.transform.localScale = newScale;
	}
	
	/// <summary>
	/// Kills any tween on the tile itself, then eases only y toward originV2.y. The tween is added
	/// to GameSets.Instance.ListFalling, and OnOriginComplete runs when it finishes.
	/// </summary>
	public void GoToOrigin(float time = 0.25f) {
		isGoingOrigin = true;
		HOTween.Kill(transform);
		TweenParms parms = new TweenParms()
			.Ease(EaseType.EaseInExpo);
		
		Vector3 originV3 = new Vector3(transform.localPosition.x, this.originV2.y, transform.localPosition.z);
		
		parms.Prop("localPosition", originV3)
			.OnComplete(this.OnOriginComplete);

        GameSets.Instance.ListFalling.Add(HOTween.To(transform, time, parms));

        if (this.pauseStatus)
        {
            this.Pause();
        }
	}
	
	/// <summary>
	/// Snaps y exactly. Magic, bomb, rock and treasure tiles each broadcast their removal event,
	/// and a plain gem broadcasts nothing.
	/// </summary>
	private void OnOriginComplete() {
		this.isGoingOrigin = false;
		transform.localPosition = new Vector3(transform.localPosition.x, this.originV2.y, transform.localPosition.z);

		if (this.IsMagic()) {
			Messenger<GemClass>.Broadcast(EventOnRemoveMagic, this);
		}
		
		if (this.IsBomb()) {
			Messenger<GemClass>.Broadcast(EventOnRemoveBomb, this);			
		}
		
		if (this.IsRock()) {
			Messenger<GemClass>.Broadcast(EventOnRemoveRock, this);
		}

        if (this.IsTreasure())
        {
            Messenger<GemClass>.Broadcast(EventOnRemoveTreasure, this);
        }
	}
	
	/// <summary>
	/// Grows the tile from 0 to scaleInit over 0.8 seconds, after a random delay of up to 0.4
	/// seconds.
	/// </summary>
	public void ZoomIn() {
		transform.localScale = new Vector3(0f, 0f, 0f);
		float t = 0.8f;
		TweenParms parms = new TweenParms()
			.Ease(EaseType.EaseOutExpo)
			.Delay(UnityEngine.Random.Range(0f, 0.4f))
			.Prop("localScale", new Vector3(scaleInit, scaleInit, scaleInit))
			.OnComplete(this.OnZoomInComplete);
		
		HOTween.To(transform, t, parms);
		
		if (this.pauseStatus) {
			this.Pause();
		}
	}
	
	private void OnZoomInComplete() {
		HOTween.Kill(transform);
		transform.localScale = new Vector3(scaleInit, scaleInit, scaleInit);
	}
	

	/// <summary>
	/// Uses the second animation object when the first is already active. Only the listed cells
	/// fire an Animator trigger named after the tile. Every other cell hides the chosen object.
	/// After 0.5 seconds, EventOnCompleteExplotion is broadcast.
	/// </summary>
	private void AnimationTreasureGem() {
		Transform animInstance = GameSets.Instance.gemTreasureAnim_1.gameObject.transform;
		if (GameSets.Instance.gemTreasureAnim_1.gameObject.activeSelf) {
			animInstance = GameSets.Instance.gemTreasureAnim_2.gameObject.transform;
		}

		switch (this.name)
		{
		case "r12c1":
		case "r13c2":
		case "r12c3":
		case "r13c4":
		case "r12c5":
		case "r13c6":
		case "r12c7":
			animInstance.gameObject.SetActive(true);
            Animator gemTreasureAnimator = animInstance.gameObject.GetComponent<Animator>();
            gemTreasureAnimator.SetTrigger(this.name);
            break;
        default:
            animInstance.gameObject.SetActive(false);
			break;
		}

		this.Invoke("AwakeTreasureGemComplete", 0.5f);
	}

	private void AwakeTreasureGemComplete() {
		Messenger<GemClass>.Broadcast(EventOnCompleteExplotion, this);
	}

    /// <summary>
    /// Runs only while the child still exists. Destroying the child immediately makes any later
    /// call a no-op. An "Anim/Explotion" path gets "Mayan" appended when the user setting is on. A
    /// rock path gets "Green" appended when Random.Range(1, 100) returns 51 to 99, which is 49 of
    /// its 99 values. The prefab is instantiated under the tile at z -35 on LayerGUI.
    /// </summary>
    private void InitExplotion(string explotionType = null)
    {
		if (this.gem) {

			isExploding = true;
			this.HideFX();
			DestroyImmediate(this.gem.gameObject);

			if (this.IsMagic() || this.IsBomb() || this.IsTreasure()) {
				this.DestroyFxGlow();
			}
			
			
			Vector3 explotionPosition = new Vector3(0f, 0f, -35f);
			
			if (explotionType == null) {
				explotionType = this.typeAnimExplotionSelected;
			}
			
			if (explotionType == TypeAnimExplotion) {
				if (UserData.Instance.isMayan) {
					explotionType = TypeAnimExplotion + "Mayan";
				}
			} else if (explotionType == TypeAnimExplotionRock) {
				string animTypeColor = string.Empty;
				if (UnityEngine.Random.Range(1, 100) > 50) {
					animTypeColor = "Green";
				}
				explotionType = TypeAnimExplotionRock + animTypeColor;
			}
			
			GameObject explotionGo = Resources.Load(explotionType) as GameObject;
			explotionGo = Instantiate(explotionGo) as GameObject;
			explotionGo.transform.parent = this.transform;
			explotionGo.transform.localPosition = explotionPosition;
			explotionGo.layer = LayerMask.NameToLayer("LayerGUI");
			explotionGo.transform.localScale = new Vector3(1.44f, 1.30f, 1f);
			
			MayaSounds.playFX(MayaSounds.BOOM);
			MayaSounds.playFX(MayaSounds.ROCK_FALLING2);
		}
	}
	
	/// <summary>
	/// Does nothing while the tile is falling. Otherwise it shakes the child by up to 2 units for
	/// 0.5 seconds with iTween.
	/// </summary>
	public void Shake() {
		if (this.isGoingOrigin) { return; }
		
		if (this.gem) {
			Hashtable ht = new Hashtable();

			ht.Add("amount", new Vector3(2, 2, 2));
			ht.Add("time", 0.5f);
            
			iTween.ShakePosition(this.gem.gameObject, ht);
		}
	}
	
	/// <summary>
	/// Each frame adds the same random 0 to 2 offset to x and y around shakingV2. The last offset
	/// stays in place until ResetPosition runs.
	/// </summary>
	private IEnumerator Shaking() {
		while (this.shaking) {
			if (this.gem) {
				float offset = UnityEngine.Random.Range(0f, 2f);
				this.gem.localPosition = new Vector3(this.shakingV2.x + offset, this.shakingV2.y + offset, this.gem.localPosition.z);
			}	
			yield return null;
		}
		yield return true;
	}
	
	
	/// <summary>
	/// Rocks and treasure take their own destruction path. A bomb's countdown stops, and the tile
	/// becomes a WAS_MAGIC gem that keeps its old face in faceIDMagic. ChangeAt then flips it to
	/// Black, since Black is not above Black.
	/// </summary>
	public void ApplyMagicToBlack() {
        if (this.IsRock())
        {
			this.RockDestroy();
			return;
		}

        if (this.IsTreasure())
        {
			this.TreasureDestroy();
			return;
		}

        if (this.IsBomb())
        {
			this.CancelBomb();
		}
		this.type = GemClass.TYPE_GEM;
		this.status = GemClass.STATUS_WAS_MAGIC;
		this.faceIDMagic = this.faceID;
		
		this.ChangeAt(Types.Black);
		
	}
	
	/// <summary>
	/// Affects enabled bombs only.
	/// </summary>
	public void ApplyBomb() {
		if ((this.IsBomb()) && (this.status == GemClass.STATUS_ENABLED)) {
			this.ChangeBombDisabled();
		}
	}
	
	/// <summary>
	/// Adds the coin value to the face, so face 3 with coin 2 gives ChangeAt(5) and a return value
	/// of 5. A sum above Black tries to block the tile and returns the unchanged face. A sum of
	/// zero or less becomes Black.
	/// </summary>
	public int ApplyMagic(int idCoinGem) {
		int id = this.faceID + idCoinGem;
		if (id > Types.Black) {
			this.Block();
			return this.faceID;
		}
		if (id <= 0) {
			id = Types.Black;
		}
		this.ChangeAt(id);
		
		return id;
	}
	
	/// <summary>
	/// Skips non-gems and blocked tiles. An id above Black tries to block the tile, id 0 means
	/// Black, and any other id flips to that face.
	/// </summary>
	public void ChangeAt(int id) {
		if (this.type != TYPE_GEM) {return;}
		if (this.status == STATUS_BLOCKED) {return;}
		if (id > Types.Black) {
			this.Block();
			return;
		}
		if (id == 0) {
			id = Types.Black;
		}
		
		this.SetFaceByRotation(id);
	}
	
	/// <summary>
	/// Stops the countdown and turns the tile into a rock with BOMB_DISABLED status. It then paints
	/// the hidden face with the disabled-bomb texture, flips the tile and stops the glow.
	/// </summary>
	public void ChangeBombDisabled() {
		this.CancelBomb();
		
		this.status = GemClass.STATUS_BOMB_DISABLED;

        this.type = TYPE_ROCK;
        string texture = Types.GetTextureBombByMagicDisabled();
		
		if (this.gem == null) {return;}
		
		Transform t = this.GetBackOrFront();
		
		t.renderer.material.mainTexture = Resources.Load(texture) as Texture;
		
		this.InitRotationY(0.4f, true);
		this.DestroyFxGlow();
	}
	
	private void SendBroadCastOnBlack() {
		Messenger<GemClass>.Broadcast(EventOnBlack, this);
	}

    /// <summary>
    /// Affects gems only. Turning the object off and then on makes components that react to being
    /// enabled run again, and the object moves to the tile's world position.
    /// </summary>
    public void AddFXToExplode(GameObject fx)
    {
        if (IsGem())
        {
            theFx = fx;
            theFx.SetActive(false);
            theFx.SetActive(true);
            theFx.transform.position = transform.position;
        }  
    }

    public void HideFX()
    {
        if (theFx != null)
        {
            theFx.SetActive(false);
        }  
    }
}
