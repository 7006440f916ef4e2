// Stand-in for the host IDE SDK: expands web forms that include other forms.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;

namespace Artech.Genexus.Common.Parts.WebForm
{
    public static class MultiFormSerializer
    {
        /// <summary>The form document with each embedded component form (an element naming a web component by "WebComponent" attribute) replaced by that component's form.</summary>
        public static System.Xml.XmlDocument ExpandForms(KBObject obj, System.Xml.XmlDocument form, GetXmlOptions options)
        {
            var result = (System.Xml.XmlDocument)form.Clone();
            foreach (System.Xml.XmlElement e in result.SelectNodes("//*[@WebComponent]").Cast<System.Xml.XmlElement>().ToList())
            {
                var component = Artech.Genexus.Common.Objects.WebPanel.Get(obj.Model, e.GetAttribute("WebComponent"));
                string content = component?.WebForm.EditableContent;
                if (string.IsNullOrEmpty(content))
                    continue;
                var inner = new System.Xml.XmlDocument();
                inner.LoadXml(content);
                e.AppendChild(result.ImportNode(inner.DocumentElement, true));
            }
            return result;
        }
    }
}
