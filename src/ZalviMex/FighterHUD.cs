/*
 * Keeps an on-screen overlay in step with one battle fighter: each frame it moves to a point above
 * the fighter, and it animates HP and AP bars, rotates buff/debuff icons with matching looping
 * effects, shows emoji and talk text, and handles taps. Init must run before the other members,
 * because it sets MyFighter and the side flags and creates the StatusList that ShowUI, AddStatus,
 * RemoveStatus and StatusComplete read. HP changes go through UpdateHP to the player-style or
 * enemy-style variant; these tween the fill, switch the red blink on HPFrame and call ShowUI to
 * fade the bars. SelectFighter and SignInput are static and shared by every instance, so picking a
 * target on one HUD clears the mark held by any other HUD.
 */
using UnityEngine;
using UnityEngine.UI;
using UGui;
using DG.Tweening;
using System.Collections.Generic;

namespace ZalviMex
{
	public class FighterHUD : MonoBehaviour
	{
		/// <summary>
		/// Shared across every FighterHUD: the enemy currently marked as target. PickSignTarget
		/// sets it and ClearSignTarget resets it to null.
		/// </summary>
		public static FighterCommander SelectFighter;
		/// <summary>
		/// The target marker of SelectFighter's HUD, kept beside it so ShowSignSymbol can toggle
		/// the marker without looking that HUD up.
		/// </summary>
		public static TargetSignHUD SignInput;

		/// <summary>
		/// Turns fighter bound sizes into collider pixels in UpdateColliderSize, e.g. BoundSizeX
		/// 1.2 gives a width of 132.
		/// </summary>
		public static readonly float ScaleOffset = 110f;
		/// <summary>
		/// Lowest fill any HP bar tween reaches; both HP updaters clamp to it, so a sliver stays
		/// visible even at 0 HP.
		/// </summary>
		public static readonly float MinHpAmount = 0.15f;
		/// <summary>
		/// Fills between MinHpAmount and this value, inclusive, make the frame blink red.
		/// </summary>
		public static readonly float HpStartBlink = 0.33f;

		public FighterCommander MyFighter;
		public GameObject RootHUD;
		public float FadeDuration = 0.2f;
		/// <summary>
		/// Duration of the front bar fill tween; the back bar waits twice this long before its own
		/// tween starts.
		/// </summary>
		public float HpBarTime = 0.33f;
		public Ease StatusEase = Ease.OutQuart;
		/// <summary>
		/// Length of each status fade step; PlayBuffEffect also gives the effect twice this as its
		/// duration.
		/// </summary>
		public float StatusFrequence = 1f;
		public float LoveEmojiDuration = 2f;
		public float HudOffset = 10f;
		/// <summary>
		/// Init places the tail at +offset for player fighters and mirrors it to -offset with a
		/// 180° y-rotation for the other side.
		/// </summary>
		public float EmojiTailOffset = 10f;

		public EnumIcon AttributeIcon;
		public EnumIcon EmojiIcon;
		public EnumIconManual BuffIcon;
		public EnumIconManual DebuffIcon;
		public Image HPFrame;
		public Image HPEnemyBack;
		public Image HPEnemyFront;
		public Image HPPlayerBack;
		public Image HPPlayerFront;
		public Image AngryPoint;
		public Image Attribute;
		[Header("Buff icon")]
		public TweenScale NowTween;
		public Image NowTalkBubble;
		public Image NowTalkImage;
		public Image FriendImage;
		public Text NowText;
		public EnumColor NowTextColor;
		public GameObject AngryParticleObj;

		[Header("Emoji and talk")]
		public GameObject LoveUI;
		public TweenScale LoveTween;
		public Image LoveImage;
		public Text EmojiText;
		public Transform EmojiTail;

		[Header("Click bound")]
		public RectTransform ColliderTran;
		public Button ColliderButton;
		public TargetSignHUD TargetSign;

		[Header("Parameter")]
		public float HighOffset = 0.15f;

