/*
 * Fits the camera viewport to the aspect ratio of Resolution. Awake compares the screen's scale on
 * each axis and narrows the viewport on the axis across Orientaion, keeping it centred.
 */
using UnityEngine;

namespace Util
{
    public class CameraRect : MonoBehaviour
    {
        public enum EOrientaion
        {
            Portrait,       //Vertical
            Landscape,      //Horizontal
        }

        public EOrientaion Orientaion;
        public Vector2 Resolution;

        private Camera _camera;

        public CameraRect()
        {
        }

        private void Awake()
        {
            _camera = gameObject.GetComponent<Camera>();
            float w = Screen.width / Resolution.x;
            float h = Screen.height / Resolution.y;
            // Landscape with Resolution 1136x640 on a 1136x1280 screen gives w 1, h 2 and rate
            // 0.5, so the viewport spans y 0.25 to 0.75.
            float hvRate = Orientaion == EOrientaion.Landscape ? w / h : h / w;
            float offset = (1 - hvRate) / 2;
            Rect r = Orientaion == EOrientaion.Landscape ? new Rect(0, offset, 1, hvRate) : new Rect(offset, 0, hvRate, 1);
            _camera.rect = r;
        }
    }
}
