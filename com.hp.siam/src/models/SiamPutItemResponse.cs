/*
 * Holds the outcome of one put item and gives it value equality over its name, code, info and
 * interpret-as fields.
 */
using com.hp.siam.core;
namespace com.hp.siam.models
{
    public class SiamPutItemResponse : System.IEquatable<SiamPutItemResponse>
    {
        public string Name { get; set; }
        public int Code { get; set; }
        public string Info { get; set; }
        public int? Subcode { get; set; }
        public string SubcodeInfo { get; set; }
        public string InterpretAs { get; set; }

        public bool Equals(SiamPutItemResponse other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            // Subcode and SubcodeInfo are left out, so two responses that differ only in those
            // fields compare equal and hash alike.
            return Name == other.Name && Code == other.Code && Info == other.Info && InterpretAs == other.InterpretAs;
        }

        public override bool Equals(object obj)
        {
            // An object that is not a SiamPutItemResponse becomes null here and so compares
            // unequal.
            return Equals(obj as SiamPutItemResponse);
        }

        public override int GetHashCode()
        {
            int hash = 17;
            // Null Name, Info or InterpretAs is skipped rather than hashed, keeping nulls out of
            // the hash while still agreeing with Equals.
            if (Name != null)
            {
                hash = hash * 23 + Name.GetHashCode();
            }
            // Code is always mixed in, and each included field multiplies the running hash by 23
            // before adding its own hash, so field order changes the result.
            hash = hash * 23 + Code.GetHashCode();
            if (Info != null)
            {
                hash = hash * 23 + Info.GetHashCode();
            }
            if (InterpretAs != null)
            {
                hash = hash * 23 + InterpretAs.GetHashCode();
            }
            return hash;
        }

        public static bool operator !=(SiamPutItemResponse a, SiamPutItemResponse b)
        {
            return !(a == b);
        }

        public static bool operator ==(SiamPutItemResponse a, SiamPutItemResponse b)
        {
            // Two nulls are equal through ReferenceEquals, and a single null is unequal without
            // Equals being called.
            return ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && !ReferenceEquals(b, null) && a.Equals(b));
        }
    }
}
