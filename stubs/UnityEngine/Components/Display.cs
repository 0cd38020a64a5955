// Stand-in for Unity's Camera, Screen, Cursor, QualitySettings, SystemInfo and Graphics (engine not available here):
// a headless 1920x1080 display; cameras are orthographic and only convert points and tell what they see.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Puts the display, cursor, quality and physics state back as at start (for UnityHost.Engine.Reset).</summary>
    internal static class ComponentsState
    {
        internal static void Reset()
        {
            Screen.ResetState();
            Cursor.ResetState();
            QualitySettings.ResetState();
            Physics2D.ResetState();
            UnityEngine.EventSystems.EventSystem.current = null;
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public bool orthographic = true;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 1f);
        public int cullingMask = -1;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        float _aspect = -1f;

        /// <summary>The first active, enabled camera tagged "MainCamera", else the first active, enabled camera.</summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var c in Object.FindObjectsOfType<Camera>())
                {
                    if (c == null || !c.enabled || !c.gameObject.activeInHierarchy) continue;
                    if (c.gameObject.tag == "MainCamera") return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }

        public float pixelWidth => Screen.width * rect.width;
        public float pixelHeight => Screen.height * rect.height;

        /// <summary>Width over height of the viewport, unless set.</summary>
        public float aspect
        {
            get => _aspect > 0f ? _aspect : pixelWidth / pixelHeight;
            set => _aspect = value;
        }

        /// <summary>Viewport (0..1 across the camera's view, z = distance in front) to world.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            var local = new Vector3((v.x * 2f - 1f) * orthographicSize * aspect, (v.y * 2f - 1f) * orthographicSize, v.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            return new Vector3((l.x / (orthographicSize * aspect) + 1f) / 2f, (l.y / orthographicSize + 1f) / 2f, l.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s) =>
            ViewportToWorldPoint(new Vector3((s.x - rect.x * Screen.width) / pixelWidth, (s.y - rect.y * Screen.height) / pixelHeight, s.z));

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 v = WorldToViewportPoint(w);
            return new Vector3(v.x * pixelWidth + rect.x * Screen.width, v.y * pixelHeight + rect.y * Screen.height, v.z);
        }

        /// <summary>Whether the world box lies (partly) in this camera's view and its layer is drawn by it.</summary>
        internal bool Sees(Bounds b, int layer)
        {
            if (!enabled || !gameObject.activeInHierarchy || (cullingMask & (1 << layer)) == 0) return false;
            var corners = new List<Vector2>();
            foreach (var v in new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(1f, 1f), new Vector2(0f, 1f) })
            {
                Vector3 w = ViewportToWorldPoint(new Vector3(v.x, v.y, 0f));
                corners.Add(new Vector2(w.x, w.y));
            }
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            foreach (var c in corners) { minX = Math.Min(minX, c.x); maxX = Math.Max(maxX, c.x); minY = Math.Min(minY, c.y); maxY = Math.Max(maxY, c.y); }
            return b.min.x <= maxX && b.max.x >= minX && b.min.y <= maxY && b.max.y >= minY;
        }
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        static readonly Resolution desktop = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        // The player keeps the window's mode and size in the player preferences and puts them back at the next start.
        const string FullKey = "Screenmanager Is Fullscreen mode", WidthKey = "Screenmanager Resolution Width", HeightKey = "Screenmanager Resolution Height";
        static bool isFullScreen = true;
        public static bool fullScreen { get => isFullScreen; set { isFullScreen = value; PlayerPrefs.SetInt(FullKey, value ? 1 : 0); } }
        public static float dpi => 96f;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static Resolution currentResolution => desktop;

        /// <summary>The display's modes, smallest first, each at 60 Hz and 30 Hz (Unity lists a size once per refresh rate).</summary>
        public static Resolution[] resolutions
        {
            get
            {
                var list = new List<Resolution>();
                foreach (var s in new[] { new[] { 1280, 720 }, new[] { 1366, 768 }, new[] { 1600, 900 }, new[] { 1920, 1080 } })
                    foreach (int hz in new[] { 30, 60 })
                        list.Add(new Resolution { width = s[0], height = s[1], refreshRate = hz });
                return list.ToArray();
            }
        }

        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
            PlayerPrefs.SetInt(WidthKey, w);
            PlayerPrefs.SetInt(HeightKey, h);
        }

        internal static void ResetState()
        {
            width = PlayerPrefs.GetInt(WidthKey, desktop.width);
            height = PlayerPrefs.GetInt(HeightKey, desktop.height);
            isFullScreen = PlayerPrefs.GetInt(FullKey, 1) == 1;
            sleepTimeout = SleepTimeout.SystemSetting;
        }
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; } = CursorLockMode.None;
        internal static void ResetState() { visible = true; lockState = CursorLockMode.None; }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
        internal static void ResetState() => vSyncCount = 1;
    }

    public static class SystemInfo
    {
        public static bool supportsImageEffects => true;
    }

    public static class Graphics
    {
        /// <summary>Nothing is drawn here.</summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }
}