		//========================================================
		// Private
		//========================================================
		private static Color whiteZeroAlphaColor = new Color(1f, 1f, 1f, 0f);
		private Transform MyTransform;
		/// <summary>
		/// Statuses shown in the talk bubble, at most one entry per (eType, IsGood) pair; StatusIdx
		/// is the entry currently on display.
		/// </summary>
		private List<BuffInfo> StatusList;
		private int StatusIdx;
		private bool IsPlayer;
		/// <summary>
		/// Set from HaveActiveSkill, not from the side: it picks the player-style HP bars plus the
		/// AP bar over the enemy-style bars.
		/// </summary>
		private bool IsEnableAp;
		/// <summary>
		/// Red yoyo loop on HPFrame; null means no blink exists yet. Most paths pause it, and only
		/// StopHpBlink kills it and sets it to null.
		/// </summary>
		private Tweener HpFrontTween;
		private Tweener HpBackTween;
		private Tweener HpFrameTween;
		private Tweener HpFrontFadeTween;
		private Tweener HpBackFadeTween;
		private Tweener HpFrameFadeTween;
		private Tweener AngryPointFadeTween;
		private Tweener FriendFadeTween;
		private Tweener AttributeTween;
		/// <summary>
		/// Non-null while the status rotation chain runs; AddStatus starts a new chain only while
		/// this is null.
		/// </summary>
		private Tweener StatusImageTween;
		private Tweener StatusTextTween;
		/// <summary>
		/// UI camera that UpdatePosition uses to map the screen point back into canvas space.
		/// </summary>
		private Camera UIInfoCamera;
		private Canvas RootCanvas;
		private GameObject tempVfx;

		private void OnDestroy()
		{
			MyTransform = null;
			StatusTextTween = null;
			HpFrontTween = null;
			HpBackTween = null;
			HpFrameTween = null;
			HpFrontFadeTween = null;
			HpBackFadeTween = null;
			HpFrameFadeTween = null;
			AngryPointFadeTween = null;
			FriendFadeTween = null;
			AttributeTween = null;
			StatusImageTween = null;
			StatusTextTween = null;
			UIInfoCamera = null;
			RootCanvas = null;
			tempVfx = null;
		}

		//================================================
		// Mono
		//================================================
		private void Awake()
		{
			// Cached here so GetTransform and SetParent work before Init runs.
			this.MyTransform = this.GetComponent<Transform>();
		}

		private void Start ()
		{
			// The camera is found by GameObject name and stays null if no object has that name.
			if (this.UIInfoCamera == null) {
				GameObject objNewVFXCamera = GameObject.Find ("NewVFXCamera");
				if (objNewVFXCamera != null) {
					this.UIInfoCamera = objNewVFXCamera.GetComponent<Camera> ();
				}
			}
			if (this.RootCanvas == null) {
				// The nearest Canvas up the hierarchy; UpdatePosition uses its z as the HUD depth.
				this.RootCanvas = this.GetComponentInParent<Canvas> ();
			}
		}

		private void Update()
		{
			// Returns early inside until Init has set MyFighter.
			UpdatePosition();
		}

		/// <summary>
		/// Resets every visual and all state for the given fighter, so a pooled HUD can be reused
		/// without leftovers from its previous fighter.
		/// </summary>
		public void Init(FighterCommander inFighter)
		{
			MyFighter = inFighter;
			MyTransform = GetComponent<Transform>();
			MyTransform.localScale = Vector3.one;
			IsPlayer = inFighter.MySide == E_Side.Player;
			IsEnableAp = inFighter.HaveActiveSkill;

			// Exactly one bar set is active: the enemy pair, or the player pair plus the AP bar.
			HPEnemyBack.SetActive(!IsEnableAp);
			HPEnemyFront.SetActive(!IsEnableAp);
			HPPlayerBack.SetActive(IsEnableAp);
			HPPlayerFront.SetActive(IsEnableAp);
			AngryPoint.SetActive(IsEnableAp);
			UIHelper.SetActive(LoveUI, true);

			this.HPPlayerBack.SetFillAmount(1f);
			this.HPPlayerFront.SetFillAmount(1f);
			this.HPEnemyBack.SetFillAmount(1f);
			this.HPEnemyFront.SetFillAmount(1f);
			// Mp is read on a 0–100 scale, so Mp 50 gives half fill.
			this.AngryPoint.SetFillAmount(inFighter.Mp / 100f);
			if (this.LoveTween != null) {
				this.LoveTween.Play(false);
			}
			if (this.EmojiTail != null) {
				Vector3 pos = this.EmojiTail.localPosition;
				pos.x = this.IsPlayer ? this.EmojiTailOffset : -this.EmojiTailOffset;
				Vector3 eulerAngle = this.EmojiTail.localEulerAngles;
				eulerAngle.y = this.IsPlayer ? 0 : 180;

				this.EmojiTail.localPosition = pos;
				this.EmojiTail.localEulerAngles = eulerAngle;
			}
			this.SetLoveImage(inFighter.MyMood);
			this.SetPropertyImage(inFighter.Property);
			// Kills any blink left from an earlier fighter and snaps the frame back to white.
			this.StopHpBlink();
			// A zero-duration fade makes the frame transparent at once, so it stays hidden until
			// ShowUI fades it in.
			this.HPFrame.DOFade(0f, 0f);
			this.HPFrame.gameObject.SetActive(true);
			this.NowTalkBubble.enabled = false;
			this.NowTween.Play(false);
			this.StopStatusUpdate();

			// The list is created once and then reused, cleared on each Init.
			if (this.StatusList == null) {
				this.StatusList = new List<BuffInfo>();
			}
			this.StatusList.Clear();
			this.StatusIdx = 0;
			UIHelper.SetActive(this.AngryParticleObj, false);

			// Friend sign
			FriendImage.SetEnable(MyFighter.IsFriend);
			FriendImage.SetActive(MyFighter.IsFriend);
		}

