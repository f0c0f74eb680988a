namespace UGui
{
    /// <summary> 歡迎畫面的角色：換裝後的模型存在 PlayerPrefs 這個 key 下 [{id, spineName, skinName}] </summary>
    public static class WelcomeCharacter
    {
        /// <summary>
        /// Renaming this key loses every outfit already saved under the old one.
        /// </summary>
        public const string WelcomeCharacterKey = "WelcomeCharacter";
    }
}
