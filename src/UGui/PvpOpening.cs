/*
 * Plays the PVP opening for each member of the player's current PVP team in turn. A Spine
 * character runs in and plays its first skill, then freezes on its last attack event while a flash
 * and a shutter sound fire. A screenshot around its head is copied into that member's photo, which
 * then slides away. Play sets up scores, photos, music and sorting, then starts the chain.
 * DoAvatarPerform, ProcessAvatarPerform, ReceiveAttackEvent and ProcessTakePicture pass control
 * along for member mNowIdx until the team runs out, and the Animator then plays End. OnAnimatorEnd
 * reveals the skip button, and OnNextClicked hands control back through the callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using ZalviMex;
using DG.Tweening;

namespace UGui
{
    public class PvpOpening : MonoBehaviour
    {
        public Animator MyAnimator;
        public ParticleSystem VFX;

        public Canvas MyCanvas;

        public List<Image> PhotoList;

        [Header("Spine")]
        public SkeletonAnimation SpineAnim;

        [Header("UI")]
        public Button SkipButton;
        public GameObject RankObject;
        public RankPositionUI PositionUI;
        public CountNumberUI LastScoreUI;

        [Header("PhotoSetting")]
        public Color ColorKey;
        public Color ColorTarget;
        public Canvas FlashCanvas;
        public Image FlashImage;
        public RectMask2D FrontMask;
        public Transform PositionTran;
        public Transform StopTran;
        public Transform StartTran;
        public Transform ExitTran;

        [Header("Sound")]
        public GameObject ShutterSound;


        //----------------------------------------

        private System.Action Callback;

        /// <summary>
        /// Member ids copied in Play; an id of 0 hides that member's photo.
        /// </summary>
        private List<int> mTeams;
        /// <summary>
        /// Cursor into mTeams and PhotoList for the member being performed.
        /// </summary>
        private int mNowIdx;
        /// <summary>
        /// Attack events seen so far in the current skill animation, compared against mMaxAtkCount.
        /// </summary>
        private int mCurAtkCount;
        private int mMaxAtkCount;

        private unitCharacter tempCharacter = null;

        //----------------------------------------
        // Value

        public int PHOTO_SIZE_X = 300;
        public int PHOTO_SIZE_Y = 300;
        public int PHOTO_LIMIT_LOWER = 80;

        // 앞에 구간
        public int AndySpineId = 10001;
        // 다른캐릭터 구간
        public int DefaultSpineId = 11001;
        public E_Anim DefaultAnimation = E_Anim.Skill_06;
        public E_Anim NextAnimation = E_Anim.Skill_05;

        public float WaitRunAnimTime = 0.7f;
        public float WaitStopAnimTime = 0.4f;
        public float WaitFlashTime = 0.7f;
        public float WaitScreenShot = 0.3f;
        public float WaitExitTime = 0.3f;
        public float MovePhotoTime = 0.2f;

        public float MagicScale = 2.0f;

        //----------------------------------------
        //Method

        private void OnDestroy()
        {
            Callback = null;
            mTeams = null;

            tempCharacter = null;
        }

        public void Play(System.Action inCallback)
        {
            Callback = inCallback;

            // A new list is built, so later changes to the saved team do not affect this run.
            mTeams = new List<int>(ManagerSave.Player.PvpTeams.CurrentTeam.members);
            mNowIdx = 0;

            // Taken from the parent on each Play, replacing any inspector value; the flash canvas
            // and the Spine renderer sort relative to it.
            MyCanvas = GetComponentInParent<Canvas>();

            var info = ManagerSave.Player.PvpInfo;

            // 최근점수
            if (LastScoreUI != null)
                LastScoreUI.SetNumber(info.Score.bef_score);

            // 랭킹
            if (PositionUI != null)
                PositionUI.Refresh(info.Score.bef_rank);

            // Animator Play
            if (MyAnimator != null)
                MyAnimator.Play("Start");

            // 대기UI
            UIHelper.SetActive(SkipButton, false);

            // BGM
            Singleton<Obrivel.AudioSingleton>.Instance.PlayBGM(InfoSP.MusicPvPOpening, false, true, 2);

            // Photo reset
            for (var i = 0; i < PhotoList.Count; ++i)
            {
                // A zero duration snaps each photo back into place; indexing mTeams by photo index
                // needs at least PhotoList.Count members.
                PhotoList[i].transform.parent.DOLocalMoveY(0, 0);
                PhotoList[i].transform.SetAsLastSibling();
                UIHelper.SetActive(PhotoList[i], mTeams[i] != 0);
            }

            //VFX
            UIHelper.SetActive(VFX, false);

            // Flash 레이어 세팅
            if (FlashCanvas != null)
            {
                FlashCanvas.sortingLayerName = MyCanvas.sortingLayerName;
                // One order above the panel's canvas so that the flash covers it.
                FlashCanvas.sortingOrder = MyCanvas.sortingOrder + 1;
            }

            DoAvatarPerform();
        }

        private void DoAvatarPerform()
        {
            // Once the team is done, the chain ends here and hands over to the Animator.
            if (mNowIdx >= mTeams.Count)
            {
                OnAvatarPerformEnd();
            }
            else
            {
                //Temp 캐릭터
                tempCharacter = ManagerSave.Player.FindCharacter(mTeams[mNowIdx]);
                // Ids with no saved character are skipped without a performance.
                if (tempCharacter == null)
                {
                    mNowIdx ++;
                    DoAvatarPerform();
                    return;
                }
                
                // 코스튬 변경
                ArtSources cosData = unitCharacterHelper.CosplayArtSource(tempCharacter);

                // 클리어
                if (SpineAnim.skeletonDataAsset != null)
                    SpineAnim.Clear();

                SpineAnim.Init(cosData.Module.SData, cosData.Module.SkinName, E_Anim.Idle.ToString(), true);
                // Every attack event in the playing animation calls ReceiveAttackEvent.
                SpineAnim.SetAtkEvent(ReceiveAttackEvent);

                Renderer rend = SpineAnim.GetComponent<Renderer>();
                if (rend != null && MyCanvas != null)
                {
                    // The Spine renderer takes the canvas's layer and order so that it draws
                    // within the UI.
                    rend.sortingLayerID = MyCanvas.sortingLayerID;
                    rend.sortingOrder = MyCanvas.sortingOrder;
                }

                StartCoroutine(ProcessAvatarPerform());
            }
        }

        private IEnumerator ProcessAvatarPerform()
        {
            // Waits until the end of the frame before querying the freshly initialised skeleton.
            yield return new WaitForEndOfFrame();

            var tempSkill = tempCharacter.GetSkill(0);

            string strAnim = tempSkill.SkillAnim.ToString();
            mCurAtkCount = 0;
            // Number of attack events in the skill animation; the picture is taken on the last
            // one.
            mMaxAtkCount = SpineAnim.GetAttackEventCount(strAnim);

            //RunAnimation
            SpineAnim.transform.position = StartTran.position;
            SpineAnim.transform.DOMove(StopTran.position, WaitRunAnimTime).SetEase(Ease.OutSine);
            SpineAnim.PlayAnim(ManagerInfo.Animation(E_Anim.Run));
            yield return new WaitForSeconds(WaitRunAnimTime);

            //SkillAnimation
            SpineAnim.PlayAnim(strAnim);

            // A skill animation without attack events never reaches ReceiveAttackEvent, so it is
            // frozen and photographed as soon as it starts.
            if (mMaxAtkCount <= 0)
            {
                SpineAnim.SetTimeScale(0);
                StartCoroutine(ProcessTakePicture());
            }
        }

        // 스킬(베놈슬래쉬) 이팩트가 나와야하는 싯점에 애니메이션이 일시정지되면서, 사진을 찍고
        // 사진 찍는 애니메이션이 실행됨 
        private void ReceiveAttackEvent()
        {
            ++mCurAtkCount;

            // Only the exact last event freezes the animation, so the picture chain starts once
            // per member.
            if (mCurAtkCount != mMaxAtkCount)
                return;

            SpineAnim.SetTimeScale(0);
            StartCoroutine(ProcessTakePicture());
        }

        private IEnumerator ProcessTakePicture()
        {
            yield return new WaitForSeconds(WaitStopAnimTime);

            Camera canvasCam = CanvasControl.Instance.Canvas.worldCamera;

            // 사진 앞에 창
            DoFlash(WaitFlashTime / 2);

            //shutter sound
            Singleton<Obrivel.AudioSingleton>.Instance.PlayPool(ShutterSound);

            // Waits for the whole flash, since DoFlash was given half this time.
            yield return new WaitForSeconds(WaitFlashTime);

            Vector3 spinePos = SpineAnim.GetHeadBonePosition();
            // The head-bone offset is scaled by MagicScale, and its x is mirrored and shifted by
            // MagicScale, before it is added to the skeleton's position.
            spinePos *= MagicScale;
            spinePos.x = -spinePos.x + MagicScale;

            // 해상도 조절
            float xFactor = Screen.width / 1136f;
            float yFactor = Screen.height / 640f;
            // Example: on a 1136x640 screen both factors are 1, so factor is 1 and offset is 0.
            float factor = (xFactor / yFactor);
            float offset = (1f - factor) * Screen.height;
            Vector2 point = CanvasControl.Instance.WorldToCanvasPoint(SpineAnim.transform.position + spinePos);

            int photo_size_adjust = Mathf.RoundToInt(PHOTO_SIZE_Y * factor);

            // Example at 1136x640 with the head at canvas point (0, 0): startX = 568 - 150 = 418,
            // inside the clamp range 0 to 836.
            int startX = Mathf.CeilToInt(568f + point.x - (PHOTO_SIZE_X / 2f));
            int startY = Mathf.CeilToInt(320f + offset + point.y - (photo_size_adjust / 2f));

            startX = Mathf.Clamp(startX, 0, (1136 - PHOTO_SIZE_X));
            // In the same example startY = 320 - 150 = 170, and with photo_size_adjust 300 the
            // range is 80 to 90, so it clamps to 90.
            startY = Mathf.Clamp(startY, (PHOTO_LIMIT_LOWER + (int)offset), (PHOTO_LIMIT_LOWER + 310 - photo_size_adjust));

            // FrontMask is off only around the capture call and is switched back on right after
            // it.
            UIHelper.SetEnable(FrontMask, false);
            ScreenShot photoShot = canvasCam.GetComponent<ScreenShot>();
            if (photoShot == null)
            {
                // The capture component is added to the canvas camera on first use and reused
                // afterwards.
                photoShot = canvasCam.gameObject.AddComponent<ScreenShot>();
            }
            photoShot.TakeScreenShot(PhotoList[mNowIdx],
                PHOTO_SIZE_X, PHOTO_SIZE_Y, startX, startY);
            UIHelper.SetEnable(FrontMask, true);

            yield return new WaitForSeconds(WaitScreenShot);

            // Resumes the skill animation that was frozen for the picture.
            SpineAnim.SetTimeScale(1f);

            // 사진 날라가게..
            PhotoList[mNowIdx].transform.parent
                .DOLocalMoveY(-300, MovePhotoTime)
                .SetRelative()
                .SetEase(Ease.Linear);

            //마무리
            SpineAnim.transform.DOMove(ExitTran.position, WaitExitTime).SetEase(Ease.OutSine);

            //ExitAnimation
            yield return new WaitForSeconds(WaitExitTime);
            // Moves to the next member; the recursion ends in OnAvatarPerformEnd.
            ++mNowIdx;
            DoAvatarPerform();
        }

        private void OnAvatarPerformEnd()
        {
            if (MyAnimator != null)
            {
                MyAnimator.Play("End");
            }
        }

        public void OnNextClicked()
        {
            UIHelper.SetActive(SkipButton, false);

            UIAudioHelper.Play(eAudioType.Enter);
            NotifyCallback();
        }

        public void OnPhotoClicked(Transform inTransform)
        {
            UIAudioHelper.Play(eAudioType.Select);
            // Brings the clicked photo in front of its siblings.
            inTransform.SetAsLastSibling();
        }

        /// <summary>
        /// Reveals the skip button and VFX, and moves the score display from the earlier score set
        /// in Play to the current score.
        /// </summary>
        public void OnAnimatorEnd()
        {
            // 대기UI
            UIHelper.SetActive(SkipButton, true);

            // VFX
            UIHelper.SetActive(VFX, true);

            if (LastScoreUI != null)
                LastScoreUI.UpdateNumber(ManagerSave.Player.PvpInfo.Score.score);
        }

        private void NotifyCallback()
        {
            if (Callback != null)
            {
                Callback();
                // Cleared after the call so the callback runs at most once per Play; the default
                // BGM is restored either way.
                Callback = null;
            }

            Singleton<Obrivel.AudioSingleton>.Instance.PlayBGM(Obrivel.AudioSingleton.DefaultSymbol, false, true, 2);
        }

        private void DoFlash(float inDuration)
        {
            if (FlashImage != null)
            {
                // Two yoyo loops fade to half alpha and back, so the whole flash takes twice
                // inDuration.
                FlashImage.DOFade(0.5f, inDuration)
                    .SetEase(Ease.OutSine)
                    .SetLoops(2, LoopType.Yoyo);
            }
        }
    }
}
