// Stand-in for the Unity engine: Transform (hierarchy and local/world pose) and RectTransform (UI layout values).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	public class Transform : Component, IEnumerable
	{
		internal Transform mParent;
		internal readonly List<Transform> mChildren = new List<Transform>();
		Vector3 mLocalPosition = Vector3.zero;
		Quaternion mLocalRotation = Quaternion.identity;
		Vector3 mLocalScale = Vector3.one;

		internal Transform() { }

		internal void CopyLocalFrom(Transform o) { mLocalPosition = o.mLocalPosition; mLocalRotation = o.mLocalRotation; mLocalScale = o.mLocalScale; CopyRectFrom(o); }
		internal virtual void CopyRectFrom(Transform o) { }
		internal void SetParentRaw(Transform p) { mParent = p; p.mChildren.Add(this); }

		// ---- hierarchy ----
		public Transform parent { get { return mParent; } set { SetParent(value, true); } }
		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if ((object)p == mParent) return;
			for (Transform a = p; (object)a != null; a = a.mParent)
				if ((object)a == this) { Debug.LogError("Can't make a transform a child of itself."); return; }
			GameObject go = mGameObject;
			bool wasActive = go.activeInHierarchy;
			Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
			SceneManagement.SceneData scene = go.mScene;
			if ((object)mParent != null) mParent.mChildren.Remove(this);
			mParent = p;
			if ((object)p != null) p.mChildren.Add(this);
			else go.mSceneData = scene;
			if (worldPositionStays)
			{
				position = wp; rotation = wr;
				Vector3 ps = (object)p == null ? Vector3.one : p.lossyScale;
				mLocalScale = new Vector3(ps.x == 0 ? 0 : ws.x / ps.x, ps.y == 0 ? 0 : ws.y / ps.y, ps.z == 0 ? 0 : ws.z / ps.z);
			}
			bool nowActive = go.activeInHierarchy;
			if (!wasActive && nowActive) go.ActivateTree();
			else if (wasActive && !nowActive) go.DeactivateTree();
		}
		public Transform root { get { Transform t = this; while ((object)t.mParent != null) t = t.mParent; return t; } }
		public int childCount { get { return mChildren.Count; } }
		public Transform GetChild(int index)
		{
			if (index < 0 || index >= mChildren.Count) throw new UnityException("Transform child out of bounds");
			return mChildren[index];
		}
		public IEnumerator GetEnumerator() { return mChildren.ToArray().GetEnumerator(); }
		public bool IsChildOf(Transform p) { for (Transform t = this; (object)t != null; t = t.mParent) if ((object)t == p) return true; return false; }

		public Transform Find(string n)
		{
			if (n == null) return null;
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform found = null;
				foreach (Transform c in t.mChildren) if (c.mGameObject.name == part) { found = c; break; }
				if ((object)found == null) return null;
				t = found;
			}
			return t;
		}
		public Transform FindChild(string n) { return Find(n); }

		List<Transform> Siblings
		{
			get
			{
				if ((object)mParent != null) return mParent.mChildren;
				SceneManagement.SceneData s = mGameObject.mScene;
				return GameObject.sAll.FindAll(g => !g.mDestroyed && (object)g.transform.mParent == null && g.mScene == s).ConvertAll(g => g.transform);
			}
		}
		public int GetSiblingIndex() { return Siblings.IndexOf(this); }
		public void SetSiblingIndex(int index)
		{
			// A transform with no parent returns here without changing order, unlike Unity, which
			// also reorders root objects within their scene.
			if ((object)mParent == null) return;
			List<Transform> l = mParent.mChildren;
			l.Remove(this);
			l.Insert(Math.Max(0, Math.Min(index, l.Count)), this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		// ---- pose ----
		public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
		public Quaternion localRotation { get { return mLocalRotation; } set { mLocalRotation = value; } }
		public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }
		public Vector3 localEulerAngles { get { return mLocalRotation.eulerAngles; } set { mLocalRotation = Quaternion.Euler(value); } }
		public Vector3 position
		{
			get { return (object)mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
			set { mLocalPosition = (object)mParent == null ? value : mParent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return (object)mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
			set { mLocalRotation = (object)mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		/// <summary>
		/// Scales multiply per axis and parent rotation is left out. This matches Unity only while
		/// rotations stay axis-aligned or scales are uniform, since Unity derives lossyScale from
		/// the full world matrix.
		/// </summary>
		public Vector3 lossyScale { get { return (object)mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(mLocalPosition, mLocalRotation, mLocalScale);
				return (object)mParent == null ? m : mParent.localToWorldMatrix * m;
			}
		}
		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }
		public Vector3 TransformPoint(Vector3 p) { return localToWorldMatrix.MultiplyPoint3x4(p); }
		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
		public Vector3 InverseTransformPoint(Vector3 p) { return worldToLocalMatrix.MultiplyPoint3x4(p); }

		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) mLocalRotation = mLocalRotation * q;
			else rotation = q * rotation;
		}
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z), Space.Self); }
		public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			if (relativeTo == Space.Self) mLocalRotation = mLocalRotation * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(d, worldUp);
		}
	}

	public sealed class RectTransform : Transform
	{
		Vector2 mSizeDelta = new Vector2(100f, 100f);
		Vector2 mAnchorMin = new Vector2(0.5f, 0.5f), mAnchorMax = new Vector2(0.5f, 0.5f), mPivot = new Vector2(0.5f, 0.5f);

		public RectTransform() { }
		internal override void CopyRectFrom(Transform o)
		{
			RectTransform r = o as RectTransform;
			if ((object)r == null) return;
			mSizeDelta = r.mSizeDelta; mAnchorMin = r.mAnchorMin; mAnchorMax = r.mAnchorMax; mPivot = r.mPivot;
		}

		public Vector2 sizeDelta { get { return mSizeDelta; } set { mSizeDelta = value; } }
		public Vector2 anchorMin { get { return mAnchorMin; } set { mAnchorMin = value; } }
		public Vector2 anchorMax { get { return mAnchorMax; } set { mAnchorMax = value; } }
		public Vector2 pivot { get { return mPivot; } set { mPivot = value; } }

		// The point in the parent's rect that anchoredPosition is measured from.
		Vector2 AnchorReference()
		{
			RectTransform p = parent as RectTransform;
			if ((object)p == null) return Vector2.zero;
			Rect r = p.rect;
			return new Vector2(r.x + r.width * Mathf.Lerp(mAnchorMin.x, mAnchorMax.x, mPivot.x), r.y + r.height * Mathf.Lerp(mAnchorMin.y, mAnchorMax.y, mPivot.y));
		}
		public Vector2 anchoredPosition
		{
			get { Vector3 l = localPosition; Vector2 a = AnchorReference(); return new Vector2(l.x - a.x, l.y - a.y); }
			set { Vector2 a = AnchorReference(); localPosition = new Vector3(value.x + a.x, value.y + a.y, localPosition.z); }
		}
		public Rect rect
		{
			get
			{
				float w = mSizeDelta.x, h = mSizeDelta.y;
				RectTransform p = parent as RectTransform;
				if ((object)p != null && (mAnchorMin != mAnchorMax))
				{
					Rect pr = p.rect;
					w += pr.width * (mAnchorMax.x - mAnchorMin.x);
					h += pr.height * (mAnchorMax.y - mAnchorMin.y);
				}
				return new Rect(-mPivot.x * w, -mPivot.y * h, w, h);
			}
		}
		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(mSizeDelta, mPivot); }
			set
			{
				Vector2 d = value - offsetMin;
				mSizeDelta -= d;
				anchoredPosition += Vector2.Scale(d, Vector2.one - mPivot);
			}
		}
		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(mSizeDelta, Vector2.one - mPivot); }
			set
			{
				Vector2 d = value - offsetMax;
				mSizeDelta += d;
				anchoredPosition += Vector2.Scale(d, mPivot);
			}
		}
	}
}
