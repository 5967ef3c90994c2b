/*
 * Converts rich-text descriptions between FlowDocument XAML and HTML, and reduces XAML to plain
 * text. The XAML-to-HTML side parses the input as XML and walks it recursively, mapping known
 * element names to HTML tags and selected attributes to inline CSS. The HTML-to-XAML side does not
 * parse the HTML; it tokenizes it with a regular expression. It keeps a stack of open elements, so
 * unclosed or misnested tags still give a well-formed tree. Block tags look for a parent that can
 * hold blocks, and stray inline content is wrapped in a new paragraph. Each side has its own
 * colour conversion.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using Velrevio.Common.Extensions;

namespace Velrevio.Common.RichText.XamlToHtmlParser
{
    /// <summary>
    /// Turns the XAML of a rich-text description (FlowDocument, Section or a single block) into an
    /// HTML document. Text that is not XAML is shown as it is, line by line.
    /// </summary>
    public static class HtmlFromXamlConverter
    {
        /// <summary>
        /// Element names missing from this map are unwrapped: their children are written, with no
        /// tag of their own. Section, Figure and Floater all become div; Run and Span both become
        /// span.
        /// </summary>
        static readonly Dictionary<string, string> Tags = new Dictionary<string, string>
        {
            { "Section", "div" }, { "Paragraph", "p" }, { "List", "ul" }, { "ListItem", "li" }, { "Table", "table" },
            { "TableRowGroup", "tbody" }, { "TableRow", "tr" }, { "TableCell", "td" }, { "Span", "span" }, { "Run", "span" },
            { "Bold", "b" }, { "Italic", "i" }, { "Underline", "u" }, { "Hyperlink", "a" }, { "Figure", "div" }, { "Floater", "div" }
        };

        public static string ConvertXamlToHtml(string xamlString)
        {
            // Null, empty or whitespace input gives an empty string, not an empty HTML page.
            if (string.IsNullOrWhiteSpace(xamlString))
                return string.Empty;
            var html = new StringBuilder("<html><body>");
            try
            {
                // PreserveWhitespace keeps whitespace-only text nodes, such as the space between
                // two adjacent Runs, which would otherwise be dropped. Parse throws before
                // anything is written, so on failure the builder still holds only the opening
                // tags.
                var root = XElement.Parse(xamlString, LoadOptions.PreserveWhitespace);
                // FlowDocument has no entry in Tags, so only its children are written. Any other
                // root, such as a Section or a single Paragraph, is written with its own tag.
                if (root.Name.LocalName == "FlowDocument")
                    WriteChildren(root, html);
                else
                    WriteElement(root, html);
            }
            catch (XmlException)
            {
                // Input that is not well-formed XML is shown as plain text. Each line is
                // HTML-encoded, a trailing \r from CRLF endings is removed, and the lines are
                // joined with <br/>. For example, "a\r\nb" gives "a<br/>b".
                html.Append(string.Join("<br/>", xamlString.Split('\n').Select(l => WebUtility.HtmlEncode(l.TrimEnd('\r')))));
            }
            return html.Append("</body></html>").ToString();
        }

        static void WriteChildren(XElement element, StringBuilder html)
        {
            foreach (var node in element.Nodes())
            {
                // Text is HTML-encoded, so a character such as < inside a run cannot become
                // markup.
                if (node is XText text)
                    html.Append(WebUtility.HtmlEncode(text.Value));
                else if (node is XElement child && !child.Name.LocalName.Contains("."))
                    WriteElement(child, html);
            }
        }

        static void WriteElement(XElement element, StringBuilder html)
        {
            string name = element.Name.LocalName;
            // LineBreak has no content and maps to a void br element.
            if (name == "LineBreak") { html.Append("<br/>"); return; }
            if (!Tags.TryGetValue(name, out var tag))
            {
                WriteChildren(element, html);
                return;
            }
            // A List whose MarkerStyle starts with Decimal becomes an ordered list. Every other
            // marker style, or no marker style at all, stays ul.
            if (tag == "ul" && ((string)element.Attribute("MarkerStyle") ?? "").StartsWith("Decimal"))
                tag = "ol";
            html.Append('<').Append(tag);
            // The link target is attribute-encoded, so a quote inside it cannot end the href
            // value.
            if (tag == "a" && element.Attribute("NavigateUri") != null)
                html.Append(" href=\"").Append(WebUtility.HtmlEncode((string)element.Attribute("NavigateUri"))).Append('"');
            var style = Style(element);
            if (style.Length > 0)
                html.Append(" style=\"").Append(WebUtility.HtmlEncode(style)).Append('"');
            html.Append('>');
            // A Run may carry its text in a Text attribute instead of as content. That text is
            // written before any child content.
            if (element.Attribute("Text") != null)
                html.Append(WebUtility.HtmlEncode((string)element.Attribute("Text")));
            WriteChildren(element, html);
            html.Append("</").Append(tag).Append('>');
        }

        /// <summary>
        /// Only the attributes listed below become CSS; others, such as Margin, are dropped.
        /// FontSize is taken as pixels, because WPF sizes are device-independent pixels. FontFamily
        /// and TextDecorations are copied as they are.
        /// </summary>
        static string Style(XElement element)
        {
            var css = new StringBuilder();
            foreach (var a in element.Attributes())
            {
                string v = a.Value;
                switch (a.Name.LocalName)
                {
                    // Any other weight, such as Normal or Light, adds no CSS.
                    case "FontWeight": if (v == "Bold" || v == "SemiBold" || v == "ExtraBold") css.Append("font-weight:bold;"); break;
                    case "FontStyle": if (v == "Italic" || v == "Oblique") css.Append("font-style:italic;"); break;
                    case "TextDecorations": css.Append("text-decoration:").Append(v.ToLowerInvariant()).Append(';'); break;
                    case "FontSize": css.Append("font-size:").Append(v).Append("px;"); break;
                    case "FontFamily": css.Append("font-family:").Append(v).Append(';'); break;
                    case "Foreground": css.Append("color:").Append(Color(v)).Append(';'); break;
                    case "Background": css.Append("background-color:").Append(Color(v)).Append(';'); break;
                    case "TextAlignment": css.Append("text-align:").Append(v.ToLowerInvariant()).Append(';'); break;
                }
            }
            return css.ToString();
        }

        /// <summary>XAML writes #AARRGGBB; HTML takes #RRGGBB.</summary>
        static string Color(string value)
        {
            // For example, #FF336699 becomes #336699 by dropping the alpha byte. Named colours and
            // #RRGGBB values pass through unchanged.
            return value.Length == 9 && value[0] == '#' ? "#" + value.Substring(3) : value;
        }
    }

    /// <summary>
    /// Turns HTML into rich-text XAML: a FlowDocument, or a Section to paste into one. Paragraphs,
    /// line breaks, bold, italic, underline, links, lists, tables and the colour, size, font and
    /// alignment styles are kept; other markup leaves only its text.
    /// </summary>
    public static class HtmlToXamlConverter
    {
        static readonly XNamespace Ns = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        /// <summary>
        /// Each match is one token: a comment; a tag (group 1 is the slash of a closing tag, group
        /// 2 the name, group 3 the attribute text, whose quoted values may contain '&gt;'); a run
        /// of text; or a lone '&lt;' that starts no tag.
        /// </summary>
        static readonly Regex Token = new Regex(@"<!--.*?-->|<(/?)([a-zA-Z][a-zA-Z0-9]*)((?:[^>""']|""[^""]*""|'[^']*')*)>|[^<]+|<", RegexOptions.Singleline);
        /// <summary>
        /// Matches name=value pairs whose value is double-quoted, single-quoted or unquoted.
        /// Attributes written without a value do not match.
        /// </summary>
        static readonly Regex Attribute = new Regex(@"([a-zA-Z-]+)\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))");
        /// <summary>
        /// The content of these elements is dropped, up to their closing tag.
        /// </summary>
        static readonly HashSet<string> Skipped = new HashSet<string> { "head", "script", "style", "title" };

        /// <summary>
        /// Tag is the HTML tag that opened the element. It is empty for elements added implicitly,
        /// so no closing tag can ever match them.
        /// </summary>
        class Open { public string Tag; public XElement Element; }

        public static string ConvertHtmlToXaml(string htmlString, bool asFlowDocument)
        {
            // xml:space="preserve" keeps the spaces in Runs when the XAML is loaded.
            var root = new XElement(Ns + (asFlowDocument ? "FlowDocument" : "Section"), new XAttribute(XNamespace.Xml + "space", "preserve"));
            // The root sits at index 0 and is never popped. Closing tags remove only from index 1,
            // CloseTo and BlockParent always leave at least one entry, and a self-closing tag pops
            // only the element it just pushed.
            var stack = new List<Open> { new Open { Tag = "", Element = root } };
            string skipUntil = null;
            foreach (Match m in Token.Matches(htmlString ?? string.Empty))
            {
                if (m.Value.StartsWith("<!--"))
                    continue;
                // Text tokens, including a lone '<', have no tag name and take the text branch
                // below.
                string tag = m.Groups[2].Success ? m.Groups[2].Value.ToLowerInvariant() : null;
                bool closing = m.Groups[1].Value == "/";
                if (skipUntil != null)
                {
                    // Inside a skipped element every token is ignored, and the first closing tag
                    // of the same name ends the skip.
                    if (closing && tag == skipUntil) skipUntil = null;
                    continue;
                }
                if (tag == null)
                {
                    // Entities are decoded and whitespace runs collapsed to one space, as HTML
                    // renders them. For example, "a&amp;\n  b" becomes "a& b".
                    string text = Regex.Replace(WebUtility.HtmlDecode(m.Value), @"\s+", " ");
                    // Whitespace-only text is kept only inside an open inline element, where it
                    // separates words. Between blocks it would otherwise create an empty
                    // paragraph.
                    if (text.Trim().Length > 0 || IsInline(Top(stack)))
                        Inline(stack).Add(new XElement(Ns + "Run", text));
                }
                else if (closing)
                {
                    // Pops the innermost element opened by the same tag, together with everything
                    // opened inside it. A closing tag with no matching open tag is ignored.
                    int i = stack.FindLastIndex(o => o.Tag == tag);
                    if (i > 0) stack.RemoveRange(i, stack.Count - i);
                }
                else if (Skipped.Contains(tag))
                {
                    // A self-closing skipped tag has no content, so skipping starts only for an
                    // open tag.
                    if (!m.Value.EndsWith("/>")) skipUntil = tag;
                }
                else
                    OpenTag(stack, tag, Attributes(m.Groups[3].Value), m.Value.EndsWith("/>"));
            }
            // DisableFormatting adds no indentation, which would otherwise put extra whitespace
            // inside the preserved text.
            return root.ToString(SaveOptions.DisableFormatting);
        }

        static XElement Top(List<Open> stack) { return stack[stack.Count - 1].Element; }

        static bool IsInline(XElement e)
        {
            var n = e.Name.LocalName;
            // Only these elements take Runs directly; List, Table and Section take only blocks.
            return n == "Paragraph" || n == "Span" || n == "Bold" || n == "Italic" || n == "Underline" || n == "Hyperlink";
        }

        /// <summary>The element that takes inline content: the open paragraph or span, else a new paragraph.</summary>
        static XElement Inline(List<Open> stack)
        {
            if (IsInline(Top(stack)))
                return Top(stack);
            // A paragraph made here has an empty tag, so it stays open until a block tag, or the
            // closing tag of an enclosing element, pops it. For example, in "Hello<p>x" the word
            // Hello gets its own paragraph.
            return Push(stack, "", BlockParent(stack), "Paragraph");
        }

        /// <summary>Closes open inline elements and returns the element that takes blocks, adding the list item or table parts it needs.</summary>
        static XElement BlockParent(List<Open> stack)
        {
            // Closing inline elements first means a block tag inside <b> ends the bold text,
            // instead of nesting a block inside an inline element.
            while (stack.Count > 1 && IsInline(Top(stack)))
                stack.RemoveAt(stack.Count - 1);
            var top = Top(stack).Name.LocalName;
            // Blocks cannot go directly into a List or a Table. The missing ListItem, or the
            // TableRowGroup, TableRow and TableCell, are therefore created implicitly, so a div
            // directly inside a table lands in a new cell.
            if (top == "List") return Push(stack, "", Top(stack), "ListItem");
            if (top == "Table") Push(stack, "", Top(stack), "TableRowGroup");
            if (Top(stack).Name.LocalName == "TableRowGroup") Push(stack, "", Top(stack), "TableRow");
            if (Top(stack).Name.LocalName == "TableRow") return Push(stack, "", Top(stack), "TableCell");
            return Top(stack);
        }

        static XElement Push(List<Open> stack, string tag, XElement parent, string name)
        {
            var e = new XElement(Ns + name);
            // The new element is added to its parent right away, so document order follows the
            // order in which tags are opened.
            parent.Add(e);
            stack.Add(new Open { Tag = tag, Element = e });
            return e;
        }

        static void OpenTag(List<Open> stack, string tag, Dictionary<string, string> attributes, bool selfClosing)
        {
            // A br needs a paragraph or span to hold it and creates one if none is open. The br
            // itself is never pushed.
            if (tag == "br") { Inline(stack).Add(new XElement(Ns + "LineBreak")); return; }
            // These tags open nothing. Content inside html or body goes to whatever element is
            // currently open.
            if (tag == "html" || tag == "body" || tag == "img" || tag == "hr" || tag == "meta" || tag == "link" || tag == "input") return;
            XElement element;
            switch (tag)
            {
                case "p": case "h1": case "h2": case "h3": case "h4": case "h5": case "h6": case "pre":
                    element = Push(stack, tag, BlockParent(stack), "Paragraph");
                    // Headings become bold paragraphs sized by level: h1 gives 28, h2 gives 26,
                    // and so on down to 18 for h6. pre starts with 'p', so it gets no heading
                    // style.
                    if (tag[0] == 'h') { element.SetAttributeValue("FontWeight", "Bold"); element.SetAttributeValue("FontSize", (28 - 2 * (tag[1] - '1')).ToString(CultureInfo.InvariantCulture)); }
                    break;
                case "div": case "blockquote": case "center":
                    element = Push(stack, tag, BlockParent(stack), "Section");
                    if (tag == "center") element.SetAttributeValue("TextAlignment", "Center");
                    break;
                case "ul": case "ol":
                    element = Push(stack, tag, BlockParent(stack), "List");
                    element.SetAttributeValue("MarkerStyle", tag == "ol" ? "Decimal" : "Disc");
                    break;
                case "li":
                    // An li goes into the innermost open List, closing anything opened inside it,
                    // such as an earlier unclosed li. Outside any list it becomes a Section.
                    element = CloseTo(stack, "List") ? Push(stack, tag, Top(stack), "ListItem") : Push(stack, tag, BlockParent(stack), "Section");
                    break;
                case "table":
                    element = Push(stack, tag, BlockParent(stack), "Table");
                    break;
                case "tbody": case "thead": case "tfoot":
                    // A row group outside any table leaves element null and pushes nothing, so the
                    // rows inside it are handled by the tr case.
                    element = CloseTo(stack, "Table") ? Push(stack, tag, Top(stack), "TableRowGroup") : null;
                    break;
                case "tr":
                    // A tr outside any table opens nothing, and its text goes to the current
                    // element. A tr directly under a Table gets an implicit TableRowGroup first.
                    if (!CloseTo(stack, "TableRowGroup", "Table")) return;
                    if (Top(stack).Name.LocalName == "Table") Push(stack, "", Top(stack), "TableRowGroup");
                    element = Push(stack, tag, Top(stack), "TableRow");
                    break;
                case "td": case "th":
                    // A cell outside any table opens nothing. Any missing group and row are
                    // created, and th differs from td only by being bold.
                    if (!CloseTo(stack, "TableRow", "TableRowGroup", "Table")) return;
                    if (Top(stack).Name.LocalName == "Table") Push(stack, "", Top(stack), "TableRowGroup");
                    if (Top(stack).Name.LocalName == "TableRowGroup") Push(stack, "", Top(stack), "TableRow");
                    element = Push(stack, tag, Top(stack), "TableCell");
                    if (tag == "th") element.SetAttributeValue("FontWeight", "Bold");
                    break;
                case "b": case "strong": element = Push(stack, tag, Inline(stack), "Bold"); break;
                case "i": case "em": element = Push(stack, tag, Inline(stack), "Italic"); break;
                case "u": case "ins": element = Push(stack, tag, Inline(stack), "Underline"); break;
                case "a":
                    // Only a well-formed absolute href makes a Hyperlink. A relative href, or no
                    // href, gives a Span that keeps the text without a link.
                    element = Push(stack, tag, Inline(stack), attributes.ContainsKey("href") && Uri.IsWellFormedUriString(attributes["href"], UriKind.Absolute) ? "Hyperlink" : "Span");
                    if (element.Name.LocalName == "Hyperlink") element.SetAttributeValue("NavigateUri", attributes["href"]);
                    break;
                // Any other tag, such as span or font, becomes a Span, so that its color, face and
                // style attributes still apply.
                default: element = Push(stack, tag, Inline(stack), "Span"); break;
            }
            if (element == null)
                return;
            ApplyStyle(element, attributes);
            // A self-closing tag such as <b/> is popped at once, leaving an empty element.
            if (selfClosing)
                stack.RemoveAt(stack.Count - 1);
        }

        /// <summary>Closes the elements opened inside the innermost open element of one of the names; false when none is open.</summary>
        static bool CloseTo(List<Open> stack, params string[] names)
        {
            // For example, with the stack root, List, ListItem, Paragraph, CloseTo("List") finds
            // the List and removes the ListItem and the Paragraph, leaving the List on top.
            int i = stack.FindLastIndex(o => names.Contains(o.Element.Name.LocalName));
            if (i < 0) return false;
            stack.RemoveRange(i + 1, stack.Count - i - 1);
            return true;
        }

        static Dictionary<string, string> Attributes(string text)
        {
            var result = new Dictionary<string, string>();
            // Names are lower-cased so that lookups such as "href" match in any case. The value
            // comes from whichever quote form matched and is entity-decoded; a repeated attribute
            // keeps its last value.
            foreach (Match a in Attribute.Matches(text))
                result[a.Groups[1].Value.ToLowerInvariant()] = WebUtility.HtmlDecode(a.Groups[2].Success ? a.Groups[2].Value : a.Groups[3].Success ? a.Groups[3].Value : a.Groups[4].Value);
            return result;
        }

        static void ApplyStyle(XElement element, Dictionary<string, string> attributes)
        {
            // Presentational attributes are collected first, so declarations in style override
            // them when both set the same property.
            var css = new Dictionary<string, string>();
            if (attributes.TryGetValue("color", out var c)) css["color"] = c;
            if (attributes.TryGetValue("face", out var f)) css["font-family"] = f;
            if (attributes.TryGetValue("align", out var al)) css["text-align"] = al;
            if (attributes.TryGetValue("bgcolor", out var bg)) css["background-color"] = bg;
            if (attributes.TryGetValue("style", out var style))
                foreach (var d in style.Split(';').Select(s => s.Split(new[] { ':' }, 2)).Where(p => p.Length == 2))
                    css[d[0].Trim().ToLowerInvariant()] = d[1].Trim();
            foreach (var d in css)
            {
                string v = d.Value.ToLowerInvariant();
                switch (d.Key)
                {
                    case "color": Set(element, "Foreground", Color(d.Value)); break;
                    case "background": case "background-color": Set(element, "Background", Color(d.Value)); break;
                    // Numeric weights count as bold from 600 upward; lighter weights and normal
                    // set nothing.
                    case "font-weight": if (v == "bold" || v == "bolder" || int.TryParse(v, out var w) && w >= 600) element.SetAttributeValue("FontWeight", "Bold"); break;
                    case "font-style": if (v == "italic" || v == "oblique") element.SetAttributeValue("FontStyle", "Italic"); break;
                    case "text-decoration": if (v.Contains("underline")) element.SetAttributeValue("TextDecorations", "Underline"); break;
                    // Only the first family in the list is kept, without its quotes: "'My Font',
                    // serif" gives My Font.
                    case "font-family": element.SetAttributeValue("FontFamily", d.Value.Split(',')[0].Trim().Trim('\'', '"')); break;
                    case "font-size": Set(element, "FontSize", Size(v)); break;
                    case "text-align":
                        // Alignment applies only to block elements and is dropped on inline ones.
                        // An unrecognised value gives null, so Set writes nothing.
                        if (element.Name.LocalName == "Paragraph" || element.Name.LocalName == "Section" || element.Name.LocalName == "ListItem" || element.Name.LocalName == "TableCell")
                            Set(element, "TextAlignment", v == "left" ? "Left" : v == "right" ? "Right" : v == "center" ? "Center" : v == "justify" ? "Justify" : null);
                        break;
                }
            }
        }

        static void Set(XElement element, string name, string value)
        {
            // Skipping null means a colour or size that cannot be converted leaves the attribute
            // unset, rather than writing an invalid value.
            if (value != null) element.SetAttributeValue(name, value);
        }

        /// <summary>#rgb, #rrggbb, rgb(r,g,b) or a known colour name; null for anything else.</summary>
        static string Color(string value)
        {
            value = value.Trim();
            var rgb = Regex.Match(value, @"^rgb\(\s*(\d+)\s*,\s*(\d+)\s*,\s*(\d+)\s*\)$", RegexOptions.IgnoreCase);
            if (rgb.Success)
                return "#" + string.Concat(Enumerable.Range(1, 3).Select(i => Math.Min(255, int.Parse(rgb.Groups[i].Value)).ToString("X2")));
            if (Regex.IsMatch(value, "^#[0-9a-fA-F]{6}$")) return value;
            // The short form doubles each digit: #3a7 gives #33aa77.
            if (Regex.IsMatch(value, "^#[0-9a-fA-F]{3}$")) return "#" + string.Concat(value.Skip(1).Select(ch => new string(ch, 2)));
            var known = System.Drawing.Color.FromName(value);
            // Names that are not known colours give null. System colours, whose values come from
            // the user's system settings, are rejected too.
            return known.IsKnownColor && !known.IsSystemColor ? known.Name : null;
        }

        /// <summary>Pixels for px, pt and em sizes and the HTML size keywords; null for others.</summary>
        static string Size(string value)
        {
            // The value arrives lower-cased from ApplyStyle. Points are converted at 4/3 pixels
            // each, so 12pt gives 16; 1em is taken as 16 pixels; a bare number means pixels.
            // Results are rounded to two decimals, so 10pt gives 13.33.
            var m = Regex.Match(value, @"^([\d.]+)\s*(px|pt|em)?$");
            if (m.Success && double.TryParse(m.Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var n))
                return (m.Groups[2].Value == "pt" ? n * 4 / 3 : m.Groups[2].Value == "em" ? n * 16 : n).ToString("0.##", CultureInfo.InvariantCulture);
            // Keywords map to fixed pixel sizes. Percentages and relative keywords such as larger
            // give null.
            var keywords = new Dictionary<string, double> { { "xx-small", 9 }, { "x-small", 10 }, { "small", 13 }, { "medium", 16 }, { "large", 18 }, { "x-large", 24 }, { "xx-large", 32 } };
            return keywords.TryGetValue(value, out var k) ? k.ToString(CultureInfo.InvariantCulture) : null;
        }
    }
}

namespace Velrevio.Common.RichText
{
    /// <summary>
    /// Plain text of a rich-text description: one line per paragraph, without the XAML tags.
    /// </summary>
    public static class FlowDocumentTagsRemover
    {
        public static string RemoveTags(string xaml)
        {
            // Null or empty input is returned unchanged. Other input passes through
            // XamlToPlainText and ClearHTML, and then entities are decoded and surrounding
            // whitespace is trimmed.
            return string.IsNullOrEmpty(xaml) ? xaml : WebUtility.HtmlDecode(xaml.XamlToPlainText().ClearHTML()).Trim();
        }
    }
}
