// Stand-in for the engine's UI module: graphics whose mesh is rebuilt at the end of a frame once
// their vertices are dirty. Text lays out four vertices per character in fixed-width cells of
// fontSize; there is no font and no renderer.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
    public struct UIVertex
    {
        public Vector3 position;
    }

    public class VertexHelper
    {
        internal readonly List<UIVertex> m_Vertices = new List<UIVertex>();

        public int currentVertCount { get { return m_Vertices.Count; } }

        public void Clear() { m_Vertices.Clear(); }
        public void AddVert(UIVertex v) { m_Vertices.Add(v); }
        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = m_Vertices[i]; }
        public void SetUIVertex(UIVertex vertex, int i) { m_Vertices[i] = vertex; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Graphic : MonoBehaviour
    {
        private bool m_VerticesDirty;
        internal VertexHelper m_Mesh = new VertexHelper();

        public RectTransform rectTransform { get { return (RectTransform)transform; } }

        protected virtual void OnEnable()
        {
            SetAllDirty();
        }

        protected virtual void OnDisable()
        {
        }

        public virtual void SetAllDirty()
        {
            SetVerticesDirty();
        }

        public virtual void SetVerticesDirty()
        {
            m_VerticesDirty = true;
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            var size = rectTransform.sizeDelta;
            vh.AddVert(new UIVertex { position = new Vector3(0f, size.y, 0f) });
            vh.AddVert(new UIVertex { position = new Vector3(size.x, size.y, 0f) });
            vh.AddVert(new UIVertex { position = new Vector3(size.x, 0f, 0f) });
            vh.AddVert(new UIVertex { position = new Vector3(0f, 0f, 0f) });
        }

        /// <summary>
        /// The canvas update at the end of a frame.
        /// </summary>
        internal static void RebuildDirty()
        {
            foreach (var g in Object.Live().OfType<Graphic>().Where(g => g.m_VerticesDirty && g.enabled && g.gameObject.activeInHierarchy))
            {
                g.m_VerticesDirty = false;
                var vh = new VertexHelper();
                g.OnPopulateMesh(vh);
                g.m_Mesh = vh;
            }
        }
    }

    public class Image : Graphic
    {
        /// <summary>
        /// Starts at 0 in this stub, where the engine's Image starts at 1. A new amount also
        /// doesn't mark the vertices dirty here, while the engine's Image rebuilds its mesh when
        /// fillAmount changes.
        /// </summary>
        private float m_FillAmount;

        // Kept within 0..1, as the engine does.
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = System.Math.Max(0f, System.Math.Min(1f, value)); } }
    }

    public struct TextGenerationSettings
    {
        public int fontSize;
        public Vector2 generationExtents;
    }

    public class TextGenerator
    {
        public float GetPreferredWidth(string text, TextGenerationSettings settings)
        {
            return text.Split('\n').Max(l => l.Length) * settings.fontSize;
        }

        public float GetPreferredHeight(string text, TextGenerationSettings settings)
        {
            return text.Split('\n').Length * settings.fontSize;
        }
    }

    public class Text : Graphic
    {
        [SerializeField]
        protected string m_Text = string.Empty;

        private readonly TextGenerator m_Generator = new TextGenerator();

        public int fontSize = 14;

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                if (m_Text == value) return;
                m_Text = value ?? string.Empty;
                SetVerticesDirty();
            }
        }

        /// <summary>
        /// Fixed at 1 in this stub; the engine works it out from the canvas scale factor and the
        /// font.
        /// </summary>
        public float pixelsPerUnit { get { return 1f; } }

        public TextGenerator cachedTextGeneratorForLayout { get { return m_Generator; } }

        public virtual float preferredWidth
        {
            get { return m_Generator.GetPreferredWidth(m_Text, GetGenerationSettings(Vector2.zero)); }
        }

        public virtual float preferredHeight
        {
            get { return m_Generator.GetPreferredHeight(m_Text, GetGenerationSettings(Vector2.zero)); }
        }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            return new TextGenerationSettings { fontSize = fontSize, generationExtents = extents };
        }

        /// <summary>
        /// One quad per character of m_Text, corners in the engine's order: top-left, top-right,
        /// bottom-right, bottom-left.
        /// </summary>
        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            toFill.Clear();
            for (int i = 0; i < m_Text.Length; i++)
            {
                float x = i * fontSize;
                toFill.AddVert(new UIVertex { position = new Vector3(x, fontSize, 0f) });
                toFill.AddVert(new UIVertex { position = new Vector3(x + fontSize, fontSize, 0f) });
                toFill.AddVert(new UIVertex { position = new Vector3(x + fontSize, 0f, 0f) });
                toFill.AddVert(new UIVertex { position = new Vector3(x, 0f, 0f) });
            }
        }
    }

    public class Toggle : MonoBehaviour
    {
        /// <summary>
        /// A plain flag in this stub; setting isOn on the engine's Toggle also updates its
        /// checkmark graphic and invokes onValueChanged.
        /// </summary>
        public bool isOn { get; set; }
    }
}
