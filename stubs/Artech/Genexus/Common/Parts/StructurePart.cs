// Stand-in for the host IDE SDK: the structure part of a transaction.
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
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-9000-000000000007")]
    public class StructurePart : KBObjectPart
    {
        public StructurePart(KBObject obj) : base(obj)
        {
            m_root = new TransactionLevel(this) { Name = obj?.Name };
        }

        private readonly TransactionLevel m_root;
        private string m_content;

        /// <summary>The root level; a structure read from text gets its attributes when first asked for (the attribute objects may come later in the KB file).</summary>
        public TransactionLevel Root
        {
            get
            {
                string content = m_content;
                m_content = null;
                if (!string.IsNullOrEmpty(content))
                    foreach (System.Xml.Linq.XElement e in System.Xml.Linq.XElement.Parse(content).Elements("Attribute"))
                        m_root.AddItem(new TransactionAttribute(this, Artech.Genexus.Common.Objects.Attribute.Get(Model, (string)e.Attribute("name")))
                        {
                            IsKey = (string)e.Attribute("key") == "true",
                            IsDescriptionAttribute = (string)e.Attribute("description") == "true",
                        });
                return m_root;
            }
        }

        /// <summary>The root level's attributes as text: &lt;Structure&gt;&lt;Attribute name="..." key="true" description="true" /&gt;...&lt;/Structure&gt;.</summary>
        public override string SerializedContent
        {
            get => m_content ?? (m_root.Items.Count == 0 ? null : new System.Xml.Linq.XElement("Structure", m_root.Attributes.Select(a => new System.Xml.Linq.XElement("Attribute",
                new System.Xml.Linq.XAttribute("name", a.Name), a.IsKey ? new System.Xml.Linq.XAttribute("key", "true") : null,
                a.IsDescriptionAttribute ? new System.Xml.Linq.XAttribute("description", "true") : null))).ToString(System.Xml.Linq.SaveOptions.DisableFormatting));
            set => m_content = value;
        }

        /// <summary>The level of the structure stored in that table (the level of the table's name); null when none.</summary>
        public TransactionLevel GetLevelOfTable(Artech.Genexus.Common.Objects.Table table) =>
            table == null ? null : Root.GetAllItems<TransactionLevel>().FirstOrDefault(l => string.Equals(l.Name, table.Name, StringComparison.OrdinalIgnoreCase));

        /// <summary>The attribute anywhere in the structure (null when the transaction does not have it).</summary>
        /// <summary>Every attribute of the structure, in all levels.</summary>
        public IEnumerable<TransactionAttribute> GetAttributes() => Root.GetAllItems<TransactionAttribute>().ToList();

        public TransactionAttribute GetAttribute(Artech.Genexus.Common.Objects.Attribute attribute) => Root.GetAllItems<TransactionAttribute>().FirstOrDefault(a => a.Attribute == attribute);

        /// <summary>The attribute of that name anywhere in the structure (null when the transaction does not have it).</summary>
        public TransactionAttribute GetAttribute(string name) => Root.GetAllItems<TransactionAttribute>().FirstOrDefault(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase));

        /// <summary>Every level of the structure, the root first.</summary>
        public IEnumerable<TransactionLevel> GetLevels() => Root.GetAllItems<TransactionLevel>().ToList();
    }
}
