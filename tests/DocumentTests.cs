/*
 * Drives DocumentParser with get, put and exec request documents and checks the directives, the
 * rollback flag and the password it leaves in State.wmi. It also checks that a wrong document type
 * and malformed XML fail with no directives. Response objects are serialized with toXml, parsed
 * back, and checked for the disposition, the item attributes and escaped text. The last test pins
 * down the equality and hash code of exec directives and of response items, which the sequence
 * comparisons in the earlier tests rely on.
 */
using System.Collections.Generic;
using System.Xml;
using com.hp.siam.models;
using Xunit;

namespace com.hp.siam.Tests
{
    public class DocumentTests
    {
        /// <summary>
        /// A withRollback of "1" should read as true. maxLength becomes MaxValueLength, and the
        /// second item, which has no maxLength, should give 0.
        /// </summary>
        private const string GET = "<si:get xmlns:si=\"http://frameworks.example/siam\"><si:header/>"
            + "<si:values withRollback=\"1\"><si:get_value name=\"Wake On LAN\" maxLength=\"64\"/><si:get_value name=\"Asset Tracking Number\"/></si:values></si:get>";
        /// <summary>
        /// The withPassword attribute is expected to go to State.wmi.EncodedBap rather than into
        /// any directive; interpretAs should stay on its put item.
        /// </summary>
        private const string PUT = "<si:put xmlns:si=\"http://frameworks.example/siam\"><si:values withPassword=\"cGFzcw==\">"
            + "<si:put_value name=\"Asset Tracking Number\">A-7</si:put_value><si:put_value name=\"Boot Order\" interpretAs=\"list\">USB,HDD</si:put_value></si:values></si:put>";
        /// <summary>
        /// The parameter marked interpretAs="EncodedBap" is expected to be taken out of
        /// SetManaged's parameters and stored in State.wmi.EncodedBap.
        /// </summary>
        private const string EXEC = "<si:exec xmlns:si=\"http://frameworks.example/siam\"><si:methods>"
            + "<si:method name=\"SetManaged\"><si:params><si:param name=\"mode\">True</si:param><si:param name=\"bap\" interpretAs=\"EncodedBap\">c2VjcmV0</si:param></si:params></si:method>"
            + "<si:method name=\"UpdateTPMFirmware\"><si:params><si:param name=\"file\">fw.bin</si:param></si:params></si:method></si:methods></si:exec>";

        /// <summary>
        /// The default, Any, lets the parser accept every document type, so only the test of a
        /// wrong type passes a required one.
        /// </summary>
        private static DocumentDispositionCode Decode(string sDocument, out List<SiamDirective> directives, out bool withRollback,
            SiamRequestDirectiveType requiredType = SiamRequestDirectiveType.Any)
        {
            return new DocumentParser().DecodeRequestDirectives(sDocument, out directives, out withRollback, requiredType);
        }

        [Fact]
        public void GetDocumentGivesGetDirectivesAndRollback()
        {
            List<SiamDirective> directives;
            bool withRollback;

            Assert.Equal(DocumentDispositionCode.Success, Decode(GET, out directives, out withRollback));

            Assert.True(withRollback);
            // Assert.Equal compares the lists item by item through SiamDirective's Equals, so this
            // checks the names and lengths rather than object identity.
            Assert.Equal(new SiamDirective[] {
                new SiamGet() { Name = "Wake On LAN", MaxValueLength = 64 },
                new SiamGet() { Name = "Asset Tracking Number", MaxValueLength = 0 } }, directives);
        }

        [Fact]
        public void PutDocumentGivesPutDirectivesAndThePassword()
        {
            List<SiamDirective> directives;
            bool withRollback;

            Assert.Equal(DocumentDispositionCode.Success, Decode(PUT, out directives, out withRollback));

            // The put document has no withRollback attribute, so the flag comes out false.
            Assert.False(withRollback);
            // The password lives on the shared State.wmi object, so each test checks it right
            // after its own decode.
            Assert.Equal("cGFzcw==", State.wmi.EncodedBap);
            Assert.Equal(new SiamDirective[] {
                new SiamPut() { Name = "Asset Tracking Number", Value = "A-7" },
                new SiamPut() { Name = "Boot Order", Value = "USB,HDD", InterpretAs = "list" } }, directives);
        }

