/*
 * Provides string extensions that turn markup into rough plain text. One drops every character
 * from a '<' through the next '>'. The other turns paragraph end tags into newlines.
 */
using System;

namespace Velrevio.Common.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Gets a string that is stripped from any HTML element
        /// </summary>
        public static string ClearHTML(this string source)
        {
            // The output can never be longer than the input, so a buffer of the input's length is
            // enough. A null source throws at source.Length.
            char[] array = new char[source.Length];
            int arrayIndex = 0;

            bool inside = false;

            for (int i = 0; i < source.Length; i++)
            {
                char let = source[i];
                // Both brackets are always dropped. For example, "a<b>c" gives "ac", and an
                // unclosed '<' drops the rest of the string.
                if (let == '<')
                {
                    inside = true;
                    continue;
                }

                // A lone '>' outside a tag is also removed, so "1 > 0" becomes "1  0".
                if (let == '>')
                {
                    inside = false;
                    continue;
                }

                if (!inside)
                {
                    array[arrayIndex] = let;
                    arrayIndex++;
                }
            }

            return new string(array, 0, arrayIndex);
        }



        /// <summary>
        /// Gets the xaml from a RichTextBox control to plain text
        /// </summary>
        public static string XamlToPlainText(this string source)
        {
            // Only these two tags are replaced, and any other markup stays in the returned string.
            source = source.Replace("</Paragraph>", Environment.NewLine).Replace("<Paragraph/>", Environment.NewLine);
            return source;
        }

    }
}
