/*
 * Moves this object's local position at Speed units per second, wrapping the accumulated offset at
 * the sprite's pixel size on each axis.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class ImageUVAnimation : MonoBehaviour
    {
        public Vector2 Speed;

        public Image TargetImage;

        protected Vector2 _addPos = Vector2.zero;

        public Vector2 StartPos { get; protected set; }

        public Vector2 ImageSize { get; protected set; }

        private void Awake()
        {
            ImageSize = TargetImage.sprite.rect.size;
            StartPos = transform.localPosition;
        }

        private void LateUpdate()
        {
            _addPos += Speed * Time.deltaTime;

            // The remainder keeps its sign: with a sprite 256 wide, an offset of 260 becomes 4 and
            // -260 becomes -4.
            _addPos.x %= ImageSize.x;
            _addPos.y %= ImageSize.y;

            transform.localPosition = StartPos + _addPos;
        }

        public void Reset()
        {
            transform.localPosition = StartPos;
            _addPos = Vector2.zero;
        }
    }
}
