// Stand-in for what the player shows as text, for the start's `screen` and `click`: the texts that
// canvases draw (enabled UI texts on active objects under an enabled canvas), and the text meshes
// drawn in the last frame by a command buffer (the game's immediate-mode UI), each with the screen
// point at its centre (pixels, origin bottom left, as the mouse position).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
    internal static class ScreenTexts
    {
        static readonly ConditionalWeakTable<Mesh, Func<string>> meshTexts = new ConditionalWeakTable<Mesh, Func<string>>();
        static readonly List<(string text, Vector2 point)> drawn = new List<(string, Vector2)>();
        static int drawnFrame = -1;

        /// Names the text a mesh shows (null while it shows none).
        internal static void Label(Mesh mesh, Func<string> text) => meshTexts.AddOrUpdate(mesh, text);

        /// For the command buffer: a mesh drawn with clip = projection * view * model.
        internal static void MeshDrawn(Mesh mesh, Matrix4x4 clip)
        {
            if (mesh == null || !meshTexts.TryGetValue(mesh, out Func<string> text)) return;
            Vector3 ndc = clip.MultiplyPoint(Vector3.zero);
            Drawn(text(), new Vector2((ndc.x + 1f) * 0.5f * Canvas.screenSize.x, (ndc.y + 1f) * 0.5f * Canvas.screenSize.y));
        }

        static void Drawn(string text, Vector2 point)
        {
            if (drawnFrame != Time.frameCount) { drawn.Clear(); drawnFrame = Time.frameCount; }
            text = Plain(text);
            if (text.Length > 0) drawn.Add((text, point));
        }

        /// Rich-text tags dropped and lines joined, as the text reads on the screen.
        internal static string Plain(string text) =>
            text == null ? "" : Regex.Replace(Regex.Replace(text, "<[^>]*>", ""), @"\s*\n\s*", " ").Trim();

        /// What the last frame showed, in drawing order.
        internal static List<(string text, Vector2 point)> Current()
        {
            var shown = drawnFrame == Time.frameCount ? new List<(string, Vector2)>(drawn) : new List<(string, Vector2)>();
            foreach (GameObject root in EngineLoop.LiveObjects())
            {
                if (root.transform.parent != null) continue;
                foreach (GameObject go in root.SelfAndDescendants(false))
                    foreach (Graphic g in go.GetComponents<Graphic>())
                    {
                        string text = Plain(g.shownText);
                        if (text.Length > 0 && g.ScreenRect(out Rect r)) shown.Add((text, r.center));
                    }
            }
            return shown;
        }
    }
}
