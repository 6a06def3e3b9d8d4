/*
 * Models the request directives (get, put, exec) parsed from request XML, and the get and exec
 * responses written back as XML, each with value equality and hashing. SiamDirective.Create turns
 * a request node into a SiamGet, SiamPut or SiamExec. An exec parameter marked interpretAs
 * encodedbap is not kept as a parameter; its text goes into the shared State.wmi.EncodedBap, which
 * the firmware update later decodes. Each response's toXml escapes and assembles a payload, passes
 * it to sign, and wraps both with makeXmlResponseDocument. The == operators and Equals overloads
 * all go through one IEquatable Equals, and list members use SameItems and ItemsHash.
 */
using com.hp.siam.core;
using System.Collections.Generic;
using System;
using System.Xml;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace com.hp.siam.models
{
    /// <summary>
    /// One method's result in an exec response. Equality compares Method, Code and Info by value
    /// and the Parameters list item by item; Subcode and SubcodeInfo are ignored.
    /// </summary>
    public class SiamExecResponseMethodItem : IEquatable<SiamExecResponseMethodItem>
    {
        public String Method                        { get; set; }
        public List<SiamExecParameter> Parameters   { get; set; }
        public Int32 Code                           { get; set; }
        public String Info                          { get; set; }
        /// <summary>
        /// Optional; makeSubcodeString leaves the subcode attribute out of the XML when this has no
        /// value, and SubcodeInfo is left out when null or empty.
        /// </summary>
        public Int32? Subcode                       { get; set; }
        public String SubcodeInfo                   { get; set; }

        /// <summary>
        /// Parameters go through SameItems, so two null lists match but a null list and an empty
        /// one do not.
        /// </summary>
        public bool Equals(SiamExecResponseMethodItem other)
        {
            return !ReferenceEquals(other, null) && this.Method == other.Method && SiamDirective.SameItems(this.Parameters, other.Parameters) && this.Code == other.Code && this.Info == other.Info;
        }

        public override bool Equals(Object obj)
        {
            return Equals(obj as SiamExecResponseMethodItem);
        }

        /// <summary>
        /// The hash covers exactly the fields Equals compares, so equal items hash alike; 17 * 23
        /// starts the chain at 391.
        /// </summary>
        public override int GetHashCode()
        {
            // Info must be non-null for hashing; a null Method adds nothing.
            return (((((unchecked (17 * 23) + (this.Method == null ? 0 : this.Method.GetHashCode())) * 23) + SiamDirective.ItemsHash(this.Parameters)) * 23 + this.Code.GetHashCode()) * 23 + this.Info.GetHashCode());
        }

        public static bool operator != (SiamExecResponseMethodItem a, SiamExecResponseMethodItem b) { return !(a == b); }
        /// <summary>
        /// The object casts keep the null tests from calling this operator again; two nulls are
        /// caught by ReferenceEquals first and give true.
        /// </summary>
        public static bool operator == (SiamExecResponseMethodItem a, SiamExecResponseMethodItem b)
        {
            if (Object.ReferenceEquals(a, b)) { return true; }
            if (((object)a == null || (object)b == null)) { return false; }
            return a.Equals(b);
        }
    }

    public abstract class SiamDirective : IEquatable<SiamDirective>
    {
        /// <summary>
        /// Supplies the text of the disposition element. makeXmlResponseDocument indexes it
        /// directly, so a code without an entry throws KeyNotFoundException, which toXml turns into
        /// FailedParserError.
        /// </summary>
        public static readonly Dictionary<DocumentDispositionCode, String> DocumentDispositionCodesDictionary = new Dictionary<DocumentDispositionCode, String>   {
            { DocumentDispositionCode.Success,                    "OK" },
            { DocumentDispositionCode.FailedEmptyObject,          "Object may not be empty" },
            { DocumentDispositionCode.FailedParserError,          "Document failed to parse correctly" },
            { DocumentDispositionCode.FailedSecurityError,        "Permission denied" },
            { DocumentDispositionCode.FailedUnexpectedDirective,  "Directive is not allowed in current context" }
        };

        /// <summary>
        /// Text for per-item outcome codes, keyed the same way as the document-level table above.
        /// </summary>
        public static readonly Dictionary<ItemDispositionCode, String> ItemDispositionCodeDictionary = new Dictionary<ItemDispositionCode, String>   {
            { ItemDispositionCode.Success,                        "OK" },
            { ItemDispositionCode.FailedItemNotKnown,             "Item is not known." },
            { ItemDispositionCode.FailedNoPermission,             "Permission denied." },
            { ItemDispositionCode.FailedIncorrectType,            "Item type is incorrect for current context." },
            { ItemDispositionCode.FailedWriteNotAllowed,          "Item is read-only." },
            { ItemDispositionCode.FailedTimeout,                  "The call did not complete in a timely fashion." },
            { ItemDispositionCode.FailedSystemError,              "System error encountered. E.g. file system or WMI is corrupt/not supported." },
            { ItemDispositionCode.FailedNotSupported,             "System (BIOS, OS, chipset, etc.) does not support the requested operation." },
            { ItemDispositionCode.FailedConnectionError,          "System failed to establish connection." },
            { ItemDispositionCode.FailedOther,                    "Unknown error - please refer to the logs." }
        };

        /// <summary>
        /// Each subclass casts with as, so comparing two different directive types yields false
        /// rather than throwing.
        /// </summary>
        public abstract bool Equals(SiamDirective other);

        public abstract override int GetHashCode();

        /// <summary>
        /// True when both lists are null or hold equal items in the same order.
        /// </summary>
        internal static bool SameItems<T>(List<T> a, List<T> b)
        {
            // SequenceEqual uses the default comparer, which calls the item type's IEquatable
            // Equals; e.g. two lists holding equal parameters in swapped order are not the same.
            return ReferenceEquals(a, b) || (a != null && b != null && a.SequenceEqual(b));
        }

        /// <summary>
        /// Hashes the items in order, so lists equal under SameItems hash alike.
        /// </summary>
        internal static int ItemsHash<T>(List<T> items)
        {
            // A null list and an empty list both hash to 17; they differ under SameItems, which a
            // shared hash allows.
            int hash = 17;
            if (items != null) {
                foreach (T item in items) {
                    // unchecked lets the running product wrap on overflow; e.g. one item hashing
                    // to 5 gives 17 * 23 + 5 = 396. A null item would throw here.
                    hash = unchecked (hash * 23 + item.GetHashCode());
                }
            }
            return hash;
        }

        /// <summary>
        /// Returns the signature placed in the response for the XML
        /// </summary>
        /// <param name="XML"></param>
        /// <returns></returns>
        protected String sign (String XML)
        {
            return "not implemented";
        }

        /// <summary>
        /// Builds the full response in this order: XML prolog, root element si:&lt;tag&gt; with the
        /// namespace and schema location, an empty header, the signature inside security/blob, the
        /// disposition element, then the payload. signature and payload are inserted verbatim, so
        /// the caller must pass text that is already valid XML content.
        /// </summary>
        protected String makeXmlResponseDocument (String tag, String signature, DocumentDispositionCode dispositionCode, String payload)
        {
            var sb = new StringBuilder();

            // header (XML prolog)
            sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n");

            // root tag
            sb.Append("<si:" + tag + " xmlns:si=\"" + State.SiamNamespace + "\" " +
                                     "xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" " +
                                     "xsi:schemaLocation=\"" + State.SiamNamespace + " siam.xsd\">\n");
            sb.Append("<si:header/>\n");

            // <security>
            sb.Append("<si:security><si:blob>\n");
            sb.Append(signature + "\n");
            sb.Append("</si:blob></si:security>\n");

            // disposition
            sb.Append("<si:disposition code=\"" + dispositionCode.ToString() + "\">" + DocumentDispositionCodesDictionary[dispositionCode] + "</si:disposition>\n");

            // payload
            sb.Append(payload + "\n");

            // close root tag
            sb.Append("</si:" + tag + ">\n");

            // return the result
            return sb.ToString();
        }

        /// <summary>
        /// Attributes are read with the indexer, which returns null for a missing attribute, so a
        /// node without name makes this method throw NullReferenceException.
        /// </summary>
        public static SiamDirective Create (XmlNode node, SiamRequestDirectiveType type, XmlNamespaceManager ns)
        {
            switch (type) {
                case SiamRequestDirectiveType.Get:
                    // maxLength is optional and defaults to 0; a non-numeric value such as
                    // maxLength="abc" makes Int32.Parse throw FormatException.
                    return new SiamGet() {
                           Name = node.Attributes["name"].Value,
                           MaxValueLength = (node.Attributes["maxLength"] != null) ?
                               Int32.Parse(node.Attributes["maxLength"].Value) : 0
                    };

                case SiamRequestDirectiveType.Put:
                    // InnerText joins the text of all descendants, so child markup inside the put
                    // element is flattened into Value.
                    return new SiamPut() {
                           Name = node.Attributes["name"].Value,
                           InterpretAs = (node.Attributes["interpretAs"] != null) ?
                               node.Attributes["interpretAs"].Value : null,
                           Value = node.InnerText
                    };

                case SiamRequestDirectiveType.Exec:
                    var res = new SiamExec() {
                        Parameters = new SiamExecParameters(),
                        Method = node.Attributes["name"].Value
                    };
                    // The si prefix must be registered in ns, otherwise SelectNodes throws
                    // XPathException.
                    var node_params = node.SelectNodes("si:params/si:param", ns);
                    if (node_params != null) {
                        foreach (XmlNode p in node_params) {
                            bool isValidTag = true;
		                    var se_param = new SiamExecParameter();
                            se_param.Name = p.Attributes["name"].Value;
                            if (p.Attributes["interpretAs"] != null) {
                                se_param.InterpretAs = p.Attributes["interpretAs"].Value;
                                // The match ignores case, e.g. "EncodedBAP" counts. The text goes
                                // to the shared State.wmi.EncodedBap instead of Parameters, so it
                                // takes no part in SiamExec equality; when several such parameters
                                // appear, the last one wins.
                                if (se_param.InterpretAs.ToLower() == "encodedbap") {
                                    State.wmi.EncodedBap = p.InnerText;
                                    isValidTag = false;
                                }
                            }
                            if (isValidTag) {
                                se_param.Value = p.InnerText;
                                res.Parameters.Add(se_param);
                            }
                        }
                    }
                    return res;

                default:
                    throw (new SiamFrameworkException("Unsupported message type"));
            }
        }
    }

    /// <summary>
    /// Exec request: the method name and its parameters, minus any encodedbap parameter that Create
    /// removed.
    /// </summary>
    public class SiamExec : SiamDirective 
    {
        public String Method                   { get; internal set; }
        public SiamExecParameters Parameters   { get; internal set; }

        /// <summary>
        /// Compares Method and, through the == operator of SiamExecParameters, the parameter
        /// collections.
        /// </summary>
        public override bool Equals(SiamDirective other)
        {
            var o = other as SiamExec;
            return !ReferenceEquals(o, null) && this.Method == o.Method && this.Parameters == o.Parameters;
        }

        public override bool Equals(Object other)
        {
            return Equals(other as SiamExec);
        }

        public override int GetHashCode()
        {
            unchecked {
                // Method and Parameters must be non-null here, as GetHashCode is called on both.
                return ((unchecked (17 * 23) + this.Method.GetHashCode()) * 23 + this.Parameters.GetHashCode());
            }
        }

        public static bool operator != (SiamExec a, SiamExec b) { return !(a == b); }
        public static bool operator == (SiamExec a, SiamExec b)
        {
            if (Object.ReferenceEquals(a, b)) { return true; }
            if (((object)a == null || (object)b == null)) { return false; }
            return a.Equals(b);
        }
    }

    public class SiamExecParameter : IEquatable<SiamExecParameter>
    {
        public String Name          { get; set; }
        public String InterpretAs   { get; set; }
        public String Value         { get; set; }

        /// <summary>
        /// All three strings are compared by value, InterpretAs included, so a null InterpretAs and
        /// a set one differ.
        /// </summary>
        public bool Equals(SiamExecParameter other)
        {
            return !ReferenceEquals(other, null)
                && this.Name == other.Name
                && this.InterpretAs == other.InterpretAs
                && other.Value == this.Value;
        }

        public override bool Equals(Object other)
        {
            return Equals(other as SiamExecParameter);
        }

        /// <summary>
        /// Name and Value must be non-null, and a null InterpretAs is skipped; e.g. Name "a", Value
        /// "b" and no InterpretAs hash as (17 * 23 + hash of "a") * 23 + hash of "b".
        /// </summary>
        public override int GetHashCode()
        {
            unchecked {
                int hash = 17;
                hash = hash * 23 + this.Name.GetHashCode();
                hash = hash * 23 + this.Value.GetHashCode();
                if (this.InterpretAs != null) {
                    hash = hash * 23 + this.InterpretAs.GetHashCode();
                }
                return hash;
            }
        }

        public static bool operator != (SiamExecParameter a, SiamExecParameter b) { return !(a == b); }
        public static bool operator == (SiamExecParameter a, SiamExecParameter b)
        {
            if (Object.ReferenceEquals(a, b)) { return true; }
            if (((object)a == null || (object)b == null)){ return false; }
            return a.Equals(b);
        }
    }

    /// <summary>
    /// Exec response holding one SiamExecResponseMethodItem per executed method, written in list
    /// order.
    /// </summary>
    public class SiamExecResponse : SiamDirective
    {
        public List<SiamExecResponseMethodItem> responses { get; set; }

        /// <summary>
        /// Returns the escaped subcode_info attribute padded with a space on each side, or an empty
        /// string when SubcodeInfo is null or empty.
        /// </summary>
        private String makeSubcodeInfoString (SiamExecResponseMethodItem r)
        {
            if (String.IsNullOrEmpty(r.SubcodeInfo))
            {
                return "";
            }
            else
            {
                return String.Format(" subcode_info=\"{0}\" ", SecurityElement.Escape(r.SubcodeInfo));
            }
        }

        /// <summary>
        /// A Subcode of 7, for example, becomes subcode="7" with a space on each side; no value
        /// gives an empty string.
        /// </summary>
        private String makeSubcodeString (SiamExecResponseMethodItem r)
        {
            if (!r.Subcode.HasValue)
            {
                return "";
            }
            else
            {
                return String.Format(" subcode=\"{0}\" ", r.Subcode);
            }
        }

        /// <summary>
        /// The return value reports only whether serialization worked; the disposition passed in is
        /// what goes into the document. A null responses list throws inside the try, so the result
        /// is FailedParserError and response is null.
        /// </summary>
        public DocumentDispositionCode toXml (DocumentDispositionCode disposition, out String response)
        {
            try {
                var sb = new StringBuilder();

                sb.Append("<si:methods>\n");

                // SecurityElement.Escape returns null for null input, and concatenation turns that
                // into an empty attribute, e.g. a null Info gives info="".
                foreach (var r in this.responses) {

                    // Text attributes and values are XML-escaped, so quotes, ampersands or angle
                    // brackets stay inside their attribute or element.
                    sb.Append("<si:method name=\"" + SecurityElement.Escape(r.Method) + "\" code=\"" + r.Code + "\" info=\"" + SecurityElement.Escape(r.Info) + "\" " + makeSubcodeString(r) + makeSubcodeInfoString(r) + "> \n");
                    // A null Parameters list leaves out the si:params element entirely; an empty
                    // list writes an empty one.
                    if (r.Parameters != null) {
                        sb.Append("<si:params>");
                        foreach (var Param in r.Parameters) {
                            sb.Append("<si:param name=\"" + SecurityElement.Escape(Param.Name) + "\"");
                            if (Param.InterpretAs != null) {
                                sb.Append(" interpretAs=\"" + SecurityElement.Escape(Param.InterpretAs) + "\"");
                            }
                            sb.Append(">");
                            sb.Append(SecurityElement.Escape(Param.Value));
                            sb.Append("</si:param>\n");
                        }
                        sb.Append("</si:params>");
                    }
                    sb.Append("\n</si:method>\n");
                }
                sb.Append("</si:methods>");

                // The signature is computed over the trimmed payload, while the untrimmed text is
                // what goes into the document.
                var signature = sign(sb.ToString().Trim());
                response = makeXmlResponseDocument("exec_response", signature, disposition, sb.ToString());

                return DocumentDispositionCode.Success;
            }
            catch (Exception e) {
                State.logger.warning("Failed to convert ExecResponse to XML: " + e.Message);
                response = null;
                return DocumentDispositionCode.FailedParserError;
            }
        }

        /// <summary>
        /// Only the responses lists are compared, item by item and in order.
        /// </summary>
        public override bool Equals(SiamDirective other)
        {
            var o = other as SiamExecResponse;
            return !ReferenceEquals(o, null) && SameItems(o.responses, this.responses);
        }

        public override bool Equals(Object obj)
        {
            return Equals(obj as SiamExecResponse);
        }

        public override int GetHashCode()
        {
            // For example, a null responses list gives 391 + 17 = 408.
            return unchecked (17 * 23) + ItemsHash(this.responses);
        }

        public static bool operator != (SiamExecResponse a, SiamExecResponse b) { return !(a == b); }
        public static bool operator == (SiamExecResponse a, SiamExecResponse b)
        {
            if (Object.ReferenceEquals(a, b)) { return true; }
            if (((object)a == null || (object)b == null)) { return false; }
            return a.Equals(b);
        }       
    }

    public class SiamGet : SiamDirective
    {
        public String Name { get; internal set; }
        /// <summary>
        /// 0 when the request has no maxLength attribute.
        /// </summary>
        public Int32 MaxValueLength { get; internal set; }

        public override bool Equals(SiamDirective other)
        {
            var o = other as SiamGet;
            return !ReferenceEquals(o, null) && this.Name == o.Name && this.MaxValueLength == o.MaxValueLength;
        }

        public override bool Equals(Object obj)
        {
            return Equals(obj as SiamGet);
        }

        public override int GetHashCode()
        {
            // Name must be non-null here.
            return (unchecked (17 * 23) + this.Name.GetHashCode()) * 23 + this.MaxValueLength.GetHashCode();
        }

        public static bool operator != (SiamGet a, SiamGet b) { return !(a == b); }
        public static bool operator == (SiamGet a, SiamGet b)
        {
            if (Object.ReferenceEquals(a, b)) { return true; }
            if (((object)a == null || (object)b == null)) { return false; }
            return a.Equals(b);
        }
    }

    /// <summary>
    /// One named value in a get response; Value becomes the element text and InterpretAs an
    /// optional attribute.
    /// </summary>
    public class SiamGetItemResponse : IEquatable<SiamGetItemResponse>
    {   
        public String Name             { get; set; }
        public Int32 Code              { get; set; }
        public String Info             { get; set; }
        public Int32? Subcode          { get; set; }
        public String SubcodeInfo      { get; set; }
        public String InterpretAs      { get; set; }
        public String Value            { get; set; }

        /// <summary>
        /// Subcode and SubcodeInfo are not compared, and GetHashCode leaves them out as well.
        /// </summary>
        public bool Equals(SiamGetItemResponse other)
        {
            return !ReferenceEquals(other, null)
                && this.Name == other.Name
                && this.Code == other.Code
                && this.Info == other.Info
                && this.InterpretAs == other.InterpretAs
                && this.Value == other.Value;
        }

        public override bool Equals(Object obj)
        {
            return Equals(obj as SiamGetItemResponse);
        }

        /// <summary>
        /// Name, Info and InterpretAs are hashed only when set; Value must be non-null.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked {
                int hash = 17;
                if (this.Name != null) {
                    hash = hash * 23 + this.Name.GetHashCode();
                }
                hash = hash * 23 + this.Code.GetHashCode();
                if (this.Info != null) {
                    hash = hash * 23 + this.Info.GetHashCode();
                }
                if (this.InterpretAs != null) {
                    hash = hash * 23 + this.InterpretAs.GetHashCode();
                }
                hash = hash * 23 + this.Value.GetHashCode();
                return hash;
            }
        }

        public static bool operator != (SiamGetItemResponse a, SiamGetItemResponse b) { return !(a == b); }
        public static bool operator == (SiamGetItemResponse a, SiamGetItemResponse b)
        {
            if (Object.ReferenceEquals(a, b)) { return true; }
            if (((object)a == null || (object)b == null)) { return false; }
            return a.Equals(b);
        }
    }

    /// <summary>
    /// Get response holding one item per requested value, written in list order.
    /// </summary>
    public class SiamGetResponse : SiamDirective
    {
        public List<SiamGetItemResponse> responses { get; set; }

        private String makeSubcodeInfoString (SiamGetItemResponse r)
        {
            if (String.IsNullOrEmpty(r.SubcodeInfo))
            {
                return "";
            }
            else
            {
                // Unlike the exec version, no leading space is added; the space after the info
                // attribute already separates it.
                return String.Format("subcode_info=\"{0}\" ", SecurityElement.Escape(r.SubcodeInfo));
            }
        }

        private String makeSubcodeString (SiamGetItemResponse r)
        {
            if (!r.Subcode.HasValue)
            {
                return "";
            }
            else
            {
                return String.Format("subcode=\"{0}\" ", r.Subcode);
            }
        }

        /// <summary>
        /// Same contract as the exec toXml: the return value reports serialization only, and any
        /// exception, including a null responses list, gives FailedParserError with a null
        /// response.
        /// </summary>
        public DocumentDispositionCode toXml (DocumentDispositionCode disposition, out String response)
        {
            try {
                var sb = new StringBuilder();

                sb.Append("<si:values>\n");
                // Each item becomes one si:get_response_value element inside si:values.
                foreach (var r in this.responses) {
                    // Attribute order is name, code, info, subcode, subcode_info, interpretAs. The
                    // value becomes the element text; text is XML-escaped.
                    sb.Append("<si:get_response_value " +
                                   " name=\"" + SecurityElement.Escape(r.Name) + "\"" +
                                   " code=\"" + r.Code + "\"" +
                                   " info=\"" + SecurityElement.Escape(r.Info) + "\" " +
                                   makeSubcodeString(r) +
                                   makeSubcodeInfoString(r) +
                                   ((r.InterpretAs == null) ? "" : "interpretAs=\"" + SecurityElement.Escape(r.InterpretAs) + "\" ") +
                                   ">" +
                                    SecurityElement.Escape(r.Value) +
                              "</si:get_response_value>\n");
                }
                sb.Append("</si:values>");

                // As for exec responses, the signature covers the trimmed payload.
                var signature = sign(sb.ToString().Trim());
                response = makeXmlResponseDocument("get_response", signature, disposition, sb.ToString());

                return DocumentDispositionCode.Success;
            }
            catch (Exception e) {
                State.logger.warning("Failed to convert GetResponse to XML: " + e.Message);
                response = null;
                return DocumentDispositionCode.FailedParserError;
            }

        }

        public override bool Equals(SiamDirective other)
        {
            var o = other as SiamGetResponse;
            return !ReferenceEquals(o, null) && SameItems(o.responses, this.responses);
        }

        public override bool Equals(Object obj)
        {
            return Equals(obj as SiamGetResponse);
        }

        public override int GetHashCode()
        {
            return unchecked (17 * 23) + ItemsHash(this.responses);
        }

        public static bool operator != (SiamGetResponse a, SiamGetResponse b) { return !(a == b); }
        public static bool operator == (SiamGetResponse a, SiamGetResponse b)
        {
            if (Object.ReferenceEquals(a, b)) { return true; }
            if (((object)a == null || (object)b == null)) { return false; }
            return a.Equals(b);
        }
    }

    /// <summary>
    /// Built only by Create from a put node; Value is the node's inner text, and InterpretAs is
    /// null when the attribute is absent.
    /// </summary>
    public class SiamPut : SiamDirective 
    {
        public String Name        { get; internal set; }
        public String Value       { get; internal set; }
        public String InterpretAs { get; internal set; }

        public override bool Equals(SiamDirective other)
        {
            var o = other as SiamPut;
            return !ReferenceEquals(o, null) && this.Name == o.Name && this.Value == o.Value && this.InterpretAs == o.InterpretAs;
        }

        public override bool Equals(Object obj)
        {
            return Equals(obj as SiamPut);
        }

        /// <summary>
        /// Name and Value must be non-null; InterpretAs joins the hash only when set, as in
        /// SiamExecParameter.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked {
                int hash = 17;
                hash = hash * 23 + this.Name.GetHashCode();
                hash = hash * 23 + this.Value.GetHashCode();
                if (this.InterpretAs != null) {
                    hash = hash * 23 + this.InterpretAs.GetHashCode();
                }
                return hash;
            }
        }

        public static bool operator != (SiamPut a, SiamPut b) { return !(a == b); }
        /// <summary>
        /// Same null handling as the other == operators in this file.
        /// </summary>
        public static bool operator == (SiamPut a, SiamPut b)
        {
            if (Object.ReferenceEquals(a, b)) { return true; }
            if (((object)a == null || (object)b == null)) { return false; }
            return a.Equals(b);
        }
    }
}
