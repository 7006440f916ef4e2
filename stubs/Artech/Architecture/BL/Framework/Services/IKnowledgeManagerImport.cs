// Stand-in for the host IDE SDK: an import prepared from an export file.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;

namespace Artech.Architecture.BL.Framework.Services
{
    public interface IKnowledgeManagerImport
    {
        bool Import(IEnumerable<IExportItem> objectsToImport, IList<ExportAction> actions, IList<IdentityMapItem> identityMap);
        string Filename { get; }
        Artech.Architecture.Common.Services.ImportOptions Options { get; }
        bool IsTeamDev { get; }
        IList<IExportItem> Items { get; }
    }
}
