// Stand-in for the Unity engine's rendering types: Sprite, Texture2D (PNG decoding through
// StbImageSharp), Material, Renderer, SpriteRenderer, Camera, Screen, ParticleSystem and
// Gradient. Nothing is drawn: example/ reads the sprites to print the board as text.
using System.Linq;
using StbImageSharp;

namespace UnityEngine
{
    public class Texture : Object
    {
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

        // The engine's origin is the bottom-left pixel.
        public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];

        public bool LoadImage(byte[] data)
        {
            ImageResult img = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
            width = img.Width;
            height = img.Height;
            pixels = new Color[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = ((height - 1 - y) * width + x) * 4;
                    byte[] d = img.Data;
                    pixels[y * width + x] = new Color(d[i] / 255f, d[i + 1] / 255f, d[i + 2] / 255f, d[i + 3] / 255f);
                }
            return true;
        }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }

        /// <summary>
        /// The pivot is ignored and the texture is not kept, only its name; the engine's Sprite
        /// keeps both.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { rect = rect, pixelsPerUnit = pixelsPerUnit, name = texture.name };
    }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class Renderer : Component
    {
        public Material material = new Material();
        public virtual Bounds bounds => new Bounds(Vector3.zero);
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public string sortingLayerName = "Default";
        public int sortingOrder;

        // World size is the sprite's size in units times the object's scale.
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                Vector3 s = transform.lossyScale;
                return new Bounds(new Vector3(sprite.rect.width / sprite.pixelsPerUnit * Mathf.Abs(s.x),
                    sprite.rect.height / sprite.pixelsPerUnit * Mathf.Abs(s.y), 0f));
            }
        }
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Does nothing here; the engine starts the system emitting.
        /// </summary>
        public void Play() { }
    }

    public class Gradient { }

    public static class Screen
    {
        /// <summary>
        /// 720 by 1280 unless something assigns these fields; the engine reports the actual screen
        /// size.
        /// </summary>
        public static int width = 720;
        public static int height = 1280;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main => Engine.Objects().Where(g => g.activeInHierarchy && g.tag == "MainCamera")
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        // Orthographic: the screen's centre is the camera's position, its height 2 * size.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float aspect = (float)Screen.width / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect,
                c.y + (p.y / Screen.height - 0.5f) * 2f * orthographicSize, c.z + p.z);
        }
    }
}
