/*
 * Draws editor debug shapes and text with Gizmos lines and icons. Each shape method is static and
 * self-contained: it builds points from its centre and direction arguments, several of them by
 * rotating a shape laid out in local XY with Quaternion.LookRotation so that local Z follows the
 * given direction. The Gizmos shape methods set Gizmos.color before drawing. Only the
 * face-direction DrawTriangle overload restores the previous color afterwards. The text methods
 * alone use the lazily built singleton, which holds the camera and the character-to-icon map.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Util
{
    public class GizmosHelper
    {
        /// <summary>
        /// Screen-space step in pixels between drawn characters.
        /// </summary>
        const int CHAR_TEXTURE_WIDTH = 10;
        const int CHAR_TEXTURE_HEIGHT = 12;
        const string characters = "abcdefghijklmnopqrstuvwxyz0123456789";
        /// <summary>
        /// Maps each supported lowercase letter or digit to its icon path, e.g. 'a' to
        /// "Textures/text_a.png".
        /// </summary>
        Dictionary<char, string> texturePathLookup;

        /// <summary>
        /// Camera.current is read once, when the singleton is built, and all later text calls
        /// project through this same camera.
        /// </summary>
        private Camera editorCamera = null;
        private GizmosHelper()
        {
            editorCamera = Camera.current;
            texturePathLookup = new Dictionary<char, string>();
            for (int i = 0; i < characters.Length; ++i)
            {
                texturePathLookup.Add(characters[i], "Textures/text_" + characters[i]+".png");
            }
        }
        static GizmosHelper stInstance = null;
        static GizmosHelper Instance
        {
            get
            {
                if(stInstance == null)
                {
                    stInstance = new GizmosHelper();
                }
                return stInstance;
            }
        }
        /// <summary>
        /// Projects the position to screen space. Each supported character is placed 10 pixels
        /// right of the previous one, at the same height and depth, then converted back to world
        /// space for the icon. Unsupported characters are skipped without advancing, so "a b" puts
        /// 'a' at offset 0 and 'b' at 10.
        /// </summary>
        public static void DrawText(Vector3 inPosition, string inText)
        {
            string text = inText.ToLower();
            Vector3 headXY = Instance.editorCamera.WorldToScreenPoint(inPosition);

            int index = 0;
            for(int i=0;i<text.Length;++i)
            {
                if(Instance.texturePathLookup.ContainsKey(text[i]))
                {
                    Vector3 charPos = Instance.editorCamera.ScreenToWorldPoint(new Vector3(headXY.x + index, headXY.y, headXY.z));
                    Gizmos.DrawIcon(charPos, Instance.texturePathLookup[text[i]]);
                    index += CHAR_TEXTURE_WIDTH;
                }
            }
        }
        /// <summary>
        /// Same as DrawText, but the first character starts 20 pixels right of the projected point.
        /// </summary>
        public static void DrawTextPlus(Vector3 inPosition, string inText)
        {
            string text = inText.ToLower();
            Vector3 headXY = Instance.editorCamera.WorldToScreenPoint(inPosition);

            int index = 20;
            for (int i = 0; i < text.Length; ++i)
            {
                if (Instance.texturePathLookup.ContainsKey(text[i]))
                {
                    Vector3 charPos = Instance.editorCamera.ScreenToWorldPoint(new Vector3(headXY.x + index, headXY.y, headXY.z));
                    Gizmos.DrawIcon(charPos, Instance.texturePathLookup[text[i]]);
                    index += CHAR_TEXTURE_WIDTH;
                }
            }
        }
        /// <summary>
        /// A segment in the plane's local frame; it is rotated and offset only when DrawPlane draws
        /// it.
        /// </summary>
        public class LineData
        {
            public Vector3 Start = Vector3.zero;
            public Vector3 End = Vector3.zero;
            public LineData()
            { }
            public LineData(Vector3 inStart, Vector3 inEnd)
            {
                Start = inStart;
                End = inEnd;
            }
        }
        /// <summary>
        /// Samples a point every 0.1 radians while below 2π, about 63 points, in local XY. The
        /// points are rotated to lie perpendicular to inDireciton around inCenter, then neighbours
        /// are joined and the loop closes back to the first point.
        /// </summary>
        public static void DrawCircle(Vector3 inCenter, Vector3 inDireciton, float inRadius, Color inColor)
        {
            Quaternion rotation = Quaternion.LookRotation(inDireciton);
            LinkedList<Vector3> points = new LinkedList<Vector3>();
            for (float thr = 0; thr < Mathf.PI * 2; thr += 0.1f)
            {
                float x = inRadius * Mathf.Cos(thr);
                float y = inRadius * Mathf.Sin(thr);
                Vector3 position = new Vector3(x, y, 0);
                position = rotation * position;
                position += inCenter;
                points.AddLast(position);
            }
            Gizmos.color = inColor;
            Vector3 firstPos = points.First.Value;
            Vector3 srcPos = firstPos;
            points.RemoveFirst();
            foreach(var p in points)
            {
                Gizmos.DrawLine(srcPos, p);
                srcPos = p;
            }
            Gizmos.DrawLine(srcPos, firstPos);
        }
        /// <summary>
        /// Zero grid counts make DrawPlane draw only the border.
        /// </summary>
        public static void DrawRect(Vector3 inCenter, Vector3 inDirection, Vector2 inSize, Color inColor)
        {

            DrawPlane(inCenter, inDirection, inSize, 0, 0, inColor);
        }

        /// <summary>
        /// Builds border and optional grid lines around the local origin, then rotates each so the
        /// plane faces inDireciton and offsets it by inCenter. Counts of zero or less add no grid.
        /// </summary>
        public static void DrawPlane(Vector3 inCenter, Vector3 inDireciton, Vector2 inSize, int inWidthGrid,int inHeightGrid, Color inColor)
        {
            List<LineData> lineList = new List<LineData>();

            // Corners: A top-left, B top-right, C bottom-right, D bottom-left.
            var A = new Vector3(-inSize.x/2, inSize.y/2,0);
            var B = new Vector3(inSize.x / 2, inSize.y / 2, 0);
            var C = new Vector3(inSize.x / 2, -inSize.y / 2, 0);
            var D = new Vector3(-inSize.x / 2, -inSize.y / 2, 0);

            lineList.Add(new LineData(A, B));
            lineList.Add(new LineData(B, C));
            lineList.Add(new LineData(C, D));
            lineList.Add(new LineData(D, A));
            // Vertical lines at each size.x / count step, with both ends included, so the outer
            // two overlap the border. Width 4 with count 2 gives lines at x = -2, 0 and 2.
            if(inWidthGrid>0)
            {
                var gridDis = inSize.x / inWidthGrid;
                for(int i=0;i<=inWidthGrid;++i)
                {
                    lineList.Add(new LineData(A + new Vector3(gridDis * i, 0, 0), D + new Vector3(gridDis * i, 0, 0)));
                }

            }
            // Horizontal lines are stepped up from edge D-C the same way, using size.y / count.
            if (inHeightGrid > 0)
            {
                var gridDis = inSize.y / inHeightGrid;
                for (int i = 0; i<=inHeightGrid; ++i)
                {
                    lineList.Add(new LineData(D + new Vector3(0,gridDis * i,0), C + new Vector3(0,gridDis * i,0)));
                }

            }

            Gizmos.color = inColor;
            var rotation = Quaternion.LookRotation(inDireciton);
            foreach (var p in lineList)
            {
                var v1 = rotation * p.Start + inCenter;
                var v2 = rotation * p.End + inCenter;
                Gizmos.DrawLine(v1, v2);
            }
        }

        /// <summary>
        /// Two lines of length 2 * inRadius along local X and Y, after rotation to face
        /// inDireciton.
        /// </summary>
        public static void DrawCross(Vector3 inCenter, Vector3 inDireciton, float inRadius, Color inColor)
        {
            var rotation = Quaternion.LookRotation(inDireciton);
            Vector3 top = rotation * new Vector3(0, inRadius, 0) + inCenter;
            Vector3 bottom = rotation * new Vector3(0, -inRadius, 0) + inCenter;
            Vector3 left = rotation * new Vector3(-inRadius, 0, 0) + inCenter;
            Vector3 right = rotation * new Vector3(inRadius, 0, 0) + inCenter;

            Gizmos.color = inColor;
            Gizmos.DrawLine(top, bottom);
            Gizmos.DrawLine(left, right);
        }
        /// <summary>
        /// Only the direction of inVector is used; the line is always inLength long.
        /// </summary>
        public static void DrawVector(Vector3 inPosition, Vector3 inVector, float inLength, Color inColor)
        {
            var target = inPosition + (inVector.normalized * inLength);
            Gizmos.color = inColor;
            Gizmos.DrawLine(inPosition, target);
        }
        /// <summary>
        /// The side axis is dir turned 90° about world up, and the up axis is their cross product.
        /// Each size component is a half-extent, so inSize (1, 1, 1) gives a 2-unit box. A vertical
        /// dir gives a zero cross product and a degenerate box.
        /// </summary>
        public static void DrawWireCube(Vector3 inCenter, Vector3 inDirection,Vector3 inSize,Color inColor)
        {
            var dir = inDirection.normalized;
            Vector3 leftdir = Quaternion.AngleAxis(90, Vector3.up) * dir;
            Vector3 up = Vector3.Cross(dir, leftdir).normalized;

            Vector3 p1, p2, p3, p4, p5, p6, p7, p8;

            Vector3 left = -leftdir * inSize.x;
            Vector3 right = leftdir * inSize.x;
            Vector3 top = up * inSize.y;
            Vector3 bottom = -up * inSize.y;
            Vector3 front = dir * inSize.z;
            Vector3 back = -dir * inSize.z;

            // p1-p4 form the front face and p5-p8 the back; the lines below outline each face,
            // then join them.
            p1 = inCenter + left + top + front;
            p2 = inCenter + right + top + front;
            p3 = inCenter + left + bottom + front;
            p4 = inCenter + right + bottom + front;

            p5 = inCenter + left + top + back;
            p6 = inCenter + right + top + back;
            p7 = inCenter + left + bottom + back;
            p8 = inCenter + right + bottom + back;

            Gizmos.color = inColor;
            Gizmos.DrawLine(p1, p2);
            Gizmos.DrawLine(p2,p4);
            Gizmos.DrawLine(p4,p3);
            Gizmos.DrawLine(p3,p1);

            Gizmos.DrawLine(p5,p6);
            Gizmos.DrawLine(p6,p8);
            Gizmos.DrawLine(p8,p7);
            Gizmos.DrawLine(p7,p5);

            Gizmos.DrawLine(p1,p5);
            Gizmos.DrawLine(p2,p6);
            Gizmos.DrawLine(p4,p8);
            Gizmos.DrawLine(p3,p7);


        }
        /// <summary>
        /// inStart is the midpoint of one edge: the rectangle spans inSide * x each way and
        /// inForward * y ahead. With unit vectors, x = 1 and y = 3 give a 2 by 3 rectangle.
        /// </summary>
        public static void DrawWireRect(Vector3 inStart,float x,float y,Vector3 inSide, Vector3 inForward,Color inColor)
        {
            Vector3 deltaX = inSide * x;
            Vector3 deltaY = inForward * y;
            Vector3 a = inStart + deltaY - deltaX;
            Vector3 b = inStart + deltaY + deltaX;
            Vector3 c = inStart - deltaX;
            Vector3 d = inStart + deltaX;

            Gizmos.color = inColor;
            Gizmos.DrawLine(a, b);
            Gizmos.DrawLine(b, d);
            Gizmos.DrawLine(d, c);
            Gizmos.DrawLine(c, a);

        }
        /// <summary>
        /// Same corners as DrawWireRect, drawn with Debug.DrawLine so it can be called outside
        /// gizmo callbacks.
        /// </summary>
        public static void DrawWireRectDebug(Vector3 inStart, float x, float y, Vector3 inSide, Vector3 inForward, Color inColor)
        {
            Vector3 deltaX = inSide * x;
            Vector3 deltaY = inForward * y;
            Vector3 a = inStart + deltaY - deltaX;
            Vector3 b = inStart + deltaY + deltaX;
            Vector3 c = inStart - deltaX;
            Vector3 d = inStart + deltaX;

            Debug.DrawLine(a, b, inColor);
            Debug.DrawLine(b, d, inColor);
            Debug.DrawLine(d, c, inColor);
            Debug.DrawLine(c, a, inColor);

        }

        /// <summary>
        /// The tip is at inDir * inLength, and the other two vertices are that offset turned 120°
        /// each way about world up. inDir is not normalized, so its length scales the triangle.
        /// </summary>
        public static void DrawTriangle(Vector3 inCenter, Vector3 inDir,float inLength,Color inColor)
        {
            Vector3 head = inCenter + inDir * inLength;
            Vector3 right = inCenter + Quaternion.AngleAxis(120,Vector3.up) * inDir * inLength;
            Vector3 left = inCenter + Quaternion.AngleAxis(-120, Vector3.up) * inDir * inLength;
            Gizmos.color = inColor;
            Gizmos.DrawLine(head, right);
            Gizmos.DrawLine(right, left);
            Gizmos.DrawLine(left, head);
        }
        /// <summary>
        /// As the 120° overload, but the back vertices are turned ±inAngle; an inAngle of 120
        /// reproduces it.
        /// </summary>
        public static void DrawTriangle(Vector3 inCenter, Vector3 inDir, float inLength,float inAngle, Color inColor)
        {
            Vector3 head = inCenter + inDir * inLength;
            Vector3 right = inCenter + Quaternion.AngleAxis(inAngle, Vector3.up) * inDir * inLength;
            Vector3 left = inCenter + Quaternion.AngleAxis(-inAngle, Vector3.up) * inDir * inLength;
            Gizmos.color = inColor;
            Gizmos.DrawLine(head, right);
            Gizmos.DrawLine(right, left);
            Gizmos.DrawLine(left, head);
        }

        /// <summary>
        /// Built facing local +Z, then rotated to point along inFaceDirection.
        /// </summary>
        public static void DrawTriangle(Vector3 inCenter, float inRadius, Vector3 inFaceDirection, Color inColor)
        {
            Vector3 defaultDir = new Vector3(0, 0, 1);
            Vector3 head = defaultDir * inRadius;
            Vector3 right = Quaternion.AngleAxis(120, Vector3.up) * defaultDir * inRadius;
            Vector3 left = Quaternion.AngleAxis(-120, Vector3.up) * defaultDir * inRadius;

            var rot = Quaternion.LookRotation(inFaceDirection);
            head = rot * head + inCenter;
            right = rot * right + inCenter;
            left = rot * left + inCenter;

            var rawColor = Gizmos.color;
            Gizmos.color = inColor;
            Gizmos.DrawLine(head, right);
            Gizmos.DrawLine(right, left);
            Gizmos.DrawLine(left, head);
            Gizmos.color = rawColor;
        }
        /// <summary>
        /// Draws a dashed shaft from 10% to 90% of the way from source to target, with equal dashes
        /// and gaps, plus a head at 90%. Distance 10 with 4 dots gives a span of 8, linLength 1 and
        /// dashes at 1-2, 3-4, 5-6 and 7-8 units from the source.
        /// </summary>
        public static void DrawArrow(Vector3 inSource, Vector3 inTarget, int inDotCount, Color inColor)
        {
            // Guards the division by inDotCount below.
            if(inDotCount <= 0)
            {
                return;
            }

            Vector3 deltaPos = inTarget - inSource;
            Vector3 dir = deltaPos.normalized;

            Vector3 startPoint = inSource + deltaPos * 0.1f;
            Vector3 endPoint = inSource + deltaPos * 0.9f;
            // Half of one dot's share of the span, so each dot gets one dash slot and one gap
            // slot.
            float linLength = (startPoint - endPoint).magnitude / inDotCount * 0.5f;

            Gizmos.color = inColor;

            for (int i = 0; i < inDotCount * 2; i += 2)
            {
                Gizmos.DrawLine(startPoint + i * dir * linLength, startPoint + (i+1) * dir * linLength);
            }
            // Head lines point back from the 90% mark, turned ±45° about world up, and are two
            // slots long.
            Gizmos.DrawLine(endPoint, Quaternion.AngleAxis(45, Vector3.up) * -dir * linLength * 2+ endPoint);
            Gizmos.DrawLine(endPoint, Quaternion.AngleAxis(-45, Vector3.up) * -dir * linLength * 2+ endPoint);
        }

        /// <summary>
        /// Like DrawArrow, but dashes and gaps swap every second so the line seems to move.
        /// </summary>
        public static void DrawArowAnimation(Vector3 inSource, Vector3 inTarget, int inDotCount, Color inColor)
        {
            if (inDotCount <= 0)
            {
                return;
            }

            Vector3 deltaPos = inTarget - inSource;
            Vector3 dir = deltaPos.normalized;

            Vector3 startPoint = inSource + deltaPos * 0.1f;
            Vector3 endPoint = inSource + deltaPos * 0.9f;
            float linLength = (startPoint - endPoint).magnitude / inDotCount * 0.5f;

            Gizmos.color = inColor;
            //用时间控制虚线的animation
            if ((int)(Time.time % 2) == 1)
            {
                // Odd seconds draw the even slots, matching DrawArrow.
                for (int i = 0; i < inDotCount * 2; i += 2)
                {
                    Gizmos.DrawLine(startPoint + i * dir * linLength, startPoint + (i + 1) * dir * linLength);
                }
            }
            else
            {
                // Even seconds draw the former gaps; the last one ends exactly at the 90% mark.
                for (int i = 1; i < inDotCount * 2; i += 2)
                {
                    Gizmos.DrawLine(startPoint + i * dir * linLength, startPoint + (i + 1) * dir * linLength);
                }
            }

            Gizmos.DrawLine(endPoint, Quaternion.AngleAxis(45, Vector3.up) * -dir * linLength * 2 + endPoint);
            Gizmos.DrawLine(endPoint, Quaternion.AngleAxis(-45, Vector3.up) * -dir * linLength * 2 + endPoint);
        }
    }
}
