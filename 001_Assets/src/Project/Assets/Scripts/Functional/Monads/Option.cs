/*
 * An optional value that works with LINQ query syntax. Select, Bind and SelectMany call their
 * function only when a value is present, so a chain of lookups yields None from the first missing
 * one onward.
 */
using System;

namespace qualenia.Functional {
    // A value that may be missing; default(Option<T>) and Some(null) are None.
    public struct Option<T> {
        readonly T mValue;
        readonly bool mIsSome;

        public Option(T value) {
            mValue = value;
            // For a non-nullable value type, value != null is always true, so new Option<int>(0)
            // is Some.
            mIsSome = value != null;
        }

        public static Option<T> None {
            get { return default(Option<T>); }
        }

        public bool IsSome {
            get { return mIsSome; }
        }

        public bool IsNone {
            get { return !mIsSome; }
        }

        public R Match<R>(Func<T, R> some, Func<R> none) {
            return mIsSome ? some(mValue) : none();
        }

        public void MatchAction(Action<T> some) {
            if (mIsSome) {
                some(mValue);
            }
        }

        public void MatchAction(Action<T> some, Action none) {
            if (mIsSome) {
                some(mValue);
            } else {
                none();
            }
        }

        public T MatchNone(Func<T> none) {
            return mIsSome ? mValue : none();
        }

        /// <summary>
        /// Supplies a fallback only when this option is None; a.BindNone(() =&gt; b) gives a when a
        /// is Some and b otherwise.
        /// </summary>
        public Option<T> BindNone(Func<Option<T>> none) {
            return mIsSome ? this : none();
        }

        public Option<U> Bind<U>(Func<T, Option<U>> f) {
            return mIsSome ? f(mValue) : Option<U>.None;
        }

        public Option<U> Select<U>(Func<T, U> f) {
            // The result goes through the constructor, so an f that returns null gives None rather
            // than Some(null).
            return mIsSome ? new Option<U>(f(mValue)) : Option<U>.None;
        }

        public Option<U> SelectMany<U>(Func<T, Option<U>> f) {
            return Bind(f);
        }

        public Option<R> SelectMany<U, R>(Func<T, Option<U>> f, Func<T, U, R> select) {
            return Bind(t => f(t).Select(u => select(t, u)));
        }
    }

    public static class Option {
        public static Option<T> Some<T>(T value) {
            return new Option<T>(value);
        }

        public static Option<T> None<T>() {
            return Option<T>.None;
        }

        public static Option<T> Return<T>(T value) {
            return new Option<T>(value);
        }
    }
}
