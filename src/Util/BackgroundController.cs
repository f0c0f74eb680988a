/*
 * Tiles copies of a background sprite across the camera view and scrolls them sideways. Start
 * measures the visible world width and the tile spacing, then clones the sprite to cover that
 * width plus one spare. LateUpdate re-places every tile each frame from Offset times Rate, wrapped
 * into one spacing, so the strip seems endless without tiles moving between ends. Offset is never
 * changed here.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Util
{
    public class BackgroundController : MonoBehaviour
    {
        [Tooltip("背景Sprite")]
        public SpriteRenderer TargetSprite;
        public float Offset;
        [Tooltip("背景的移動速率(相對於Background.Speed)")]
        public float Rate;
        [Tooltip("背景物件的拼貼間隔(相對於背景Sprite的寬度)")]
        public float Frequency;
        [Tooltip("參考的Camera(用來取得Screen size)")]
        public Camera TargetCamera;

        private int _spriteCount;
        private List<SpriteRenderer> _spriteList;
        private float _screenWidth;
        private float _spriteWidth;
        private Vector3 _leftPoint;
        private Vector3 _rightPoint;

        private void Start()
        {
            _spriteList = new List<SpriteRenderer>();

            _leftPoint = TargetCamera.ScreenToWorldPoint(new Vector3(0, 0, 0));
            _rightPoint = TargetCamera.ScreenToWorldPoint(new Vector3(Screen.width, 0, 0));
            _screenWidth = _rightPoint.x - _leftPoint.x;
            _spriteWidth = TargetSprite.sprite.bounds.max.x - TargetSprite.sprite.bounds.min.x;
            _spriteWidth *= TargetSprite.transform.localScale.x;
            // Frequency divides the spacing, so Frequency 2 places tiles half a sprite width
            // apart.
            _spriteWidth *= 1 / Frequency;

            // The spare tile fills the gap left as the strip shifts by up to one spacing. For
            // example, a 10-unit screen with 3-unit spacing gives ceil(3.33)+1 = 5 tiles.
            _spriteCount = Mathf.CeilToInt(_screenWidth / _spriteWidth) + 1;

            TargetSprite.transform.SetParent(transform, false);
            TargetSprite.transform.localPosition = Vector3.zero;
            TargetSprite.name = "bg_0";
            _spriteList.Add(TargetSprite);

            for (int i = 0; i < _spriteCount - 1; ++i)
            {
                GameObject go = Instantiate(TargetSprite.gameObject);
                if (go != null)
                {
                    SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
                    sprite.transform.SetParent(transform, false);
                    sprite.transform.position = TargetSprite.transform.position + new Vector3((i + 1) * _spriteWidth, 0);
                    sprite.name = "bg_" + (i + 1);
                    _spriteList.Add(sprite);
                }
                else
                {
                    Debug.Log("SpriteRenderer Obj is null");
                }
            }
        }

        private void LateUpdate()
        {
            // C# % keeps the dividend's sign, so -1 with spacing 3 gives -1, which is lifted to 2
            // to stay in [0, spacing).
            float x = (Offset * Rate) % _spriteWidth;
            if (x < 0)
            {
                x += _spriteWidth;
            }

            for (int i = 0; i < _spriteList.Count; ++i)
            {
                SpriteRenderer sprite = _spriteList[i];
                Vector3 pos = sprite.transform.localPosition;
                // Tile i's centre starts half a spacing right of the screen's left edge, plus i
                // spacings, then shifts left by the wrapped scroll x.
                pos.x = _leftPoint.x + (_spriteWidth / 2) + (i * _spriteWidth) - x;
                sprite.transform.localPosition = pos;
            }
        }
    }
}
