// Stand-in for Unity's UI (CanvasGroup, UnityEngine.UI, UnityEngine.Events) and TextMesh Pro text (engine stand-in, not the real engine).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>Listeners run in the order added; one that throws is logged and the others still run.</summary>
    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();

        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray())
            {
                try { call(); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        // Instantiate gives the copy its own event with the same listeners (as the wiring of a prefab).
        internal UnityEvent copy()
        {
            var e = (UnityEvent)Activator.CreateInstance(GetType(), true);
            e.calls.AddRange(calls);
            return e;
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Image : Behaviour
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Text : Behaviour
    {
        string content = "";
        public string text { get => content; set => content = value ?? ""; }
        public Color color { get; set; } = new Color(50 / 255f, 50 / 255f, 50 / 255f);
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent { }

        public bool interactable { get; set; } = true;
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class InputField : Behaviour
    {
        string content = "";
        public string text { get => content; set => content = value ?? ""; }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        string content = "";
        public string text { get => content; set => content = value ?? ""; }
    }
}
