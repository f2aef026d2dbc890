// Stand-in for the Unity engine's UI components (UnityEngine.UI, CanvasGroup, Sprite,
// Material): they keep their values; nothing is laid out or drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The rect and pivot are ignored and the sprite keeps only the texture's name, whereas
            // Unity builds the sprite from that region of the texture.
            return new Sprite { name = texture.name };
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void SetInt(string name, int value) { _values[name] = value; }
        public void SetFloatArray(string name, float[] values) { _values[name] = (float[])values.Clone(); }
        public void SetColorArray(string name, Color[] values) { _values[name] = (Color[])values.Clone(); }
        public object GetValue(string name) { return _values.TryGetValue(name, out var value) ? value : null; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        private Material _material;

        public Material material
        {
            // With no material set, each Graphic here gets its own new Material, whereas Unity
            // hands back the shared default UI material.
            get { return _material ?? (_material = new Material()); }
            set { _material = value; }
        }
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
        public int resizeTextMaxSize = 40;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Selectable : Behaviour
    {
        /// <summary>
        /// This is always the Image on the same object, whereas Unity returns the Selectable's
        /// targetGraphic when that is an Image.
        /// </summary>
        public Image image { get { return GetComponent<Image>(); } }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();
        private bool _isOn = true;

        /// <summary>Setting a new value sends onValueChanged, as a tap does.</summary>
        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn != value)
                {
                    _isOn = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    public class GridLayoutGroup : Behaviour
    {
        public enum Constraint
        {
            Flexible,
            FixedColumnCount,
            FixedRowCount
        }

        public Constraint constraint;
        public int constraintCount = 2;
        public Vector2 cellSize = new Vector2(100f, 100f);
        public Vector2 spacing;
        public RectOffset padding = new RectOffset();
    }
}
