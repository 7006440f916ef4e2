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
    }
}
