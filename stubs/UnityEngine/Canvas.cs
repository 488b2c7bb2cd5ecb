// Stand-in for the Unity engine (UI canvases): written for this project, not Unity's code.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    [RequireComponent(typeof(RectTransform)), DisallowMultipleComponent]
    public partial class Canvas : Behaviour
    {
        [SerializeField] RenderMode mode;
        // A nested canvas draws in its root canvas's mode.
        public RenderMode renderMode { get => rootCanvas.mode; set { mode = value; RectTransform.SyncTree(transform); } }
        [field: SerializeField] public int sortingOrder { get; set; }
        [field: SerializeField] public int sortingLayerID { get; set; }
        [field: SerializeField] public Camera worldCamera { get; set; }
        public bool isRootCanvas => rootCanvas == this;
        public Canvas rootCanvas
        {
            get
            {
                var root = this;
                for (var t = transform.parent; t != null; t = t.parent) { var c = t.GetComponent<Canvas>(); if (c != null) root = c; }
                return root;
            }
        }
    }

    public partial class CanvasGroup : Behaviour
    {
        [field: SerializeField] public float alpha { get; set; } = 1f;
        [field: SerializeField] public bool interactable { get; set; } = true;
        [field: SerializeField] public bool blocksRaycasts { get; set; } = true;
    }
}
