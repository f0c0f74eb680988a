/*
 * Builds the character side of the album. AlbumCharacterPage switches between combo, pet and enemy
 * tabs, refreshing only the visible one, and starts a looping spin on a decorative transform. The
 * pet and enemy tabs fill grids of AlbumComboIcon from table ID lists, count unlocked entries for
 * a progress text and send the focused ID to AlbumCharDetail. The combo tab is AlbumComboList,
 * whose AlbumComboUnit rows hold the member icons of one team and report whether its reward is
 * ready to claim.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using DG.Tweening;
using Spine.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UGui
{
    /// <summary>
    /// Detail view for one character. ID caches the character shown, so calling Refresh again with
    /// the same ID does nothing. mIsPet picks the unlock rule and the animation cycle used on
    /// clicks.
    /// </summary>
    public class AlbumCharDetail : MonoBehaviour
    {
        public int ID;
        public UnityEngine.UI.Text TitleText;
        public UnityEngine.UI.Text DescText;
        public EnumIcon SexEnum;
        public UnityEngine.UI.Image PictureImage;
        public SkeletonAnimation SkeleAnim;
        public UnityEngine.UI.Button InteractiveButton;

        /// <summary>
        /// Set only at the end of a full Refresh; an early return keeps the previous value.
        /// </summary>
        private bool mIsPet = true;

        public static readonly string sStrTitleFormat = "{0} - {1}";
        /// <summary>
        /// Click animations cycle through these. For enemies, the cycle stays on the first two
        /// slots, which match sEnemyAnimList.
        /// </summary>
        public static readonly E_Anim[] sPetAnimList = new E_Anim[]
        {
            E_Anim.Atk, E_Anim.Atk2, E_Anim.Win, E_Anim.Buff
        };
        public static readonly E_Anim[] sEnemyAnimList = new E_Anim[]
        {
            E_Anim.Atk, E_Anim.Atk2
        };
        /// <summary>
        /// This is static, so the position in the cycle is shared by every AlbumCharDetail and
        /// carries over between characters.
        /// </summary>
        public static int loopIdx = 0;

        public void Refresh(int inID, bool bPet = true)
        {
            // An ID of zero clears the fields first, then continues down the same path as any
            // other changed ID.
            if (inID == 0)
            {
                Reset();
            }

            // The same ID returns at once, so neither the view nor mIsPet changes. Passing the
            // same ID with a different bPet keeps the old mode.
            if (ID == inID)
            {
                return;
            }

            ID = inID;
            Reset();

            baseCharacter data = ManagerData.GameData.GetCharacter(inID);
            // A disabled character leaves the view blank, as Reset left it, and skips the mIsPet
            // update.
            if (!data.Enable) { return; }

            // Title
            UIHelper.SetText(TitleText, string.IsNullOrEmpty(data.Breed) ? data.Name : string.Format(sStrTitleFormat, data.Breed, data.Name));
            // Description
            UIHelper.SetText(DescText, data.Description);
            // Sex
            UIHelper.SetEnum(SexEnum, (int) data.SexType);
            // Face Image
            UIHelper.SetEnable(PictureImage, true);
            ManagerBundle.GameBundle.GetSpriteAsync(data.PictureID, E_BundleKind.Characters, PictureImage);
            // Skele
            bool bLight = bPet ? ManagerSave.Player.CheckCharacter(ID) : ZalviMex.AlbumHelper.IsEnemyUnlock(data.UnlockEventFlag);
            UIHelper.SetColor(PictureImage, bLight ? new Color(1f, 1f, 1f, 0.25f) : new Color(0, 0, 0, 0.25f));
            if (SkeleAnim != null && bLight)
            {
                // Set scale and direction
                Transform tran = SkeleAnim.transform;
                tran.localScale = Vector3.one * data.AlbumScaleSize;
                // When the BattleMold sData name contains R, the default facing is kept. Any other
                // name turns the skeleton 180 degrees around Y.
                tran.localEulerAngles = data.BattleMold.sData.Contains("R") ? Vector3.zero : new Vector3(0f, 180f, 0f);

                // Clear Skele
                if (SkeleAnim.skeletonDataAsset != null)
                {
                    SkeleAnim.Clear();
                }

                // Loaded from Resources by path. When nothing is found, the skeleton stays hidden
                // and the button stays non-interactable, as Reset set them.
                SkeletonDataAsset sda = Resources.Load<SkeletonDataAsset>(ManagerInfo.SDataPath + data.BattleMold.sData);
                if (sda != null)
                {
                    UIHelper.SetInteractable(InteractiveButton, true);
                    UIHelper.SetActive(SkeleAnim, true);
                    SkeleAnim.Init(sda, data.BattleMold.sName, ManagerInfo.Animation(E_Anim.Idle));
                }
            }

            mIsPet = bPet;
        }

        private void Reset()
        {
            // Init
            UIHelper.SetText(TitleText, string.Empty);
            UIHelper.SetText(DescText, string.Empty);
            UIHelper.SetEnum(SexEnum, 0);
            UIHelper.SetEnable(PictureImage, false);
            UIHelper.SetInteractable(InteractiveButton, false);
            UIHelper.SetActive(SkeleAnim, false);
        }

        public void OnCharClick()
        {
            // Only reacts while idle is playing, so clicks during an action are ignored until
            // OnComplete restores idle.
            if (SkeleAnim == null) { return; }

            if (!SkeleAnim.AnimationName.Equals(ManagerInfo.Animation(E_Anim.Idle))) { return; }

            // 輪流切換
            GetNextAnim();
            // Always indexes sPetAnimList. For enemies, GetNextAnim keeps loopIdx at 0 or 1, which
            // hold the same entries as sEnemyAnimList.
            SkeleAnim.PlayAnim(ManagerInfo.Animation(sPetAnimList[loopIdx]), 1f, OnComplete);
        }

        private void GetNextAnim()
        {
            // Steps loopIdx forward at most one full cycle and stops on the first animation the
            // skeleton has. Example, a pet at loopIdx 0 with no Atk2: the cycle steps to 1
            // (missing), then to 2 (Win exists), so Win plays. If none exists, loopIdx ends where
            // it started and that animation is still requested.
            for (int i = 0; i < (mIsPet ? sPetAnimList.Length : sEnemyAnimList.Length); i++)
            {
                loopIdx = (loopIdx + 1) % (mIsPet ? sPetAnimList.Length : sEnemyAnimList.Length);
                if (SkeleAnim.IsAnimationExist(ManagerInfo.Animation(sPetAnimList[loopIdx])))
                {
                    break;
                }
            }
        }

        private void OnComplete()
        {
            if (SkeleAnim != null)
            {
                SkeleAnim.PlayAnim(ManagerInfo.Animation(E_Anim.Idle), 1f, true);
            }
        }
    }

    /// <summary>
    /// Enemy tab: one icon per enemy table ID, lit by unlock flags, with a count of the unlocked
    /// ones.
    /// </summary>
    public class AlbumCharEnemyPage : MonoBehaviour
    {
        public GameObject Container;
        public AlbumComboIcon IconTemplate;
        public AlbumCharDetail CharDetail;
        public UnityEngine.UI.Text ProgressText;
        public ScrollRectRefreshEffect ScrollEffect;

        /// <summary>
        /// Filled from AlbumEnemyTableData on the first Refresh and reused after that; OnDestroy
        /// drops it.
        /// </summary>
        private List<int> mIdList;
        private List<AlbumComboIcon> IconList;
        private int nowCount;

        private void OnDestroy()
        {
            if (mIdList != null)
            {
                mIdList.Clear();
                mIdList = null;
            }
        }

        public void Refresh()
        {
            // 取得資料
            if (mIdList == null)
            {
                mIdList = AlbumEnemyTableData.GetIdList();
            }

            nowCount = 0;
            // 產生Icon物件
            IconList = Container.GetComponentsInChildren<AlbumComboIcon>(IconTemplate, mIdList.Count);
            // Indexes mIdList by the icon list's count, so it relies on that list being no longer
            // than mIdList.
            for (int i = 0; i < IconList.Count; i++)
            {
                if (IconList[i].Refresh(mIdList[i], false))
                {
                    nowCount += 1;
                }
            }

            // 預設focus
            SetDetail(ZalviMex.AlbumHelper.GetEnemyCharacter(IconList));

            // Collect progress
            int allCount = IconList.Count;
            // Shows the progress message while some entries remain locked, and the complete
            // message otherwise. Example: 12 of 40 unlocked formats progress with 12 and 40; 40 of
            // 40 formats complete with 40.
            UIHelper.SetText(ProgressText, nowCount < allCount ? string.Format(LocalizeManager.Instance.GetMessage("AlbumPanel_CollectProgress"), nowCount, allCount)
                                                               : string.Format(LocalizeManager.Instance.GetMessage("AlbumPanel_CollectComplete"), nowCount));

            if (ScrollEffect != null)
            {
                ScrollEffect.Refresh();
            }
        }

        public void OnIconClick(AlbumComboIcon inIcon)
        {
            UIAudioHelper.Play(eAudioType.Select);
            SetDetail(inIcon.CharID);
        }

        /// <summary>
        /// Used both for the default focus and for clicks. It refreshes the detail in enemy mode
        /// and highlights every icon whose CharID matches. It needs IconList from an earlier
        /// Refresh.
        /// </summary>
        private void SetDetail(int inID)
        {
            if (CharDetail != null)
            {
                CharDetail.Refresh(inID, false);
            }

            for (int i = 0; i < IconList.Count; ++i)
            {
                IconList[i].Focus(IconList[i].CharID == inID);
            }
        }
    }

    /// <summary>
    /// Pet tab: the same layout as the enemy tab, but icons are lit by ownership in the save and
    /// can show a new badge.
    /// </summary>
    public class AlbumCharPetPage : MonoBehaviour
    {
        public GameObject Container;
        public AlbumComboIcon IconTemplate;
        public AlbumCharDetail CharDetail;
        public UnityEngine.UI.Text ProgressText;
        public ScrollRectRefreshEffect ScrollEffect;

        private List<int> mIdList;
        private List<AlbumComboIcon> IconList;

        private void OnDestroy()
        {
            if (mIdList != null)
            {
                mIdList.Clear();
                mIdList = null;
            }
        }

        public void Refresh()
        {
            // 取得資料
            if (mIdList == null)
            {
                mIdList = AlbumPetTableData.GetIdList();
            }

            // 產生Icon物件
            IconList = Container.GetComponentsInChildren<AlbumComboIcon>(IconTemplate, mIdList.Count);
            for (int i = 0; i < IconList.Count; i++)
            {
                IconList[i].Refresh(mIdList[i], true);
            }

            // 預設focus
            SetDetail(ZalviMex.AlbumHelper.GetPetCharacter());

            // Collect progress
            int collectCount = ManagerSave.Player.Characters.Count;
            int allCount = IconList.Count;
            // The collected count is every character in the save, not the icons counted here.
            // Owning characters outside the pet table can raise it to or past allCount, which
            // shows the complete message.
            UIHelper.SetText(ProgressText, collectCount < allCount ? string.Format(LocalizeManager.Instance.GetMessage("AlbumPanel_CollectProgress"), collectCount, allCount)
                                                                   : string.Format(LocalizeManager.Instance.GetMessage("AlbumPanel_CollectComplete"), collectCount));

            if (ScrollEffect != null)
            {
                ScrollEffect.Refresh();
            }
        }

        public void OnIconClick(AlbumComboIcon inIcon)
        {
            UIAudioHelper.Play(eAudioType.Select);
            SetDetail(inIcon.CharID);
        }

        private void SetDetail(int inID)
        {
            if (CharDetail != null)
            {
                CharDetail.Refresh(inID);
            }

            for (int i = 0; i < IconList.Count; ++i)
            {
                IconList[i].Focus(IconList[i].CharID == inID);
            }
        }
    }

    /// <summary>
    /// Tab host for the three character tabs and the decorative puzzle spin. CurrentPage starts as
    /// Pet until the first Refresh sets it.
    /// </summary>
    public class AlbumCharacterPage : MonoBehaviour
    {
        public AlbumCharComboPage ComboPage;
        public AlbumCharPetPage PetPage;
        public AlbumCharEnemyPage EnemyPage;

        public EnumIcon ComboEnum, PetEnum, EnemyEnum;

        public float PuzzleTime;
        public Transform PuzzleTran;
        /// <summary>
        /// Only marks whether the spin chain has started. It is cleared only on destroy, so later
        /// Refresh calls never start a second chain.
        /// </summary>
        private DG.Tweening.Tweener PuzzleTween;

        protected eAlbumCharacterPage CurrentPage = eAlbumCharacterPage.Pet;

        private void OnDestroy()
        {
            PuzzleTween = null;
        }

        public void Refresh(eAlbumCharacterPage inType)
        {
            CurrentPage = inType;

            UIHelper.SetActive(ComboPage, CurrentPage == eAlbumCharacterPage.Combo);
            UIHelper.SetActive(PetPage, CurrentPage == eAlbumCharacterPage.Pet);
            UIHelper.SetActive(EnemyPage, CurrentPage == eAlbumCharacterPage.Enemy);

            UIHelper.SetEnum(ComboEnum, CurrentPage == eAlbumCharacterPage.Combo ? 1 : 0);
            UIHelper.SetEnum(PetEnum, CurrentPage == eAlbumCharacterPage.Pet ? 1 : 0);
            UIHelper.SetEnum(EnemyEnum, CurrentPage == eAlbumCharacterPage.Enemy ? 1 : 0);

            // Any value other than Pet or Enemy falls to default and refreshes the combo tab.
            switch (CurrentPage)
            {
                case eAlbumCharacterPage.Pet:
                    PetPage.Refresh();
                    break;
                case eAlbumCharacterPage.Enemy:
                    EnemyPage.Refresh();
                    break;
                default:
                    ComboPage.Refresh();
                    break;
            }

            // With no PuzzleTran, the tween stays null, so every Refresh tries again and does
            // nothing.
            if (PuzzleTween == null)
            {
                PlayPuzzle();
            }
        }

        public void OnComboClick()
        {
            // Clicking the tab already shown does nothing: no sound and no refresh. The other two
            // handlers work the same way.
            if (CurrentPage == eAlbumCharacterPage.Combo) { return; }

            UIAudioHelper.Play(eAudioType.Select);
            Refresh(eAlbumCharacterPage.Combo);
        }

        public void OnPetClick()
        {
            if (CurrentPage == eAlbumCharacterPage.Pet) { return; }

            UIAudioHelper.Play(eAudioType.Select);
            Refresh(eAlbumCharacterPage.Pet);
        }

        public void OnEnemyClick()
        {
            if (CurrentPage == eAlbumCharacterPage.Enemy) { return; }

            UIAudioHelper.Play(eAudioType.Select);
            Refresh(eAlbumCharacterPage.Enemy);
        }

        /// <summary>
        /// Each run waits 5 seconds, then turns PuzzleTran around Z, relative to its current angle,
        /// by a random 300 to 400 degrees with a random sign. The turn takes PuzzleTime and uses an
        /// InSine ease. OnComplete calls this method again, so the spin repeats. Example: sign -1
        /// and 350 give a -350 degree turn.
        /// </summary>
        private void PlayPuzzle()
        {
            if (PuzzleTran != null)
            {
                PuzzleTween = PuzzleTran.DOLocalRotate(new Vector3(0, 0, (UnityEngine.Random.Range(0, 2) > 0 ? 1f : -1f) * UnityEngine.Random.Range(300f, 400f)), PuzzleTime, DG.Tweening.RotateMode.FastBeyond360);
                PuzzleTween.SetEase(DG.Tweening.Ease.InSine).SetDelay(5f);
                PuzzleTween.SetRelative(true);
                PuzzleTween.OnComplete(PlayPuzzle);
                PuzzleTween.SetAutoKill(true);
            }
        }
    }

    /// <summary>
    /// Detail of one combo team: title, description, member icons and reward icons. The claim
    /// button shows only when AlbumHelper reports the team complete with a prize available.
    /// </summary>
    public class AlbumComboDetail : MonoBehaviour
    {
        public baseAlbumTeam IconData;
        public GameObject Container;
        public AlbumComboIcon IconTemplate;
        public UnityEngine.UI.Text TitleText;
        public UnityEngine.UI.Text DescText;
        public GameObject ButtonObject;
        public GameObject PrizeContainer;
        public GeneralIcon IconPrefab;
        public ScrollRectRefreshEffect ScrollEffect;

        public List<GeneralIcon> Icons { get; protected set; }
        private List<AlbumComboIcon> IconList;

        public void Refresh(baseAlbumTeam inData)
        {
            bool bActive = ZalviMex.AlbumHelper.IsCompleteAndMayGetPrize(inData);
            UIHelper.SetActive(ButtonObject, bActive);

            UIHelper.SetText(TitleText, inData.Title);
            UIHelper.SetText(DescText, inData.Description);
            IconData = inData;
            // bPet defaults to true in both icon overloads, so members are lit by ownership.
            IconList = Container.GetComponentsInChildren<AlbumComboIcon>(IconTemplate, IconData.TeamList.Count);
            for (int i = 0; i < IconList.Count; i++)
            {
                IconList[i].Refresh(IconData.TeamList[i]);
            }
            // Prize
            Icons = PrizeContainer.GetComponentsInChildren<GeneralIcon>(IconPrefab, inData.GiftList.Count);
            for (int i = 0; i < Icons.Count; i++)
            {
                baseGift bg = inData.GiftList[i];
                Icons[i].Refresh(new OwnerKindData(bg));
            }

            if (ScrollEffect != null)
            {
                ScrollEffect.Refresh();
            }
        }
    }

    /// <summary>
    /// One character cell, used by every grid here. bExist records whether the cell is unlocked,
    /// and both Refresh overloads return it.
    /// </summary>
    public class AlbumComboIcon : MonoBehaviour
    {
        public int CharID;
        public UnityEngine.UI.Image CharacterImage;
        public EnumIcon EnumJoin;
        public EnumIcon EnumBar;
        public EnumIcon EnumCard;
        public GameObject MaskObject;
        public GameObject BackObject;
        public UnityEngine.UI.Text NameText;
        public GameObject FocusObject;
        public UnityEngine.UI.Button IconButton;
        public UnityEngine.UI.Button TestButton;
        public GameObject NewObject;
        public bool bExist;

        public bool IsExist
        {
            get { return bExist; }
        }

        public bool Refresh(int inID, bool bPet = true)
        {
            return Refresh(ManagerData.GameData.GetCharacter(inID), bPet);
        }

        public bool Refresh(baseCharacter inData, bool bPet = true)
        {
            CharID = inData.ID;
            // Pets are unlocked when the save owns them; enemies are unlocked when their unlock
            // flag is set.
            bExist = bPet ? ManagerSave.Player.CheckCharacter(inData.ID) : ZalviMex.AlbumHelper.IsEnemyUnlock(inData.UnlockEventFlag);

            // Join type
            int joinType = (int) inData.JoinType;
            UIHelper.SetEnum(EnumJoin, joinType);
            UIHelper.SetEnum(EnumBar, joinType);
            UIHelper.SetEnum(EnumCard, joinType);
            UIHelper.SetActive(EnumJoin, true);
            // Unlocked cells show the card and mask, and locked cells show the back object. The
            // join enum stays visible either way.
            UIHelper.SetActive(EnumCard, bExist);
            UIHelper.SetActive(MaskObject, bExist);
            UIHelper.SetActive(BackObject, !bExist);
            UIHelper.SetActive(NewObject, bPet ? ManagerSave.Player.IsNewCharacter(CharID) : false);
            UIHelper.SetText(NameText, inData.Name);

            // The sprite is requested only for unlocked cells, so a locked cell keeps whatever
            // sprite CharacterImage already had.
            if (bExist)
            {
                ManagerBundle.GameBundle.GetSpriteAsync(inData.IconID, E_BundleKind.Icon_Characters, CharacterImage);
            }

            return bExist;
        }

        public void Focus(bool bActive)
        {
            UIHelper.SetActive(FocusObject, bActive);
        }
    }

    /// <summary>
    /// Combo tab list: one AlbumComboUnit per album team with a nonzero ID, plus a progress text.
    /// Teams with a claimable reward come first.
    /// </summary>
    public class AlbumComboList : MonoBehaviour
    {
        public GameObject Container;
        public AlbumComboUnit ComboUnit;
        public UnityEngine.UI.Text ProgressText;
        public ScrollRectRefreshEffect ScrollEffect;
        public UnityEngine.UI.ScrollRect MyScrollRect;

        private List<AlbumComboUnit> UnitList;

        public void Refresh()
        {
            // Get album list
            List<baseAlbumTeam> teamList = ManagerData.GameData.GetAlbumList();
            List<baseAlbumTeam> filteredTeamList = teamList.Where(x => x.ID != 0).ToList();
            // Create icon
            UnitList = Container.GetComponentsInChildren<AlbumComboUnit>(ComboUnit, filteredTeamList.Count);
            for (int i = 0; i < UnitList.Count; i++)
            {
                bool bExist = UnitList[i].Refresh(filteredTeamList[i]);
                // Refresh returns the unit's exclamation state. Moving each false unit to the end
                // in turn keeps claimable teams on top and the rest in their old order. Example:
                // with A no, B yes, C no, the order becomes B, C, A after A moves, then B, A, C
                // after C moves.
                if (!bExist)
                {
                    UnitList[i].transform.SetAsLastSibling();
                }
            }

            UpdateCollectProgress();
            PlayRefreshEffect();
        }

        /// <summary>
        /// Re-checks ownership and flags on the units already built, without reloading the album
        /// list, and reorders them the same way Refresh does.
        /// </summary>
        public void RefreshStatus()
        {
            if (UnitList == null) { return; }

            for (int i = 0; i < UnitList.Count; ++i)
            {
                bool bExist = UnitList[i].OnRefresh();
                if (!bExist)
                {
                    UnitList[i].transform.SetAsLastSibling();
                }
            }

            UIHelper.SetActive(Container, false);
            UIHelper.SetActive(Container, true);
            UpdateCollectProgress();
            PlayRefreshEffect();
        }

        /// <summary>
        /// Reads child 0 by sibling order, so after a Refresh it returns the first claimable team
        /// if there is one. With no units it returns default.
        /// </summary>
        public baseAlbumTeam GetFirstTeam()
        {
            if (UnitList == null || UnitList.Count == 0)
            {
                return default(baseAlbumTeam);
            }

            return Container.transform.GetChild(0).GetComponent<AlbumComboUnit>().IconData;
        }

        /// <summary>
        /// The same child 0 lookup, but with no empty check, so Container needs at least one child.
        /// </summary>
        public AlbumComboUnit GetFistUnit()
        {
            return Container.transform.GetChild(0).GetComponent<AlbumComboUnit>();
        }

        public void SetFocus(AlbumComboUnit inUnit)
        {
            if (UnitList == null) { return; }

            for (int i = 0; i < UnitList.Count; ++i)
            {
                UnitList[i].Focus(UnitList[i] == inUnit);
            }
        }

        private void UpdateCollectProgress()
        {
            List<baseAlbumTeam> teamList = ManagerData.GameData.GetAlbumList();
            List<baseAlbumTeam> filteredTeamList = teamList.Where(x => x.ID != 0).ToList();

            // Counts combo album flags in the save, which means claimed teams, not completed ones.
            int collectedCount = ManagerSave.Flags.GetAlbumFlagCount(eAlbumType.Combo);
            int allCount = filteredTeamList.Count;
            UIHelper.SetText(ProgressText, collectedCount < allCount ? string.Format(LocalizeManager.Instance.GetMessage("AlbumPanel_CollectProgress"), collectedCount, allCount)
                                                                     : string.Format(LocalizeManager.Instance.GetMessage("AlbumPanel_CollectComplete"), collectedCount));
        }

        private void PlayRefreshEffect()
        {
            if (ScrollEffect != null)
            {
                ScrollEffect.Refresh();
            }

            if (MyScrollRect != null)
            {
                MyScrollRect.verticalNormalizedPosition = 1f;  // 上下: 1:上 0:下
            }
        }
    }

    /// <summary>
    /// One combo team row: title, member icons, a progress bar, and finish or exclamation marks.
    /// </summary>
    public class AlbumComboUnit : MonoBehaviour
    {
        public baseAlbumTeam IconData;
        public GameObject Container;
        public AlbumComboIcon IconTemplate;
        public UnityEngine.UI.Text TitleText;
        public static string strProgressFormat = "{0}/{1}";
        public UnityEngine.UI.Text ProgressText;
        public UnityEngine.UI.Image ProgressImage;
        public UnityEngine.UI.Image ExclamationImage;
        public GameObject ProgressObject;
        public GameObject FinishObject;
        public GameObject RectFocus;

        private List<AlbumComboIcon> IconList;

        public bool Refresh(baseAlbumTeam inData)
        {
            // Create icon
            if (IconData.ID != inData.ID)
            {
                // Reached only when the team ID changes. A unit refreshed with the same team skips
                // rebuilding its title and icons and only recomputes progress.
                IconData = inData;
                UIHelper.SetText(TitleText, IconData.Title);
                IconList = Container.GetComponentsInChildren<AlbumComboIcon>(IconTemplate, IconData.TeamList.Count);
                for (int i = 0; i < IconList.Count; i++)
                {
                    IconList[i].Refresh(IconData.TeamList[i]);
                }
            }

            return OnRefresh();
        }

        public bool OnRefresh()
        {
            // Collect progress
            int cnt = 0;
            for (int i = 0; i < IconData.TeamList.Count; i++)
            {
                if (ManagerSave.Player.CheckCharacter(IconData.TeamList[i]))
                {
                    cnt += 1;
                }
            }
            // An empty team uses 1 as the total to avoid dividing by zero. It shows 0/1 and an
            // empty bar, with no exclamation because cnt stays 0.
            int total = IconData.TeamList.Count > 0 ? IconData.TeamList.Count : 1;

            // !
            bool bAbled = (cnt == total) && (cnt > 0);
            // Exclamation means every member is owned and the team's album flag is not set yet.
            // Once the flag is set, the finish object replaces the progress object. Example: 4 of
            // 4 owned with no flag returns true; 3 of 4 shows 3/4 with fill 0.75 and returns
            // false.
            bool bComplete = ManagerSave.Flags.HasAlbumFlag(eAlbumType.Combo, IconData.ID);

            bool bExlamation = bAbled && !bComplete;
            UIHelper.SetActive(ProgressObject, !bComplete);
            UIHelper.SetActive(FinishObject, bComplete);
            UIHelper.SetActive(ExclamationImage, bExlamation);

            // Collect progress
            UIHelper.SetText(ProgressText, string.Format(strProgressFormat, cnt, total));
            UIHelper.SetFillAmount(ProgressImage, (float)cnt / total);

            return bExlamation;
        }

        public void Focus(bool bActive)
        {
            UIHelper.SetActive(RectFocus, bActive);
        }
    }

    /// <summary>
    /// Item album page; its Refresh and OnDestroy have empty bodies.
    /// </summary>
    public class AlbumItemPage : MonoBehaviour
    {
        void OnDestroy()
        {
        }

        public void Refresh()
        {
        }
    }
}
