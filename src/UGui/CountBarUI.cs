using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    /// <summary>
    /// A filled Image showing a value; UpdateValue fills it to a new value, which may pass whole bars (each one told to
    /// the overflow callback, as a level gained or lost).
    /// </summary>
    public class CountBarUI : MonoBehaviour
    {
        public float Speed = 1f;

        public float Value { get; protected set; }

        public void SetValue(float inValue)
        {
            // A running update is cancelled without its finished callback. inValue is written as
            // the fill unchanged, so a value here must be in 0..1.
            StopAllCoroutines();
            Value = inValue;
            UIHelper.SetFillAmount(GetComponent<Image>(), inValue);
        }

        public void UpdateValue(float inValue, Action<int> inOverflow, Action inFinished)
        {
            // Cancelling a running update also drops its inFinished.
            StopAllCoroutines();
            StartCoroutine(ProcessUpdate(inValue, inOverflow, inFinished));
        }

        /// <summary>
        /// The integer part counts whole bars and the fraction is the fill. From 0.8 to 2.3 this
        /// reports 1, then 2, and ends at fill 0.3. If one frame's step crosses several integers,
        /// only the last is reported. Going down from 1.2 to 0.9 reports 0.
        /// </summary>
        private IEnumerator ProcessUpdate(float inTarget, Action<int> inOverflow, Action inFinished)
        {
            // Exact comparison ends the loop, because MoveTowards returns the target itself once
            // it is within a step.
            while (Value != inTarget)
            {
                float next = Mathf.MoveTowards(Value, inTarget, Speed * Time.deltaTime);
                if (Mathf.FloorToInt(next) != Mathf.FloorToInt(Value) && inOverflow != null)
                    inOverflow(Mathf.FloorToInt(next));
                Value = next;
                UIHelper.SetFillAmount(GetComponent<Image>(), Value - Mathf.Floor(Value));
                yield return null;
            }
            if (inFinished != null)
                inFinished();
        }
    }
}