		/// <summary>
		/// Fades the bars, frame and attribute icon to alpha 1 or 0, with an optional delay. The
		/// talk bubble is toggled before the full-HP check, so status icons can appear on an enemy
		/// whose bars stay hidden.
		/// </summary>
		public void ShowUI(bool bShow, float delay = 0f, bool bForce = false)
		{
			this.NowTalkBubble.SetEnable(bShow);
			this.NowText.SetEnable(bShow);
			this.NowTalkImage.SetEnable(bShow);
			// Reads StatusList, so this throws if Init has not run.
			if (this.StatusList.Count > 0) {
				this.NowTween.Play(bShow);
			}
			float alpha = (bShow == true) ? 1f : 0f;
			// If enemy is in full hp and not force to show, don't show
			if (bShow && !IsPlayer && MyFighter.Hp == MyFighter.TempTotalHP && !bForce) {
				return;
			}
			if (this.IsEnableAp) {
				this.ShowPlayerHpBar(alpha, delay);
				this.ShowApBar(alpha, delay);
				if (FriendImage.enabled) {
					this.ShowFriend(alpha, delay);
				}
				// Judged from the front bar's current fill, which may still be mid-tween: 0.25
				// starts or resumes the blink, 0.5 pauses it where it stands.
				if (this.HPPlayerFront.fillAmount >= MinHpAmount &&
					this.HPPlayerFront.fillAmount <= HpStartBlink && bShow) {
					if (this.HpFrameTween == null) {
						// Loops -1 with Yoyo runs forever, white to red to white, with a full
						// cycle every second.
						this.HpFrameTween = HPFrame.DOColor(Color.red, 0.5f).SetLoops(-1, LoopType.Yoyo).SetDelay(delay);
					} else if (this.HpFrameTween.IsPlaying() == false) {
						this.HpFrameTween.Play().SetDelay(delay);
                    }
				} else if (this.HpFrameTween != null && this.HpFrameTween.IsPlaying() == true) {
					this.HpFrameTween.Pause().SetDelay(delay);
				}
			} else {
				this.ShowEnemyHpBar(alpha, delay);
				if (this.HPEnemyFront.fillAmount >= MinHpAmount &&
					this.HPEnemyFront.fillAmount <= HpStartBlink && bShow) {
					if (this.HpFrameTween == null) {
						this.HpFrameTween = HPFrame.DOColor(Color.red, 0.5f).SetLoops(-1, LoopType.Yoyo).SetDelay(delay);
					} else if (this.HpFrameTween.IsPlaying() == false) {
						this.HpFrameTween.Play().SetDelay(delay);
					}
				} else if (this.HpFrameTween != null && this.HpFrameTween.IsPlaying() == true) {
					this.HpFrameTween.Pause().SetDelay(delay);
				}
			}
			this.ShowHpFrame(alpha, delay);
			this.ShowAttribute(alpha, delay);
		}

		public void UpdateHP(int inValue, int inTotal)
		{
			if (this.IsEnableAp) {
				this.UpdatePlayerHP(inValue, inTotal);
			} else {
				this.UpdateEnemyHP(inValue, inTotal);
			}
		}

