using UnityEngine;
using UnityEngine.UI;

namespace UGui {
	/// <summary>
	/// The SimpleCharacterIcon is the representation of a <see cref="baseCharacter"/> in simplistic mode.
	/// <para>Every character can be inserted into a SimpleCharacterIcon via <see cref="Refresh(baseCharacter)"/>.</para>
	/// <para>The SimpleCharacterIcon inherits from BaseChildComponent.</para>
	/// </summary>
    public class SimpleCharacterIcon : BaseChildComponent {
        public Image ImageIcon;
        public EnumIcon TypeIcon;
        public GameObject EmptyObject;
        

        #region Property
        private baseCharacter Character {
            get { return (baseCharacter)Data; }
        }
        #endregion

        #region Function
        /// <summary>
        /// A disabled character is treated like a missing one: the empty placeholder shows, and the
        /// icon and type keep whatever they showed before.
        /// </summary>
        public override void OnRefresh() {
            bool isEnabled = ((Data != null) && (Character.Enable));
            UIHelper.SetActive(EmptyObject, !(isEnabled));
            if (!(isEnabled)) {
                return;
            }

            ManagerBundle.GameBundle.GetSpriteAsync(
                Character.IconID, E_BundleKind.Icon_Characters, ImageIcon, true);
            UIHelper.SetEnum(TypeIcon, (int)Character.JoinType);
        }

        public void Refresh(baseCharacter inData) {
            Data = inData;
            OnRefresh();
        }

        /// <summary>
        /// The looked-up character goes through the same null and Enable check as a direct Refresh.
        /// </summary>
        public void Refresh(int inId) {
            baseCharacter character = ManagerData.GameData.GetCharacter(inId);
            Refresh(character);
        }
        #endregion
    }
}
