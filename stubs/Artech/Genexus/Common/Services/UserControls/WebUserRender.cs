// Stand-in for the host IDE SDK: renders a user control at design time through its XSL.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Properties;
using Artech.Genexus.Common.Services;

namespace Artech.Genexus.Common.Services.UserControls
{
    public class WebUserRender
    {
        private readonly IWebUserControl m_control;

        public WebUserRender(IWebUserControl control)
        {
            m_control = control;
        }

        /// <summary>Transforms &lt;Control name&gt;&lt;Property name value/&gt;…&lt;/Control&gt; with the control's XSL.</summary>
        public string GetHTMLControl(string name, System.Xml.Xsl.XslCompiledTransform transform)
        {
            var doc = new System.Xml.XmlDocument();
            System.Xml.XmlElement root = doc.CreateElement("Control");
            root.SetAttribute("name", name);
            doc.AppendChild(root);
            foreach (Property p in m_control.Properties)
            {
                System.Xml.XmlElement e = doc.CreateElement("Property");
                e.SetAttribute("name", p.Name);
                e.SetAttribute("value", Convert.ToString(p.Value, System.Globalization.CultureInfo.InvariantCulture));
                root.AppendChild(e);
            }
            using (var writer = new System.IO.StringWriter())
            {
                transform.Transform(doc, null, writer);
                return writer.ToString();
            }
        }
    }
}