		private void UpdatePlayerHP(int inValue, int inTotal)
		{
			// Ratio before clamping: 30/200 is 0.15, and 10/200 is 0.05, which the clamp raises to
			// 0.15.
			float amount = (float)inValue / (float)inTotal;
			// Complete snaps any running fill tween to its end, so the new tween starts from the
			// last target and two tweens never drive the bar at once.
			if (this.HpFrontTween != null) {
				this.HpFrontTween.Complete();
			}
			if (this.HpBackTween != null) {
				this.HpBackTween.Complete();
			}
			amount = Mathf.Clamp(amount, MinHpAmount, 1f);
			this.HpFrontTween = this.HPPlayerFront.DOFillAmount(amount, this.HpBarTime).SetAutoKill();
			// With HpBarTime 0.33 the back bar holds for 0.66s and then drains, so the lost chunk
			// stays visible for a moment.
			this.HpBackTween = this.HPPlayerBack.DOFillAmount(amount, this.HpBarTime).SetDelay(this.HpBarTime * 2f).SetAutoKill();
			// On death: stop the blink, drop all statuses and their rotation, and fade everything
			// out.
			if (inValue <= 0) {
				this.StopHpBlink();
				this.ClearStatus();
				this.StopStatusUpdate();
				this.ShowUI(false);
			} else {
				// After the clamp, amount is always at least MinHpAmount, so the blink runs for
				// any ratio up to 0.33.
				if (amount >= MinHpAmount && amount <= HpStartBlink) {
					if (this.HpFrameTween == null) {
						this.HpFrameTween = HPFrame.DOColor(Color.red, 0.5f).SetLoops(-1, LoopType.Yoyo);
					} else if (HpFrameTween.IsPlaying() == false) {
						this.HpFrameTween.Play();
					}
				} else if (this.HpFrameTween != null && this.HpFrameTween.IsPlaying() == true) {
					this.HpFrameTween.Pause();
					// A zero-duration colour tween snaps the frame back to white.
					HPFrame.DOColor(Color.white, 0f);
				}

				// The fill tween has just been created and has not advanced, so this still reads
				// the old value: the bars are shown only when the fighter was at full HP before
				// this change.
				if (this.HPPlayerFront.fillAmount == 1f) {
					this.ShowUI(true);
				}
			}
		}

		private void StopHpBlink()
		{
			// Killing the tween and setting the field to null makes the next low-HP check build a
			// fresh blink.
			if (this.HpFrameTween != null) {
				this.HpFrameTween.Pause();
				this.HpFrameTween.Kill();
				this.HpFrameTween = null;	
			}
			HPFrame.DOColor(Color.white, 0f).SetAutoKill();
		}

		/// <summary>
		/// Same bar logic as UpdatePlayerHP; it differs in visibility, hiding at full HP and
		/// force-showing on the first damage.
		/// </summary>
		private void UpdateEnemyHP(int inValue, int inTotal)
		{
			float amount = (float)inValue / (float)inTotal;
			if (this.HpFrontTween != null) {
				this.HpFrontTween.Complete();
			}
			if (this.HpBackTween != null) {
				this.HpBackTween.Complete();
			}
			amount = Mathf.Clamp(amount, MinHpAmount, 1f);
			this.HpFrontTween = this.HPEnemyFront.DOFillAmount(amount, this.HpBarTime).SetAutoKill();
			this.HpBackTween = this.HPEnemyBack.DOFillAmount(amount, this.HpBarTime).SetDelay(this.HpBarTime * 2f).SetAutoKill();

			// E.g. healed back to inTotal: hide, since a full enemy shows no bars.
			if (inValue == inTotal) {
				this.ShowUI(false);
				return;
			} else if (inValue <= 0) {
				// A dead enemy hides and stops the status rotation; StatusList itself is kept.
				this.ShowUI(false);
				this.StopStatusUpdate();
				return;
			} else if (inValue != inTotal) {
				// An old fill of 1 means this is the first hit from full; bForce gets past
				// ShowUI's full-HP check.
				if (this.HPEnemyFront.fillAmount == 1f) {
					this.ShowUI(true, 0f, true);
				}
				if (amount >= MinHpAmount && amount <= HpStartBlink) {
					if (this.HpFrameTween == null) {
						this.HpFrameTween = HPFrame.DOColor(Color.red, 0.5f).SetLoops(-1, LoopType.Yoyo);
					} else if (this.HpFrameTween.IsPlaying() == false) {
						this.HpFrameTween.Play();
					}
				} else if (this.HpFrameTween != null && this.HpFrameTween.IsPlaying() == true) {
					this.HpFrameTween.Pause();
					HPFrame.DOColor(Color.white, 0f);
				}
			} 
		}

		//====================================================
		// Show status
		//====================================================
		public void UpdateAP(int inValue, int inTotal)
		{
			// E.g. 60/100 tweens the AP bar to 0.6 over FadeDuration.
			float amount = (float)inValue / (float)inTotal;
			this.AngryPoint.DOFillAmount(amount, this.FadeDuration).SetAutoKill();
		}

		public void SetPropertyImage(E_Property eType)
		{
			// The enum value is used directly as the icon index.
			this.AttributeIcon.SetEnum((int)eType);
		}

