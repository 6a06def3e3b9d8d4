// Stand-in for Windows WMI: one instance read from the namespace's XML file.
using System.Collections.Generic;
using System.Xml;

namespace System.Management
{
    public class ManagementObject
    {
        private Dictionary<string, object> m_properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal ManagementObject(XmlElement instance)
        {
            m_properties["__CLASS"] = instance.GetAttribute("class");
            foreach (XmlElement property in instance.SelectNodes("property"))
            {
                string sValue = property.InnerText;
                switch (property.GetAttribute("type"))
                {
                    case "uint32":
                        m_properties[property.GetAttribute("name")] = UInt32.Parse(sValue);
                        break;
                    case "sint32":
                        m_properties[property.GetAttribute("name")] = Int32.Parse(sValue);
                        break;
                    // Any other type stays a plain string in this stub, unlike WMI, which gives a
                    // value of the property's CIM type, such as bool, byte or string[].
                    default:
                        m_properties[property.GetAttribute("name")] = sValue;
                        break;
                }
            }
        }

        internal object Find(string sName)
        {
            object oValue;
            m_properties.TryGetValue(sName, out oValue);
            return oValue;
        }

        /// <summary>
        /// A property that the instance does not have throws, as WMI does.
        /// </summary>
        public object this[string propertyName]
        {
            get
            {
                if (!m_properties.ContainsKey(propertyName))
                {
                    throw new ManagementException(ManagementStatus.NotFound, "Not found: " + propertyName);
                }
                return m_properties[propertyName];
            }
        }
    }
}