        [Fact]
        public void ExecDocumentGivesMethodsAndKeepsTheEncodedBapApart()
        {
            List<SiamDirective> directives;
            bool withRollback;

            Assert.Equal(DocumentDispositionCode.Success, Decode(EXEC, out directives, out withRollback));

            Assert.Equal("c2VjcmV0", State.wmi.EncodedBap);
            Assert.Equal(2, directives.Count);
            SiamExec first = (SiamExec)directives[0];
            Assert.Equal("SetManaged", first.Method);
            // Only "mode" remains; the EncodedBap parameter is gone from the list, though its
            // value was stored above.
            Assert.Equal(new[] { new SiamExecParameter() { Name = "mode", Value = "True" } }, first.Parameters);
            Assert.Equal("UpdateTPMFirmware", ((SiamExec)directives[1]).Method);
            Assert.Equal("fw.bin", ((SiamExec)directives[1]).Parameters[0].Value);
        }

        [Fact]
        public void WrongTypeAndMalformedDocumentsFail()
        {
            List<SiamDirective> directives;
            bool withRollback;

            // A get document refused for a required Put type leaves directives null, not empty;
            // the unclosed document below does the same, with FailedParserError.
            Assert.Equal(DocumentDispositionCode.FailedUnexpectedDirective, Decode(GET, out directives, out withRollback, SiamRequestDirectiveType.Put));
            Assert.Null(directives);
            Assert.Equal(DocumentDispositionCode.FailedParserError, Decode("<si:get xmlns:si=\"http://frameworks.example/siam\"><si:values>", out directives, out withRollback));
            Assert.Null(directives);
        }

        /// <summary>
        /// Maps the si prefix to State.SiamNamespace for the XPath queries and checks that the
        /// root's disposition carries the code passed to toXml. It then returns the node that sPath
        /// selects beneath the root.
        /// </summary>
        private static XmlNode Parse(string sResponse, string sPath)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(sResponse);
            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("si", State.SiamNamespace);
            Assert.Equal("FailedSecurityError", doc.SelectSingleNode("/*/si:disposition/@code", ns).Value);
            return doc.SelectSingleNode(sPath, ns);
        }

        /// <summary>
        /// Each response item carries its name, numeric code, info, subcode and subcode text as
        /// attributes named as here.
        /// </summary>
        private static void AssertItem(XmlNode item, string sName, string sCode, string sInfo, string sSubcode, string sSubcodeInfo)
        {
            Assert.Equal(sName, item.Attributes["name"].Value);
            Assert.Equal(sCode, item.Attributes["code"].Value);
            Assert.Equal(sInfo, item.Attributes["info"].Value);
            Assert.Equal(sSubcode, item.Attributes["subcode"].Value);
            Assert.Equal(sSubcodeInfo, item.Attributes["subcode_info"].Value);
        }

