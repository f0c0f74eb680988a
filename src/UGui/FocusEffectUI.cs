/*
 * Plays a fly-to effect: a particle trail travels along a curved path from a given position to
 * this object, then a hit effect shows briefly. Play clones this object beside itself and runs the
 * animation on the clone. The clone destroys itself from Update once ProcessPlay sets _finished,
 * leaving the original as a reusable template. DoPlay creates the two particle systems on first
 * use, sorts them above the canvas and starts the ProcessPlay coroutine, which invokes the
 * callback at the moment of arrival.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class FocusEffectUI : MonoBehaviour
    {
        public ParticleSystem PrefabMoveEffect;
        public ParticleSystem PrefabHitEffect;

        /// <summary>
        /// Fractions of the total start-to-end rise used as heights for the three path midpoints;
        /// ProcessPlay needs at least three entries.
        /// </summary>
        public float[] OffsetParams = { 1, 1, 1 };

        protected ParticleSystem MoveEffect;
        protected ParticleSystem HitEffect;

        public Ease MoveMode;

        public float DefaultSpeed;

        private Coroutine _coroutine;

        private bool _autoDestory;
        private bool _finished;

        /// <summary>
        /// World z of the move effect when it was first created; every path point uses it, so the
        /// trail stays in one depth plane.
        /// </summary>
        private float _defaultZ;

        public void Play(Vector2 inFromPos, Action inCallback = null)
        {
            // Running on a clone lets several flights overlap while the original stays in place.
            FocusEffectUI fcUi = Instantiate(this);
            fcUi.transform.SetParent(transform.parent, false);
            fcUi.transform.position = transform.position;
            fcUi._autoDestory = true;
            fcUi.DoPlay(inFromPos, inCallback);
        }

        protected void DoPlay(Vector2 inFromPos, Action inCallback = null)
        {
            _finished = false;

            // A previous run on the same object is stopped before a new one starts.
            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
            }
            _coroutine = null;

            if (HitEffect == null && PrefabHitEffect != null)
            {
                HitEffect = Instantiate(PrefabHitEffect);
                HitEffect.transform.SetParent(transform, false);
                HitEffect.transform.localPosition = Vector3.zero;
            }
            if (MoveEffect == null && PrefabMoveEffect != null)
            {
                MoveEffect = Instantiate(PrefabMoveEffect);
                MoveEffect.transform.SetParent(transform, false);
                MoveEffect.transform.localPosition = Vector3.zero;

                _defaultZ = MoveEffect.transform.position.z;
            }

            UIHelper.SetActive(MoveEffect, false);
            UIHelper.SetActive(HitEffect, false);

            // The hit effect is sorted one above the canvas's LastSortOrder and the move effect
            // two above, so both draw over the UI and the trail draws over the hit.
            CanvasControl.ParticleRendererResort(HitEffect.gameObject, CanvasControl.Instance.gameObject.layer, CanvasControl.Instance.Canvas.sortingLayerName, CanvasControl.Instance.LastSortOrder + 1);
            CanvasControl.ParticleRendererResort(MoveEffect.gameObject, CanvasControl.Instance.gameObject.layer, CanvasControl.Instance.Canvas.sortingLayerName, CanvasControl.Instance.LastSortOrder + 2);


            UIAudioHelper.Play(eAudioType.ToyFly, 0f, 1f);
            _coroutine = StartCoroutine(ProcessPlay(inFromPos, inCallback));
        }

        private void Update()
        {
            // Only clones made by Play have _autoDestory set, so the original never destroys
            // itself.
            if (_autoDestory && _finished)
            {
                Destroy(gameObject);
            }
        }

        protected IEnumerator ProcessPlay(Vector2 inFromPos, Action inCallback = null)
        {
            UIHelper.SetActive(MoveEffect, false);
            UIHelper.SetActive(HitEffect, false);

            Vector3 startPos = new Vector3(inFromPos.x, inFromPos.y, _defaultZ);
            Vector3 endPos = new Vector3(transform.position.x, transform.position.y, _defaultZ);

            MoveEffect.transform.position = startPos;
            UIHelper.SetActive(MoveEffect, true);

            // Flight time is distance divided by DefaultSpeed; for example, 300 units at speed 600
            // take 0.5 seconds.
            float duration = Vector3.Distance(startPos, endPos) / DefaultSpeed;

            // Midpoints sit at a quarter, half and three quarters of the horizontal distance. Each
            // is at start.y plus the total rise times its OffsetParams entry. From (0,0) to
            // (400,200) with the default {1,1,1}, they are (100,200), (200,200) and (300,200), so
            // the trail climbs early and then runs level. With {0.25,0.5,0.75} the path is a
            // straight line.
            Vector3 midPos1 = new Vector3(startPos.x + (endPos.x - startPos.x) * 0.25f, startPos.y + (endPos.y - startPos.y) * OffsetParams[0], _defaultZ);
            Vector3 midPos2 = new Vector3(startPos.x + (endPos.x - startPos.x) * 0.5f, startPos.y + (endPos.y - startPos.y) * OffsetParams[1], _defaultZ);
            Vector3 midPos3 = new Vector3(startPos.x + (endPos.x - startPos.x) * 0.75f, startPos.y + (endPos.y - startPos.y) * OffsetParams[2], _defaultZ);

            Vector3[] pathArray = { startPos, midPos1, midPos2, midPos3, endPos };
            MoveEffect.transform.DOPath(pathArray, duration, PathType.CatmullRom).SetAutoKill().SetEase(MoveMode);

            yield return new WaitForSeconds(duration);


            // Snaps to the end in case the tween has not quite arrived when the wait ends.
            MoveEffect.transform.position = endPos;

            UIHelper.SetActive(MoveEffect, false);
            UIHelper.SetActive(HitEffect, true);

            if (inCallback != null)
            {
                inCallback();
            }

            // The hit effect stays visible for half a second before the run is marked finished.
            yield return new WaitForSeconds(0.5f);

            UIHelper.SetActive(HitEffect, false);

            _finished = true;
        }
    }
}