		private void SetLoveImage(ECharMood inRank)
		{
			this.EmojiIcon.SetEnum((int)inRank);
		}

		//================================================
		//  Check move to get transform
		//================================================
		public Transform GetTransform()
		{
			return this.MyTransform;
		}

		private void UpdatePosition()
		{
			if (this.MyFighter == null) {
				return;
			}
			// Anchor is the skeleton position raised by BoundSizeY, so the HUD sits above the
			// fighter's head.
			Vector3 inPos = MyFighter.GetSkeletonTransform().position;
			inPos.y += MyFighter.BoundSizeY;
			// Projects through the main camera to the screen, then back through the UI camera, so
			// the HUD lines up although the UI is rendered by a different camera. It needs
			// UIInfoCamera and RootCanvas from Start.
			Vector3 screenPos = Camera.main.WorldToScreenPoint(inPos);
			Vector3 worldPos = this.UIInfoCamera.ScreenToWorldPoint(screenPos);
			this.MyTransform.position = new Vector3(worldPos.x, worldPos.y + HighOffset, 
													this.RootCanvas.transform.position.z);
		}
		//================================================
		//  Show/Hide
		//================================================
		private void ShowPlayerHpBar(float inFade, float inDelay)
		{
			// Completes pending fades before new ones start; the player and enemy variants share
			// these tween fields.
			if (this.HpBackFadeTween != null) {
				this.HpBackFadeTween.Complete();
			}
			if (this.HpFrontFadeTween != null) {
				this.HpFrontFadeTween.Complete();
			}
			// The delay lets callers stagger the fade.
			this.HpBackFadeTween = this.HPPlayerBack.DOFade(inFade, this.FadeDuration).SetDelay(inDelay).SetAutoKill();
			this.HpFrontFadeTween = this.HPPlayerFront.DOFade(inFade, this.FadeDuration).SetDelay(inDelay).SetAutoKill();
		}

		private void ShowEnemyHpBar(float inFade, float inDelay)
		{
			if (this.HpBackFadeTween != null) {
				this.HpBackFadeTween.Complete();
			}
			if (this.HpFrontFadeTween != null) {
				this.HpFrontFadeTween.Complete();
			}
			this.HpBackFadeTween = this.HPEnemyBack.DOFade(inFade, this.FadeDuration).SetDelay(inDelay).SetAutoKill();
			this.HpFrontFadeTween = this.HPEnemyFront.DOFade(inFade, this.FadeDuration).SetDelay(inDelay).SetAutoKill();
		}

		private void ShowApBar(float inFade, float inDelay)
		{
			if (this.AngryPointFadeTween != null) {
				this.AngryPointFadeTween.Complete();
			}
			// Fades the AP bar the same way as the HP bars.
			this.AngryPointFadeTween = this.AngryPoint.DOFade(inFade, this.FadeDuration).SetDelay(inDelay).SetAutoKill();
		}

		private void ShowFriend(float inFade, float inDelay)
		{
			if (this.FriendFadeTween != null) {
				this.FriendFadeTween.Complete();
			}
			// ShowUI calls this only while FriendImage is enabled, which Init sets from IsFriend.
			this.FriendFadeTween = this.FriendImage.DOFade(inFade, this.FadeDuration).SetDelay(inDelay).SetAutoKill();
		}

		private void ShowHpFrame(float inFade, float inDelay)
		{
			if (this.HpFrameFadeTween != null) {
				this.HpFrameFadeTween.Complete();
			}
			// The frame fades separately from the blink, which tweens its colour.
			this.HpFrameFadeTween = this.HPFrame.DOFade(inFade, this.FadeDuration).SetDelay(inDelay).SetAutoKill();
		}

		//==============================================
		private void ShowAttribute(float inFade, float inDelay)
		{
			if (this.AttributeTween != null) {
				this.AttributeTween.Complete();
			}
			// The attribute icon fades with both bar styles.
			this.AttributeTween = this.Attribute.DOFade(inFade, this.FadeDuration).SetDelay(inDelay).SetAutoKill();
		}

		public void SetVisable(bool bShow)
		{
			// Switches the whole root object on or off, apart from the alpha fades.
			UIHelper.SetActive(this.RootHUD, bShow);
		}

		public void ShowApEffect(bool bShow)
		{
			// Showing works only at full AP and appears 0.5s later; hiding cancels a pending show.
			// A show request below full AP does nothing.
			if (bShow && this.MyFighter.CheckIsFullAp()) {
				// Invoke looks the method up by its name string, so renaming LateShowAP needs the
				// string changed too.
				this.Invoke ("LateShowAP", 0.5f);
			} else if (!bShow) {
				this.CancelInvoke ("LateShowAP");
				this.AngryParticleObj.SetActive(bShow);
			}
		}

