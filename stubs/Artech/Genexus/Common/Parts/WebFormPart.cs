// Stand-in for the host IDE SDK: the web form part of an object: its form as an XML document.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.CustomTypes;

namespace Artech.Genexus.Common.Parts
{
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-9000-000000000005")]
    public class WebFormPart : KBObjectPart
    {
        private System.Xml.XmlDocument m_document;

        public WebFormPart(KBObject obj) : base(obj) { }

        public System.Xml.XmlDocument Document
        {
            get
            {
                if (m_document == null)
                {
                    m_document = new System.Xml.XmlDocument();
                    if (!string.IsNullOrEmpty(m_content))
                        m_document.LoadXml(m_content);
                }
                return m_document;
            }
        }

        /// <summary>A new object's form is a multi-form holding an empty layout form, as the IDE creates it.</summary>
        private string m_content = "<GxMultiForm rootId=\"1\"><Form id=\"1\" type=\"layout\" /></GxMultiForm>";

        public override string SerializedContent { get => EditableContent; set => EditableContent = value; }

        /// <summary>Commits the edited form (the document) as the stored text.</summary>
        public void EditableToStored(Artech.Common.Diagnostics.OutputMessages output)
        {
            m_content = EditableContent;
            m_document = null;
        }

        /// <summary>The form as XML text; setting it replaces the document.</summary>
        public string EditableContent
        {
            get => m_document != null ? m_document.OuterXml : m_content;
            set
            {
                m_content = value ?? string.Empty;
                m_document = null;
            }
        }
    }
}
