/*
 * Paints a skin onto a texture through a mask and builds small skin thumbnails. The constructor
 * needs skin and mask at least as large as the texture; any exception, such as an index out of
 * range, leaves result null. CreateSkinThumb multiplies a 24 by 24 copy of the skin's lower-left
 * 128-pixel square into a 28 by 28 icon.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class SkinBuilder
{
    public Texture2D result;

    public SkinBuilder(Texture2D texture, Texture2D skin, Texture2D mask)
    {
        try
        {
            this.result = new Texture2D((int) texture.width, (int) texture.height);
            Color[] pixels = texture.GetPixels();
            Color[] skinPixels = skin.GetPixels();
            Color[] maskPixels = mask.GetPixels();
            for (int i = 0; i < this.result.width; i++)
            {
                for (int j = 0; j < this.result.height; j++)
                {
                    // GetPixels goes row by row from the bottom, so pixel (3, 2) of a 256-wide
                    // texture is index 515.
                    int index = i + (j * this.result.width);
                    Color skinColor = new Color(skinPixels[index].r * maskPixels[index].r, skinPixels[index].g * maskPixels[index].g, skinPixels[index].b * maskPixels[index].b, maskPixels[index].a);
                    float inverseAlpha = 1f - skinColor.a;
                    // Mask alpha is the blend weight: at 0.25 the pixel keeps 75% of the base and
                    // adds 25% of the mask-tinted skin, and the three-argument Color leaves it
                    // fully opaque.
                    Color blended = new Color((pixels[index].r * inverseAlpha) + (skinColor.r * skinColor.a), (pixels[index].g * inverseAlpha) + (skinColor.g * skinColor.a), (pixels[index].b * inverseAlpha) + (skinColor.b * skinColor.a));
                    this.result.SetPixel(i, j, blended);
                }
            }
            this.result.filterMode = FilterMode.Trilinear;
            this.result.Apply();
        }
        catch
        {
            Debug.Log("Failed to create skin");
            this.result = null;
        }
    }

    public static void CreateSkinThumb(Skin skin, Texture2D icon)
    {
        Texture2D scaled = new Texture2D(0x80, 0x80);
        scaled.SetPixels(0, 0, 0x80, 0x80, skin.texture.GetPixels(0, 0, 0x80, 0x80));
        TextureScale.Bilinear(scaled, 0x18, 0x18);
        scaled.Apply();
        skin.thumb = new Texture2D(0x1c, 0x1c);
        Color[] pixels = icon.GetPixels();
        Color[] scaledPixels = scaled.GetPixels();
        for (int i = 0; i < 0x1c; i++)
        {
            for (int j = 0; j < 0x1c; j++)
            {
                Color iconColor = pixels[(j * 0x1c) + i];
                // Skin covers columns 1 to 24 and rows 3 to 26, offset back to index the 24-wide
                // copy; the ring around it (one column left, three right, three rows below, one
                // above) keeps the plain icon.
                if (((i > 0) && (j > 2)) && ((i < 0x19) && (j < 0x1b)))
                {
                    skin.thumb.SetPixel(i, j, iconColor * scaledPixels[((j - 3) * 0x18) + (i - 1)]);
                }
                else
                {
                    skin.thumb.SetPixel(i, j, iconColor);
                }
            }
        }
        skin.thumb.Apply();
    }
}
