// Stand-in for UnityEngine's textures, sprites, meshes, materials and renderers (not Unity's code):
// textures hold real RGBA32 pixels, row 0 at the bottom as in Unity; PNG/JPG go through StbImageSharp.
using System;
using System.IO;

namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        Color32[] pixels;

        public Texture2D(int width, int height) => Reinitialize(width, height);

        void Reinitialize(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }

        // Out-of-range coordinates repeat or clamp by wrapMode, as Unity does.
        int Index(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Repeat)
            {
                x = ((x % width) + width) % width;
                y = ((y % height) + height) % height;
            }
            else
            {
                x = Math.Clamp(x, 0, width - 1);
                y = Math.Clamp(y, 0, height - 1);
            }
            return y * width + x;
        }

        public Color GetPixel(int x, int y) => pixels[Index(x, y)];

        public Color32[] GetPixels32() => (Color32[])pixels.Clone();

        public void SetPixels(Color[] colors)
        {
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = colors[i];
        }

        /// <summary>
        /// Apply does nothing in this stub, unlike Unity, where it uploads changed pixels to the
        /// GPU; here GetPixel and GetPixels32 read the pixel array directly, so changes show at
        /// once.
        /// </summary>
        public void Apply() { }

        // RGBA bytes in image order (top row first).
        internal byte[] ToImageBytes()
        {
            byte[] data = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[y * width + x];
                    int o = ((height - 1 - y) * width + x) * 4;
                    data[o] = c.r;
                    data[o + 1] = c.g;
                    data[o + 2] = c.b;
                    data[o + 3] = c.a;
                }
            }
            return data;
        }

        internal void FromImageBytes(byte[] data, int w, int h)
        {
            Reinitialize(w, h);
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int o = ((h - 1 - y) * w + x) * 4;
                    pixels[y * w + x] = new Color32(data[o], data[o + 1], data[o + 2], data[o + 3]);
                }
            }
        }
    }

    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            StbImageSharp.ImageResult image;
            try
            {
                image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            tex.FromImageBytes(image.Data, image.Width, image.Height);
            return true;
        }

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            using MemoryStream stream = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(tex.ToImageBytes(), tex.width, tex.height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }

        public static byte[] EncodeToJPG(this Texture2D tex)
        {
            using MemoryStream stream = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WriteJpg(tex.ToImageBytes(), tex.width, tex.height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, 75);
            return stream.ToArray();
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public float pixelsPerUnit => 100f;
        public Vector4 border { get; private set; }

        /// <summary>
        /// This stub ignores rect and pivot, and border stays zero, unlike Unity, which cuts the
        /// sprite from rect and places it by pivot; pixelsPerUnit is fixed at Unity's default of
        /// 100.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }

    public class Mesh : Object
    {
        public Rendering.IndexFormat indexFormat { get; set; }
        public Vector3[] vertices { get; set; }
        public Vector2[] uv { get; set; }
        public int[] triangles { get; set; }
    }

    public class Material : Object
    {
        public Texture mainTexture { get; set; }
    }

    public class Renderer : Component
    {
        Material material_;

        public bool enabled { get; set; } = true;
        public Material material { get => material_ ??= new Material(); set => material_ = value; }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        /// <summary>
        /// An empty body in this stub, unlike Unity, which stores the positions and draws the line
        /// through them.
        /// </summary>
        public void SetPositions(Vector3[] positions) { }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public Vector2 size { get; set; }
    }
}

namespace UnityEngine.Rendering
{
    public enum IndexFormat { UInt16, UInt32 }
}
