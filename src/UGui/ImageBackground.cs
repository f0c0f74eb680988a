/*
 * Builds a horizontal strip of ImageTarget copies under ImageRoot and scrolls it endlessly.
 * Initial pools enough copies to span this RectTransform's width plus two spare tiles and lays
 * them out edge to edge, resetting ImageRoot first. LateUpdate then moves only ImageRoot, wrapping
 * its x offset every image width.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class ImageBackground : MonoBehaviour
    {
        public RectTransform ImageRoot;

        public Image ImageTarget;

        public float MoveSpeed;


        // 实际上背景图底图的偏移值
        public float Offset { get; protected set; }

        // 背景图的所有transform和Image
        public List<RectTransform> Transforms { get; protected set; }

        public List<Image> Images { get; protected set; }

        // 单张图的宽度
        public float ImageWidth { get; protected set; }

        // 背景图长度初始化位置
        public Vector2 ZeroPos { get; protected set; }

        // 单张图片的宽度偏移宽度
        public Vector2 Width { get; protected set; }

        // 背景图张数
        public int ImageCounts { get; protected set; }

        private float _startX;


        private void Start()
        {
            Initial();
        }

        private void LateUpdate()
        {
            UpdateMove();
        }

        public void Initial()
        {
            RectTransform rect = GetComponent<RectTransform>();
            RectTransform imageRct = ImageTarget.GetComponent<RectTransform>();

            // 每次初始化的时候，都要重置偏移量
            ImageRoot.anchoredPosition = new Vector2(0f, 0f);
            if (rect == null || imageRct == null)
            {
                Debug.LogError("ImageBackgorund only work under Canvas");
                return;
            }

            // Example: a view 1000 wide with 400-wide images needs CeilToInt(2.5) + 2 = 5 copies.
            // The first sits at x = -(400 + 1000) / 2 = -700, followed by -300, 100, 500 and 900.
            ImageWidth = imageRct.rect.width;
            // 计算出关卡的展示背景图需要多少张
            ImageCounts = Mathf.CeilToInt(rect.rect.width / imageRct.rect.width) + 2;
            // 复制好多张背景图，放进ImageRoot的GameObject中
            Images = ImageRoot.gameObject.GetComponentsInChildren<Image>(ImageTarget, ImageCounts);
            // 所有（第一面和第二张）的背景图变换
            Transforms = new List<RectTransform>();

            // 计算0点值
            ZeroPos = new Vector2(-(imageRct.rect.width + rect.rect.width) / 2, imageRct.anchoredPosition.y);
            // 计算偏移值
            Width = new Vector2(imageRct.rect.width, 0);

            //为背景图赋值
            for (int i = 0; i < ImageCounts; i++)
            {
                Image image = Images[i];
                RectTransform imgRct = image.GetComponent<RectTransform>();
                // Tiles are placed one image width apart starting from ZeroPos, so neighbours
                // touch.
                imgRct.anchoredPosition = ZeroPos + i * Width;
                image.name = "bg_" + i;

                Transforms.Add(imgRct);
            }
        }

        /// <summary>
        /// 实现背景图的无限滚动
        /// </summary>
        private void UpdateMove()
        {
            Offset += Time.deltaTime * MoveSpeed;
            // The modulo keeps ImageRoot within one tile width of its start, and because every
            // tile shows the same image the jump back is not visible. With a negative MoveSpeed
            // the remainder is negative, so the offset ranges between -ImageWidth and ImageWidth.
            ImageRoot.anchoredPosition = new Vector2(Offset % ImageWidth, 0f);
        }
    }
}
