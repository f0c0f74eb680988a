/*
 * Runs a timed tapping mini game in which each tap registers a hit on a gift object, while a
 * loaded Spine character plays attack animations and hit effects. SetParam reads the character id.
 * GameInit resets state, loads the character and shows the time bar, and GameStart enables the tap
 * button and starts the timer. The game ends when the hit count reaches the last threshold in the
 * gift's parameter list or when the timer runs out. ProcessResult then maps the hit count onto a
 * result and lottery index, and the base end callback fires one second later so the win or weak
 * animation can play first.
 */
using UnityEngine;
using System.Collections;
using UGui;
using DG.Tweening;
using Obrivel;
using ZalviMex;
using UnityEngine.UI;

public class LittleGameGiftAttack : LittleGameBase
{
    public const string PetModuleData = "11001 SData";
    public const string PetModuleName = "11001";

    public Button ButtonTap;
    public GameObject DestroyVfx;
    public GameObject HitVfx;
    public Vector2 VfxRandomOffset;
    public GameObject Audio;

    public GiftAttack Gift;
    public SourceLoader CharacterLoader;
    public MeshRenderer CharacterRenderer;
    public SkeletonAnimation CharacterSkeletion;
    public GameObject CharacterRoot;

    public int LotteryId { get; protected set; }
    /// <summary>
    /// ClickCount reads the gift component's hit count; this class keeps no counter of its own.
    /// </summary>
    public int ClickCount { get { return Gift.HitCount; } }
    public int CharacterId { get; protected set; }
    public bool IsGameEnd { get; protected set; }
    public bool IsRewardFinshed { get; protected set; }

    public bool IsCompletelyDestroyed { get; protected set; }
    /// <summary>
    /// The hit count that completely destroys the gift is the threshold of the last entry in the
    /// gift's parameter list, so that list must not be empty.
    /// </summary>
    public int DestroyCount { get { return Gift.Params[Gift.Params.Count - 1].HitCount; } }

    protected override void SetParam(JSONObject inParam)
    {
        base.SetParam(inParam);
        // Adds the character id on top of the Values list that the base parses.
        CharacterId = inParam.GetIntValue("CharacterId");
    }

    public void LoadCharacter(Canvas inPanelCanvas, int inCharacterId)
    {
        unitCharacter character = ManagerSave.Player.FindCharacter(inCharacterId);
        // 若還沒取得角色,則直接讀取角色
        if (character == null)
        {
            // A character the player does not own is built from its id alone, so its art can still
            // be resolved below.
            character = new unitCharacter();
            character.SetData(inCharacterId);
        }

        ArtSources artSource = unitCharacterHelper.CosplayArtSource(character);
        CharacterLoader.SetLoader(SourceLoader.E_SourceType.SpineData, artSource.Module.SpineName, artSource.Module.SkinName);
        //角色方向與大小設定
        Vector3 newTranEA = CharacterLoader.transform.localEulerAngles;
        // Facing comes from rotation only: 0 degrees when the battle mold data contains "(R)", 180
        // otherwise. The x scale is then forced positive so a negative scale cannot undo or double
        // that flip.
        newTranEA.y = character.Info.BattleMold.sData.Contains("(R)") ? 0f : 180.0f;
        CharacterLoader.transform.localEulerAngles = newTranEA;
        Vector3 newTranS = CharacterLoader.transform.localScale;
        newTranS.x = Mathf.Abs(newTranS.x);
        CharacterLoader.transform.localScale = newTranS;

        CharacterRenderer.sortingLayerID = inPanelCanvas.sortingLayerID;
        // One above the panel canvas order on the same sorting layer, so the Spine mesh draws over
        // the panel's UI.
        CharacterRenderer.sortingOrder = inPanelCanvas.sortingOrder + 1;

        if (CharacterSkeletion != null)
        {
            CharacterSkeletion.PlayAnim(ManagerInfo.Animation(E_Anim.Idle), 1f, true);
        }
    }

