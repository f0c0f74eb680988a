/*
 * Plays an upgrade effect. ShowUpdate plays a reward sound and starts the particle system, then
 * runs DoTween after VfxWaitTime through the timer manager; without a particle system, DoTween
 * runs at once. DoTween first fires the stored callback, then kills any running scale tween. It
 * then pulses UpgradeTarget from unit scale out to UpgradeScale and back.
 */
using System;
using DG.Tweening;
using UGui;
using UnityEngine;
using Util;

public class CharacterFragmentUpgradeUI : MonoBehaviour
{
    [Header("升級表現")] public ParticleSystem UpgradeVfx;
    public float VfxWaitTime;
    public Vector3 UpgradeScale;
    public float UpgradeDuration;
    public DG.Tweening.Ease UpgradeEase;
    public Transform UpgradeTarget;

    private DG.Tweening.Tweener _upgradeTweener;
    private Action _vfxDone;

    private void Start()
    {
        // The effect stays hidden until ShowUpdate turns it on.
        UIHelper.SetActive(UpgradeVfx, false);
    }

    public void ShowUpdate(Action inVfxDone = null)
    {
        UIAudioHelper.Play(eAudioType.Reward);
        _vfxDone = inVfxDone;
        UIHelper.SetActive(UpgradeVfx, true);
        if (UpgradeVfx != null)
        {
            UpgradeVfx.Play();
            FrameworkManager.GetFramework<TimerManager>().StartTimer(VfxWaitTime, DoTween);
        }
        else
        {
            DoTween();
        }
    }

    protected void DoTween()
    {
        if (_vfxDone != null)
        {
            _vfxDone();
        }
        // Clearing the field means each ShowUpdate's callback fires at most once.
        _vfxDone = null;

        if (_upgradeTweener != null)
        {
            _upgradeTweener.Pause();
            _upgradeTweener.Kill();
        }
        if (UpgradeTarget != null)
        {
            UIAudioHelper.Play(eAudioType.EquipUp);
            UpgradeTarget.transform.localScale = new Vector3(1f, 1f, 1f);
            // Two yoyo loops make one pass out to UpgradeScale and one pass back to scale 1, over
            // UpgradeDuration each.
            _upgradeTweener = UpgradeTarget.transform.DOScale(
                UpgradeScale, UpgradeDuration)
                .SetEase(UpgradeEase)
                .SetLoops(2, DG.Tweening.LoopType.Yoyo);
        }
    }
}
