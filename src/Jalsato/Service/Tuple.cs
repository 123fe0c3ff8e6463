/*
 * A mutable pair with value equality: items are compared and hashed with the default equality
 * comparers of T1 and T2, which the static constructor fetches once per closed generic type.
 */
using System;
using System.Collections.Generic;

namespace Jalsato.Service
{
    public class Tuple<T1, T2>
    {
        #region Static field

        private static readonly EqualityComparer<T1> Item1Comparer;

        private static readonly EqualityComparer<T2> Item2Comparer;

        #endregion

        #region Constructor

        public Tuple() { }

        public Tuple(T1 Item1)
        {
            this.Item1 = Item1;
        }

        public Tuple(T2 Item2)
        {
            this.Item2 = Item2;
        }

        public Tuple(T1 Item1, T2 Item2)
        {
            this.Item1 = Item1;
            this.Item2 = Item2;
        }

        static Tuple()
        {
            Item1Comparer = EqualityComparer<T1>.Default;
            Item2Comparer = EqualityComparer<T2>.Default;
        }

        #endregion

        #region Property

        public T1 Item1
        {
            get;
            set;
        }

        public T2 Item2
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Null items add nothing. Item1's hash is shifted left by 3 and XORed with Item2's, e.g.
        /// hashes 1 and 2 give (1&lt;&lt;3)^2 = 10, and a null Item1 leaves just Item2's hash.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = 0;

            if (!object.ReferenceEquals(Item1, null))
            {
                hashCode = (Tuple<T1, T2>.Item1Comparer.GetHashCode(Item1));
            }

            if (!object.ReferenceEquals(Item2, null))
            {

                hashCode = (hashCode << 3) ^ (Tuple<T1, T2>.Item2Comparer.GetHashCode(Item2));
            }

            return hashCode;
        }

        public override bool Equals(object obj)
        {
            // A null argument or one that is not a Tuple<T1, T2> yields false; otherwise both
            // items must match under the same comparers used for hashing.
            Tuple<T1, T2> objAsTuple = obj as Tuple<T1, T2>;
            if (object.ReferenceEquals(objAsTuple, null))
            {
                return false;
            }

            return ((Tuple<T1, T2>.Item1Comparer.Equals(Item1, objAsTuple.Item1)) && (Tuple<T1, T2>.Item2Comparer.Equals(Item2, objAsTuple.Item2)));
        }
    }
}