		private void LateShowAP()
		{
			this.AngryParticleObj.SetActive(true);
		}

		//=====================================================
		// For like/love emoji
		//=====================================================
		public void ShowLoveEmoji(bool bShow)
		{
			// Plays LoveTween forward or back; when showing, CloseLoveEmoji calls back here with
			// false after LoveEmojiDuration.
			this.LoveTween.Play(bShow);
			if (bShow) {
				this.SetEmojiText();
				this.Invoke("CloseLoveEmoji", this.LoveEmojiDuration);
			}
		}

		/// <summary>
		/// Show custom talk for particular skill
		/// </summary>
		public void ShowTalk(string inMessage, float inDuration)
		{
			// Uses the love bubble for custom text and closes it through the same CloseLoveEmoji
			// after inDuration seconds.
			this.LoveTween.Play(true);
			this.Invoke("CloseLoveEmoji", inDuration);
			UIHelper.SetText(this.EmojiText, inMessage);
		}

		private void CloseLoveEmoji()
		{
			this.ShowLoveEmoji(false);
		}

		private void SetEmojiText()
		{
			string inString = string.Empty;
			// The text is picked at random from the fighter's BaseInfo bad-mood lines.
			inString = this.MyFighter.BaseInfo.GetRandomBadMoodTalk();
			UIHelper.SetText(this.EmojiText, inString);
		}

		//====================================================
		// Status
		//====================================================
		public void AddStatus(E_SkillKind_Target eType, bool bGood, int Count)
		{
			// A status with no icon in its set is dropped and never enters the list.
			bool bIconExist = CheckIconExist(eType, bGood);
			if (bIconExist == false) {
				return; 
			}

			// The same type and polarity only refreshes the count; a buff and a debuff of one type
			// are separate entries.
			BuffInfo statusInfo = this.StatusList.Find(x => (x.eType == eType && x.IsGood == bGood));
			if (statusInfo != null) {
				statusInfo.AvaliableCount = Count;
			} else {
				statusInfo = new BuffInfo();
				statusInfo.AvaliableCount = Count;
				statusInfo.eType = eType;
				statusInfo.IsGood = bGood;
				this.StatusList.Add(statusInfo);
			}

			// The second status starts the rotation: image and text fade to 0 over
			// StatusFrequence, and StatusComplete then moves to the next entry. Later adds while
			// the chain runs are only appended.
			if (this.StatusList.Count >= 2 && this.StatusImageTween == null) {
				this.StatusImageTween = this.NowTalkImage.DOFade(0f, this.StatusFrequence).SetLoops(1, LoopType.Yoyo).SetEase(this.StatusEase)
					.OnComplete(this.StatusComplete);
				this.StatusTextTween = this.NowText.DOFade(0f, this.StatusFrequence).SetLoops(1, LoopType.Yoyo).SetEase(this.StatusEase);

				this.PlayBuffEffect(statusInfo.eType);
			} else if (this.StatusList.Count == 1) {
				this.NowTalkBubble.DOFade(1f, 0.2f);
				this.NowTalkImage.DOFade(1f, this.StatusFrequence);
				this.SetBuffIcon(statusInfo.eType, statusInfo.IsGood);
				this.NowTextColor.SetEnum(statusInfo.IsGood == true ? 1 : 0);
				this.NowText.DOFade(1f, this.StatusFrequence);
				if (Count > 99) {
					this.NowText.text = string.Empty;
				} else {
					this.NowText.text = statusInfo.AvaliableCount.ToString();
				}
				// Without auto-kill, the lone status's effect stays until RecycleEffect removes
				// it.
				this.PlayBuffEffect(statusInfo.eType, false);
			}
			if (this.StatusList.Count > 0) {
				this.NowTween.Play(true);
			}
		}
			
		public void RemoveStatus(E_SkillKind_Target eType, bool bGood)
		{
			// StatusIdx is left as it is; StatusComplete wraps it on the next step. Once the list
			// is empty, the bubble and effect are hidden.
			BuffInfo statusInfo = this.StatusList.Find(x => (x.eType == eType && x.IsGood == bGood));
			if (statusInfo != null) {
				this.StatusList.Remove(statusInfo);
			}
			if (this.StatusList.Count == 0) {
				this.NowTween.Play(false);
				this.RecycleEffect();
			}
		}

