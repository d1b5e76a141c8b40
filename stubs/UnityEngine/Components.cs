// Stand-in for Unity's engine components (Camera, Screen, renderers, colliders, Animator, audio,
// text): not Unity. There is no renderer: art is blank and a renderer's bounds are a unit square
// at its transform, times its scale.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

    /// <summary>
    /// 720 x 1280 portrait at start. AutoRotation follows the device among the allowed orientations;
    /// any other value locks the screen to it. Reading orientation gives the one shown.
    /// </summary>
    public static class Screen
    {
        static ScreenOrientation _setting, _device, _shown;
        static bool _toPortrait, _toPortraitUpsideDown, _toLandscapeLeft, _toLandscapeRight;

        static Screen() { Reset(); }

        internal static void Reset()
        {
            _setting = ScreenOrientation.AutoRotation;
            _device = _shown = ScreenOrientation.Portrait;
            _toPortrait = _toLandscapeLeft = _toLandscapeRight = true;
            _toPortraitUpsideDown = false;
        }

        static bool IsLandscape { get { return _shown == ScreenOrientation.LandscapeLeft || _shown == ScreenOrientation.LandscapeRight; } }
        public static int width { get { return IsLandscape ? 1280 : 720; } }
        public static int height { get { return IsLandscape ? 720 : 1280; } }

        public static ScreenOrientation orientation { get { return _shown; } set { _setting = value; Follow(); } }
        public static bool autorotateToPortrait { get { return _toPortrait; } set { _toPortrait = value; Follow(); } }
        public static bool autorotateToPortraitUpsideDown { get { return _toPortraitUpsideDown; } set { _toPortraitUpsideDown = value; Follow(); } }
        public static bool autorotateToLandscapeLeft { get { return _toLandscapeLeft; } set { _toLandscapeLeft = value; Follow(); } }
        public static bool autorotateToLandscapeRight { get { return _toLandscapeRight; } set { _toLandscapeRight = value; Follow(); } }

        internal static void Turn(ScreenOrientation device) { _device = device; Follow(); }

        static void Follow()
        {
            if (_setting != ScreenOrientation.AutoRotation) { _shown = _setting; return; }
            bool allowed = (_device == ScreenOrientation.Portrait && _toPortrait) ||
                           (_device == ScreenOrientation.PortraitUpsideDown && _toPortraitUpsideDown) ||
                           (_device == ScreenOrientation.LandscapeLeft && _toLandscapeLeft) ||
                           (_device == ScreenOrientation.LandscapeRight && _toLandscapeRight);
            if (allowed) _shown = _device;
        }
    }

    /// <summary>Orthographic; Camera.main is the first active camera.</summary>
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;

        /// <summary>
        /// Tags are ignored, and the first enabled camera on an active object is returned, unlike
        /// Unity, which looks only at cameras tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Player.objects)
                    if (go.activeInHierarchy)
                        foreach (Component c in go.components)
                            if (c is Camera && ((Camera)c).enabled) return (Camera)c;
                return null;
            }
        }

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        Vector3 ViewSize { get { return new Vector3(orthographicSize * 2f * pixelWidth / pixelHeight, orthographicSize * 2f, 1f); } }

        /// <summary>
        /// The mapping is always an orthographic view sized by orthographicSize, whatever
        /// orthographic holds, unlike Unity, which uses a perspective projection when it is false.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 size = ViewSize, c = transform.position;
            return new Vector3(c.x + (p.x / pixelWidth - 0.5f) * size.x, c.y + (p.y / pixelHeight - 0.5f) * size.y, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 size = ViewSize, c = transform.position;
            return new Vector3(((p.x - c.x) / size.x + 0.5f) * pixelWidth, ((p.y - c.y) / size.y + 0.5f) * pixelHeight, p.z - c.z);
        }
    }

    public class Sprite : Object { }

    public class Texture : Object
    {
        public int width, height;
    }

    public enum TextureFormat { RGB24, ARGB32 }

    /// <summary>Blank: there is nothing rendered to read.</summary>
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
        }

        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
    }

    public class Material : Object
    {
        public Texture mainTexture;

        internal Material() { }
        public Material(Material source) { name = source.name; mainTexture = source.mainTexture; }
    }

    public class Renderer : Behaviour
    {
        Material _material;
        public int sortingLayerID, sortingOrder;

        public Material material { get { return _material ?? (_material = new Material()); } set { _material = value; } }

        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), 0f));
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class Collider : Behaviour
    {
        internal virtual bool Contains(Vector3 p) { return false; }

        /// <summary>
        /// Only x and y are tested, with no rotation, so a box is an axis-aligned rectangle here,
        /// unlike Unity's rotated 3D box.
        /// </summary>
        internal static bool InBox(Transform t, Vector3 center, Vector3 size, Vector3 p)
        {
            Vector3 c = t.TransformPoint(center);
            Vector3 half = Vector3.Scale(t.lossyScale, size) * 0.5f;
            return Math.Abs(p.x - c.x) <= Math.Abs(half.x) && Math.Abs(p.y - c.y) <= Math.Abs(half.y);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override bool Contains(Vector3 p) { return InBox(transform, center, size, p); }
    }

    public class Collider2D : Behaviour
    {
        public bool OverlapPoint(Vector2 point) { return enabled && gameObject.activeInHierarchy && Contains(point); }
        internal virtual bool Contains(Vector3 p) { return false; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 center;
        public Vector2 size = Vector2.one;

        internal override bool Contains(Vector3 p) { return Collider.InBox(transform, center, size, p); }
    }

    /// <summary>Play sends the state's animation events, in order, to its object.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, string[]> _events = new Dictionary<string, string[]>();

        /// <summary>For the host: the events a state's clip holds.</summary>
        public void SetEvents(string state, params string[] events) { _events[state] = events; }

        /// <summary>
        /// All events go out at once during this call, unlike Unity, which fires each one when the
        /// clip reaches that event's time.
        /// </summary>
        public void Play(string state)
        {
            if (!_events.TryGetValue(state, out string[] events)) return;
            foreach (string e in events) gameObject.SendMessage(e, SendMessageOptions.DontRequireReceiver);
        }
    }

    public class AudioClip : Object { }

    /// <summary>Each play prints [sound] and the clip's name.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;

        /// <summary>
        /// Nothing keeps playing here, so loop has no effect and Stop does nothing, unlike Unity,
        /// where a looping clip repeats until it is stopped.
        /// </summary>
        public void Play() { PlayOneShot(clip); }
        public void Stop() { }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null) Console.WriteLine("[sound] " + clip.name);
        }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = string.Empty;
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; } = string.Empty;
    }

    public class InputField : Behaviour
    {
        public string text { get; set; } = string.Empty;
    }
}
