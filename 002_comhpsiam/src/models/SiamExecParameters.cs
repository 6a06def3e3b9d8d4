using System.Collections.Generic;

namespace com.hp.siam.models
{
    /// <summary>
    /// Equality ignores order: same count and no item of other missing from this.
    /// </summary>
    public class SiamExecParameters : List<SiamExecParameter>, System.IEquatable<SiamExecParameters>
    {
        public bool Equals(SiamExecParameters other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            // Except works on distinct items, so with duplicates, lists like [a,a,b] and [a,b,b]
            // have equal counts and no missing items and compare equal.
            return Count == other.Count && !System.Linq.Enumerable.Any(System.Linq.Enumerable.Except(other, this));
        }

        public override bool Equals(object obj)
        {
	     return Equals(obj as SiamExecParameters);
        }

        public override int GetHashCode()
        {
            int hash = 17;
            // The hash depends on item order, so two lists equal under the order-free Equals can
            // hash differently.
            foreach (SiamExecParameter p in this)
            {
                hash = hash * 23 + p.GetHashCode();
            }
            return hash;
        }

        public static bool operator !=(SiamExecParameters a, SiamExecParameters b)
        {
            return !(a == b);
        }

        public static bool operator ==(SiamExecParameters a, SiamExecParameters b)
        {
            return ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && !ReferenceEquals(b, null) && a.Equals(b));
        }

    }
}
