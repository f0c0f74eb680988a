namespace UGui
{
    /// <summary>
    /// Plays the UI's sound effects, "AudioPrefab/SFX_UI_" and the type, through the AudioSingleton.
    /// </summary>
    public static class UIAudioHelper
    {
        public const string AudioPrefix = "SFX_UI_";

        public static void Play(eAudioType inType = eAudioType.Enter, float inDelay = 0f, float inPitch = 1f)
        {
            // The key is the prefix plus the enum name; eAudioType.Cancel plays "SFX_UI_Cancel".
            Obrivel.AudioSingleton.Instance.PlayPool(AudioPrefix + inType, inDelay, inPitch);
        }
    }
}
