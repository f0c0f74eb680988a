namespace UGui
{
    /// <summary>
    /// The LoadingPanel's transition.
    /// </summary>
    public enum ETransition
    {
        /// <summary>
        /// First member, value 0, so an unassigned field defaults to None.
        /// </summary>
        None,
        EnterScene,
        LeaveScene,
        Black,
    }

    /// <summary>
    /// How the LoadingPanel's bar counts: one step a file, or a download's progress.
    /// </summary>
    public enum eLoadingPercent
    {
        OneByOne,
        Percent,
    }
}
