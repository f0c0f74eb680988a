/*
 * Draws one editor gizmo, chosen by Type, at the object's position plus Offset whenever scene
 * gizmos are drawn. Circle, Plane and Cross pass FaceVector and Color to GizmosHelper, while
 * Sphere uses Gizmos.DrawSphere with Radius.
 */
using System;
using UnityEngine;

namespace Util
{
    public class GizmosAid : MonoBehaviour
    {
        public enum EDrawType
        {
            Circle,
            Sphere,
            Plane,
            Cross
        }

        public EDrawType Type;
        /// <summary>
        /// Added along world axes, so the offset does not turn with the object's rotation.
        /// </summary>
        public Vector3 Offset = new Vector3(0, 0, 0);
        public Vector3 FaceVector = new Vector3(0, 1, 0);
        public float Radius = 1;
        public Vector2 Size = Vector2.zero;
        public int WidthGrid;
        public int HeightGrid = 1;
        public Color Color = Color.white;

        private void OnDrawGizmos()
        {
            // Gizmos.color is what colours the Sphere; the GizmosHelper calls also get Color as an
            // argument.
            Gizmos.color = Color;
            switch (Type)
            {
                case EDrawType.Circle:
                    GizmosHelper.DrawCircle(transform.position + Offset, FaceVector, Radius, Color);
                    break;
                case EDrawType.Sphere:
                    Gizmos.DrawSphere(transform.position + Offset, Radius);
                    break;
                case EDrawType.Plane:
                    GizmosHelper.DrawPlane(transform.position + Offset, FaceVector, Size, WidthGrid, HeightGrid, Color);
                    break;
                case EDrawType.Cross:
                    GizmosHelper.DrawCross(transform.position + Offset, FaceVector, Radius, Color);
                    break;
            }
        }
    }
}
