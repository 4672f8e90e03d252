// Stand-in for TextMesh Pro's texts (TMP_Text, TextMeshProUGUI, TextMeshPro) and TMP_FontAsset: the text and its look as data,
// with a plain character layout (TMP_TextInfo) that is rebuilt, and TEXT_CHANGED_EVENT raised, when the text changes.
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Setting a different text rebuilds the layout and raises TEXT_CHANGED_EVENT, and textInfo
    /// builds the layout on first read. Build strips tags, advances 18 units for each character but
    /// '\n', drops 43.2 units for each '\n' at zero lineSpacing, and gives quads only to
    /// non-whitespace characters.
    /// </summary>
    public class TMP_FontAsset : UnityEngine.Object
    {
        internal static readonly TMP_FontAsset Default = new TMP_FontAsset { name = "LiberationSans SDF" };
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        private static readonly Regex Tag = new Regex("<[^<>]*>");

        private string content = "";
        [NonSerialized]
        private readonly TMP_TextInfo info = new TMP_TextInfo();
        [NonSerialized]
        private bool built;

        public virtual string text
        {
            get { return content; }
            set
            {
                if (content == value)
                {
                    return;
                }
                content = value;
                ForceMeshUpdate();
            }
        }

        public TMP_FontAsset font { get; set; } = TMP_FontAsset.Default;

        public virtual Material fontSharedMaterial { get; set; }

        /// <summary>
        /// Fixed at 36 here, unlike TextMesh Pro, whose fontSize can be set.
        /// </summary>
        private const float FontSize = 36f;

        public float lineSpacing { get; set; }

        public TMP_TextInfo textInfo
        {
            get
            {
                if (!built)
                {
                    Build();
                }
                return info;
            }
        }

        public void ForceMeshUpdate()
        {
            Build();
            TMPro_EventManager.TEXT_CHANGED_EVENT.Call(this);
        }

        // Lays the characters out left to right from the origin, one line per '\n', each visible character a quad
        // (bottom-left, top-left, top-right, bottom-right).
        private void Build()
        {
            built = true;
            string plain = Tag.Replace(content ?? "", "");
            float advance = FontSize * 0.5f;
            float lineHeight = FontSize * (1.2f + lineSpacing / 100f);
            TMP_CharacterInfo[] characters = new TMP_CharacterInfo[plain.Length];
            int visible = 0;
            foreach (char c in plain)
            {
                if (!char.IsWhiteSpace(c))
                {
                    visible++;
                }
            }
            Vector3[] vertices = new Vector3[visible * 4];
            float x = 0f;
            float top = 0f;
            int vertex = 0;
            for (int i = 0; i < plain.Length; i++)
            {
                char c = plain[i];
                characters[i].isVisible = !char.IsWhiteSpace(c);
                if (c == '\n')
                {
                    x = 0f;
                    top -= lineHeight;
                    continue;
                }
                if (characters[i].isVisible)
                {
                    characters[i].vertexIndex = vertex;
                    vertices[vertex++] = new Vector3(x, top - FontSize, 0f);
                    vertices[vertex++] = new Vector3(x, top, 0f);
                    vertices[vertex++] = new Vector3(x + advance, top, 0f);
                    vertices[vertex++] = new Vector3(x + advance, top - FontSize, 0f);
                }
                x += advance;
            }
            info.characterCount = plain.Length;
            info.characterInfo = characters;
            if (info.meshInfo[0].mesh == null)
            {
                info.meshInfo[0].mesh = new Mesh();
            }
            info.meshInfo[0].vertices = vertices;
            info.meshInfo[0].vertexCount = vertices.Length;
            info.meshInfo[0].mesh.vertices = vertices;
        }

        /// <summary>
        /// Does nothing here, unlike TextMesh Pro's text components, which upload the mesh for
        /// drawing.
        /// </summary>
        public virtual void UpdateGeometry(Mesh mesh, int index)
        {
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
        protected TextMeshProUGUI()
        {
        }
    }

    public class TextMeshPro : TMP_Text
    {
        protected TextMeshPro()
        {
        }
    }
}
