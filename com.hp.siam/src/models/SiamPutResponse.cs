/*
 * Holds the per-item results of a put directive and renders them as a put_response XML document.
 * toXml walks the responses, escapes the text into attributes and adds subcode attributes only
 * when they are present. It then signs the values block and wraps it together with the supplied
 * disposition. Any failure is logged and reported as a parser error.
 */
using com.hp.siam.core;
using System.Collections.Generic;
using System.Security;

namespace com.hp.siam.models
{
    public class SiamPutResponse : SiamDirective
    {
        public List<SiamPutItemResponse> responses { get; set; }

        public override bool Equals(SiamDirective other)
        {
            // The lists are compared item by item; another directive type or null is unequal.
            var o = other as SiamPutResponse;
            return !ReferenceEquals(o, null) && SameItems(o.responses, this.responses);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as SiamPutResponse);
        }

        public override int GetHashCode()
        {
            // The hash follows the list's items, matching the item comparison in Equals.
            return unchecked(17 * 23) + ItemsHash(responses);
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
            // A null or empty SubcodeInfo yields no attribute; otherwise the escaped attribute
            // ends in a space so the next attribute can follow directly.
            return string.IsNullOrEmpty(r.SubcodeInfo) ? "" : string.Format("subcode_info=\"{0}\" ", SecurityElement.Escape(r.SubcodeInfo));
        }

        private string makeSubcodeString(SiamPutItemResponse r)
        {
            // A missing Subcode yields nothing, while Subcode 2 yields subcode="2" followed by a
            // trailing space.
            return !r.Subcode.HasValue ? "" : string.Format("subcode=\"{0}\" ", r.Subcode);
        }

        public DocumentDispositionCode toXml(DocumentDispositionCode disposition, out string response)
        {
            try
            {
                System.Text.StringBuilder values = new System.Text.StringBuilder();
                values.Append("<si:values>\n");
                // A null responses list makes this foreach throw, and the catch turns that into
                // FailedParserError.
                foreach (SiamPutItemResponse r in responses)
                {
                    // Text attribute values are XML-escaped, so quotes, ampersands or angle
                    // brackets in Name, Info or InterpretAs stay inside their attribute.
                    values.Append("<si:put_response_value  name=\"" + SecurityElement.Escape(r.Name) + "\" code=\"" + r.Code + "\" info=\"" + SecurityElement.Escape(r.Info) + "\" " + makeSubcodeString(r) + makeSubcodeInfoString(r) + (r.InterpretAs != null ? "interpretAs=\"" + SecurityElement.Escape(r.InterpretAs) + "\" " : "") + "/>\n");
                }
                // For example, an item with Name a, Code 0, Info ok, Subcode 2 and nothing else
                // becomes <si:put_response_value  name="a" code="0" info="ok" subcode="2" />.
                values.Append("</si:values>");
                string signature = sign(values.ToString().Trim());
                response = makeXmlResponseDocument("put_response", signature, disposition, values.ToString());
                // Success only reports that the document was built; the caller's disposition is
                // carried inside the document, not in this return value.
                return DocumentDispositionCode.Success;
            }
            catch (System.Exception e)
            {
                State.logger.warning("Failed to convert PutResponse to XML: " + e.Message);
                // response is set to null here because an out parameter has to be assigned on
                // every path.
                response = null;
                return DocumentDispositionCode.FailedParserError;
            }
        }
    }
}
