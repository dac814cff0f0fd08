/*
 * Compares two strings character by character, ignoring case, but reads runs of digits met at the
 * same place in both strings as whole numbers. NaturalSortById orders items by a string key with
 * this comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TenEyes
{
    /// <summary>
    /// Orders strings so that runs of digits compare by their value: "2" comes before "10".
    /// </summary>
    public static class NaturalComparer
    {
        public static IEnumerable<T> NaturalSortById<T>(this IEnumerable<T> items, Func<T, string> idSelector)
        {
            return items.OrderBy(idSelector, Comparer<string>.Create(Compare));
        }

        public static int Compare(string a, string b)
        {
            if (a == null || b == null)
            {
                return string.CompareOrdinal(a, b);
            }
            int i = 0;
            int j = 0;
            while (i < a.Length && j < b.Length)
            {
                if (char.IsDigit(a[i]) && char.IsDigit(b[j]))
                {
                    int startA = i;
                    int startB = j;
                    while (i < a.Length && char.IsDigit(a[i]))
                    {
                        i++;
                    }
                    while (j < b.Length && char.IsDigit(b[j]))
                    {
                        j++;
                    }
                    // Leading zeros are dropped, so "007" equals "7", and "0" and "00" both become
                    // empty and match.
                    string numberA = a.Substring(startA, i - startA).TrimStart('0');
                    string numberB = b.Substring(startB, j - startB).TrimStart('0');
                    // With no leading zeros, the longer run is the bigger number. For example "12"
                    // beats "9" by length, and equal lengths compare digit by digit, so long runs
                    // never need parsing.
                    int result = numberA.Length != numberB.Length ? numberA.Length.CompareTo(numberB.Length) : string.CompareOrdinal(numberA, numberB);
                    if (result != 0)
                    {
                        return result;
                    }
                }
                else
                {
                    int result = char.ToLowerInvariant(a[i]).CompareTo(char.ToLowerInvariant(b[j]));
                    if (result != 0)
                    {
                        return result;
                    }
                    i++;
                    j++;
                }
            }
            // When one string runs out first, the longer one comes after, so "a1" comes before
            // "a1b".
            return (a.Length - i).CompareTo(b.Length - j);
        }
    }
}
