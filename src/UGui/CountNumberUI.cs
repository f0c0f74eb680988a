/*
 * Shows an int on a sibling Text and can animate it from the stored Number to a new one over a
 * duration, then calls back. Number takes the target value at once, so a second update started
 * mid-count begins from that target rather than from the number on screen.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    /// <summary>
    /// A Text showing a number; UpdateNumber counts it from the number shown to the new one.
    /// </summary>
    public class CountNumberUI : MonoBehaviour
    {
        public float Duration = 0.5f;

        public int Number { get; protected set; }

        public void SetNumber(int inNumber)
        {
            StopAllCoroutines();
            Number = inNumber;
            RefreshText(inNumber);
        }

        public void UpdateNumber(int inNumber, Action inCallback = null)
        {
            UpdateNumber(inNumber, Duration, inCallback);
        }

        public void UpdateNumber(int inNumber, float inDuration, Action inCallback = null)
        {
            // Stopping the running count first means that count's callback never fires.
            StopAllCoroutines();
            StartCoroutine(ProcessCount(Number, inNumber, inDuration, inCallback));
        }

        private IEnumerator ProcessCount(int inFrom, int inTo, float inDuration, Action inCallback)
        {
            // Set before the loop, so Number already holds the target even if this count is
            // stopped partway.
            Number = inTo;
            // A zero or negative duration skips the loop and shows inTo at once. Example: counting
            // 0 to 100 over 0.5 s shows about 50 at 0.25 s.
            for (float time = 0f; time < inDuration; time += Time.deltaTime)
            {
                RefreshText(Mathf.RoundToInt(Mathf.Lerp(inFrom, inTo, time / inDuration)));
                yield return null;
            }
            RefreshText(inTo);
            if (inCallback != null)
                inCallback();
        }

        public void RefreshText(int inNumber)
        {
            UIHelper.SetText(GetComponent<Text>(), inNumber.ToString());
        }
    }
}
