// Stand-in for what the player shows, for the start's `screen` and `click`: the texts that canvases
// draw (enabled UI texts on active objects under an enabled canvas whose camera, if it has one, is
// on), the text meshes and textured quads drawn in the last frame by a command buffer (the game's
// immediate-mode UI), the labels and textures of the last GUI pass, the clip of a video playing
// on a camera (on its far plane, behind all else) and the sprites and 3D texts (drawn by their
// renderer) in front of the main camera (behind the UI); each with the screen point at its centre
// (pixels, origin bottom left, as the mouse position; a text mesh's centre is where its alignment
// lays the text in its box). Pictures are named by their texture, sprite or clip; unnamed or fully
// transparent ones are left out, and so is a mesh whose centre the clip rect of its draw hides.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
    internal static class ScreenTexts
    {
        static readonly ConditionalWeakTable<Mesh, Func<(string text, Vector3 centre)>> meshTexts = new ConditionalWeakTable<Mesh, Func<(string, Vector3)>>();
        static readonly List<(string text, Vector2 point)> drawn = new List<(string, Vector2)>();
        static readonly List<(string name, Vector2 point)> drawnPictures = new List<(string, Vector2)>();
        static int drawnFrame = -1;

        /// Names the text a mesh shows (null while it shows none) and where it lies in the mesh.
        internal static void Label(Mesh mesh, Func<(string text, Vector3 centre)> text) => meshTexts.AddOrUpdate(mesh, text);

        /// For the command buffer: a mesh drawn with clip = projection * view * model, with its properties.
        internal static void MeshDrawn(Mesh mesh, Matrix4x4 clip, MaterialPropertyBlock properties)
        {
            Func<(string, Vector3)> label = null;
            bool isText = mesh != null && meshTexts.TryGetValue(mesh, out label);
            (string text, Vector3 centre) = isText ? label() : (null, Vector3.zero);
            Vector3 ndc = clip.MultiplyPoint(centre);
            var point = new Vector2((ndc.x + 1f) * 0.5f * Screen.width, (ndc.y + 1f) * 0.5f * Screen.height);
            if (Clipped(properties, isText, ndc, point)) return;
            if (isText) Drawn(text, point);
            else if (properties != null && properties.values.TryGetValue(Shader.PropertyToID("_MainTex"), out object texture))
                PictureDrawn(texture as Texture, properties.values.TryGetValue(Shader.PropertyToID("_Color"), out object c) ? (Color)c : Color.white, point);
        }

        /// Whether the clip rect in force for a draw hides its centre: a text's is in screen pixels
        /// (left, bottom, right, top), a quad's in clip space with y flipped.
        static bool Clipped(MaterialPropertyBlock properties, bool isText, Vector3 ndc, Vector2 point)
        {
            if (properties == null || !properties.values.TryGetValue(Shader.PropertyToID(isText ? "_UseFUIClipRect" : "_UseClipRect"), out object on)
                || !(on is float f && f > 0f) || !properties.values.TryGetValue(Shader.PropertyToID("_ClipRect"), out object rect)) return false;
            var r = (Vector4)rect;
            return isText ? point.x < r.x || point.x > r.z || point.y < r.y || point.y > r.w
                : ndc.x < r.x || ndc.x > r.z || -ndc.y < r.y || -ndc.y > r.w;
        }

        /// For the GUI pass: a label or a texture over a rect of the GUI's space (origin top left).
        internal static void GuiDrawn(string text, Texture texture, Rect rect)
        {
            var point = new Vector2(rect.center.x, Screen.height - rect.center.y);
            if (texture != null) PictureDrawn(texture, GUI.color, point);
            else Drawn(text, point);
        }

        static void NewFrame()
        {
            if (drawnFrame == Time.frameCount) return;
            drawn.Clear(); drawnPictures.Clear();
            drawnFrame = Time.frameCount;
        }

        static void Drawn(string text, Vector2 point)
        {
            NewFrame();
            text = Plain(text);
            if (text.Length > 0) drawn.Add((text, point));
        }

        static void PictureDrawn(Texture texture, Color color, Vector2 point)
        {
            NewFrame();
            if (texture != null && texture.name.Length > 0 && color.a > 0f) drawnPictures.Add((texture.name, point));
        }

        /// Rich-text tags dropped and lines joined, as the text reads on the screen.
        internal static string Plain(string text) =>
            text == null ? "" : Regex.Replace(Regex.Replace(text, "<[^>]*>", ""), @"\s*\n\s*", " ").Trim();

        /// The texts the last frame showed, in drawing order.
        internal static List<(string text, Vector2 point)> Current()
        {
            List<(string, Vector2)> shown = Shown(drawn, g => Plain(g.shownText));
            shown.InsertRange(0, InView(LiveComponents<TMPro.TextMeshPro>()
                .Where(t => t.isActiveAndEnabled && t.GetComponent<MeshRenderer>() is MeshRenderer r && r.enabled)
                .Select(t => (Plain(t.text), t.transform.position))));
            return shown;
        }

        /// The pictures the last frame showed, in drawing order.
        internal static List<(string name, Vector2 point)> Pictures()
        {
            List<(string, Vector2)> shown = Shown(drawnPictures, g => g is Image image && image.sprite != null && image.color.a > 0f ? image.sprite.name : "");
            shown.InsertRange(0, InView(LiveComponents<SpriteRenderer>()
                .Where(r => r.enabled && r.sprite != null && r.color.a > 0f).Select(r => (r.sprite.name, r.transform.position))));
            shown.InsertRange(0, EngineLoop.LiveObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.GetComponents<Video.VideoPlayer>())
                .Where(v => v.enabled && v.isPlaying && v.clip.name.Length > 0 && v.GetComponent<Camera>() is Camera cam && cam.enabled)
                .Select(v => (v.clip.name, new Vector2(Screen.width * 0.5f, Screen.height * 0.5f))));
            return shown;
        }

        static IEnumerable<T> LiveComponents<T>() where T : Component =>
            EngineLoop.LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>());

        /// The named things in the world in front of the main camera, where it shows them.
        static IEnumerable<(string, Vector2)> InView(IEnumerable<(string name, Vector3 position)> things)
        {
            Camera eye = Camera.main;
            if (eye == null) return Enumerable.Empty<(string, Vector2)>();
            return things.Where(t => t.name.Length > 0).Select(t => (t.name, eye.WorldToScreenPoint(t.position)))
                .Where(p => p.Item2.z > 0f).Select(p => (p.Item1, new Vector2(p.Item2.x, p.Item2.y)));
        }

        static List<(string, Vector2)> Shown(List<(string, Vector2)> frame, Func<Graphic, string> shows)
        {
            var shown = drawnFrame == Time.frameCount ? new List<(string, Vector2)>(frame) : new List<(string, Vector2)>();
            foreach (GameObject root in EngineLoop.LiveObjects())
            {
                if (root.transform.parent != null) continue;
                foreach (GameObject go in root.SelfAndDescendants(false))
                    foreach (Graphic g in go.GetComponents<Graphic>())
                    {
                        string text = shows(g);
                        if (!string.IsNullOrEmpty(text) && g.ScreenRect(out Rect r)) shown.Add((text, r.center));
                    }
            }
            return shown;
        }
    }
}
