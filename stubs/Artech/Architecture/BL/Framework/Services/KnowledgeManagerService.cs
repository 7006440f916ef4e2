// Stand-in for the host IDE SDK: export and import of objects in the stand-in's plain XML (the same format the host loads knowledge bases from).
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
    /// <summary>
    /// The file: &lt;ExportFile&gt;&lt;Objects&gt;&lt;Object type guid name fullyQualifiedName timestamp&gt;
    /// &lt;Properties&gt;&lt;Property&gt;&lt;Name/&gt;&lt;Value/&gt;&lt;/Property&gt;…&lt;/Properties&gt;
    /// &lt;Part type&gt;content&lt;/Part&gt;…&lt;/Object&gt;…&lt;/Objects&gt;&lt;/ExportFile&gt;.
    /// </summary>
    public class KnowledgeManagerService : IKnowledgeManagerService
    {
        private readonly Dictionary<KnowledgeBase, IKnowledgeManagerImport> m_currentImports = new Dictionary<KnowledgeBase, IKnowledgeManagerImport>();

        public bool GetIsImporting(KnowledgeBase kb) => kb != null && m_currentImports.ContainsKey(kb);

        /// <summary>The import running in the knowledge base (null when none).</summary>
        public IKnowledgeManagerImport GetCurrentImport(KnowledgeBase kb) => kb != null && m_currentImports.TryGetValue(kb, out IKnowledgeManagerImport i) ? i : null;

        /// <summary>Runs an import, recording it as the knowledge base's current import meanwhile.</summary>
        private bool RunImport(IKnowledgeManagerImport current, KBModel model, Func<bool> import)
        {
            KnowledgeBase kb = model?.KB;
            if (kb != null)
                m_currentImports[kb] = current;
            try
            {
                // The IDE's import events come around the import itself.
                kb?.Events.Raise("event://KnowledgeBase/BeforeImport", this, new KMImportEventArgs(model, current));
                bool imported = import();
                kb?.Events.Raise("event://KnowledgeBase/AfterImport", this, new KMImportEventArgs(model, current));
                return imported;
            }
            finally
            {
                if (kb != null)
                    m_currentImports.Remove(kb);
            }
        }

        public bool Export(KBModel model, IEnumerable<KBObject> objects, string fileName, ExportOptions options)
        {
            var doc = new System.Xml.XmlDocument();
            System.Xml.XmlElement root = doc.CreateElement("ExportFile");
            doc.AppendChild(root);
            System.Xml.XmlElement list = doc.CreateElement("Objects");
            root.AppendChild(list);
            foreach (KBObject obj in objects.Where(o => o != null))
                list.AppendChild(KBObjectXml.Write(doc, obj));
            doc.Save(fileName);
            return true;
        }

        public bool Export(KBModel model, IEnumerable<KBObject> objects, IEnumerable<ExportAction> actions, string fileName, ExportOptions options) => Export(model, objects, fileName, options);

        public bool Export(KBModel model, IEnumerable<Entity> objects, IEnumerable<ExportAction> actions, string fileName, ExportOptions options) => Export(model, objects.OfType<KBObject>(), fileName, options);

        public bool Export(KBModel model, IEnumerable<EntityKey> objects, string fileName, ExportOptions options) => Export(model, objects.Select(k => model.Objects.Get(k)), fileName, options);

        public bool Export(KBModel model, IEnumerable<EntityKey> objects, IEnumerable<ExportAction> actions, string fileName, ExportOptions options) => Export(model, objects, fileName, options);

        public bool ImportFile(string fileName, KBModel model, ImportOptions options)
        {
            if (!System.IO.File.Exists(fileName))
            {
                CommonServices.Output.AddErrorLine("File not found: " + fileName);
                return false;
            }
            var doc = new System.Xml.XmlDocument();
            doc.Load(fileName);
            return RunImport(PrepareImport(fileName, model, options), model, () => Import(doc, model, options, null));
        }

        public bool ImportObjects(KBModel model, System.Xml.XmlReader reader, ImportOptions options)
        {
            var doc = new System.Xml.XmlDocument();
            doc.Load(reader);
            return Import(doc, model, options, null);
        }

        /// <summary>Fills the object from the export's object; saving it is the caller's (the design system's preview
        /// imports into temporary objects it never saves).</summary>
        public void ImportInObject(System.Xml.XmlReader reader, KBObject kbObject, ImportOptions options)
        {
            var doc = new System.Xml.XmlDocument();
            doc.Load(reader);
            System.Xml.XmlElement element = doc.DocumentElement.Name == "Object" ? doc.DocumentElement : (System.Xml.XmlElement)doc.SelectSingleNode("//Object");
            if (element != null)
            {
                KBObjectXml.ReadInto(element, kbObject);
            }
        }

        public IKnowledgeManagerImport PrepareImport(string fileName, KBModel model, ImportOptions options) => new PreparedImport(this, fileName, model, options);

        public KBObject Clone(KBObject kbObject)
        {
            var doc = new System.Xml.XmlDocument();
            System.Xml.XmlElement element = KBObjectXml.Write(doc, kbObject);
            KBObject copy = KBObject.Create(kbObject.Model, kbObject.TypeGuid);
            KBObjectXml.ReadInto(element, copy);
            copy.Guid = Guid.NewGuid();
            return copy;
        }

        public void ExploreExport(string fileName, KBModel model, ExploreExportOptions options, out IList<IExportItem> objects, out IList<ExportAction> actions, out IList<IdentityMapItem> identityMap, out KMFileInfo fileInfo, out KMSourceInfo sourceInfo, out IList<KBObjectDependency> dependencies)
        {
            var doc = new System.Xml.XmlDocument();
            doc.Load(fileName);
            objects = ReadItems(doc).Cast<IExportItem>().ToList();
            actions = new List<ExportAction>();
            identityMap = new List<IdentityMapItem>();
            fileInfo = new KMFileInfo { FileName = fileName };
            sourceInfo = new KMSourceInfo();
            dependencies = doc.SelectNodes("//Dependencies/Dependency").Cast<System.Xml.XmlElement>()
                .Select(e => new KBObjectDependency { Package = new Guid(e.GetAttribute("package")), Type = e.GetAttribute("type"), Id = e.GetAttribute("id") })
                .ToList();
        }

        /// <summary>The objects, actions and identities of the export file (its file and source information and dependencies left out).</summary>
        public void ExploreExport(string fileName, KBModel model, ExploreExportOptions options, out IList<IExportItem> objects, out IList<ExportAction> actions, out IList<IdentityMapItem> identityMap) =>
            ExploreExport(fileName, model, options, out objects, out actions, out identityMap, out _, out _, out _);

        private static IEnumerable<ExportFileItem> ReadItems(System.Xml.XmlDocument doc)
        {
            foreach (System.Xml.XmlElement e in doc.SelectNodes("//Objects/Object"))
            {
                DateTime.TryParse(e.GetAttribute("timestamp"), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind, out DateTime ts);
                yield return new ExportFileItem(new Guid(e.GetAttribute("type")), new QualifiedName(e.GetAttribute("fullyQualifiedName")),
                    string.IsNullOrEmpty(e.GetAttribute("guid")) ? Guid.Empty : new Guid(e.GetAttribute("guid")), ts, e) { ObjectDescription = e.GetAttribute("description") };
            }
        }

        internal bool Import(System.Xml.XmlDocument doc, KBModel model, ImportOptions options, IEnumerable<IExportItem> only)
        {
            ImportType importType = options?.ImportType ?? ImportType.AllObjects;
            HashSet<string> selected = only == null ? null : new HashSet<string>(only.Select(i => i.Type + "|" + i.QualifiedName), StringComparer.OrdinalIgnoreCase);
            foreach (ExportFileItem item in ReadItems(doc))
            {
                if (selected != null && !selected.Contains(item.Type + "|" + item.QualifiedName))
                    continue;
                KBObject current = KBObject.Get(model, item.Type, item.QualifiedName);
                item.Object = KBObject.Create(model, item.Type);
                KBObjectXml.ReadInto(item.Xml, item.Object);
                if (!importType.Include(item, current))
                    continue;
                KBObject target = current ?? KBObject.Create(model, item.Type);
                KBObjectXml.ReadInto(item.Xml, target);
                // As in the IDE, an object the export puts in no module is imported into the root module.
                if (target.Parent == null && !(target is Module))
                    target.Module = Module.GetRoot(model);
                target.Save();
            }
            return true;
        }

        private class PreparedImport : IKnowledgeManagerImport
        {
            private readonly KnowledgeManagerService m_service;
            private readonly string m_fileName;
            private readonly KBModel m_model;
            private readonly ImportOptions m_options;

            public PreparedImport(KnowledgeManagerService service, string fileName, KBModel model, ImportOptions options)
            {
                m_service = service;
                m_fileName = fileName;
                m_model = model;
                m_options = options;
            }

            public string Filename => m_fileName;
            public ImportOptions Options => m_options;
            public bool IsTeamDev => false;
            public IList<IExportItem> Items
            {
                get
                {
                    var doc = new System.Xml.XmlDocument();
                    doc.Load(m_fileName);
                    return ReadItems(doc).Cast<IExportItem>().ToList();
                }
            }

            public bool Import(IEnumerable<IExportItem> objectsToImport, IList<ExportAction> actions, IList<IdentityMapItem> identityMap)
            {
                var doc = new System.Xml.XmlDocument();
                doc.Load(m_fileName);
                return m_service.RunImport(this, m_model, () => m_service.Import(doc, m_model, m_options, objectsToImport));
            }
        }

        /// <summary>A part as the export file writes it (Part with its type and content), followed by its (empty) Properties.</summary>
        public void Serialize(KBModel model, KBObjectPart part, System.IO.TextWriter writer, Artech.Common.Helpers.Kmw.SerializationContext context)
        {
            var doc = new System.Xml.XmlDocument();
            System.Xml.XmlElement e = doc.CreateElement("Part");
            e.SetAttribute("type", part.Type.ToString());
            e.InnerText = part.SerializedContent ?? string.Empty;
            e.AppendChild(doc.CreateElement("Properties"));
            writer.Write(e.OuterXml);
        }
    }
}
