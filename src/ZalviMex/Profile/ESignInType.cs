namespace ZalviMex.Profile
{
    /// <summary> PlayerPrefs "SignInType"：0 是以玩家帳號(訪客)登入，1 是 Facebook </summary>
    public enum ESignInType { PlayerID, Facebook }
}
