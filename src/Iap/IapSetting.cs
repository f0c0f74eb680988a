namespace Iap
{
    /// <summary> Android 版的儲值方式 </summary>
    public enum EAndroidIapType { Google, Mol }

    /// <summary> 儲值設定 </summary>
    public class IapSetting
    {
        /// <summary>
        /// Single shared instance read by all callers; Google is the default.
        /// </summary>
        public static readonly IapSetting Instance = new IapSetting();

        public EAndroidIapType AndoridIapType = EAndroidIapType.Google;
    }
}
