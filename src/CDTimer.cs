/*
 * Drives a cooldown overlay. CoolDown marks the timer as cooling and starts a stopwatch, and each
 * fixed step drains CoolingBlock's fill from 1 toward 0 in proportion to elapsed time. At the end
 * it clears IsCooling, plays the optional ready effect and resets the stopwatch.
 */
using UnityEngine;
using System.Diagnostics;
using AdvancedInspector;

public class CDTimer : MonoBehaviour
{
    double _actualTime;
    [SerializeField] UISprite CoolingBlock;
    ParticleSystem CDReadyEffect;
    Stopwatch SW = new Stopwatch();
    [SerializeField] float CDTime = 3.0f;

    [ReadOnly]
    public bool IsCooling { get; private set; }

    void Awake()
    {
        _actualTime = CDTime * 1000.0f;
    }

    public void SetTimer(float _time, ParticleSystem _fx = null)
    {
        CDTime = _time;
        _actualTime = CDTime * 1000.0f;
        CDReadyEffect = _fx;
        // The stopwatch is stopped and reset but IsCooling is left as is, so FixedUpdate returns
        // early until CoolDown starts the stopwatch again.
        SW.Stop();
        SW.Reset();
    }

    void FixedUpdate()
    {
        if (!IsCooling)
        { return; }
        if (!SW.IsRunning)
        { return; }

        // Wall-clock milliseconds scaled by the current timeScale; with CDTime 3 (3000 ms) and
        // timeScale 1, 1500 ms elapsed gives percent 0.5 and a fill of 0.5.
        double sec = SW.Elapsed.TotalMilliseconds * Time.timeScale;
        float percent = (float)(sec / _actualTime);
        float frac = 1.0f - percent;
        CoolingBlock.fillAmount = frac;

        if (sec >= _actualTime)
        {
            IsCooling = false;
            CoolingBlock.fillAmount = 0.0f;

            if (CDReadyEffect)
            {
                CDReadyEffect.Play();
            }
            SW.Stop();
            SW.Reset();
        }
    }

    public void CoolDown()
    {
        IsCooling = true;
        CoolingBlock.fillAmount = 1.0f;
        // Start resumes a stopped Stopwatch without clearing it, so calling this mid-cooldown
        // continues from the elapsed time; only completion or SetTimer resets it.
        SW.Stop();
        SW.Start();
    }

    public void BlockObj()
    {
        CoolingBlock.fillAmount = 1.0f;
    }
}
