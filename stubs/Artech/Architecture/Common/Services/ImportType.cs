// Stand-in for the host IDE SDK: which objects of an export file an import takes.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Architecture.Common.Descriptors;

namespace Artech.Architecture.Common.Services
{
    public class ImportType
    {
        /// <summary>Every object.</summary>
        public static readonly ImportType AllObjects = new ImportType();

        /// <summary>Only objects the model does not have yet.</summary>
        public static readonly ImportType OnlyNewObjects = new OnlyNewImportType();

        /// <summary>New objects, and objects whose exported copy is newer than the model's.</summary>
        public static readonly ImportType NewerObjects = new NewerImportType();

        /// <summary>New objects, and objects whose exported copy differs in date from the model's.</summary>
        public static readonly ImportType DifferentObjects = new DifferentImportType();
        /// <summary>Whether the exported item is imported over the model's current object (null when it has none).</summary>
        public virtual bool Include(IExportItem exportItem, KBObject current) => true;

        private class OnlyNewImportType : ImportType
        {
            public override bool Include(IExportItem exportItem, KBObject current) => current == null;
        }

        private class DifferentImportType : ImportType
        {
            public override bool Include(IExportItem exportItem, KBObject current) =>
                current == null || !(exportItem is ExportFileItem e) || e.Timestamp != current.Timestamp;
        }

        private class NewerImportType : ImportType
        {
            public override bool Include(IExportItem exportItem, KBObject current) =>
                current == null || !(exportItem is ExportFileItem e) || e.Timestamp > current.Timestamp;
        }
    }
}
