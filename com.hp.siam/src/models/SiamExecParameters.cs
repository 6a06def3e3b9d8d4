using System.Collections.Generic;
using System.Linq;

namespace com.hp.siam.models
{
    /// <summary>
    /// Equality ignores order: the same items, each as many times in both.
    /// </summary>
    public class SiamExecParameters : List<SiamExecParameter>, System.IEquatable<SiamExecParameters>
    {
        public bool Equals(SiamExecParameters other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            // With equal counts, every item of this occurring as often in other means the lists
            // hold the same items, so [a,a,b] and [a,b,b] are unequal either way round.
            return Count == other.Count && !this.Any(p => this.Count(q => q == p) != other.Count(q => q == p));
        }

        public override bool Equals(object obj)
        {
	     return Equals(obj as SiamExecParameters);
        }

        public override int GetHashCode()
        {
            int hash = 17;
            // The item hashes are added, so the hash does not depend on item order, matching the
            // order-free Equals.
            foreach (SiamExecParameter p in this)
            {
                hash = hash + p.GetHashCode();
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
