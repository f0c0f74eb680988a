/*
 * Draws one team slot: the character's portrait, level, feature, mood and property icons, its
 * equip icon and level, a leader marker or leader button, and three focus effects created from
 * prefabs. Refresh(data, leader) stores the state and then redraws. LoadFocusObject runs on every
 * redraw but creates each effect only once, and ReSort lines up their particle rendering with a
 * canvas. Focus only toggles the three effects, and Leader toggles the marker and the button.
 */
using UnityEngine;
using UnityEngine.UI;
using ZalviMex;
using ZalviMex.NetworkData;

namespace UGui
{
    public class TeamSlotUI : MonoBehaviour
    {
        public GameObject EmptyFocusPrefab;
        public GameObject CharacterFocusPrefab;
        public GameObject EquipFocusPrefab;

        /// <summary>
        /// The focus effect instances are created at runtime, so they are hidden from the
        /// inspector.
        /// </summary>
        [HideInInspector]
        public GameObject EmptyFocus;
        [HideInInspector]
        public GameObject CharacterFocus;
        [HideInInspector]
        public GameObject EquipFocus;

        public EnumIcon CharacterProperty;
        public EnumIcon EquipProperty;

        public Image ImageCharacter;
        public Text TextCharacterLevel;
        public EnumIcon FeatureIcon;
        public EnumIcon PropertyIcon;
        public EnumIcon MoodIcon;

        public EnumIcon EquipRandomQualityIcon;
        public Image ImageEquip;
        public Text TextEquipLevel;
        public Text TextEquipEmpty;

        public Image ImageLeader;
        public Image ImageEmpty;
        public Button ButtonLeader;

        public int Index { get; set; }
        /// <summary>
        /// True only for an occupied slot whose character has a non-empty equip; it is set by
        /// Refresh.
        /// </summary>
        public bool Equiped { get; protected set; }
        public bool Leader
        {
            // The leader state is stored as the active state of ImageLeader.
            get { return UIHelper.GetActive(ImageLeader); }
            set
            {
                // The button shows only on occupied non-leader slots. Data is used as it stands
                // here, so Refresh(data, leader) sets Leader before Data, and Refresh() applies
                // the button rule again with the new Data.
                UIHelper.SetActive(ButtonLeader, !value && Data != null);
                UIHelper.SetActive(ImageLeader, value);
            }
        }
        public unitCharacter Data { get; protected set; }
        bool _focus;
        public bool Focus
        {
            get { return _focus; }
            set
            {
                _focus = value;
                // The effects are created only by LoadFocusObject, so before the first Refresh
                // there are no effect objects to toggle and only _focus changes.
                UGui.UIHelper.SetActive(EmptyFocus, _focus);
                UGui.UIHelper.SetActive(CharacterFocus, _focus);
                UGui.UIHelper.SetActive(EquipFocus, _focus);
            }
        }

        public void Refresh(unitCharacter inData, bool inLeader = false)
        {
            Leader = inLeader;
            Data = inData;
            Refresh();
        }

        public void Refresh()
        {
            // Creates any missing focus effects before drawing.
            LoadFocusObject();

            bool _active = Data != null;
            Equiped = _active && !unitEquip.IsNullOrEmpty(Data.Equip);

            // Both property icons go back to 0 first, so an empty slot keeps the default value.
            UIHelper.SetEnum(CharacterProperty, 0);
            UIHelper.SetEnum(EquipProperty, 0);

            UIHelper.SetActive(ButtonLeader, !Leader && _active);
            UIHelper.SetActive(ImageEmpty, !_active);
            UIHelper.SetActive(CharacterProperty, _active);
            UIHelper.SetActive(EquipProperty, _active);

            if (!_active)
                return;

            ManagerBundle.GameBundle.GetSpriteAsync(Data.Icon, E_BundleKind.Icon_Characters, ImageCharacter, true);
            // Data.Equip is read here and below without a check, so an occupied slot needs a
            // non-null Equip object even when IsNullOrEmpty reports it empty.
            ManagerBundle.GameBundle.GetSpriteAsync(Data.Equip.Icon, E_BundleKind.Icon_Equips, ImageEquip, true);
            
            UIHelper.SetEnum(FeatureIcon, (int)Data.Feature);
            UIHelper.SetEnum(MoodIcon, (int)Data.Mood);
            UIHelper.SetEnum(PropertyIcon, (int)Data.Property);
            UIHelper.SetText(TextCharacterLevel, Data.Level.ToString());
            UIHelper.SetEnum(CharacterProperty, (int)Data.Property);
            UIHelper.SetEnum(EquipProperty, (int)Data.Property);
            UIHelper.SetText(TextEquipLevel, "Lv" + Data.Equip.Level);

            // An empty equip shows the empty label in place of the level and the quality icon.
            UIHelper.SetActive(TextEquipLevel, Equiped);
            UIHelper.SetActive(TextEquipEmpty, !Equiped);
            UIHelper.SetActive(EquipRandomQualityIcon, Equiped);
            if (Equiped)
                UIHelper.SetEnum(EquipRandomQualityIcon, Data.Equip.RandomQuality);
        }
        protected void LoadFocusObject()
        {
            // Each effect is created once and set at local z -1 under its anchor: the empty image,
            // the character property icon and the equip property icon.
            if (EmptyFocus == null && EmptyFocusPrefab != null)
            {
                EmptyFocus = GameObject.Instantiate(EmptyFocusPrefab);
                EmptyFocus.transform.SetParent(ImageEmpty.transform, false);
                EmptyFocus.transform.localPosition = new Vector3(0, 0, -1);
            }
            if (CharacterFocus == null && CharacterFocusPrefab != null)
            {
                CharacterFocus = GameObject.Instantiate(CharacterFocusPrefab);
                CharacterFocus.transform.SetParent(CharacterProperty.transform, false);
                CharacterFocus.transform.localPosition = new Vector3(0, 0, -1);
            }
            if (EquipFocus == null && EquipFocusPrefab != null)
            {
                EquipFocus = GameObject.Instantiate(EquipFocusPrefab);
                EquipFocus.transform.SetParent(EquipProperty.transform, false);
                EquipFocus.transform.localPosition = new Vector3(0, 0, -1);
            }
        }
        /// <summary>
        /// Only effects that already exist are resorted, so this needs a prior Refresh to have
        /// created them.
        /// </summary>
        public void ReSort(Canvas inCanvas)
        {
            if (EmptyFocus != null)
                CanvasControl.ParticleRendererResort(EmptyFocus, inCanvas);
            if (CharacterFocus != null)
                CanvasControl.ParticleRendererResort(CharacterFocus, inCanvas);
            if (EquipFocus != null)
                CanvasControl.ParticleRendererResort(EquipFocus, inCanvas);
        }
    }
}
