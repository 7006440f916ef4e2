// Stand-in for the host IDE SDK: a control of a web form as the stand-in keeps it, an element of the form's XML: its
// properties are the element's attributes ("ControlName" is its id), and a property set is written back to the element.
using System.Xml;
using Artech.Common.Properties;

namespace Artech.Genexus.Common.Controls
{
    public class GxControl : IGxControl
    {
        public GxControl(XmlElement element)
        {
            Element = element;
            Properties = new ElementProperties(element);
        }

        public XmlElement Element { get; }

        public PropertiesObject Properties { get; }

        class ElementProperties : PropertiesObject
        {
            readonly XmlElement m_element;

            public ElementProperties(XmlElement element)
            {
                m_element = element;
                foreach (XmlAttribute attribute in element.Attributes)
                    SilentSetPropertyValue(attribute.Name == "id" ? "ControlName" : attribute.Name, attribute.Value);
            }

            public override void SetPropertyValue(string name, object value)
            {
                base.SetPropertyValue(name, value);
                m_element.SetAttribute(name == "ControlName" ? "id" : name, System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
            }
        }
    }
}
