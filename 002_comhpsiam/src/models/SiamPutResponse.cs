using com.hp.siam.core;
using System.Collections.Generic;
using System.CodeDom;

namespace com.hp.siam.models
{
    public class SiamPutResponse : SiamDirective
    {
        public List<SiamPutItemResponse> responses { get; set; }

        public override bool Equals(SiamDirective other)
        {
            // This compares the two list references, not their items, so separately built lists
            // with equal items are unequal. The cast throws when other is a different directive
            // type.
            return ((SiamPutResponse)other).responses == this.responses;
        }

        public override bool Equals(object obj)
        {
            // A non-SiamPutResponse argument becomes null here and reaches the cast above as null,
            // which then throws on member access.
            return Equals(obj as SiamPutResponse);
        }

        public override int GetHashCode()
        {
            // The hash follows the list reference, matching the reference comparison in Equals.
            return unchecked(17 * 23) + responses.GetHashCode();
        }

        public static bool operator !=(SiamPutResponse a, SiamPutResponse b)
        {
            return !(a == b);
        }

        public static bool operator ==(SiamPutResponse a, SiamPutResponse b)
        {
            return ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && !ReferenceEquals(b, null) && a.Equals(b));
        }

        private string makeSubcodeInfoString(SiamPutItemResponse r)
        {
            // The attribute text ends in a space so it can be concatenated directly before the
            // next attribute; empty or null info adds nothing.
            return string.IsNullOrEmpty(r.SubcodeInfo) ? "" : string.Format("subcode_info=\"{0}\" ", r.SubcodeInfo);
        }

        private string makeSubcodeString(SiamPutItemResponse r)
        {
            // Without a subcode the attribute is left out entirely instead of being written as
            // empty.
            return !r.Subcode.HasValue ? "" : string.Format("subcode=\"{0}\" ", r.Subcode);
        }

        /// <summary>
        /// The disposition passed in is embedded in the document, while the return value only
        /// reports whether the document could be built.
        /// </summary>
        public DocumentDispositionCode toXml(DocumentDispositionCode disposition, out string response)
        {
            try
            {
                System.Text.StringBuilder values = new System.Text.StringBuilder();
                values.Append("<si:values>\n");
                foreach (SiamPutItemResponse r in responses)
                {
                    // Attribute values are concatenated without XML escaping, so quotes or angle
                    // brackets in Name, Info or InterpretAs pass straight into the markup.
                    values.Append("<si:put_response_value  name=\"" + r.Name + "\" code=\"" + r.Code + "\" info=\"" + r.Info + "\" " + makeSubcodeString(r) + makeSubcodeInfoString(r) + (r.InterpretAs != null ? "interpretAs=\"" + r.InterpretAs + "\" " : "") + "/>\n");
                }
                values.Append("</si:values>");
                // The trimmed text is signed, while the untrimmed text is embedded; both come from
                // the same builder, so the values block must not change between the two calls.
                string signature = sign(values.ToString().Trim());
                response = makeXmlResponseDocument("put_response", signature, disposition, values.ToString());
                return DocumentDispositionCode.Success;
            }
            catch (System.Exception e)
            {
                State.logger.warning("Failed to convert PutResponse to XML: " + e.Message);
                response = null;
                // On any failure the out value is null and the result is reported as a parser
                // error.
                return DocumentDispositionCode.FailedParserError;
            }
        }
    }
}
