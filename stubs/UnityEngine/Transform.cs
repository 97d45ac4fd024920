// Stand-in for the Unity engine's Transform tree and RectTransform (its layout fields kept as
// plain data).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Vector3 lp;
        internal Quaternion lr = Quaternion.identity;
        internal Vector3 ls = Vector3.one;
        internal Transform par;
        internal readonly List<Transform> kids = new List<Transform>();

        public Transform parent { get => par; set => SetParent(value); }
        public Transform root { get { Transform t = this; while (t.par is not null) t = t.par; return t; } }
        public int childCount => kids.Count;
        public Transform GetChild(int index) => kids[index];

        public void SetParent(Transform p) => SetParent(p, true);
        /// <summary>
        /// A parent that is this transform or one of its children is not refused here. Unity logs
        /// an error and keeps the old parent.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, par)) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            bool was = go.activeInHierarchy;
            par?.kids.Remove(this);
            par = p;
            p?.kids.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = p is null ? Vector3.one : p.lossyScale;
                ls = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            if (p is not null && p.go.asset && !go.asset) Engine.MakeAsset(go);
            bool now = go.activeInHierarchy;
            if (was != now)
            {
                if (now) Engine.Activate(go); else Engine.Deactivate(go);
            }
        }

        static float Div(float a, float b) => b == 0 ? a : a / b;

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }

        public Vector3 lossyScale => par is null ? ls : Vector3.Scale(par.lossyScale, ls);
        public Quaternion rotation
        {
            get => par is null ? lr : par.rotation * lr;
            set => lr = par is null ? value : Quaternion.Inverse(par.rotation) * value;
        }
        public Vector3 position
        {
            get => par is null ? lp : par.TransformPoint(lp);
            set => lp = par is null ? value : par.InverseTransformPoint(value);
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(rotation) * (p - position), s = lossyScale;
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;

        public void LookAt(Transform target) => LookAt(target.position);
        public void LookAt(Vector3 worldPosition)
        {
            Vector3 d = worldPosition - position;
            if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, Vector3.up);
        }
        public void Rotate(Vector3 eulers) => lr = lr * Quaternion.Euler(eulers);

        internal virtual void CopyFrom(Transform src)
        {
            lp = src.lp; lr = src.lr; ls = src.ls;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// In this stub, anchoredPosition and the anchors are kept apart from localPosition. In
        /// Unity, setting anchoredPosition moves the transform.
        /// </summary>
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta = new Vector2(100, 100);

        internal override void CopyFrom(Transform src)
        {
            base.CopyFrom(src);
            if (src is RectTransform r)
            {
                anchorMin = r.anchorMin; anchorMax = r.anchorMax; anchoredPosition = r.anchoredPosition;
                sizeDelta = r.sizeDelta;
            }
        }
    }
}
