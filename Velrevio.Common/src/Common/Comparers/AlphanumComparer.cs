using System;
using System.Collections;

namespace Velrevio.Common.Comparers
{
    /// <summary>
    /// Orders items by their text the way people read it: digit runs compare as numbers ("Row 2"
    /// before "Row 10"), the rest without regard to case.
    /// </summary>
    public class AlphanumComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            string a = x?.ToString() ?? string.Empty, b = y?.ToString() ?? string.Empty;
            int i = 0, j = 0;
            while (i < a.Length && j < b.Length)
            {
                if (char.IsDigit(a[i]) && char.IsDigit(b[j]))
                {
                    int si = i, sj = j;
                    while (i < a.Length && char.IsDigit(a[i])) i++;
                    while (j < b.Length && char.IsDigit(b[j])) j++;
                    string na = a.Substring(si, i - si).TrimStart('0'), nb = b.Substring(sj, j - sj).TrimStart('0');
                    int c = na.Length != nb.Length ? na.Length.CompareTo(nb.Length) : string.CompareOrdinal(na, nb);
                    if (c != 0) return c;
                }
                else
                {
                    int c = string.Compare(a, i, b, j, 1, StringComparison.CurrentCultureIgnoreCase);
                    if (c != 0) return c;
                    i++; j++;
                }
            }
            return (a.Length - i).CompareTo(b.Length - j);
        }
    }
}