    public override void GameInit(LittleGamePanel inPanel)
    {
        base.GameInit(inPanel);
        IsGameEnd = false;
        IsCompletelyDestroyed = false;
        Gift.Reset();
        LoadCharacter(inPanel.PanelCanvas, CharacterId);

        // LotteryId stays 0 until ProcessResult sets it at the end; GetValue returns it.
        LotteryId = 0;
        IsRewardFinshed = false;
        // The tap button stays disabled until GameStart, so taps during the intro are ignored.
        UIHelper.SetInteractable(ButtonTap, false);

        RootPanel.TapScalePlay(true, Vector3.one, 1.0f);
        RootPanel.TapFadePlay(true);
        RootPanel.SetTapImage(eLittleGameResult.Good, true);
        RootPanel.ShowTimeBar(true, eLittleHintType.FastClick);
        Singleton<AudioSingleton>.Instance.PlayPool(Audio, 0.0f, 1.0f);
    }

    public override int GetValue()
    {
        return LotteryId;
    }

    public override void GameStart()
    {
        UIHelper.SetInteractable(ButtonTap, true);
        RootPanel.TapScalePlay(true, Vector3.one, 1.0f);
        RootPanel.TapFadePlay(true);
        // When the bar runs out, OnTimeOut ends the game unless a tap already did.
        RootPanel.PlayTimeBar(Duration, OnTimeOut);
    }

    public override bool AutoReturn
    {
        get
        {
            return IsRewardFinshed;
        }
    }

    public override void DoManualReturn()
    {
        // Second phase: marking the reward finished flips AutoReturn to true, and the score image
        // that ShowScore enlarged is faded out.
        IsRewardFinshed = true;
        FadeScore();
    }

    protected void OnTimeOut()
    {
        // A tap that destroyed the gift has already ended the game, so this guard keeps a later
        // timeout from running GameEnd, the result and the delayed callback a second time.
        if (IsGameEnd)
        {
            return;
        }
        GameEnd();
    }

    protected override void GameEnd()
    {
        // Set first so OnTimeOut sees the game as over.
        IsGameEnd = true;
        UIHelper.SetInteractable(ButtonTap, false);
        ProcessResult();

        if (RootPanel != null)
        {
            RootPanel.StopTimeBar();
            RootPanel.ShowTimeBar(false, eLittleHintType.None);
        
            RootPanel.EndTap();
            RootPanel.SetTapImage(MyResult, false);
            ShowScore();
        }

        // Only a Perfect result plays the looping win animation; every other result plays the weak
        // one.
        string animationRecipe = MyResult == eLittleGameResult.Perfect ? E_Anim.Win.ToString() : E_Anim.Weak.ToString();
        if (CharacterSkeletion != null)
        {
            CharacterSkeletion.PlayAnim(animationRecipe, 1.0f, true);
        }

        // base.GameEnd, which fires the end callback, is deferred one second so the final
        // animation and score scaling can play before the caller reacts.
        StartCoroutine(DelayGameEnd(1.0f));
    }

    private IEnumerator DelayGameEnd(float inSec)
    {
        yield return new WaitForSeconds(inSec);
        base.GameEnd();
    }

    protected void ShowScore()
    {
        // Completing any running ghost tweens before starting a new one keeps two tweens from
        // driving the same scale or alpha at once.
        if (RootPanel.GhostScaleTween != null)
        {
            RootPanel.GhostScaleTween.Complete();
        }

        if (RootPanel.GhostFadeTweenl != null)
        {
            RootPanel.GhostFadeTweenl.Complete();
        }

        RootPanel.TapGhostImage.color = Color.white;
        RootPanel.TapGhostImage.rectTransform.localScale = Vector3.one;

        // Stored on the panel so a later ShowScore can find and complete it.
        RootPanel.GhostScaleTween = RootPanel.TapGhostImage.rectTransform.DOScale(3f, 1f).SetEase(Ease.OutQuad);
    }

    protected void FadeScore()
    {
        RootPanel.GhostFadeTweenl = RootPanel.TapGhostImage.DOFade(0f, 1f).SetEase(Ease.OutQuart);
    }

    public override void ClosePanel()
    {

    }

    private void ProcessResult()
    {
        // Picks the first entry whose HitCount is at least the click count. Example: thresholds 5,
        // 10 and 20 with 7 clicks skip index 0 and stop at index 1, giving that entry's result and
        // LotteryId 1. If the click count exceeds every threshold, the result is Perfect and
        // LotteryId is 5.
        for (int i = 0; i < Gift.Params.Count; ++i)
        {
            GiftAttack.GiftParam param = Gift.Params[i];
            if (ClickCount > param.HitCount)
            {
                continue;
            }
            MyResult = param.Result;
            LotteryId = i;
            return;
        }
        MyResult = eLittleGameResult.Perfect;
        LotteryId = 5;
    }

