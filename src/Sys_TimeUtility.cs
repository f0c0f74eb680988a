/*
 * Sets the game's time scale with the physics step scaled to match, and waits in real seconds that
 * the scale does not affect.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 時間縮放 (含物理步長) 與不受縮放影響的等待
/// </summary>
public static class Sys_TimeUtility
{
    const float FixedStep = 0.02f;

    public static float TimeScale
    {
        set
        {
            Time.timeScale = value;
            // Example: a scale of 0.5 gives a step of 0.01; at scale zero the step keeps its last
            // value instead of becoming zero.
            if (value > 0f)
                Time.fixedDeltaTime = FixedStep * value;
        }
    }

    public static IEnumerator WaitForRealSeconds(float inTime)
    {
        float tEnd = Time.realtimeSinceStartup + inTime;
        while (Time.realtimeSinceStartup < tEnd)
            yield return null;
    }
}
