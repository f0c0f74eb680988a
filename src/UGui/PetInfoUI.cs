/*
 * Shows a pet's level, experience bar, mood icon and mood bar. Refresh sets them directly.
 * UpdateInfo animates both bars after an interaction response, using ratios above 1 to mean
 * crossing into higher levels or mood ranks. The finished callbacks then snap the display to the
 * character's current values. _oldMood keeps the mood last shown, so the next update can work out
 * how many ranks changed.
 */
using ZalviMex.NetworkData;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class PetInfoUI : MonoBehaviour
    {
        public Text TextLevel;
        public EnumIcon MoodIcon;

        public CountBarUI ExpBar;

        public CountBarUI MoodBar;
        private ECharMood _oldMood;

        public unitCharacter Character { get; protected set; }

        public void Refresh(unitCharacter inCharacter)
        {
            Character = inCharacter;
            RefreshInfo();
        }

        public void UpdateInfo(ResponseInteractive inResponse)
        {
            if (Character == null || inResponse == null) return;

            //Lv & Exp
            float currentExpRatio = inResponse.LevelDiff + (float)Character.Exp / Character.ExpMax;
            ExpBar.UpdateValue(currentExpRatio, OnExpOverflow, OnExpFinished);

            //Mood
            int add, max;
            Character.GetMoodRank(out add, out max);
            // If the mood last shown was Great, the bar is already full, so it is set directly
            // without animation.
            if (_oldMood != ECharMood.Great)
            {
                // Clamping max to at least 1 avoids division by zero, and keeping add within
                // 0..max keeps the fraction between 0 and 1.
                max = Mathf.Clamp(max, 1, int.MaxValue);
                add = Mathf.Clamp(add, 0, max);
                // Subtracting the enums gives the number of rank steps. For example, two ranks up
                // with add 1 of max 4 gives 2.25.
                int deltaMoodRank = Character.Mood - _oldMood;
                float currentMoodRatio = deltaMoodRank + (float)add / max;
                MoodBar.UpdateValue(currentMoodRatio, OnMoodOverflow, OnMoodFinished);
            }
            else SetMood();
        }

        private void OnExpOverflow(int inValue)
        {

        }

        private void OnExpFinished()
        {
            SetExp();
        }

        private void OnMoodOverflow(int inValue)
        {

        }

        private void OnMoodFinished()
        {
            SetMood();
        }

        private void RefreshInfo()
        {
            SetMood();
            SetExp();
        }

        private void SetMood()
        {
            if (Character == null)
            {
                MoodBar.SetValue(0F);
                MoodIcon.SetImage(0);
                return;
            }
            int add, max;
            Character.GetMoodRank(out add, out max);
            MoodIcon.SetImage((int)Character.Mood);
            max = Mathf.Clamp(max, 1, int.MaxValue);
            add = Mathf.Clamp(add, 0, max);
            float ratio = (float)add / max;
            // Great always shows a full bar, whatever the progress within the rank.
            if(Character.Mood == ECharMood.Great) ratio = 1F;
            MoodBar.SetValue(ratio);
            // Stored as the baseline for the next UpdateInfo.
            _oldMood = Character.Mood;
        }

        private void SetExp()
        {
            // With no character the widget falls back to "Lv.1" and an empty bar.
            if (Character == null)
            {
                TextLevel.text = "Lv.1";
                ExpBar.SetValue(0F);
                return;
            }
            TextLevel.text = "Lv." + Character.Level;
            ExpBar.SetValue((float)Character.Exp / Character.ExpMax);
        }
    }
}
