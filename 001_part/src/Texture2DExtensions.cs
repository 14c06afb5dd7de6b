/*
 * Crops a texture to a centered square and scales a square copy to a given size by
 * nearest-neighbor sampling, returning new textures. Both read with GetPixel, so the source must
 * be readable.
 */
using UnityEngine;

public static class Texture2DExtensions
{
    public static Texture2D AsRect(this Texture2D texture) {
       
        int size = Mathf.Min(texture.width, texture.height);
        // Centers the crop: a 300x200 texture gives size 200, startX 50, startY 0.
        int startX = (texture.width - size) / 2;
        int startY = (texture.height - size) / 2;

        Color[] pixels = new Color[size * size];
        // Fills rows bottom-up with x varying fastest, the order SetPixels expects.
        for (int i = 0; i < size * size; i++)  {
            int x = startX + i % size;
            int y = startY + i / size;
            pixels[i] = texture.GetPixel(x, y);
        }

        Texture2D newTexture = new Texture2D(size, size);
        newTexture.SetPixels(pixels);
        newTexture.Apply();

        return newTexture;
    }

    public static Texture2D ResizeAsRect(this Texture2D texture, int size) {

        Texture2D squareTexture = texture.AsRect();
        Texture2D newTexture = new Texture2D(size, size);
        // Source pixels per target pixel: cropping to 200 and resizing to 100 gives 2, so target
        // (x, y) samples (2x, 2y).
        float ratio = (float)squareTexture.width / (float)size;

        Color[] pixels = new Color[size * size];
        for (int i = 0; i < pixels.Length; i++)  {
            int x = i % size;
            int y = i / size;
            int pixelX = Mathf.FloorToInt(x * ratio);
            int pixelY = Mathf.FloorToInt(y * ratio);
            pixels[i] = squareTexture.GetPixel(pixelX, pixelY);
        }

        newTexture.SetPixels(pixels);
        newTexture.Apply();
        // The cropped intermediate is destroyed here; the caller owns the returned texture.
        Object.Destroy(squareTexture);

        return newTexture;
    }
}
