/*
 * Turns encoded image bytes, read from a file or passed in directly, into Unity textures and
 * sprites.
 */
using UnityEngine;
using System.IO;

namespace Util
{
    public class ImageUtil
    {

        public static Sprite createSpriteFromFile(string path)
        {
            // Reads the whole file into memory; File.ReadAllBytes throws if the path is missing or
            // cannot be read.
            byte[] readBinary = File.ReadAllBytes(path);
            // The 0 by 0 size is only a starting point, because LoadImage resizes the texture to
            // the decoded image.
            Texture2D texture = new Texture2D(0, 0, TextureFormat.RGB24, false);
            texture.LoadImage(readBinary);

            // The sprite covers the whole decoded texture and has its pivot at the centre.
            return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }

        public static Sprite createSpriteFromBytes(byte[] image)
        {
            Texture2D texture = new Texture2D(0, 0, TextureFormat.RGB24, false);
            texture.LoadImage(image);

            return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }

        public static Texture createTextureFromBytes(byte[] image)
        {
            Texture2D texture = new Texture2D(0, 0, TextureFormat.RGB24, false);
            texture.LoadImage(image);

            return texture;
        }
    }
}
