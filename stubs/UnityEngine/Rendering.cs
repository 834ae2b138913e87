// Stand-in for rendering objects: Camera (orthographic screen mapping), renderers, lights, materials, textures, text meshes, settings; state only.
using System;

namespace UnityEngine
{
    public enum FontStyle { Normal }

    public class Texture : Object
    {
        public int width = 64;
        public int height = 64;
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        public Material() { }
        public Material(Material source) { if (source != null) { color = source.color; mainTexture = source.mainTexture; name = source.name; } }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;

        public Material material
        {
            // The shared material itself is returned and edited, unlike Unity, which hands back a
            // per-renderer copy of it.
            get { if (sharedMaterial == null) sharedMaterial = new Material(); return sharedMaterial; }
            set { sharedMaterial = value; }
        }

        /// <summary>World box of the object's transform (unit size scaled).</summary>
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
        public int fontSize;
    }

    public enum LightType { Point }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float range = 10f;
        public LightType type = LightType.Point;
    }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public float fieldOfView = 60f;
        public float depth;

        /// <summary>The active camera tagged "MainCamera", else the first active Camera.</summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var go in World.objects)
                {
                    if (go.destroyed || !go.activeInHierarchy) continue;
                    var c = go.GetComponent<Camera>();
                    if (c == null || !c.enabled) continue;
                    if (go.CompareTag("MainCamera")) return c;
                    // Unity returns null when no enabled camera is tagged MainCamera; here the
                    // first active, enabled camera found is returned instead.
                    if (first == null) first = c;
                }
                return first;
            }
        }

        /// <summary>Orthographic mapping: origin = camera position + (screen point - screen centre) * (2*orthographicSize/Screen.height).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), transform.forward);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // Rotation and the orthographic flag are ignored, and position.z is added to world z
            // instead of being measured along the view direction as in Unity.
            float k = 2f * orthographicSize / Screen.height;
            var p = transform.position;
            return new Vector3(p.x + (position.x - Screen.width / 2f) * k, p.y + (position.y - Screen.height / 2f) * k, p.z + position.z);
        }
    }

    public static class RenderSettings
    {
        public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
    }

    public static class QualitySettings
    {
        public static float shadowDistance = 150f;
    }

    public class LightmapData
    {
        public Texture2D lightmapLight;
    }

    public static class LightmapSettings
    {
        public static LightmapData[] lightmaps = new LightmapData[0];
    }
}
