/*
 * A roster tile for one unitCharacter. Refresh stores the character as Data and calls OnRefresh.
 * OnRefresh creates the focus object from its prefab once, shows or hides every part depending on
 * whether Data is set, and then fills in the sprites, enum icons, mood, texts and level. The
 * Focus, Selected, ShowUp, New and ShowMood flags are simply the active states of child objects.
 * SetFocus and SetSelected also notify listeners, while assigning the properties directly does
 * not.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UGui {
	/// <summary>
	/// The CharacterIcon is the representation of a <see cref="unitCharacter"/>.
	/// <para>Every character can be inserted into a CharacterIcon via <see cref="Refresh(unitCharacter)"/>.</para>
	/// <para>The CharacterIcon inherits from BaseChildComponent.</para>
    /// </summary>
    public class CharacterIcon : BaseChildComponent {

        #region Declare
        public Image ImageIcon;
        public Image ImagePicture;
        public Image ImageSelected;
        public Image ImageNew;
        public Image ImageUp;
        
        public GameObject FocusPrefab;
        
        /// <summary>
        /// This stays null until OnRefresh creates it from FocusPrefab, and it remains null if
        /// there is no prefab.
        /// </summary>
        [HideInInspector]
        public GameObject ObjectFocus;

        public Button ButtonIcon;

        public EnumIcon PropertyIcon;
        public EnumIcon FeatureIcon;
        public EnumIcon MoodIcon;

        public Text TextName;
        public Text TextLevel;

        public Text LabelAwardTime;
        public Text TextAwardTime;
        public Text LabelMood;
        public Text TextMood;
        public Text TextBreed;

        public Text TextDesc;
        #endregion

        #region Event

        public Action<CharacterIcon, bool> OnToggleValueChanged;

        /// <summary>
        /// Raised only by SetFocus, not by the Focus setter.
        /// </summary>
        public Action<CharacterIcon, bool> FocusChangeNotify;

        /// <summary>
        /// Raised only by SetSelected, with the value that was requested.
        /// </summary>
        public Action<CharacterIcon, bool> SelectedChangeNotify;
        #endregion

        #region Property
        
        /// <summary>
        /// A plain cast of Data, so it is null for an empty icon.
        /// </summary>
        public unitCharacter Character {
            get { return (unitCharacter)Data; }
        }

        public bool ShowMood {
            get { return UIHelper.GetActive(MoodIcon); }
            set { UIHelper.SetActive(MoodIcon, value); }
        }

        public bool Focus {
            get { return UIHelper.GetActive(ObjectFocus); }
            set { UIHelper.SetActive(ObjectFocus, value); }
        }

        public bool Selected {
            get { return UIHelper.GetActive(ImageSelected); }
            set { UIHelper.SetActive(ImageSelected, value); }
        }

        public bool ShowUp {
            get { return UIHelper.GetActive(ImageUp); }
            set { UIHelper.SetActive(ImageUp, value); }
        }

        public bool New {
            get { return UIHelper.GetActive(ImageNew); }
            set { UIHelper.SetActive(ImageNew, value); }
        }
        #endregion
        #region Function
        
        /// <summary>
        /// Reorders the focus object's particle renderers against the given canvas, and does
        /// nothing before that object exists.
        /// </summary>
        public void Resort(Canvas inCanvas) {
            if (ObjectFocus != null) {
                CanvasControl.ParticleRendererResort(ObjectFocus, inCanvas);
            }
        }

        public override void OnRefresh() {
            // The focus object is created at most once per icon, and later refreshes reuse it.
            if (ObjectFocus == null && FocusPrefab != null) {
                ObjectFocus = Instantiate(FocusPrefab);
                ObjectFocus.transform.SetParent(transform, false);
                ObjectFocus.transform.localPosition = new Vector3(0, 0, -1);
            }

            bool hasData = (Data != null);
            UIHelper.SetActive(PropertyIcon, hasData);
            UIHelper.SetActive(FeatureIcon, hasData);
            UIHelper.SetActive(ImageIcon, hasData);
            UIHelper.SetActive(ImagePicture, hasData);
            UIHelper.SetActive(MoodIcon, hasData);
            // Because of this line, an empty icon hides its focus object even if Focus was set
            // earlier.
            UIHelper.SetActive(ObjectFocus, hasData);
            UIHelper.SetActive(ButtonIcon, hasData);

            UIHelper.SetActive(TextLevel, hasData);
            UIHelper.SetActive(LabelAwardTime, hasData);
            UIHelper.SetActive(TextAwardTime, hasData);
            UIHelper.SetActive(LabelMood, hasData);
            UIHelper.SetActive(TextMood, hasData);
            UIHelper.SetActive(TextBreed, hasData);
            UIHelper.SetActive(TextDesc, hasData);
            UIHelper.SetActive(TextName, hasData);

            // An empty icon stops here, and its texts keep their old values but stay hidden.
            if (!(hasData)) {
                return;
            }

            ManagerBundle.GameBundle.GetSpriteAsync(
                Character.Icon, E_BundleKind.Icon_Characters, ImageIcon, true);
            ManagerBundle.GameBundle.GetSpriteAsync(
                Character.Picture, E_BundleKind.Characters, ImagePicture, true);
            UIHelper.SetEnum(PropertyIcon, (int)Character.Property);
            UIHelper.SetEnum(FeatureIcon, (int)Character.Feature);
            UIHelper.SetEnum(MoodIcon, (int)Character.Mood);

            int outCurrentMood;
            int outMaxMood;
            // The two out values are joined as current/max, so 3 and 5 show as "3/5".
            Character.GetMoodRank(out outCurrentMood, out outMaxMood);

            // RefreshNewFlag needs a non-null Character, which is guaranteed here because the
            // empty case has already returned.
            RefreshNewFlag();

            UIHelper.SetText(TextMood, 
                             outCurrentMood + "/" + outMaxMood);
            UIHelper.SetText(TextBreed, 
                             Character.Breed);
            UIHelper.SetText(TextDesc,
                             Character.Description);
            UIHelper.SetText(TextName, Character.Name);
            RefreshLevel();
            // This runs only when there is data, and it stops every coroutine started on this
            // component.
            StopAllCoroutines();
        }

        public void Refresh(unitCharacter inData) {
            Data = inData;
            OnRefresh();
        }

        public void SetFocus(bool inValue) {
            Focus = inValue;
            if ((FocusChangeNotify != null) ) {
                // Listeners receive Focus read back after the assignment, not the requested value.
                FocusChangeNotify(this, Focus);
            }
        }

        public void SetSelected(bool inValue) {
            Selected = inValue;
            if (SelectedChangeNotify != null) {
                SelectedChangeNotify(this, inValue);
            }
        }

        public void RefreshNewFlag() {
            UIHelper.SetActive(ImageNew, 
                               ManagerSave.Player.IsNewCharacter(Character.DataID));
        }


        private void RefreshLevel() {
            if (TextLevel != null) {
                // A level of 12 shows as "Lv.12".
                TextLevel.text = "Lv." + Character.Level;
            }
        }
        #endregion

    }
}
