// Stand-in for the engine's Texture, Texture2D and Sprite: sizes and a real pixel array (no image is ever drawn).
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        protected Texture() { }

        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        /// <summary>The block's pixels, row by row from its bottom-left corner.</summary>
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > width || y + blockHeight > height)
                throw new ArgumentException("Texture rectangle is out of bounds (" + x + " + " + blockWidth + " > " + width + " or " + y + " + " + blockHeight + " > " + height + ")");
            var block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                Array.Copy(pixels, (y + j) * width + x, block, j * blockWidth, blockWidth);
            return block;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != pixels.Length)
                throw new ArgumentException("Texture2D.SetPixels: size of data to be filled was " + (colors?.Length ?? 0) + ", the texture holds " + pixels.Length);
            Array.Copy(colors, pixels, pixels.Length);
        }

        /// <summary>Nothing to upload: the pixels are already where GetPixels reads them.</summary>
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get; private set; }

        /// <summary>A sprite of a rectangle of the texture (unpacked, so rect and textureRect are the same).</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, textureRect = rect };
        }
    }
}
