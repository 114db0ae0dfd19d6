// Stand-in for the Unity engine: cameras, textures, sprites, meshes and materials (a renderer that draws nothing).
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A camera; Render draws nothing, it fills the target texture with the background colour.</summary>
    public class Camera : Behaviour
    {
        private static Camera _Main;

        /// <summary>The first enabled camera on an active object of the scene, kept while it stays so.</summary>
        public static Camera main => _Main != null && _Main.isActiveAndEnabled ? _Main : _Main = FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled);

        public float aspect = 16f / 9f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public int cullingMask = -1;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public RenderTexture targetTexture;

        public void Render() => targetTexture?.Fill(backgroundColor);
    }

    /// <summary>A picture of width by height pixels.</summary>
    public class Texture : Object
    {
        internal Color[] _Pixels;
        private int _Width, _Height;

        internal Texture(int width, int height)
        {
            _Width = width;
            _Height = height;
            _Pixels = new Color[width * height];
        }

        public virtual int width => _Width;
        public virtual int height => _Height;

        internal void Fill(Color colour) => Array.Fill(_Pixels, colour);
    }

    /// <summary>A texture a camera renders into; ReadPixels copies from the active one.</summary>
    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth) : base(width, height) { }
    }

    /// <summary>A texture whose pixels can be read and written (row by row from the bottom left).</summary>
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : base(width, height) { }

        public Color GetPixel(int x, int y) => _Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                _Pixels[y * width + x] = color;
            }
        }

        public Color[] GetPixels() => (Color[])_Pixels.Clone();

        public void SetPixels(Color[] colors) => SetPixels(0, 0, width, height, colors);

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    _Pixels[(y + j) * width + x + i] = colors[j * blockWidth + i];
                }
            }
        }

        /// <summary>Copies the source rect of RenderTexture.active into this texture at (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var from = RenderTexture.active;
            for (int j = 0; j < (int)source.height; j++)
            {
                for (int i = 0; i < (int)source.width; i++)
                {
                    int sx = (int)source.x + i, sy = (int)source.y + j;
                    if (sx < from.width && sy < from.height)
                    {
                        SetPixel(destX + i, destY + j, from._Pixels[sy * from.width + sx]);
                    }
                }
            }
        }

        public void Apply() { }
    }

    /// <summary>A 2D image asset.</summary>
    public class Sprite : Object { }

    /// <summary>A mesh; only its bounds are kept.</summary>
    public class Mesh : Object
    {
        public Bounds bounds;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;

        public Material material { get => sharedMaterial; set => sharedMaterial = value; }
    }

    public class MeshRenderer : Renderer { }
}

namespace UnityEngine.U2D
{
    /// <summary>Keeps pixel art crisp; the minimap capture turns it off and on again.</summary>
    public class PixelPerfectCamera : MonoBehaviour { }
}

namespace UnityEngine.Rendering
{
    /// <summary>Present so that <c>using UnityEngine.Rendering;</c> compiles.</summary>
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
