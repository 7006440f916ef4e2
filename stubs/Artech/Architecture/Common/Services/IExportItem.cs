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
    public interface IExportItem
    {
        Guid Type { get; }
        QualifiedName QualifiedName { get; }
        Guid Guid { get; }
        string ObjectName { get; }
        string ObjectDescription { get; }
        /// <summary>The object as the export file holds it.</summary>
        Artech.Architecture.Common.Objects.KBObject Object { get; }

        /// <summary>Readies the item to be imported into the target model by the import.</summary>
        void PrepareImport(KBModel sourceModel, KBModel targetModel, Artech.Architecture.BL.Framework.Services.IKnowledgeManagerImport import);

        /// <summary>Imports the prepared item (PrepareImport first).</summary>
        void Save();
    }
}
