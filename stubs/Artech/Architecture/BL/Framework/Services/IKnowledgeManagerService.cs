// Stand-in for the host IDE SDK: export and import of objects to and from export files.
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
    public interface IKnowledgeManagerService
    {
        bool Export(KBModel model, IEnumerable<KBObject> objects, string fileName, ExportOptions options);
        bool Export(KBModel model, IEnumerable<KBObject> objects, IEnumerable<ExportAction> actions, string fileName, ExportOptions options);
        bool Export(KBModel model, IEnumerable<Entity> objects, IEnumerable<ExportAction> actions, string fileName, ExportOptions options);
        bool Export(KBModel model, IEnumerable<EntityKey> objects, string fileName, ExportOptions options);
        bool Export(KBModel model, IEnumerable<EntityKey> objects, IEnumerable<ExportAction> actions, string fileName, ExportOptions options);
        bool ImportFile(string fileName, KBModel model, ImportOptions options);
        bool ImportObjects(KBModel model, System.Xml.XmlReader reader, ImportOptions options);
        void ImportInObject(System.Xml.XmlReader reader, KBObject kbObject, ImportOptions options);
        IKnowledgeManagerImport PrepareImport(string fileName, KBModel model, ImportOptions options);
        KBObject Clone(KBObject kbObject);
        bool GetIsImporting(KnowledgeBase kb);
        IKnowledgeManagerImport GetCurrentImport(KnowledgeBase kb);
        void ExploreExport(string fileName, KBModel model, ExploreExportOptions options, out IList<IExportItem> objects, out IList<ExportAction> actions, out IList<IdentityMapItem> identityMap, out KMFileInfo fileInfo, out KMSourceInfo sourceInfo, out IList<KBObjectDependency> dependencies);
        void ExploreExport(string fileName, KBModel model, ExploreExportOptions options, out IList<IExportItem> objects, out IList<ExportAction> actions, out IList<IdentityMapItem> identityMap);
        void Serialize(KBModel model, KBObjectPart part, System.IO.TextWriter writer, Artech.Common.Helpers.Kmw.SerializationContext context);
    }
}
