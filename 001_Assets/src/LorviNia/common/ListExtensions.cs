/*
 * Extension helpers for List and IEnumerable: taking an element out while returning it, either by
 * removing it or by overwriting its slot with default(T), keeping only the last n items of a
 * sequence, shuffling a list in place with QualeniaRandom, and picking the element with the
 * greatest key. The removing and nulling helpers mutate the list passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.belvaro;

namespace LorviNia{
    public static class ListExtensions
    {
        public static T GetAndRemove<T>(this List<T> list, int index)
        {
            var d = list[index];
            list.RemoveAt(index);
            return d;
        }

        public static T GetAndMakeNull<T>(this List<T> list, int index)
        {
            var ret = list[index];
            // The slot stays in the list holding default(T), so the indices of later elements do
            // not shift.
            list[index] = default(T);
            return ret;
        }

        public static T FirstAndRemove<T>(this List<T> list)
        {
            var f = list.FirstOrDefault();
            // For reference types an empty list yields null here and nothing is removed; for value
            // types this check is never true.
            if (f == null)
            {
                return f;
            }
            list.Remove(f);
            return f;
        }


        public static T FindAndRemove<T>(this List<T> list, Func<T, bool> predicate)
        {
            T f = default(T); 
            // First throws InvalidOperationException when no element matches; Remove then deletes
            // the first element equal to the match.
            f = list.First(predicate);
            list.Remove(f);
            return f;
        }

        public static T FindAndMakeNull<T>(this List<T> list, Func<T, bool> predicate)
        {
            var f = list.First(predicate);
            // Overwrites the first slot equal to the match; as with FindAndRemove, no match throws
            // from First.
            var idx = list.IndexOf(f);
            list[idx] = default(T);
            return f;
        }

        public static T LastAndRemove<T>(this List<T> list)
        {
            // Last throws on an empty list before anything is removed.
            var l = list.Last();
            list.RemoveAt(list.Count - 1);
            return l;
        }

        public static T LastAndMakeNull<T>(this List<T> list)
        {
            var l = list.Last();
            var idx = list.Count - 1;
            list[idx] = default(T);
            return l;
        }

        public static IEnumerable<T> TakeLast<T>(this IEnumerable<T> collection, int n)
        {
            if (ReferenceEquals(collection, null))
                throw new ArgumentNullException("collection");
            if (n < 0)
                throw new ArgumentOutOfRangeException("n", "n must be 0 or greater");

            // The linked list is a sliding window: each item is appended and the oldest dropped
            // once more than n are held, e.g. n=2 over 1,2,3 ends with 2,3. The whole source is
            // read at call time.
            LinkedList<T> temp = new LinkedList<T>();

            foreach (var value in collection)
            {
                temp.AddLast(value);
                if (temp.Count > n)
                    temp.RemoveFirst();
            }

            return temp;
        }

        public static List<T> ShuffleList<T>(this List<T> list, QualeniaRandom random = null)
        {
            // Without a supplied generator a new QualeniaRandom is created on each call.
            var r = random ?? new QualeniaRandom();
            
            var n = list.Count;
            while (n > 1)
            {
                n--;
                // k comes from r.Range(n + 1) and is swapped with position n, so the tail from n
                // onward is settled as n counts down; the list is shuffled in place and the same
                // instance returned.
                var k = r.Range(n + 1);
                var value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
            return list;
        }

        public static TSource MaxBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
        {
            return MaxBy(source, selector, null);
        }

        public static TSource MaxBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector, IComparer<TKey> comparer)
        {
            if (source == null)
            {
                throw new System.ArgumentNullException("source");
            }
            if (selector == null)
            {
                throw new System.ArgumentNullException("selector");
            }
            // A null comparer falls back to the default comparer for TKey.
            comparer = comparer ?? Comparer<TKey>.Default;
            using (System.Collections.Generic.IEnumerator<TSource> enumerator = source.GetEnumerator())
            {
                if (!enumerator.MoveNext())
                {
                    throw new System.InvalidOperationException("Sequence contains no elements");
                }
                TSource max = enumerator.Current;
                TKey maxKey = selector(max);
                while (enumerator.MoveNext())
                {
                    TSource item = enumerator.Current;
                    TKey key = selector(item);
                    // Only a strictly greater key replaces the current max, so among equal keys
                    // the first element wins.
                    if (comparer.Compare(key, maxKey) > 0)
                    {
                        max = item; maxKey = key;
                    }
                }
                return max;
            }
        }
    }
}
