using System;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Resizes a RectTransform to fit a specified aspect ratio, with a limit on the width.
	/// The resizing is dependent on the parent RectTransform as well as the configuration of the component.
	/// </summary>
	[ExecuteInEditMode]
	[RequireComponent(typeof(RectTransform))]
	[DisallowMultipleComponent]
	public class CappedAspectRatioFitter : UIBehaviour, ILayoutSelfController, ILayoutController
	{
		/// <summary>
		/// Specifies a mode to use to enforce an aspect ratio.
		/// </summary>
		public enum AspectMode
		{
			/// <summary>
			/// The aspect ratio is not enforced.
			/// </summary>
			None,

			/// <summary>
			/// The height of the element is made to match the width at a given ratio.
			/// </summary>
			WidthControlsHeight,

			/// <summary>
			/// The width of the element is made to match the height at a given ratio.
			/// </summary>
			HeightControlsWidth,

			/// <summary>
			/// The rectangle is sized to fit within the parent. This may cause the rectangle to go outside of the bounds of the parent on one axis, if the aspect ratio and the parent's shape are different.
			/// </summary>
			FitInParent,

			/// <summary>
			/// The rectangle is sized to completely envelop the parent. This may cause the rectangle to go outside the bounds of the parent on one axis, if the aspect ratio and the parent's shape are different.
			/// </summary>
			EnvelopeParent
		}

		[SerializeField] private AspectMode m_AspectMode = AspectMode.None;

		/// <summary>
		/// The mode to use to enforce the aspect ratio.
		/// </summary>
		public AspectMode aspectMode { get { return m_AspectMode; } set { m_AspectMode = value; SetDirty(); } }

		[SerializeField] private float m_AspectRatio = 1;

		public float aspectRatioCap = 16f/9f;

		/// <summary>
		/// The aspect ratio to enforce. This means width divided by height.
		/// </summary>
		public float aspectRatio { get {return m_AspectRatio;} set {m_AspectRatio = value; SetDirty();} }

		[System.NonSerialized] private RectTransform m_Rect;
		private RectTransform rectTransform
		{
			get
			{
				if (m_Rect == null)
					m_Rect = GetComponent<RectTransform>();
				return m_Rect;
			}
		}

		private bool m_DelayedSetDirty = false;

		// field is never assigned warning
		#pragma warning disable 649
		private DrivenRectTransformTracker m_Tracker;
		#pragma warning restore 649

		protected CappedAspectRatioFitter() {}

		protected override void OnEnable()
		{
			base.OnEnable();
			// The resize runs on the next Update instead of inside OnEnable, so layout is not
			// driven while enabling is still under way.
			m_DelayedSetDirty = true;
		}

		protected override void OnDisable()
		{
			// Clearing the tracker hands the driven anchors and size back to the inspector, and
			// the rebuild lets the parent layout settle again.
			m_Tracker.Clear();
			LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
			base.OnDisable();
		}

		protected virtual void Update()
		{
			if (m_DelayedSetDirty)
			{
				m_DelayedSetDirty = false;
				SetDirty();
			}
		}

		protected override void OnRectTransformDimensionsChange()
		{
			UpdateRect();
		}

		private void UpdateRect()
		{
			if (!IsActive())
				return;

			m_Tracker.Clear();

			switch (m_AspectMode)
			{
				case AspectMode.WidthControlsHeight:
				{
					m_Tracker.Add(this, rectTransform, DrivenTransformProperties.SizeDeltaY);
					// An aspectRatio of zero gives an infinite height here.
					rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rectTransform.rect.width / m_AspectRatio);
					break;
				}
				case AspectMode.HeightControlsWidth:
				{
					m_Tracker.Add(this, rectTransform, DrivenTransformProperties.SizeDeltaX);
					rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rectTransform.rect.height * m_AspectRatio);
					break;
				}
				case AspectMode.FitInParent:
				case AspectMode.EnvelopeParent:
				{
					m_Tracker.Add(this, rectTransform,
						DrivenTransformProperties.Anchors |
						DrivenTransformProperties.AnchoredPosition |
						DrivenTransformProperties.SizeDeltaX |
						DrivenTransformProperties.SizeDeltaY);

					rectTransform.anchorMin = Vector2.zero;
					rectTransform.anchorMax = Vector2.one;
					rectTransform.anchoredPosition = Vector2.zero;

					Vector2 sizeDelta = Vector2.zero;
					Vector2 parentSize = GetParentSize();

					// When the parent is wider than the ratio for FitInParent (or narrower for
					// EnvelopeParent), the height axis is the one that gets sized; the XOR flips
					// the test between the two modes.
					if (parentSize.y*aspectRatio < parentSize.x ^ (m_AspectMode == AspectMode.FitInParent))
					{
						// Caps the width at parent height times aspectRatioCap. With a 1000x400
						// parent and a 16/9 cap, the width is pinned to about 711 instead of
						// filling 1000, and the height follows it over aspectRatio.
						if(parentSize.x > parentSize.y*aspectRatioCap) {
							sizeDelta.x = GetSizeDeltaToProduceSize(parentSize.y*aspectRatioCap, 0);
							sizeDelta.y = GetSizeDeltaToProduceSize(parentSize.y*aspectRatioCap/aspectRatio, 1);
						} else {
							sizeDelta.y = GetSizeDeltaToProduceSize(parentSize.x/aspectRatio, 1);
						}
					} else {
						// Here height fills the parent (sizeDelta.y stays 0) and width follows
						// height times aspectRatio. aspectRatioCap is not applied on this branch.
						sizeDelta.x = GetSizeDeltaToProduceSize(parentSize.y*aspectRatio, 0);
					}

					rectTransform.sizeDelta = sizeDelta;
					break;
				}
			}
		}

		private float GetSizeDeltaToProduceSize(float size, int axis)
		{
			// With anchors stretched to 0..1, this gives the target size minus the parent size, so
			// a zero result means the rect matches the parent on that axis.
			return size - GetParentSize()[axis] * (rectTransform.anchorMax[axis] - rectTransform.anchorMin[axis]);
		}

		private Vector2 GetParentSize()
		{
			RectTransform parent = rectTransform.parent as RectTransform;
			// Without a RectTransform parent the size is zero, so the fit modes shrink the rect to
			// nothing.
			if (!parent)
				return Vector2.zero;
			return parent.rect.size;
		}

		// Not needed currently
		public virtual void SetLayoutHorizontal() {}
		public virtual void SetLayoutVertical() {}

		/// <summary>
		/// Resizing happens at once. There is no deferred layout pass, so every property set redoes
		/// the resize.
		/// </summary>
		protected void SetDirty()
		{
			UpdateRect();
		}
	}
}
