/*
 * Captures a rectangle of what the attached camera just drew into a new Texture2D and can show it
 * on a Renderer's material and on a UI Image. TakeScreenShot only stores the request and sets
 * grab. The pixels are read in OnPostRender, which Unity calls after this camera renders, and
 * IsFinished turns true once that has happened.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenShot : MonoBehaviour
{
    public bool grab;
    public int DEFAULT_SIZE = 128;

    public UnityEngine.Renderer DisplayRenderer;
    public Image DisplayImage;

    /// <summary>
    /// Source corner and size are given in a 1136x640 reference space and scaled in OnPostRender;
    /// the destination offset is used unscaled.
    /// </summary>
    public int ReadSourceX;
    public int ReadSourceY;
    public int ReadDestX;
    public int ReadDestY;
    public int WidthSize;
    public int HeightSize;

    private Texture2D renderTex;
    public Texture2D ScreenShotTexture
    {
        get { return renderTex; }
    }
    public bool IsFinished
    {
        get { return renderTex != null; }
    }

    private Camera MyCamera;
    private Image mDisplayImage;

    void OnDestroy()
    {
        renderTex = null;
        MyCamera = null;
        mDisplayImage = null;
    }

    void Awake()
    {
        MyCamera = GetComponent<Camera>();
    }

    void OnPostRender()
    {
        if (!grab)
            return;

        if (mDisplayImage == null)
            mDisplayImage = DisplayImage;

        if (WidthSize == 0)
            WidthSize = DEFAULT_SIZE;

        if (HeightSize == 0)
            HeightSize = DEFAULT_SIZE;

        // A 2272x1280 camera gives factors 2 and 2, so the default 128x128 request reads 256x256
        // pixels; CeilToInt rounds any fraction up.
        float sizeX = MyCamera.pixelWidth / 1136f;
        float sizeY = MyCamera.pixelHeight / 640f;

        int width = Mathf.CeilToInt(WidthSize * sizeX);
        int height = Mathf.CeilToInt(HeightSize * sizeY);
        int readSourceX = Mathf.CeilToInt(ReadSourceX * sizeX);
        int readSourceY = Mathf.CeilToInt(ReadSourceY * sizeY);

        renderTex = new Texture2D(width, height);
        renderTex.ReadPixels(new Rect(readSourceX, readSourceY, width, height), ReadDestX, ReadDestY, false);
        renderTex.Apply();

        if (DisplayRenderer != null)
            DisplayRenderer.material.mainTexture = renderTex;

        if (mDisplayImage != null)
        {
            mDisplayImage.sprite = Sprite.Create(renderTex, new Rect(0, 0, renderTex.width, renderTex.height), new Vector2(0.5f, 0.5f));

            // Cleared so the next capture falls back to DisplayImage unless TakeScreenShot passes
            // another image.
            mDisplayImage = null;
        }

        grab = false;
    }

    public void TakeScreenShot(Image inImage, int inWidth = 0, int inHeight = 0, int inRectX = 0, int inRectY = 0)
    {
        mDisplayImage = inImage;

        TakeScreenShot(inWidth, inHeight, inRectX, inRectY);
    }

    public void TakeScreenShot(int inWidth = 0, int inHeight = 0, int inRectX = 0, int inRectY = 0)
    {
        WidthSize = inWidth;
        HeightSize = inHeight;

        ReadSourceX = inRectX;
        ReadSourceY = inRectY;

        renderTex = null;

        grab = true;
    }

}
