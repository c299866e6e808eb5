// Stand-in for UnityEngine.UI (Graphic, Image, Text, Button, InputField, CanvasScaler),
// UnityEngine.Events (UnityEvent, UnityAction) and UnityEngine.SceneManagement
// (SceneManager.LoadScene, which builds the scene the host registered with Engine.RegisterScene).
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        internal readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public virtual void Invoke() { foreach (var c in calls.ToArray()) c(); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1;
        public void SetNativeSize()
        {
            if (sprite is not null && sprite.rect.width > 0 && transform is not null)
                rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class Text : Graphic
    {
        string t = "";
        public string text { get => t; set => t = value ?? ""; }
    }

    public class Button : Behaviour
    {
        public ButtonClickedEvent onClick { get; private set; }
        public Button() { onClick = new ButtonClickedEvent { owner = this }; }

        // Instantiate gives the copy its own onClick with the same listeners.
        internal override void Cloned()
        {
            var e = new ButtonClickedEvent { owner = this };
            e.calls.AddRange(onClick.calls);
            onClick = e;
        }

        // A click on a disabled, destroyed or hidden button does nothing.
        public class ButtonClickedEvent : UnityEvent
        {
            internal Button owner;
            public override void Invoke()
            {
                if (owner is null || (owner.enabled && !owner.destroyed && (owner.gameObject is null || owner.gameObject.activeInHierarchy)))
                    base.Invoke();
            }
        }
    }

    public class InputField : Behaviour
    {
        string t = "";
        public string text { get => t; set => t = value ?? ""; }
    }

    public class CanvasScaler : Behaviour
    {
        public float matchWidthOrHeight { get; set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
    }
}
