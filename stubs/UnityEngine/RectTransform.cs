// Stand-in for the engine's RectTransform: anchors, pivot, size and anchored position, with the rect
// worked out from the parent's rect (a root canvas covers the screen). The anchored position is kept
// and the local position placed from it; a local position set from outside is read back into it.
// A change of size re-places the children and is reported to the scripts on each changed object.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        Vector2 anchorMinValue = new Vector2(0.5f, 0.5f), anchorMaxValue = new Vector2(0.5f, 0.5f);
        Vector2 pivotValue = new Vector2(0.5f, 0.5f), sizeDeltaValue = new Vector2(100f, 100f), anchored;
        Vector3 placedAt;

        public Vector2 anchorMin { get => anchorMinValue; set => Change(() => anchorMinValue = value, true); }
        public Vector2 anchorMax { get => anchorMaxValue; set => Change(() => anchorMaxValue = value, true); }
        public Vector2 sizeDelta { get => sizeDeltaValue; set => Change(() => sizeDeltaValue = value, true); }
        public Vector2 anchoredPosition { get { Sync(); return anchored; } set => Change(() => anchored = value, false); }
        public Vector3 anchoredPosition3D
        {
            get { Sync(); return new Vector3(anchored.x, anchored.y, localPosition.z); }
            set => Change(() => { anchored = value; localPosition = new Vector3(localPosition.x, localPosition.y, value.z); }, false);
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Mul(sizeDeltaValue, pivotValue);
            set => Change(() =>
            {
                Vector2 d = value - (anchored - Mul(sizeDeltaValue, pivotValue));
                sizeDeltaValue -= d;
                anchored += Mul(d, Vector2.one - pivotValue);
            }, true);
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Mul(sizeDeltaValue, Vector2.one - pivotValue);
            set => Change(() =>
            {
                Vector2 d = value - (anchored + Mul(sizeDeltaValue, Vector2.one - pivotValue));
                sizeDeltaValue += d;
                anchored += Mul(d, pivotValue);
            }, true);
        }

        public Rect rect
        {
            get
            {
                if (RootCanvas() is Canvas canvas)
                {
                    Vector2 screen = canvas.size;
                    return new Rect(-screen.x * 0.5f, -screen.y * 0.5f, screen.x, screen.y);
                }
                Vector2 size = Size();
                return new Rect(-pivotValue.x * size.x, -pivotValue.y * size.y, size.x, size.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 delta = sizeDeltaValue;
            delta[i] = size - ParentRect().size[i] * (anchorMaxValue[i] - anchorMinValue[i]);
            sizeDelta = delta;
        }

        /// Bottom left, top left, top right, bottom right, in world space.
        public void GetWorldCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }

        static Vector2 Mul(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);

        /// The canvas on this object when no canvas is above it: its rect is the screen.
        Canvas RootCanvas()
        {
            if (owner == null || !(GetComponent<Canvas>() is Canvas canvas)) return null;
            for (Transform t = parent; t != null; t = t.parent)
                if (t.GetComponent<Canvas>() != null) return null;
            return canvas;
        }

        Rect ParentRect() => parent is RectTransform p ? p.rect : default;

        Vector2 Size()
        {
            Vector2 parentSize = ParentRect().size;
            return Mul(parentSize, anchorMaxValue - anchorMinValue) + sizeDeltaValue;
        }

        /// Where the pivot sits in the parent with a zero anchored position.
        Vector2 AnchorPoint()
        {
            Rect p = ParentRect();
            var a = new Vector2(Mathf.Lerp(anchorMinValue.x, anchorMaxValue.x, pivotValue.x), Mathf.Lerp(anchorMinValue.y, anchorMaxValue.y, pivotValue.y));
            return new Vector2(p.x, p.y) + Mul(p.size, a);
        }

        void Sync()
        {
            if (localPosition == placedAt) return;
            anchored = (Vector2)localPosition - AnchorPoint();
            placedAt = localPosition;
        }

        void Place()
        {
            if (RootCanvas() == null)
            {
                Vector2 at = AnchorPoint() + anchored;
                localPosition = new Vector3(at.x, at.y, localPosition.z);
            }
            placedAt = localPosition;
        }

        /// Applies a change and places this object again; when its rect may change, its children too.
        void Change(Action set, bool reshapes)
        {
            var nodes = new List<(RectTransform node, Rect before)>();
            Collect(this, nodes, reshapes);
            set();
            foreach (var (node, before) in nodes)
            {
                node.Place();
                Rect after = node.rect;
                if (after.size != before.size) node.Resized();
            }
        }

        static void Collect(RectTransform node, List<(RectTransform, Rect)> nodes, bool deep)
        {
            node.Sync();
            nodes.Add((node, node.rect));
            if (!deep) return;
            foreach (Transform child in node.children)
                if (child is RectTransform r) Collect(r, nodes, true);
        }

        /// For what changes a root canvas's size (its scaler).
        internal void Reshape(Action set) => Change(set, true);

        internal override void ParentChanged() => Change(() => { }, true);

        void Resized()
        {
            if (owner == null || !owner.isLive) return;
            foreach (Component c in owner.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) EngineLoop.Call(mb, "OnRectTransformDimensionsChange");
        }
    }
}
