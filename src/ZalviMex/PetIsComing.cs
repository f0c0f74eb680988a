/*
 * Full-screen reveal panel for a newly obtained character. Refresh loads the character's picture,
 * name art and Spine model facing the right way, and hides the name and close controls. AfterOpen
 * then starts a loop of charge, first-skill and idle animations, and the close button appears
 * after the first cycle. OnClickContinue stops the loop and closes the panel, and AfterClose runs
 * the caller's callback once. AddSortOrder stacks the canvas, the Spine renderer and every child
 * particle system above the previous order.
 */
using Obrivel;
using ZalviMex;
using System;
using System.Collections;
using ZalviMex.NetworkData;
using UGui;
using UnityEngine;
using UnityEngine.UI;

namespace ZalviMex
{
    public class PetIsComing : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/PetIsComing";

        public GameObject Background;
        public GameObject CharacterRoot;
        public GameObject PetRoot;

        public SourceLoader CharacterLoader;
        public MeshRenderer CharacterRenderer;
        public SkeletonAnimation CharacterSkeletion;

        public Image ImageCharacter;
        public Image ImageName;

        public ParticleSystem Thunder;
        public Text TextName;
        public Text TextClose;

        public Button ButtonClose;

        private Action _closeCallback = null;
        /// <summary>
        /// Idle pause at the end of each animation cycle.
        /// </summary>
        private float WaitTimeSec = 0.3f;



        public unitCharacter Character { get; protected set; }

        /// <summary>
        /// Does nothing; particle ordering is set in AddSortOrder instead.
        /// </summary>
        protected override void ParticleRendererResort()
        {
        }

        /// <summary>
        /// Empty, so this override does nothing when the back button is pressed.
        /// </summary>
        public override void OnBackButtonClicked()
        {
        }

        public override int AddSortOrder(int inLastOrder)
        {
            // Example: with inLastOrder 10 the canvas gets 11, the character renderer 12 and the
            // particles 13, and 13 is returned for the next panel.
            PanelCanvas.sortingOrder = ++inLastOrder;

            CharacterRenderer.sortingLayerID = PanelCanvas.sortingLayerID;
            CharacterRenderer.sortingOrder = ++inLastOrder;

            // Reserves one more order shared by every child particle system, drawing them above
            // the character.
            inLastOrder++;

            var sourceParticle = gameObject.GetComponentsInChildren<ParticleSystem>();
            foreach (var pa in sourceParticle)
                CanvasControl.ParticleRendererResort(pa.gameObject, PanelCanvas.gameObject.layer, PanelCanvas.sortingLayerName, inLastOrder);

            return inLastOrder;
        }

        public override void AfterOpen()
        {
            UIHelper.SetActive(TextName, true);
            StartCoroutine(ProcessPlay());
        }

        private IEnumerator ProcessPlay()
        {
            UIAudioHelper.Play(eAudioType.RewardCharacter);

            // The close controls appear only after one full cycle has played.
            yield return StartCoroutine(ProcessPlayOnce());
            UIHelper.SetActive(TextClose, true);
            UIHelper.SetActive(ButtonClose, true);

            // Repeats until OnClickContinue stops all coroutines.
            while (true)
            {
                yield return StartCoroutine(ProcessPlayOnce());
            }
        }


        /// <summary>
        /// Reads Character, so Refresh must run before AfterOpen.
        /// </summary>
        private IEnumerator ProcessPlayOnce()
        {
            // 소환반짝
            yield return StartCoroutine(Util.AnimatorHelper.WaitForSkeletionPlay(CharacterSkeletion, E_Anim.Charge.ToString()));

            // 공격
            yield return StartCoroutine(Util.AnimatorHelper.WaitForSkeletionPlay(CharacterSkeletion, Character.GetSkill(0).SkillAnim.ToString()));

            // idle
            CharacterSkeletion.PlayAnim(E_Anim.Idle.ToString(), 1f, true);
            yield return new WaitForSeconds(WaitTimeSec);

        }

        public void Refresh(unitCharacter inChar, Action inCloseCallback = null)
        {
            _closeCallback = inCloseCallback;
            Character = inChar;
            ManagerBundle.GameBundle.GetSpriteAsync(inChar.Picture, E_BundleKind.Characters, ImageCharacter);
            ManagerBundle.GameBundle.GetSpriteAsync(inChar.ArtName, E_BundleKind.ArtNickName, ImageName);
            UIHelper.SetText(TextName, inChar.Name);

            // The name and close controls start hidden; AfterOpen and ProcessPlay show them.
            UIHelper.SetActive(TextName, false);
            UIHelper.SetActive(TextClose, false);
            UIHelper.SetActive(ButtonClose, false);

            var _vec = new Vector3();
            ArtSources cosData = unitCharacterHelper.CosplayArtSource(Character);
            CharacterLoader.SetLoader(SourceLoader.E_SourceType.SpineData, cosData.Module.SpineName, cosData.Module.SkinName);

            _vec = CharacterLoader.transform.localEulerAngles;
            // Models whose name contains "(R)" keep a y rotation of 0, and all others turn 180
            // degrees.
            _vec.y = inChar.Module.sName.Contains("(R)") ? 0 : 180;
            CharacterLoader.transform.localEulerAngles = _vec;

            var _scale = CharacterLoader.transform.localScale;
            // A negative x scale is made positive, so facing depends only on the rotation above.
            _scale.x = Mathf.Abs(_scale.x);
            CharacterLoader.transform.localScale = _scale;

            CharacterSkeletion.PlayAnim(E_Anim.Idle.ToString(), 1f, true);
        }

        public void OnClickContinue()
        {
            // Stops the endless ProcessPlay loop before closing.
            StopAllCoroutines();
            ClosePanel();
            UIAudioHelper.Play(eAudioType.RewardCharacterFlash);
        }

        public override void AfterClose()
        {
            if (_closeCallback != null)
            {
                _closeCallback();
            }
            // Cleared after the call so the callback runs once per Refresh.
            _closeCallback = null;

        }
    }
}