    public void OnButtonTapClicked()
    {
        Gift.OnHit();
        RefreshText();
        // Destruction happens once: the flag stops a later tap from replaying the destroy effect
        // or calling GameEnd again.
        if (!IsCompletelyDestroyed && ClickCount >= DestroyCount)
        {
            IsCompletelyDestroyed = true;
            PlayVfx(DestroyVfx, Gift.transform, Vector3.zero, 3);
            GameEnd();
        }
        else
        {
            // Random.Range with int bounds excludes the upper bound, so this yields 0 or 1 and
            // each attack animation is picked half the time.
            E_Anim animation = UnityEngine.Random.Range(0, 2) > 0 ? E_Anim.Attack : E_Anim.AttackB;
            if (CharacterSkeletion != null)
            {
                // CharacterToIdle is the completion callback that returns the character to its
                // looping idle animation.
                CharacterSkeletion.PlayAnim(ManagerInfo.Animation(animation), 3f, CharacterToIdle, false);
            }
            // Spreads hit effects uniformly within plus or minus VfxRandomOffset on x and y.
            Vector3 offset = new Vector3(UnityEngine.Random.Range(-VfxRandomOffset.x, VfxRandomOffset.x), UnityEngine.Random.Range(-VfxRandomOffset.y, VfxRandomOffset.y), 0f);
            PlayVfx(HitVfx, Gift.transform, offset, 3);
        }
    }

    private void CharacterToIdle()
    {
        if (CharacterSkeletion != null)
        {
            CharacterSkeletion.PlayAnim(ManagerInfo.Animation(E_Anim.Idle), 2, true);
        }
    }

    public void RefreshText()
    {
        // Uses the same first-threshold-at-or-above rule as ProcessResult to show the player's
        // current tier. A matching entry whose result is not Good, Great or Perfect changes
        // nothing, and once the click count passes every threshold the display is left as it was.
        foreach (GiftAttack.GiftParam param in Gift.Params)
        {
            if (ClickCount > param.HitCount)
            {
                continue;
            }
            switch (param.Result)
            {
                case eLittleGameResult.Good:
                    RootPanel.SetTapImage(eLittleGameResult.Good, false);
                    RootPanel.SetGameHintMessage(eLittleHintType.GoodClick);
                    break;
                case eLittleGameResult.Great:
                    RootPanel.SetTapImage(eLittleGameResult.Great, false);
                    RootPanel.SetGameHintMessage(eLittleHintType.GreatClick);
                    break;
                case eLittleGameResult.Perfect:
                    RootPanel.SetTapImage(eLittleGameResult.Perfect, false);
                    RootPanel.SetGameHintMessage(eLittleHintType.PerfectClick);
                    break;
            }
            break;
        }
    }


    public GameObject PlayVfx(GameObject inPrefab, Transform inParent, Vector3 inPos, int inSortOrderOffset)
    {
        if (inPrefab == null)
        {
            return null;
        }

        GameObject vfx = Singleton<VisualEffectSingleton>.Instance.Play(inPrefab, inPos, Vector3.zero, true, 0f);
        if (vfx == null)
        {
            return null;
        }
        // Without a panel, the effect is sorted against the global canvas and its last sort order
        // instead.
        Canvas panelCanvas = RootPanel == null ? CanvasControl.Instance.Canvas : RootPanel.PanelCanvas;
        int sortOrder = RootPanel == null ? CanvasControl.Instance.LastSortOrder : RootPanel.PanelCanvas.sortingOrder;
        // Particle renderers are moved to this object's layer and to the canvas sorting layer,
        // inSortOrderOffset above the canvas order, so the effects draw over the panel.
        CanvasControl.ParticleRendererResort(vfx, gameObject.layer, panelCanvas.sortingLayerName, sortOrder + inSortOrderOffset);
        // With worldPositionStays false, the effect keeps its local position, rotation and scale
        // under inParent.
        vfx.transform.SetParent(inParent, false);
        return vfx;
    }
}
