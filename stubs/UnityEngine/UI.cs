// Stand-in for Unity's UI (UnityEngine.UI) and its Canvas: the widgets keep what the scripts set (text,
// sprite, fill, colour, toggle state, scroll position) and raise their events; nothing is drawn and
// there is no pointer handling: whoever clicks (the host, a test) calls onClick.Invoke() or sets isOn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public float fillAmount = 1f;
        public Color color = Color.white;
        private Material instance;

        // Its own material instance (made on first use), so effects set on one image stay on it.
        public Material material
        {
            get { return Material.InstanceFor(this, ref instance); }
        }
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent
        {
            private List<Action> listeners = new List<Action>();

            public void AddListener(Action call)
            {
                listeners.Add(call);
            }

            public void Invoke()
            {
                foreach (Action call in listeners.ToArray())
                {
                    call();
                }
            }
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        private Image target;

        // The image the button tints: its own Image unless another was set.
        public Image image
        {
            get { return target != null ? target : GetComponent<Image>(); }
            set { target = value; }
        }
    }

    public class Toggle : MonoBehaviour
    {
        public class ToggleEvent
        {
            private List<Action<bool>> listeners = new List<Action<bool>>();

            public void AddListener(Action<bool> call)
            {
                listeners.Add(call);
            }

            public void Invoke(bool value)
            {
                foreach (Action<bool> call in listeners.ToArray())
                {
                    call(value);
                }
            }
        }

        public ToggleEvent onValueChanged = new ToggleEvent();
        private bool on = true;

        // Setting a new value raises onValueChanged, as in Unity.
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on != value)
                {
                    on = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public float verticalNormalizedPosition = 1f;
    }
}
