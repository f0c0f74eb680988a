namespace UGui
{
    using System;
    using Stores;
    using UnityEngine;
    using UnityEngine.UI;
    using Util;

    /// <summary>
    /// The cosplay icon.
    /// </summary>
    public class CosplayShopIcon : MonoBehaviour
    {
        /// <summary>
        /// The focus change notify.
        /// </summary>
        public Action<CosplayShopIcon, bool> FocusChangeNotify;

        /// <summary>
        /// The selected change notify.
        /// </summary>
        public Action<CosplayShopIcon, bool> SelectedChangeNotify;

        /// <summary>
        /// Refresh overwrites this from the data: it becomes true when the data is null or its ID
        /// is 0.
        /// </summary>
        public bool IsDefault;

        /// <summary>
        /// The picture image.
        /// </summary>
        public Image PictureImage;

        /// <summary>
        /// The icon image.
        /// </summary>
        public Image IconImage;
        /// <summary>
        /// The object focus.
        /// </summary>
        public GameObject ObjectFocus;

        /// <summary>
        /// The image selected.
        /// </summary>
        public GameObject ImageSelected;

        /// <summary>
        /// The no have text.
        /// </summary>
        public GameObject NoHaveText;

        /// <summary>
        /// The on sale good.
        /// </summary>
        public ShopGoodIcon OnSaleGood;
        protected unitCosplay Data;
        protected ShopProduct ShopData;
        /// <summary>
        /// Ownership is cached here by RefreshStatus and is not re-read between refreshes.
        /// </summary>
        private bool HaveSkin;

        /// <summary>
        /// The index of the icon.
        /// </summary>
        public int IconIndex;

        /// <summary>
        /// Gets the cosplay identifier.
        /// </summary>
        /// <value>The cosplay identifier.</value>
        public int CosplayId
        {
            get
            {
                // Returns 0 when no data is set, which is the same id the default skin uses.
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
                // Only valid after Refresh has set CharacterData.
                return this.CharacterData.ID;
            }
        }

        /// <summary>
        /// Gets the cosplay data.
        /// </summary>
        /// <value>The cosplay data.</value>
        public unitCosplay CosplayData
        {
            get
            {
                return this.Data;
            }
        }

        /// <summary>
        /// Gets the character data.
        /// </summary>
        /// <value>The character data.</value>
        public baseCharacter CharacterData { get; protected set; }

        /// <summary>
        /// Gets the shop info.
        /// </summary>
        /// <value>The shop info.</value>
        public ShopProduct ShopInfo
        {
            get { return this.ShopData; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance could shop.
        /// </summary>
        /// <value><c>true</c> if this instance could shop; otherwise, <c>false</c>.</value>
        public bool CouldShop
        {
            get
            {
                // The sale window includes both StartTime and EndTime. A disabled product or a
                // missing one never counts as buyable.
                return this.ShopData != null && this.ShopData.Enable &&
                this.ShopData.StartTime <= DateTimeHelper.DateTimeNow && DateTimeHelper.DateTimeNow <= this.ShopData.EndTime;
            }
        }

        /// <summary>
        /// Gets the character.
        /// </summary>
        /// <value>The character.</value>
        public unitCharacter Character
        {
            get
            {
                // Builds a new unitCharacter on every read rather than returning the player's
                // saved one.
                unitCharacter c = new unitCharacter();
                c.Character_SetInfo(this.CharacterId);
                c.CosplayId = this.CosplayId;
                return c;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance have character.
        /// </summary>
        /// <value><c>true</c> if this instance have character; otherwise, <c>false</c>.</value>
        public bool HaveCharacter
        {
            get
            {
                return ManagerSave.Player.CheckCharacter(this.CharacterId);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance player have skin.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance player have skin; otherwise, <c>false</c>.
        /// </value>
        public bool PlayerHaveSkin
        {
            get
            {
                // The default skin always counts as owned, without a save lookup.
                return
                    this.IsDefault ||
                    ManagerSave.Player.HaveCosplay(this.Data.ID);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is wearing.
        /// </summary>
        /// <value><c>true</c> if this instance is wearing; otherwise, <c>false</c>.</value>
        public bool IsWearing
        {
            get
            {
                unitCharacter character = ManagerSave.Player.FindCharacter(this.CharacterId);
                // A character the player does not own can never be wearing this skin.
                if (character == null)
                {
                    return false;
                }

                return character.CosplayId == this.Data.ID;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="CosplayShopIcon"/> is focus.
        /// </summary>
        /// <value><c>true</c> if focus; otherwise, <c>false</c>.</value>
        public bool Focus
        {
            get
            {
                // The focus state lives only in the active state of ObjectFocus.
                return UIHelper.GetActive(this.ObjectFocus);
            }

            set
            {
                UIHelper.SetActive(this.ObjectFocus, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="CosplayShopIcon"/> is selected.
        /// </summary>
        /// <value><c>true</c> if selected; otherwise, <c>false</c>.</value>
        public bool Selected
        {
            get
            {
                // The selected state lives only in the active state of ImageSelected.
                return UIHelper.GetActive(this.ImageSelected);
            }

            set
            {
                UIHelper.SetActive(this.ImageSelected, value);
            }
        }

        /// <summary>
        /// Refresh the specified data.
        /// </summary>
        /// <param name="inData">In data.</param>
        public void Refresh(unitCosplay inData)
        {
            this.Data = inData;
            this.CharacterData = ManagerData.GameData.GetCharacter(this.Data.CharacterId);
            this.ShopData = ManagerData.GameData.GetShopProduct(this.Data.ShopId);

            // The default skin is recognised by ID 0. This is the entry that CosplayShopIconList
            // appends.
            this.IsDefault = this.Data == null || this.Data.ID == 0 ? true : false;
            if (this.PictureImage != null)
            {
                // The default skin shows the character's own picture from the character bundle.
                // Other skins use the cosplay bundle. The sprite is filled in asynchronously.
                ManagerBundle.GameBundle.GetSpriteAsync(this.IsDefault ? this.CharacterData.PictureID : this.Data.Picture, this.IsDefault ? E_BundleKind.CHARACTER_PICTURE : E_BundleKind.COSPLAY_PICTURE, this.PictureImage);
            }

            if (this.IconImage != null)
            {
                // Same split for the icon. The default skin uses the character chat icon kind.
                ManagerBundle.GameBundle.GetSpriteAsync(this.IsDefault ? this.CharacterData.IconID : this.Data.Icon, this.IsDefault ? E_BundleKind.CHARACTER_ICON_CHAT : E_BundleKind.COSPLAY_ICON, this.IconImage);
            }

            // Runs after the new data is stored so that the ownership, sale and selected marks
            // match it.
            this.RefreshStatus();
        }

        /// <summary>
        /// Refreshs the status.
        /// </summary>
        public void RefreshStatus()
        {
            this.HaveSkin = this.PlayerHaveSkin;
            UIHelper.SetActive(this.NoHaveText, !this.HaveSkin);

            // The sale badge shows only for a skin the player lacks while the product's window is
            // open.
            bool flag = !this.HaveSkin && this.CouldShop;
            UIHelper.SetActive(this.OnSaleGood, flag);
            if (this.OnSaleGood != null && flag)
            {
                // Only the first good is shown, so an open product needs at least one entry in
                // Goods.
                this.OnSaleGood.Refresh(this.ShopData.Goods[0]);
            }

            // HaveCharacter is checked first. Because of short-circuiting, FindCharacter is then
            // only reached for an owned character. Selected means the owned character is wearing
            // this skin.
            this.Selected = this.HaveCharacter && this.HaveSkin && ManagerSave.Player.FindCharacter(this.Data.CharacterId).CosplayId == this.Data.ID;
        }

        /// <summary>
        /// Sets the focus.
        /// </summary>
        /// <param name="inValue">If set to <c>true</c> in value.</param>
        public void SetFocus(bool inValue)
        {
            this.Focus = inValue;
            if (this.FocusChangeNotify != null)
            {
                // Passes the state read back from ObjectFocus, not inValue. Fires even when the
                // value did not change.
                this.FocusChangeNotify(this, this.Focus);
            }
        }

        /// <summary>
        /// Sets the selected.
        /// </summary>
        /// <param name="inValue">If set to <c>true</c> in value.</param>
        public void SetSelected(bool inValue)
        {
            this.Selected = inValue;
            if (this.SelectedChangeNotify != null)
            {
                // Passes inValue as given and fires even when unchanged.
                this.SelectedChangeNotify(this, inValue);
            }
        }
    }
}
