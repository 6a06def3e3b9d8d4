/*
 * Turns a request XML string into a list of SiamDirective objects plus a rollback flag.
 * DecodeRequestDirectives validates the text against a schema embedded in the assembly, checks the
 * root element against the requested directive type and reads withRollback. It then hands the
 * document to xmlToDirectives, which picks the get, put or exec container and lets
 * toSiamDirectives build one directive per recognised child element. As a side effect, a put
 * document's withPassword attribute is stored in State.wmi.EncodedBap, so callers read it after
 * decoding. Failures come back as DocumentDispositionCode values with directives set to null,
 * since every exception inside the try is caught.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using com.hp.siam.models;
using System.IO;

namespace com.hp.siam {
    public sealed class DocumentParser {

        /// <summary>
        /// Receives schema validation events from the reader. Warnings, such as no matching schema,
        /// go to the warning log. Validation errors are logged only at verbose level; because a
        /// handler is attached, they do not throw and the load goes on.
        /// </summary>
        private static void ValidationCallBack(Object sender, ValidationEventArgs args)
        {
            XmlSeverityType type = args.Severity;
            if (type == XmlSeverityType.Warning)
            {
                State.logger.warning("Matching schema not found.  No validation occurred." + args.Message);
            }
            else
            {
                State.logger.verbose("Validation error: " + args.Message);
            }
        }

        public DocumentDispositionCode DecodeRequestDirectives(
    string data,
    out List<SiamDirective> directives,
    out bool withRollback,
    SiamRequestDirectiveType requiredType = SiamRequestDirectiveType.Any)
        {
            // Assigned before the try so the out parameter has a value on every return path,
            // including the two exception handlers.
            withRollback = false;

            State.logger.verbose("in DecodeRequestDirectives");
            try
            {
                XmlSchema schema;
                XmlDocument doc;
                XmlReaderSettings xmlSettings;
                XmlNamespaceManager ns;

                // The schema is read from the embedded resource anew on every call, so a resource
                // with this exact name must be compiled into the assembly.
                using ( Stream sr = Assembly.GetExecutingAssembly().GetManifestResourceStream("com.hp.siam.siam.xsd")) {
                    schema = XmlSchema.Read(sr, null);
                }

                xmlSettings = new XmlReaderSettings();
                xmlSettings.ValidationType = ValidationType.Schema;
                xmlSettings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
                xmlSettings.ValidationEventHandler += new ValidationEventHandler(ValidationCallBack);
                xmlSettings.Schemas.Add(schema);

                using ( XmlReader reader = XmlReader.Create(new StringReader(data), xmlSettings)) {
                    doc = new XmlDocument();
                    doc.Load(reader);
                }

                // The type test runs on the loaded document before any directive is built. For
                // example, a get document passed where Put is required returns
                // FailedUnexpectedDirective and leaves directives null.
                if (!isOfType(doc, requiredType))
                {
                    directives = null;
                    State.logger.verbose("Document is not of required type, expected {0}", requiredType);
                    return DocumentDispositionCode.FailedUnexpectedDirective;
                }

                if (!validateSignature(doc))
                {
                    directives = null;
                    State.logger.verbose("Signature check failed");
                    return DocumentDispositionCode.FailedSecurityError;
                }

                ns = new XmlNamespaceManager(doc.NameTable);
                ns.AddNamespace("si", State.SiamNamespace);

                // Both paths start at the root element whatever its name. Rollback is turned on if
                // either the values container (get or put) or the methods container (exec) carries
                // withRollback equal to 1.
                withRollback = isRollbackRequested(doc, doc.SelectSingleNode("*/si:values", ns)) || isRollbackRequested(doc, doc.SelectSingleNode("*/si:methods", ns));
                directives = xmlToDirectives(doc);
                return DocumentDispositionCode.Success;
            }
            catch (XmlException xe)
            {
                State.logger.verbose("XML Parse error: " + xe.Message);
                directives = null;
                return DocumentDispositionCode.FailedParserError;
            }
            catch (Exception e)
            {
                // Any other failure, for example one thrown while building directives, is reported
                // the same way as a malformed document.
                State.logger.verbose("Conversion error: " + e.Message);
                directives = null;
                return DocumentDispositionCode.FailedParserError;
            }
        }
        /// <summary>
        /// Returns true only when withRollback parses as the integer 1. A null node, a missing
        /// attribute (whose .Value access throws and is caught) or text such as "true" that
        /// int.Parse rejects all give false.
        /// </summary>
        private bool isRollbackRequested(XmlDocument document, XmlNode n)
        {
            State.logger.verbose("Checking for rollback request");
            if (n == null)
                return false;

            try
            {
                State.logger.verbose("Document rollback directive is " + n.Attributes["withRollback"].Value);

                if (n != null)
                {
                    State.logger.verbose("Checking for rollback");
                    return (int.Parse(n.Attributes["withRollback"].Value) == 1);
                }
            }
            catch (Exception ex)
            {
                State.logger.verbose("Rollback check failed: " + ex.Message);
                return false;
            }
            return false;
        }

        private bool isOfType(XmlDocument document, SiamRequestDirectiveType requiredType)
        {
            try
            {
                switch (requiredType)
                {
                    case SiamRequestDirectiveType.Any:
                        return true;
                    case SiamRequestDirectiveType.Get:
                        // The prefix is dropped by keeping what follows the first colon. For
                        // "si:get", IndexOf gives 2 and Substring(3) yields "get". An unprefixed
                        // "get" gives IndexOf -1, so Substring(0) keeps the whole name.
                        return "get" == document.DocumentElement.Name.Substring(document.DocumentElement.Name.IndexOf(":") + 1);
                    case SiamRequestDirectiveType.Put:
                        return "put" == document.DocumentElement.Name.Substring(document.DocumentElement.Name.IndexOf(":") + 1);
                    case SiamRequestDirectiveType.Exec:
                        return "exec" == document.DocumentElement.Name.Substring(document.DocumentElement.Name.IndexOf(":") + 1);
                    default:
                        return false;
                }
            }
            catch (Exception e)
            {
                State.logger.verbose(
                    "Failed to test document for type {0}: {1}",
                    requiredType,
                    e.Message
                );
                return false;
            }
        }

        private bool validateSignature(XmlDocument document)
        {
            return true;
        }

        private List<SiamDirective> xmlToDirectives(XmlDocument document) {
            State.logger.verbose("inside xmlToDirectives");
            // Clears the shared encoded password first. It then holds only the withPassword value
            // of this document's put values, or stays empty for get and exec documents.
            State.wmi.EncodedBap = "";
            XmlNamespaceManager siam = new XmlNamespaceManager(document.NameTable);
            siam.AddNamespace("si", State.SiamNamespace);
            // The containers are tried in get, put, exec order, and the first one present wins.
            // The si prefix is bound in this manager, so matching goes by namespace whatever
            // prefix the document itself uses.
            XmlNode n = document.SelectSingleNode("si:get/si:values", siam);
            if (n != null) {
                return toSiamDirectives(n.ChildNodes, siam);
            }

            n = document.SelectSingleNode("si:put/si:values", siam);
            if (n != null) {
                XmlNode n1 = n.SelectSingleNode("@withPassword");
                if (n1 != null) {
                    State.wmi.EncodedBap = n1.Value;
                }
                
                return toSiamDirectives(n.ChildNodes, siam);
            }

            n = document.SelectSingleNode("si:exec/si:methods", siam);
            if (n != null) {
                return toSiamDirectives(n.ChildNodes, siam);
            }

            // A document with none of the three containers yields an empty list, not null.
            return new List<SiamDirective>();
        }

        private List<SiamDirective> toSiamDirectives(XmlNodeList nodes, XmlNamespaceManager ns)
        {
            State.logger.verbose("in toSiamDirectives()");
            List<SiamDirective> directives = new List<SiamDirective>();
            // Child nodes other than the three recognised elements in the si namespace, including
            // whitespace text and comments, match no case and are skipped.
            foreach (XmlNode node in nodes) {
                // Named with the prefix that ns gives the node's namespace, whatever prefix the
                // document itself uses.
                switch(ns.LookupPrefix(node.NamespaceURI) + ":" + node.LocalName) {
                    case "si:get_value":
                        directives.Add(SiamDirective.Create(node, SiamRequestDirectiveType.Get, ns));
                        break;
                    case "si:put_value":
                        directives.Add(SiamDirective.Create(node, SiamRequestDirectiveType.Put, ns));
                        break;
                    case "si:method":
                        directives.Add(SiamDirective.Create(node, SiamRequestDirectiveType.Exec, ns));
                        break;
                }
            }
            return directives;
        }
    }
}
