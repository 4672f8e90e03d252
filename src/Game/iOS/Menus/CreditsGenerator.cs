/*
 * Builds the credits screen as one TextMeshPro rich-text string and scrolls it upward.
 * getCreditsStructure lists headings, entries, spacers and a logo as items. buildCreditsText turns
 * each item into size, color or sprite tags and joins them. Setup must run before MoveText, so the
 * text component already holds the credits whose height MoveText reads.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class CreditsGenerator : MonoBehaviour
{
    [SerializeField]
    private RectTransform textAreaTransform;

    [SerializeField]
    private TextMeshProUGUI textContent;

    /// <summary>
    /// Scales the text sizes: h1 = 64.8, h2 = 45, h3 = 39.6.
    /// </summary>
    private const float textMultiplier = 1.8f;

    private const float h1 = 36f * textMultiplier;
    private const float h2 = 25f * textMultiplier;
    private const float h3 = 22f * textMultiplier;

    /// <summary>
    /// Used as the size tag wrapped around the logo sprite.
    /// </summary>
    private const float imageSize = 300f;

    /// <summary>
    /// Spacer heights: space_h1 separates sections, and space_h2 follows headings and separates
    /// entries within a section.
    /// </summary>
    private const float space_h1 = 50f;
    private const float space_h2 = 20f;

    /// <summary>
    /// color is for entries; titleColor is for headings and the app name.
    /// </summary>
    private const string color = "#C12C15";
    private const string titleColor = "#1E1E1E";

    /// <summary>
    /// An empty base class so texts, images and spacers can share one list; buildCreditsText tells
    /// them apart by exact runtime type.
    /// </summary>
    private class CreditsItem { }

    private class CreditsText : CreditsItem
    {
        public string text;
        public float size;
        public string color;

        /// <summary>
        /// A null color leaves the text uncoloured.
        /// </summary>
        public CreditsText(string text, float size, string color = null)
        {
            this.text = text;
            this.size = size;
            this.color = color;
        }
    }

    private class CreditsImage : CreditsItem
    {
        public string spriteAssetName;
        public string imageName;
        public float imageSize;

        public CreditsImage(string spriteAssetName, string imageName, float imageSize)
        {
            this.imageSize = imageSize;
            this.spriteAssetName = spriteAssetName;
            this.imageName = imageName;
        }
    }

    /// <summary>
    /// An empty line whose height comes from the size applied to a newline.
    /// </summary>
    private class CreditsSpace: CreditsItem
    {
        public float height;

        public CreditsSpace(float height)
        {
            this.height = height;
        }
    }

    public void Setup()
    {
        // Line spacing is set before the text is assigned.
        this.textContent.lineSpacing = 10f;
        this.textContent.text = this.buildCreditsText();
    }

    /// <summary>
    /// Moves the text up from where it is now by the text's height plus the visible area's height,
    /// at constant speed. E.g. text 2000 tall in a 600-tall area moves 2600 over the duration. The
    /// returned tween lets the caller chain or stop it.
    /// </summary>
    public Tween MoveText(float duration)
    {
        RectTransform textTransform = this.textContent.GetComponent<RectTransform>();
        float textHeight = textTransform.rect.height;
        float textAreaHeight = this.textAreaTransform.rect.height;
        
        return textTransform.DOLocalMoveY(textHeight + textAreaHeight, duration).SetRelative().SetEase(Ease.Linear);
    }

    private string buildCreditsText()
    {
        StringBuilder sb = new StringBuilder();

        List<CreditsItem> credits = this.getCreditsStructure();
        foreach (CreditsItem item in credits)
        {
            // Exact type checks mean a subclass of these item types, or any other item type, adds
            // nothing to the text.
            if (item.GetType() == typeof(CreditsText))
            {
                CreditsText textItem = (CreditsText)item;
                // Size is applied first and color wraps it, e.g.
                // "<color=#C12C15><size=39.6>Name</size></color>".
                string text = getSizedText(textItem.text, textItem.size);
                if (textItem.color != null)
                {
                    text = getColoredText(text, textItem.color);
                }

                sb.AppendLine(text);
            }
            else if (item.GetType() == typeof(CreditsImage))
            {
                CreditsImage imageItem = (CreditsImage)item;
                string text = getGraphics(imageItem.spriteAssetName, imageItem.imageName, imageItem.imageSize);
                sb.AppendLine(text);
            }
            else if (item.GetType() == typeof(CreditsSpace))
            {
                CreditsSpace spaceItem = (CreditsSpace)item;
                // The newline carries the size, so the gap's height follows spaceItem.height.
                // Append is used instead of AppendLine so no second, unsized line break is added.
                string text = getSizedText("\n", spaceItem.height);
                sb.Append(text);
            }
        }

        return sb.ToString();
    }

    private List<CreditsItem> getCreditsStructure()
    {
        List<CreditsItem> credits = new List<CreditsItem>();

        credits.Add(new CreditsText(Language.Get("app-name"), h1, titleColor));
        credits.Add(new CreditsSpace(space_h1));
        credits.Add(new CreditsSpace(space_h2));
        
        credits.Add(new CreditsText(Language.Get("credits-director"), h2, titleColor));
        credits.Add(new CreditsSpace(space_h2));
        credits.Add(new CreditsText("Henrique Salgado", h3, color));

        credits.Add(new CreditsSpace(space_h1));

        credits.Add(new CreditsText(Language.Get("credits-design"), h2, titleColor));
        credits.Add(new CreditsSpace(space_h2));
        credits.Add(new CreditsText("Beatriz Lemos", h3, color));
        credits.Add(new CreditsText("Vasco Arantes", h3, color));
        credits.Add(new CreditsText("Leonor Quintela", h3, color));

        credits.Add(new CreditsSpace(space_h1));

        credits.Add(new CreditsText(Language.Get("credits-programming"), h2, titleColor));
        credits.Add(new CreditsSpace(space_h2));
        credits.Add(new CreditsText("Miguel Sarmento", h3, color));
        credits.Add(new CreditsText("Gonçalo Pires", h3, color));
        credits.Add(new CreditsText("Bruno Valente", h3, color));
        credits.Add(new CreditsText("Diogo Meireles", h3, color));
        credits.Add(new CreditsText("Hugo Teixeira", h3, color));

        credits.Add(new CreditsSpace(space_h1));

        credits.Add(new CreditsText(Language.Get("credits-sound"), h2, titleColor));
        credits.Add(new CreditsSpace(space_h2));
        credits.Add(new CreditsText("Henrique Salgado", h3, color));

        credits.Add(new CreditsSpace(space_h1));

        credits.Add(new CreditsText(Language.Get("credits-thanks"), h2, titleColor));
        credits.Add(new CreditsSpace(space_h2));
        credits.Add(new CreditsText("Dr.ª Inês Carvalhal", h3, color));
        credits.Add(new CreditsText("Sofia Brandt", h3, color));
        credits.Add(new CreditsText("Dr. Artur Lacerda", h3, color));
        credits.Add(new CreditsText("Dr. Fernando Alvim", h3, color));
        credits.Add(new CreditsText("Carolina Moura", h3, color));
        credits.Add(new CreditsText("Paulo Moura", h3, color));
        credits.Add(new CreditsText("Prof.ª Helena Vidigal", h3, color));
        credits.Add(new CreditsText("Samuel Correia", h3, color));
        credits.Add(new CreditsText("Markus Weber", h3, color));
        credits.Add(new CreditsText("Jonas Weber", h3, color));
        credits.Add(new CreditsText("Prof. Alberto Serrano", h3, color));
        credits.Add(new CreditsText("Prof.ª Cristina Lobato", h3, color));
        credits.Add(new CreditsText("Dr.ª Luísa Amaral", h3, color));
        credits.Add(new CreditsText("Fábio Rocha", h3, color));
        credits.Add(new CreditsText("Monique Barreto", h3, color));
        credits.Add(new CreditsText("Graça Barreto", h3, color));
        credits.Add(new CreditsText("Ingrid Hoffmann", h3, color));
        credits.Add(new CreditsText("Marta Gouveia", h3, color));
        credits.Add(new CreditsText("Dieter Lang", h3, color));
        credits.Add(new CreditsText("Sérgio Macedo", h3, color));
        credits.Add(new CreditsText("Renata Faria", h3, color));
        credits.Add(new CreditsText("Agrupamento de Escolas da Lousã", h3, color));
        credits.Add(new CreditsText("Câmara Municipal da Lousã", h3, color));
        credits.Add(new CreditsText("Brightwell Music Academy - Lousã", h3, color));
        credits.Add(new CreditsText("Instituto Pedro Nunes", h3, color));
        credits.Add(new CreditsText("Microsoft Portugal", h3, color));

        credits.Add(new CreditsSpace(space_h1));

        credits.Add(new CreditsText(Language.Get("credits-licenses"), h2, titleColor));
        credits.Add(new CreditsSpace(space_h2));

        credits.Add(new CreditsText("CSV Parser (C#)", h3, color));
        credits.Add(new CreditsText("Viktor Slavin", h3, color));
        credits.Add(new CreditsText("codeproject.com/info/cpol10.aspx", h3, color));
        credits.Add(new CreditsSpace(space_h2));

        credits.Add(new CreditsText("MusicXML.Net", h3, color));
        credits.Add(new CreditsText("Olivier Marchand, Peter Holden", h3, color));
        credits.Add(new CreditsText("github.com/example-user/MusicXml.Net/blob/develop/LICENCE", h3, color));
        credits.Add(new CreditsSpace(space_h2));

        credits.Add(new CreditsText("NanoXML", h3, color));
        credits.Add(new CreditsText("QuietRiver", h3, color));
        credits.Add(new CreditsText("codeproject.com/info/cpol10.aspx", h3, color));
        credits.Add(new CreditsSpace(space_h2));

        credits.Add(new CreditsText("NAudio", h3, color));
        credits.Add(new CreditsText("Simon Archer", h3, color));
        credits.Add(new CreditsText("naudio.codeplex.com/license", h3, color));
        credits.Add(new CreditsSpace(space_h2));

        credits.Add(new CreditsText("Realtime C# Pitch Tracker", h3, color));
        credits.Add(new CreditsText("ByteShifter and blue42", h3, color));
        credits.Add(new CreditsText("pitchtracker.codeplex.com/license", h3, color));
        credits.Add(new CreditsSpace(space_h2));

        credits.Add(new CreditsText("Steamworks.NET", h3, color));
        credits.Add(new CreditsText("Casey Thornton", h3, color));
        credits.Add(new CreditsText("www.opensource.org/licenses/mit-license.php", h3, color));
        credits.Add(new CreditsSpace(space_h1));

        credits.Add(new CreditsText(Language.Get("credits-fonts"), h2, titleColor));
        credits.Add(new CreditsSpace(space_h2));
        
        credits.Add(new CreditsText("Boris Black Bloxx", h3, color));
        credits.Add(new CreditsText("Werner Brandis", h3, color));
        credits.Add(new CreditsSpace(space_h2));

        credits.Add(new CreditsText("DejaVu Fonts", h3, color));
        credits.Add(new CreditsText("dejavu-fonts.github.io/License.html", h3, color));
        credits.Add(new CreditsSpace(space_h2));

        credits.Add(new CreditsText("Roboto", h3, color));
        credits.Add(new CreditsText("Adrian Walsh (Google)", h3, color));
        credits.Add(new CreditsSpace(space_h2));

        credits.Add(new CreditsText("Suplexmentary Comic NC", h3, color));
        credits.Add(new CreditsText("Ramon Dizon", h3, color));
        credits.Add(new CreditsSpace(space_h2));

        // The sprite asset and sprite name must exist in TextMeshPro's sprite assets for the logo
        // to show.
        credits.Add(new CreditsImage("Classplash", "Classplash", imageSize));

        credits.Add(new CreditsText("Copyright © 2013-2019", h3, color));

        return credits;
    }

    /// <summary>
    /// The invariant culture keeps a dot as the decimal separator, e.g. 39.6 becomes
    /// "&lt;size=39.6&gt;" even on locales that use a decimal comma.
    /// </summary>
    private string getSizedText(string text, float size)
    {
        return string.Format(CultureInfo.InvariantCulture, "<size={1}>{0}</size>", text, size);
    }

    /// <summary>
    /// Both arguments are strings, so no culture is needed here.
    /// </summary>
    private string getColoredText(string text, string color)
    {
        return string.Format("<color={1}>{0}</color>", text, color);
    }

    /// <summary>
    /// Produces e.g. &lt;size=300&gt;&lt;sprite="A" name=B&gt;&lt;/size&gt;, so the size tag scales
    /// the sprite like text.
    /// </summary>
    private string getGraphics(string spriteAssetName, string imageName, float imageSize)
    {
        return string.Format(CultureInfo.InvariantCulture, "<size={2}><sprite=\"{0}\" name={1}></size>", spriteAssetName, imageName, imageSize);
    }
}