		/// <summary>
		/// Tween callback that moves to the next status, e.g. with 3 entries index 2 wraps to 0.
		/// With several entries, each step is a two-loop yoyo fade on the image and text that calls
		/// this again when done. The chain ends when the list empties or one entry is left.
		/// </summary>
		public void StatusComplete()
		{
			if (this.StatusList.Count == 0) {
				this.NowText.text = string.Empty;
				this.NowTalkImage.sprite = null;
				this.StatusImageTween = null;
				return;
			} else {
				this.StatusIdx++;
				if (this.StatusIdx >= this.StatusList.Count) {
					this.StatusIdx = 0;
				}
				BuffInfo statusInfo = this.StatusList[this.StatusIdx];
				bool bIconExist = this.CheckIconExist(statusInfo.eType, statusInfo.IsGood);
				if (bIconExist == true) {
					this.SetBuffIcon(statusInfo.eType, statusInfo.IsGood);
					if (StatusList.Count > 1) {
						this.StatusImageTween = this.NowTalkImage.DOFade(1f, this.StatusFrequence).SetLoops(2, LoopType.Yoyo).SetEase(this.StatusEase)
							.OnComplete(this.StatusComplete);
						this.PlayBuffEffect(statusInfo.eType);
					} else {
						// One entry left: fade it in and keep it, and set StatusImageTween to null
						// so a later AddStatus can restart the rotation.
						this.NowTalkImage.DOFade(1f, this.StatusFrequence).SetEase(this.StatusEase);
						this.StatusImageTween = null;
						this.PlayBuffEffect(statusInfo.eType, false);
					}

					if (statusInfo.AvaliableCount > 99) {
						this.NowText.text = string.Empty;
					} else {
						this.NowText.text = statusInfo.AvaliableCount.ToString();
					}
					this.NowTextColor.SetEnum(statusInfo.IsGood == true ? 1 : 0);
					if (StatusList.Count > 1) {
						this.StatusTextTween = this.NowText.DOFade(1f, this.StatusFrequence).SetLoops(2, LoopType.Yoyo).SetEase(this.StatusEase).SetAutoKill();
					} else {
						this.NowText.DOFade(1f, this.StatusFrequence).SetEase(this.StatusEase);
					}
				}
			}
		}

		/// <summary>
		/// Kills the rotation tweens, sets colour enum 2, blanks the text and image, hides the
		/// bubble and recycles the effect. StatusList is left untouched; ClearStatus empties it.
		/// </summary>
		public void StopStatusUpdate()
		{
			if (this.StatusTextTween != null) {
				this.StatusTextTween.Kill();
			}
			this.StatusTextTween = null;
			this.NowTextColor.SetEnum(2);
			this.NowText.text = string.Empty;
			if (this.StatusImageTween != null) {
				this.StatusImageTween.Kill();
			}
			this.StatusImageTween = null;
			this.NowTalkImage.color = FighterHUD.whiteZeroAlphaColor;
			this.NowTalkImage.sprite = null;
			this.NowTween.Play(false);
			this.NowTalkBubble.DOFade(0f, 0.2f);

			this.RecycleEffect();
		}

		public void ClearStatus()
		{
			this.StatusList.Clear();
		}

		/// <summary>
		/// Buffs and debuffs are looked up in separate icon sets by the enum value.
		/// </summary>
		public bool CheckIconExist(E_SkillKind_Target eType, bool bGood)
		{
			if (bGood == true) {
				return this.BuffIcon.IsIconExist((int)eType);
			} else {
                return this.DebuffIcon.IsIconExist((int)eType);
			}
		}

		private void SetBuffIcon(E_SkillKind_Target eType, bool bGood)
		{
			if (bGood == true) {
				// Picks the icon from the buff set or the debuff set, matching CheckIconExist.
				this.BuffIcon.SetImage((int)eType);
			} else {
                this.DebuffIcon.SetImage((int)eType);
			}
		}

		//=================================================
		// Play buff vfx
		//=================================================
		private void PlayBuffEffect(E_SkillKind_Target inType, bool bAutoKill = true)
		{
			// The old effect is always recycled first, so each HUD holds at most one status
			// effect. A new one plays only for an idle, living fighter whose status type has loop
			// settings.
			this.RecycleEffect();
			if (this.MyFighter != null &&
				this.MyFighter.IsAttacking == false &&
				this.MyFighter.IsDead == false &&
				this.MyFighter.IsRunning == false &&
				ManagerData.GameData.IsLoopSkillSettingExist(inType)) {
				SkillSettingData settingInfo = ManagerData.GameData.GetSkillSettingData(inType);
				// The effect lasts 2×StatusFrequence, one fade-out/fade-in cycle, and is handed to
				// the fighter through SetVfxHangUp.
				this.tempVfx = BattleHelper.PlayLoopEffectOnFighter(this.MyFighter, settingInfo.PrefabLoop, settingInfo.eSpawnPos, StatusFrequence * 2f, true, bAutoKill);
				this.MyFighter.SetVfxHangUp(this.tempVfx);
			}
		}

