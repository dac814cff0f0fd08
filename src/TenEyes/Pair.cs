/*
 * Holds two settable values and gives them value equality. Equals compares both parts with their
 * default comparers, and GetHashCode combines the same parts, so equal pairs hash alike as keys. A
 * pair used as a key must keep its parts unchanged, since its hash follows them.
 */
using System.Collections.Generic;

namespace TenEyes
{
    /// <summary>
    /// Two values that count as equal when both their parts are equal.
    /// </summary>
    [System.Serializable]
    public class Pair<T1, T2>
    {
        public T1 First { get; set; }
        public T2 Second { get; set; }

        public Pair()
        {
        }

        public Pair(T1 first, T2 second)
        {
            First = first;
            Second = second;
        }

        public override bool Equals(object obj)
        {
            return obj is Pair<T1, T2> other
                && EqualityComparer<T1>.Default.Equals(First, other.First)
                && EqualityComparer<T2>.Default.Equals(Second, other.Second);
        }

        public override int GetHashCode()
        {
            return System.HashCode.Combine(First, Second);
        }
    }
}
