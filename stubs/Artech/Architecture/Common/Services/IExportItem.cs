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
    }
}
