/*
 * Runs delayed callbacks as coroutines on this component. WaitForSeconds uses scaled time, so a
 * time scale of 0 holds the callback back. Destroying or disabling the object first means the
 * callback never runs.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Util
{
    public class TimerManager : Framework
    {
        /// <summary>
        /// Calls inCallback after inSeconds of game time.
        /// </summary>
        public void StartTimer(float inSeconds, Action inCallback)
        {
            StartCoroutine(ProcessTimer(inSeconds, inCallback));
        }

        private IEnumerator ProcessTimer(float inSeconds, Action inCallback)
        {
            yield return new WaitForSeconds(inSeconds);
            inCallback();
        }
    }
}