		private void RecycleEffect()
		{
			if (this.tempVfx != null) {
				// Returned to the object pool rather than destroyed.
				ObjectPoolManager.DestroyPooled(this.tempVfx);
				this.tempVfx = null;
			}
		}

		//====================================================
		// Position
		//====================================================
		public void SetParent(Transform inTran)
		{
			if (inTran == null) {
				return;
			}
			// Puts the given transform under this HUD; a null argument is ignored.
			inTran.SetParent(this.MyTransform);
		}

		//==================================================
		// Touch
		//==================================================
		public void OnFighterClick()
		{
			if (this.MyFighter == null) {
				return;
			}
			// Tapping a player fighter launches its active skill; tapping any other fighter
			// toggles it as the target.
			if (this.IsPlayer) {
				this.MyFighter.LaunchActiveSkill();
			} else {
				this.PickSignTarget();
			}	
		}

		public void PickSignTarget()
		{
			// Tapping the current target again removes the selection.
			if (this.MyFighter == FighterHUD.SelectFighter) {
				FighterHUD.ClearSignTarget();
				return;
			} else if (this.MyFighter.IsDead) {
				return;
			} else if (this.MyFighter.IsBuffExist(E_SkillKind_Target.Invisible)) {
				BattleHelper.PlayEffectOnFighter(this.MyFighter, "VFX_Forbid", eEffectSpawnPos.Body, true, true);
                return;
			}
			// Hides the old marker and highlight before the new target and its marker are recorded
			// and shown.
			FighterHUD.ClearSignTarget();
			FighterHUD.SelectFighter = this.MyFighter;
			FighterHUD.SignInput = this.TargetSign;
			FighterHUD.ShowSignSymbol(true);
			this.SignFade();
		}

		public void SignFade()
		{
			if (FighterHUD.SignInput != null) {
				// Shows the marker held in the shared SignInput.
				FighterHUD.SignInput.Show(true);
			}
		}

		//============================================
		// Parameter
		//============================================
		public void SetInteractive(bool bActive)
		{
			// The tap button is active only for a fighter that exists and is alive.
			this.ColliderButton.SetActive(bActive && this.MyFighter != null && this.MyFighter.IsDead == false);
		}

		public void SetSignSymbolActive(bool bActive)
		{
			if (this.TargetSign != null) {
				this.TargetSign.SetActive(bActive);
			}
		}

		public void UpdateColliderSize()
		{
			if (this.MyFighter == null)  {
				return;
			}
			if (this.ColliderTran != null) {
				// Height is halved: BoundSizeX 1.5 and BoundSizeY 2 give a 165×110 collider.
				this.ColliderTran.SetSize(new Vector2(MyFighter.BoundSizeX * ScaleOffset, 
					MyFighter.BoundSizeY * ScaleOffset / 2f));
			}
			if (this.TargetSign != null) {
				// The marker's scale follows the fighter's height through
				// BattleHelper.CalculateVfxScale.
				this.TargetSign.SetTweenScale(BattleHelper.CalculateVfxScale(MyFighter.BoundSizeY));
			}

		}

		//============================================
		// Static func
		//============================================
		public static FighterCommander GetSelectFighter()
		{
			return FighterHUD.SelectFighter;
		}

		public static void ShowSignSymbol(bool bShow)
		{
			if (FighterHUD.SignInput != null) {
				// Toggles the shared marker and the selected fighter's highlight; either one may
				// be null.
				FighterHUD.SignInput.SetActive(bShow);
			}
			if (FighterHUD.SelectFighter != null) {
				FighterHUD.SelectFighter.SetHighlightEffect(bShow);
			}
		}

		public static void ClearSignTarget()
		{
			FighterHUD.ShowSignSymbol(false);
			// Both shared fields go to null after hiding, so no instance points at the old target.
			FighterHUD.SelectFighter = null;
			FighterHUD.SignInput = null;
		}

		public static void ClearSignTarget(FighterCommander inFighter)
		{
			// Clears only when the given fighter is the current target, leaving any other
			// selection in place.
			if (FighterHUD.SelectFighter == inFighter) {
				FighterHUD.ClearSignTarget();
			}
		}
	}
}
