// Stand-in for the host IDE SDK: an object listed in an export file.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Architecture.Common.Descriptors;

namespace Artech.Architecture.Common.Services
{
    public class ExportItem : IExportItem
    {
        public ExportItem(Guid type, QualifiedName name, Guid guid)
        {
            Type = type;
            QualifiedName = name;
            Guid = guid;
        }

        public Guid Type { get; }
        public QualifiedName QualifiedName { get; }
        public Guid Guid { get; }
        public string ObjectName => QualifiedName.ObjectName;
        public string ObjectDescription { get; set; }
        public Artech.Architecture.Common.Objects.KBObject Object { get; set; }
        public override string ToString() => QualifiedName.ToString();

        private Artech.Architecture.BL.Framework.Services.IKnowledgeManagerImport m_import;

        /// <summary>The model the item is imported into (set by PrepareImport).</summary>
        public KBModel TargetModel { get; private set; }

        public void PrepareImport(KBModel sourceModel, KBModel targetModel, Artech.Architecture.BL.Framework.Services.IKnowledgeManagerImport import)
        {
            TargetModel = targetModel;
            m_import = import;
        }

        /// <summary>Imports this item alone through the prepared import.</summary>
        public void Save()
        {
            if (m_import == null)
                throw new InvalidOperationException("The export item was not prepared for import.");
            m_import.Import(new IExportItem[] { this }, new List<ExportAction>(), new List<IdentityMapItem>());
        }
    }
}
