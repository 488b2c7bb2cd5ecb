// Stand-in for the Unity engine (UI layout): written for this project, not Unity's code.
using System;

namespace UnityEngine
{
    // The layout fields are the truth; the Transform's localPosition is kept equal to the pivot's place in the
    // parent rect. A localPosition written from outside (position setters) is taken back into anchoredPosition.
    public partial class RectTransform : Transform
    {
        [SerializeField] Vector2 aMin = new(.5f, .5f), aMax = new(.5f, .5f), piv = new(.5f, .5f), size, pos, written;
        [SerializeField] bool synced;

        public Vector2 anchorMin { get { Sync(); return aMin; } set => Set(() => aMin = value); }
        public Vector2 anchorMax { get { Sync(); return aMax; } set => Set(() => aMax = value); }
        public Vector2 pivot { get { Sync(); return piv; } set => Set(() => piv = value); }
        public Vector2 sizeDelta { get { Sync(); return size; } set => Set(() => size = value); }
        public Vector2 anchoredPosition { get { Sync(); return pos; } set => Set(() => pos = value); }
        public Vector2 offsetMin
        {
            get { Sync(); return pos - size * piv; }
            set => Set(() => { var max = pos + size * (Vector2.one - piv); size = max - value; pos = value + size * piv; });
        }
        public Vector2 offsetMax
        {
            get { Sync(); return pos + size * (Vector2.one - piv); }
            set => Set(() => { var min = pos - size * piv; size = value - min; pos = min + size * piv; });
        }
        public Rect rect { get { Sync(); return Local(); } }

        /// <summary>
        /// A null array or one with fewer than four slots throws here, while Unity logs an error
        /// and returns.
        /// </summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }

        Rect Local() { var s = (aMax - aMin) * (parent is RectTransform p ? p.Local().size : Vector2.zero) + size; return new Rect(-piv * s, s); }

        void Set(Action change) { SyncTree(this); change(); SyncTree(this); }

        internal static void SyncTree(Transform t)
        {
            (t as RectTransform)?.Sync();
            for (int i = 0; i < t.childCount; i++) SyncTree(t.GetChild(i));
        }

        internal void Sync()
        {
            var p = parent as RectTransform;
            p?.Sync();
            var pr = p != null ? p.Local() : default;
            var lp = localPosition;
            var c = GetComponent<Canvas>();
            bool screen = c != null && c.isRootCanvas && c.renderMode != RenderMode.WorldSpace;
            if (screen)
            {
                // A root screen canvas spans the screen in pixels, its pivot at the screen centre.
                aMin = aMax = Vector2.zero; piv = new(.5f, .5f);
                size = new(Screen.width, Screen.height); pos = size / 2;
                localRotation = Quaternion.identity; localScale = Vector3.one;
            }
            var anchor = pr.min + pr.size * (aMin + (aMax - aMin) * piv);
            if (!screen && (!synced || lp.x != written.x || lp.y != written.y))
                pos = (Vector2)lp - anchor;
            var np = anchor + pos;
            if (np.x != lp.x || np.y != lp.y) localPosition = new Vector3(np.x, np.y, lp.z);
            written = np; synced = true;
        }
    }
}
