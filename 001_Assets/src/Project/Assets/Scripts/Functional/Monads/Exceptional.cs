/*
 * A value-or-exception result that works with LINQ query syntax. Bind runs the next step only when
 * there is a value, and it turns any exception that step throws into an exceptional result. A
 * chain therefore stops at its first failure and carries that exception on to Match, MatchAction
 * or Value.
 */
using System;

namespace qualenia.Functional {
    // A value, or the exception that came instead of it.
    public struct Exceptional<T> {
        readonly T mValue;
        readonly Exception mException;

        /// <summary>
        /// A null value is still a value; only an exception makes the result exceptional.
        /// </summary>
        public Exceptional(T value) {
            mValue = value;
            mException = null;
        }

        Exceptional(Exception ex) {
            mValue = default(T);
            mException = ex;
        }

        public static Exceptional<T> Raise(Exception ex) {
            return new Exceptional<T>(ex);
        }

        /// <summary>
        /// default(Exceptional&lt;T&gt;) has no exception, so it counts as holding default(T).
        /// </summary>
        public bool IsException {
            get { return mException != null; }
        }

        public Exception Exception {
            get { return mException; }
        }

        public T Value {
            get {
                if (mException != null) {
                    // Rethrowing the stored object with throw resets its stack trace to this
                    // point.
                    throw mException;
                }
                return mValue;
            }
        }

        public R Match<R>(Func<T, R> value, Func<Exception, R> exception) {
            return IsException ? exception(mException) : value(mValue);
        }

        public void MatchAction(Action<T> value, Action<Exception> exception) {
            if (IsException) {
                exception(mException);
            } else {
                value(mValue);
            }
        }

        public Exceptional<U> Bind<U>(Func<T, Exceptional<U>> f) {
            if (IsException) {
                return Exceptional<U>.Raise(mException);
            }
            try {
                return f(mValue);
            } catch (Exception ex) {
                return Exceptional<U>.Raise(ex);
            }
        }

        public Exceptional<U> Select<U>(Func<T, U> f) {
            return Bind(v => new Exceptional<U>(f(v)));
        }

        public Exceptional<U> SelectMany<U>(Func<T, Exceptional<U>> f) {
            return Bind(f);
        }

        /// <summary>
        /// Makes two from clauses work: select gets both the outer and the inner value. For
        /// example, from a in With(2) from b in With(3) select a + b gives 5.
        /// </summary>
        public Exceptional<R> SelectMany<U, R>(Func<T, Exceptional<U>> f, Func<T, U, R> select) {
            return Bind(t => f(t).Select(u => select(t, u)));
        }
    }

    public static class Exceptional {
        /// <summary>
        /// The exception f throws is held rather than thrown, so From(() =&gt; int.Parse("x"))
        /// holds a FormatException.
        /// </summary>
        public static Exceptional<T> From<T>(Func<T> f) {
            try {
                return new Exceptional<T>(f());
            } catch (Exception ex) {
                return Exceptional<T>.Raise(ex);
            }
        }

        public static Exceptional<T> With<T>(T value) {
            return new Exceptional<T>(value);
        }

        public static Exceptional<T> Raise<T>(string message) {
            return Exceptional<T>.Raise(new Exception(message));
        }
    }
}
