namespace UGui
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// The cosplay ability ui.
    /// </summary>
    public class CosplayAbilityUI : MonoBehaviour
    {
        #region Field
        /// <summary>
        /// The hp text.
        /// </summary>
        public Text HpText;

        /// <summary>
        /// The attack text.
        /// </summary>
        public Text AttackText;

        /// <summary>
        /// The defence text.
        /// </summary>
        public Text DefenceText;
        #endregion

        /// <summary>
        /// The format.
        /// </summary>
        public const string AbilityFormat = "+{0}%";
        protected CosplayAbility Data;

        /// <summary>
        /// Refresh the specified ability.
        /// </summary>
        /// <param name="inAbility">In ability.</param>
        public void Refresh(CosplayAbility inAbility)
        {
            // Keeps the last shown ability for subclasses.
            this.Data = inAbility;
            // Rates are printed as they are, with a plus sign and no scaling. For example, HpRate
            // 15 shows "+15%".
            UIHelper.SetText(this.HpText, string.Format(AbilityFormat, this.Data.HpRate));
            UIHelper.SetText(this.AttackText, string.Format(AbilityFormat, this.Data.AttackRate));
            UIHelper.SetText(this.DefenceText, string.Format(AbilityFormat, this.Data.DefenceRate));
        }
    }
}
