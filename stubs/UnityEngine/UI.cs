// Stand-in for Unity's UI (UnityEngine.UI) and event system (UnityEngine.EventSystems): graphics
// hold their state, nothing is drawn; the host's click reaches IPointerClickHandler.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        static Material defaultMaterial;
        Material assigned;

        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;

        /// <summary>Without one of its own, a graphic shares the default UI material, as in Unity.</summary>
        public Material material
        {
            get => assigned ?? (defaultMaterial ??= new Material(Shader.Find("UI/Default")));
            set => assigned = value;
        }
    }

    public class Image : Graphic { }

    public class Text : Graphic
    {
        public string text { get; set; }
    }

    public class ScrollRect : MonoBehaviour
    {
        public bool vertical { get; set; } = true;
        public float verticalNormalizedPosition { get; set; }
    }

    public class HorizontalLayoutGroup : MonoBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
        public void SetLayoutHorizontal() { }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
