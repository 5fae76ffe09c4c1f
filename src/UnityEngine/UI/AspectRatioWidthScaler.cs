/*
 * Drives only the horizontal scale of its RectTransform from the screen aspect ratio, leaving y
 * and z at 1. The scale ramps linearly from minScale at the minWidth:minHeight aspect up to 1 at
 * the baseWidth:baseHeight aspect, clamped outside that range. It is recomputed on enable, on rect
 * size changes and in both layout passes, with the tracker marking scale as driven while active.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Scales a RectTransform horizontally according to the screen aspect ratio.
	/// </summary>
	[AddComponentMenu("Layout/Aspect Ratio Width Scaler")]
	[RequireComponent(typeof(RectTransform))]
	[ExecuteInEditMode]
	public class AspectRatioWidthScaler : UIBehaviour, ILayoutSelfController, ILayoutController
	{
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


		private DrivenRectTransformTracker m_Tracker;
		public int baseWidth = 1920;
		public int baseHeight = 1080;

		public int minWidth = 1024;
		public int minHeight = 768;
		public float minScale = 0.5f;

		private float baseAspectRatio {
			get {
				return baseWidth / (float)baseHeight;
			}
		}
		private float minAspectRatio {
			get {
				return minWidth / (float)minHeight;
			}
		}

		[SerializeField] private float m_scale = 1f;
		public float scale {
			get {
				return m_scale;
			}

			set {
				m_scale = value;
				SetDirty();
			}
		}

		protected AspectRatioWidthScaler()
		{}

		protected override void OnEnable()
		{
			base.OnEnable();
			SetDirty();
		}

		protected override void OnDisable()
		{
			// Releasing the driven scale and requesting a rebuild lets other layout controllers
			// take over once this is disabled.
			m_Tracker.Clear();
			LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
			base.OnDisable();
		}

		protected override void OnRectTransformDimensionsChange()
		{
			UpdateRect();
		}

		/// <summary>
		/// Reused on each update so no new vector is allocated.
		/// </summary>
		private Vector3 tempVector = new Vector3();

		private void UpdateRect()
		{
			if (!IsActive())
				return;

			// Cleared and re-added on each update so the tracker holds exactly this one driven
			// property.
			m_Tracker.Clear();
			m_Tracker.Add(this, rectTransform, DrivenTransformProperties.Scale);


			float deviceAspectRatio = ((float)Screen.width)/((float)Screen.height);

			// Example: base 1920x1080 is 1.778 and min 1024x768 is 1.333; a 1.5 screen gives 0.167
			// / 0.444 = 0.375, times 0.5 plus 0.5 = 0.6875.
			float calculatedScale = Mathf.Max(Mathf.Min((deviceAspectRatio - minAspectRatio)/(baseAspectRatio - minAspectRatio), 1), 0) * (1f-minScale) + minScale;

			tempVector.x = calculatedScale;
			tempVector.y = 1;
			tempVector.z = 1;

			rectTransform.localScale = tempVector;


		}

		virtual public void SetLayoutHorizontal()
		{
			UpdateRect();
		}

		virtual public void SetLayoutVertical()
		{
			UpdateRect();
		}

		protected void SetDirty()
		{
			if (!IsActive())
				return;
			UpdateRect();
		}
	}
}
