// Stand-in for Windows WMI and the BIOS's WMI provider: answers a WQL query from the instances kept
// in a plain XML file beside this assembly, one file a namespace.
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private static readonly Regex QUERY = new Regex(
            @"^\s*SELECT\s+\*\s+FROM\s+(\w+)(?:\s+WHERE\s+(\w+)\s*=\s*'([^']*)')?\s*$", RegexOptions.IgnoreCase);

        private string m_sScope;
        private string m_sQuery;

        public ManagementObjectSearcher(string scope, string queryString)
        {
            m_sScope = scope;
            m_sQuery = queryString;
        }

        /// <summary>
        /// Returns the instances of the queried class, or of a class derived from it, whose property
        /// has the value that the query names (compared without regard to case, as WQL does).
        /// </summary>
        public List<ManagementObject> Get()
        {
            Match m = QUERY.Match(m_sQuery);
            if (!m.Success)
            {
                throw new ManagementException(ManagementStatus.InvalidQuery, "Invalid query: " + m_sQuery);
            }
            string sClass = m.Groups[1].Value;

            // CodeBase, not Location: a test runner may run a shadow copy of this assembly.
            string sFile = Path.Combine(Path.GetDirectoryName(new Uri(typeof(ManagementObjectSearcher).Assembly.CodeBase).LocalPath),
                m_sScope.Replace('\\', '/') + ".xml");
            if (!File.Exists(sFile))
            {
                throw new ManagementException(ManagementStatus.InvalidNamespace, "Invalid namespace: " + m_sScope);
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(sFile);

            bool bClassKnown = false;
            List<ManagementObject> result = new List<ManagementObject>();
            foreach (XmlElement instance in doc.DocumentElement.SelectNodes("instance"))
            {
                List<string> classes = new List<string>(instance.GetAttribute("bases").Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
                classes.Add(instance.GetAttribute("class"));
                if (!classes.Exists(c => string.Equals(c, sClass, StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }
                bClassKnown = true;

                ManagementObject mo = new ManagementObject(instance);
                if (m.Groups[2].Success)
                {
                    object oValue = mo.Find(m.Groups[2].Value);
                    if (oValue == null || !string.Equals(oValue.ToString(), m.Groups[3].Value, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                }
                result.Add(mo);
            }
            if (!bClassKnown)
            {
                throw new ManagementException(ManagementStatus.InvalidClass, "Invalid class: " + sClass);
            }
            return result;
        }
    }
}