        [Fact]
        public void ResponsesAreXmlWithDispositionAndItems()
        {
            string sResponse;
            // The ampersand and angle brackets test escaping: LoadXml in Parse would throw if
            // toXml wrote them raw, and InnerText must give back the original text.
            SiamGetResponse get = new SiamGetResponse() { responses = new List<SiamGetItemResponse> {
                new SiamGetItemResponse() { Name = "Asset Tracking Number", Code = 0, Info = "OK", Subcode = 0, SubcodeInfo = "done", Value = "R&D <Lab 2>" } } };
            // toXml returns Success because writing worked, while the document records the
            // FailedSecurityError it was given.
            Assert.Equal(DocumentDispositionCode.Success, get.toXml(DocumentDispositionCode.FailedSecurityError, out sResponse));
            XmlNode item = Parse(sResponse, "si:get_response/si:values/si:get_response_value");
            AssertItem(item, "Asset Tracking Number", "0", "OK", "0", "done");
            Assert.Equal("R&D <Lab 2>", item.InnerText);

            SiamPutResponse put = new SiamPutResponse() { responses = new List<SiamPutItemResponse> {
                new SiamPutItemResponse() { Name = "Asset", Code = 6, Info = "Use \"A-1\" & <no spaces>", Subcode = -4, SubcodeInfo = "no tool" } } };
            Assert.Equal(DocumentDispositionCode.Success, put.toXml(DocumentDispositionCode.FailedSecurityError, out sResponse));
            AssertItem(Parse(sResponse, "si:put_response/si:values/si:put_response_value"), "Asset", "6", "Use \"A-1\" & <no spaces>", "-4", "no tool");

            SiamExecResponse exec = new SiamExecResponse() { responses = new List<SiamExecResponseMethodItem> {
                new SiamExecResponseMethodItem() { Method = "UpdateTPMFirmware", Code = 6, Info = "failed", Subcode = -104, SubcodeInfo = "missing",
                    Parameters = new List<SiamExecParameter> { new SiamExecParameter() { Name = "file", Value = "R&D.bin" } } } } };
            Assert.Equal(DocumentDispositionCode.Success, exec.toXml(DocumentDispositionCode.FailedSecurityError, out sResponse));
            XmlNode method = Parse(sResponse, "si:exec_response/si:methods/si:method");
            AssertItem(method, "UpdateTPMFirmware", "6", "failed", "-104", "missing");
            // The wildcards step through the params element to the parameter without naming its
            // namespace.
            Assert.Equal("R&D.bin", method.SelectSingleNode("*/*[@name='file']").InnerText);
        }

        /// <summary>
        /// Wraps the given parameter elements in a single SetManaged method and returns that one
        /// exec directive.
        /// </summary>
        private static SiamDirective DecodeExec(string sParams)
        {
            List<SiamDirective> directives;
            bool withRollback;
            Assert.Equal(DocumentDispositionCode.Success, Decode("<si:exec xmlns:si=\"http://frameworks.example/siam\"><si:methods><si:method name=\"SetManaged\"><si:params>"
                + sParams + "</si:params></si:method></si:methods></si:exec>", out directives, out withRollback));
            return directives[0];
        }

        private static SiamPutResponse PutResponse(string sName)
        {
            return new SiamPutResponse() { responses = new List<SiamPutItemResponse> { new SiamPutItemResponse() { Name = sName, Code = 0, Info = "OK" } } };
        }

        /// <summary>
        /// Exec directives and put response items compare by their contents, and equal objects must
        /// give equal hash codes.
        /// </summary>
        [Fact]
        public void ExecParametersAndResponsesCompareByTheirItems()
        {
            const string A = "<si:param name=\"mode\">True</si:param>";
            const string B = "<si:param name=\"file\">fw.bin</si:param>";
            // aa holds mode twice, ab holds mode then file, and ba holds file then mode.
            SiamDirective aa = DecodeExec(A + A), ab = DecodeExec(A + B), ba = DecodeExec(B + A);
            Assert.False(aa.Equals(ab));
            Assert.False(ab.Equals(aa));
            // ab and ba hold the same parameters in different order and still compare equal, with
            // equal hash codes. aa, which has the same count but lacks file, differs from ab in
            // both directions.
            Assert.True(ab.Equals(ba));
            Assert.Equal(ab.GetHashCode(), ba.GetHashCode());

            Assert.True(PutResponse("Asset").Equals(PutResponse("Asset")));
            Assert.Equal(PutResponse("Asset").GetHashCode(), PutResponse("Asset").GetHashCode());
            Assert.False(PutResponse("Asset").Equals(PutResponse("Boot Order")));
            Assert.False(PutResponse("Asset").Equals(null));
            // An object of another response type, or null, is never equal to a put response.
            Assert.False(PutResponse("Asset").Equals(new SiamGetResponse() { responses = new List<SiamGetItemResponse>() }));
            // Two items with the same fields collapse into one set entry, which needs both Equals
            // and GetHashCode to agree.
            Assert.Single(new HashSet<SiamPutItemResponse> { new SiamPutItemResponse() { Code = 1 }, new SiamPutItemResponse() { Code = 1 } });
        }
    }
}
