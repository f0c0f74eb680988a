namespace UGui
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// The cosplay ui.
    /// </summary>
    public class CosplayUI : MonoBehaviour
    {
        #region Field
        /// <summary>
        /// 默认皮肤.
        /// </summary>
        public const string DefaultSkinMessage = "CosplayUI_DefaultSkin";

        public bool IsDefault;
        /// <summary>
        /// The cosplay name text.
        /// </summary>
        public Text CosplayNameText;

        /// <summary>
        /// The picture image.
        /// </summary>
        public Image PictureImage;

        /// <summary>
        /// The icon image.
        /// </summary>
        public Image IconImage;

        /// <summary>
        /// The ability ui.
        /// </summary>
        public CosplayAbilityUI AbilityUI;

        /// <summary>
        /// The makeup button.
        /// </summary>
        public Button MakeupButton;

        /// <summary>
        /// The button text.
        /// </summary>
        public EnumText ButtonText;
        #endregion

        protected unitCosplay Data;
        protected unitCharacter Character;
        protected baseCharacter CharacterData;

        private bool HaveCharacter;
        private bool HaveSkin;

        private MakeUpType ButtonType;

        /// <summary>
        /// Gets the cosplay identifier.
        /// </summary>
        /// <value>The cosplay identifier.</value>
        public int CosplayId
        {
            get
            {
                // 0 when there is no data, the same id the default skin uses.
                return this.Data != null ? this.Data.ID : 0;
            }
        }

        /// <summary>
        /// Gets the character identifier.
        /// </summary>
        /// <value>The character identifier.</value>
        public int CharacterId
        {
            get
            {
                // Valid only after Refresh has set CharacterData.
                return this.CharacterData.ID;
            }
        }

        /// <summary>
        /// Gets the type of the cosplay button.
        /// </summary>
        /// <value>The type of the cosplay button.</value>
        public MakeUpType CosplayType
        {
            get
            {
                return this.ButtonType;
            }
        }

        /// <summary>
        /// Gets the cosplay data.
        /// </summary>
        /// <value>The cosplay data.</value>
        public unitCosplay CosplayData
        {
            get { return this.Data; }
        }

        /// <summary>
        /// Refresh the specified data and inCharacterId.
        /// </summary>
        /// <param name="inData">In data.</param>
        /// <param name="inCharacterId">In character identifier.</param>
        public void Refresh(unitCosplay inData, int inCharacterId)
        {
            this.Data = inData;
            this.Character = ManagerSave.Player.FindCharacter(inCharacterId);
            this.CharacterData = ManagerData.GameData.GetCharacter(inCharacterId);

            // No data or ID 0 means the default skin, which shows the character's own picture and
            // icon.
            this.IsDefault = this.Data == null || this.Data.ID == 0 ? true : false;

            UIHelper.SetText(this.CosplayNameText, this.IsDefault ? LocalizeManager.Instance.GetMessage(DefaultSkinMessage) : this.Data.Name);
            if (this.PictureImage != null)
            {
                ManagerBundle.GameBundle.GetSpriteAsync(this.IsDefault ? this.CharacterData.PictureID : this.Data.Picture, this.IsDefault ? E_BundleKind.CHARACTER_PICTURE : E_BundleKind.COSPLAY_PICTURE, this.PictureImage);
            }

            if (this.IconImage != null)
            {
                ManagerBundle.GameBundle.GetSpriteAsync(this.IsDefault ? this.CharacterData.IconID : this.Data.Icon, this.IsDefault ? E_BundleKind.CHARACTER_ICON_CHAT : E_BundleKind.COSPLAY_ICON, this.IconImage);
            }

            UIHelper.SetActive(this.AbilityUI, !this.IsDefault);
            // Non-null data with ID 0 is still refreshed, even though the ability view is hidden.
            if (this.AbilityUI != null && this.Data != null)
            {
                this.AbilityUI.Refresh(this.Data.Ability);
            }

            this.RefreshButton();
        }

        /// <summary>
        /// Refreshs the button.
        /// </summary>
        public void RefreshButton()
        {
            this.HaveCharacter = this.Character != null ? true : false;
            // IsDefault short-circuits, so Data.ID is never read when Data is null. The default
            // skin always counts as owned.
            this.HaveSkin = this.IsDefault || ManagerSave.Player.HaveCosplay(this.Data.ID);

            // For the default skin this compares the character's CosplayId with 0.
            bool isWearing = this.HaveCharacter && this.Character.CosplayId == this.CosplayId;
            // No character gives NotHaveCharacter, a skin not owned gives NoCosplay, an owned skin
            // being worn gives NowHaveCosplay, and an owned skin not worn gives HaveCosplay.
            this.ButtonType = this.HaveCharacter ? (this.HaveSkin ? (isWearing ? MakeUpType.NowHaveCosplay : MakeUpType.HaveCosplay) : MakeUpType.NoCosplay) : MakeUpType.NotHaveCharacter;

            // Clickable only for HaveCosplay and NoCosplay; disabled while the skin is worn or the
            // character is not owned.
            UIHelper.SetInteractable(this.MakeupButton, this.ButtonType == MakeUpType.HaveCosplay || this.ButtonType == MakeUpType.NoCosplay);
            UIHelper.SetEnum(this.ButtonText, (int)this.ButtonType);
        }
    }
}
