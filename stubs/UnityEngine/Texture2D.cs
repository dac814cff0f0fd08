// Stand-in for Unity's Texture2D: RGBA pixels in memory; PNG reading and writing hand on to
// ImageSharp.
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        private Color[] pixels;

        public int width { get; private set; }

        public int height { get; private set; }

        public Texture2D(int width, int height)
        {
            Resize(width, height);
        }

        private void Resize(int newWidth, int newHeight)
        {
            width = newWidth;
            height = newHeight;
            pixels = new Color[newWidth * newHeight];
        }

        public Color[] GetPixels()
        {
            return (Color[])pixels.Clone();
        }

        public void SetPixels(Color[] colors)
        {
            colors.CopyTo(pixels, 0);
        }

        /// <summary>
        /// Does nothing here, while Unity uploads the pixels to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        /// <summary>
        /// Rows run bottom to top, as in Unity.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            try
            {
                using Image<Rgba32> image = Image.Load<Rgba32>(data);
                Resize(image.Width, image.Height);
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        Rgba32 p = image[x, height - 1 - y];
                        pixels[y * width + x] = new Color(p.R / 255f, p.G / 255f, p.B / 255f, p.A / 255f);
                    }
                }
                return true;
            }
            catch (UnknownImageFormatException)
            {
                return false;
            }
        }

        public byte[] EncodeToPNG()
        {
            using Image<Rgba32> image = new Image<Rgba32>(width, height);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[y * width + x];
                    image[x, height - 1 - y] = new Rgba32(c.r, c.g, c.b, c.a);
                }
            }
            using MemoryStream stream = new MemoryStream();
            image.SaveAsPng(stream);
            return stream.ToArray();
        }
    }
}
