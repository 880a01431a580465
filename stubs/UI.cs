// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems), the
// TextMesh Pro texts (TMPro) and scene loading (UnityEngine.SceneManagement). A UI element is a RectTransform
// whose position is in screen pixels and whose sizeDelta is its screen rectangle; texts report each change,
// and images their fill and colour.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        internal bool Contains(Vector2 point)
        {
            var c = position;
            var s = lossyScale;
            // The rectangle is centred on position whatever the pivot, unlike Unity, which places
            // it around the RectTransform's pivot.
            return sizeDelta.x > 0 && sizeDelta.y > 0 && Mathf.Abs(point.x - c.x) <= sizeDelta.x * s.x / 2 && Mathf.Abs(point.y - c.y) <= sizeDelta.y * s.y / 2;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke() { foreach (var l in listeners.ToList()) l(); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        Color current = Color.white;
        public Color color
        {
            get => current;
            set { current = value; ColourSet(); }
        }
        internal virtual void ColourSet() { }
    }

    // An image reports its fill and colour, each to one decimal, when that changes.
    public class Image : Graphic
    {
        float fill = 1f;
        string fillShown = "1.0", colourShown = "(1.0, 1.0, 1.0, 1.0)";
        public float fillAmount
        {
            get => fill;
            // Any value is kept here, unlike Unity, which clamps fillAmount to 0..1.
            set { fill = value; Report("fill", Tenths(value), ref fillShown); }
        }

        internal override void ColourSet() =>
            Report("colour", $"({Tenths(color.r)}, {Tenths(color.g)}, {Tenths(color.b)}, {Tenths(color.a)})", ref colourShown);

        static string Tenths(float value) => (System.MathF.Round(value, 1) + 0f).ToString("0.0");

        void Report(string what, string value, ref string shown)
        {
            if (shown != value && gameObject.inScene && !Engine.loading) Engine.Note(Engine.Label(gameObject) + " " + what + ": " + value);
            shown = value;
        }
    }

    public class Button : Behaviour
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public class ButtonClickedEvent : Events.UnityEvent { }
    }
}

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        string value;
        public string text
        {
            get => value;
            set
            {
                if (this.value != value && gameObject.inScene && !(UnityEngine.Engine.loading && string.IsNullOrEmpty(value))) UnityEngine.Engine.Note(UnityEngine.Engine.Label(gameObject) + ": " + value);
                this.value = value;
            }
        }
    }

    public class TextMeshPro : TMP_Text { }
    public class TextMeshProUGUI : TMP_Text { }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    /// <summary>Lists the UI under the pointer, topmost first, and clicks the Button pressed and released there.</summary>
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current;
        Button pressed;

        void Awake() => current = this;

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.AddRange(Engine.Ordered()
                .Where(g => g.activeInHierarchy && g.transform is RectTransform r && r.Contains(eventData.position) && g.GetComponent<Graphic>() is Graphic x && x.enabled)
                .Reverse().Select(g => new RaycastResult { gameObject = g }));
        }

        Button ButtonUnderPointer()
        {
            var results = new List<RaycastResult>();
            RaycastAll(new PointerEventData(this) { position = Input.mousePosition }, results);
            return results.Count == 0 ? null : results[0].gameObject.GetComponentInParent<Button>();
        }

        void Update()
        {
            if (Input.GetMouseButtonDown(0)) pressed = ButtonUnderPointer();
            if (!Input.GetMouseButtonUp(0)) return;
            var b = ButtonUnderPointer();
            if (b != null && b == pressed && b.isActiveAndEnabled) b.onClick.Invoke();
            pressed = null;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    /// <summary>Scenes are the builders that the host registers (Engine.AddScene); a load happens at the end of the frame.</summary>
    public static class SceneManager
    {
        public static int sceneCountInBuildSettings => Engine.SceneCount;
        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.sceneIndex };
        public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;
    }
}
