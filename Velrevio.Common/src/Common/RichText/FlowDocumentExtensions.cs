/*
 * Builds a FormattedText from a FlowDocument's text and reapplies each Run's font, size, brush,
 * stretch and decorations to its character range. GetRunsAndParagraphs walks the content positions
 * and yields a Run or Paragraph at each element end. GetText and GetFormattedText use that same
 * sequence, with a Run adding its text and a Paragraph adding a newline, so the character offsets
 * line up.
 */
using System.Collections.Generic;
using System.Windows.Documents;
using System.Text;
using System.Windows.Media;
using System.Globalization;
using System;

namespace Velrevio.Common.RichText
{
    public static class FlowDocumentExtensions
    {
        private static IEnumerable<TextElement> GetRunsAndParagraphs(FlowDocument doc)
        {
            for (TextPointer position = doc.ContentStart;
                    position != null && position.CompareTo(doc.ContentEnd) <= 0;
                    position = position.GetNextContextPosition(LogicalDirection.Forward))
            {
                // Checking only element ends yields each element once, when its closing position
                // is reached; a Run ends before its Paragraph, so the text comes before the
                // newline.
                if (position.GetPointerContext(LogicalDirection.Forward) ==
                                                TextPointerContext.ElementEnd)
                {
                    Run run = position.Parent as Run;
                    if (run != null)
                    {
                        yield return run;
                    }
                    else
                    {
                        // Ends of other elements, such as spans or sections, are skipped, though
                        // Runs inside them are still yielded.
                        Paragraph para = position.Parent as Paragraph;
                        if (para != null)
                        {
                            yield return para;
                        }
                    }
                }
            }
        }

        public static FormattedText GetFormattedText(this FlowDocument doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }

            // The document's own font settings are the default for any range that no Run
            // overrides.
            FormattedText f = new FormattedText(
                                   GetText(doc),
                                   CultureInfo.CurrentCulture,
                                   doc.FlowDirection,
                                   new Typeface(
                                            doc.FontFamily,
                                            doc.FontStyle,
                                            doc.FontWeight,
                                            doc.FontStretch),
                                   doc.FontSize,
                                   doc.Foreground);

            // Running character offset into the text; with runs "Hi" and "there" in one paragraph,
            // the first run styles 0–2, the second 2–7, and the newline starts at 7.
            int i = 0;
            foreach (TextElement element in GetRunsAndParagraphs(doc))
            {
                Run run = element as Run;
                if (run != null)
                {
                    int l = run.Text.Length;
                    f.SetFontFamily(run.FontFamily, i, l);
                    f.SetFontStyle(run.FontStyle, i, l);
                    f.SetFontWeight(run.FontWeight, i, l);
                    f.SetFontSize(run.FontSize, i, l);
                    f.SetForegroundBrush(run.Foreground, i, l);
                    f.SetFontStretch(run.FontStretch, i, l);
                    f.SetTextDecorations(run.TextDecorations, i, l);
                    i += l;
                }
                else
                {
                    // Skips the paragraph's newline so that later runs stay aligned with what
                    // GetText appended.
                    i += Environment.NewLine.Length;
                }
            }
            return f;
        }

        private static string GetText(FlowDocument doc)
        {
            StringBuilder textBuilder = new StringBuilder();
            foreach (TextElement element in GetRunsAndParagraphs(doc))
            {
                Run run = element as Run;
                textBuilder.Append(
                    (run == null) ? Environment.NewLine : run.Text);
            }
            return textBuilder.ToString();
        }
    }
}
