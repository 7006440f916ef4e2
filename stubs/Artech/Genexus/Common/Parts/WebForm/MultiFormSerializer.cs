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

        /// <summary>The layout forms of a multi-form document (its LayoutForm elements; the whole form when it has none).</summary>
        public static IEnumerable<Form> GetForms(System.Xml.XmlDocument document)
        {
            var forms = document.GetElementsByTagName("LayoutForm").Cast<System.Xml.XmlElement>().ToList();
            if (forms.Count == 0 && document.DocumentElement != null)
                forms.Add(document.DocumentElement);
            return forms.Select(e => new Form(e)).ToList();
        }

        public class Form
        {
            public Form(System.Xml.XmlElement rootElement)
            {
                RootElement = rootElement;
            }

            public System.Xml.XmlElement RootElement { get; }

            public FormHandler Handler { get; } = new FormHandler();
        }

        /// <summary>Reads the controls of a form: the elements under its root that have an id.</summary>
        public class FormHandler
        {
            public IEnumerable<Artech.Genexus.Common.Controls.IGxControl> GetControls(Artech.Genexus.Common.Parts.WebFormPart part, System.Xml.XmlElement root, bool directChildrenOnly)
            {
                var elements = directChildrenOnly ? root.ChildNodes.OfType<System.Xml.XmlElement>() : root.GetElementsByTagName("*").Cast<System.Xml.XmlElement>();
                return elements.Where(e => e.HasAttribute("id")).Select(e => new Artech.Genexus.Common.Controls.GxControl(e)).ToList();
            }
        }
    }
}
