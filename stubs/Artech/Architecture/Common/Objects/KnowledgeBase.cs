// Stand-in for the host IDE SDK: a knowledge base held in memory, with its design model and versions.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Descriptors;

namespace Artech.Architecture.Common.Objects
{
    public class KnowledgeBase
    {
        private readonly List<KBModel> m_models = new List<KBModel>();
        private readonly List<KBVersion> m_versions = new List<KBVersion>();

        public KnowledgeBase(string name, string location)
        {
            Name = name;
            Location = location;
            Properties = new PropertiesObject();
            // A new knowledge base translates to no language until one is chosen.
            Properties.SetPropertyValue("TranslateToLanguageId", Artech.Genexus.Common.CustomTypes.LanguageReference.None);
            DesignModel = NewModel(name);
            var version = new KBVersion(this, 1, name, DesignModel);
            m_versions.Add(version);
            IsOpen = true;
        }

        public string Name { get; set; }
        public string Location { get; set; }
        public KBConnectionInfo ConnectionInfo => new KBConnectionInfo(Location);
        public bool IsOpen { get; set; }
        public string IdeLanguage { get; set; } = "English";
        public PropertiesObject Properties { get; }
        public Artech.Architecture.Common.Events.EventParticipants Events { get; } = new Artech.Architecture.Common.Events.EventParticipants();
        public KBModel DesignModel { get; }
        public KBVersion DesignVersion => m_versions[0];
        public IList<KBVersion> Versions => m_versions;
        public IEnumerable<KBModel> Models => m_models;

        /// <summary>Creates a version of this knowledge base, with its own model.</summary>
        public KBVersion AddVersion(string name, KBVersion parent)
        {
            var version = new KBVersion(this, m_versions.Count == 0 ? 1 : m_versions.Max(v => v.Id) + 1, name, NewModel(name)) { Parent = parent };
            m_versions.Add(version);
            return version;
        }

        internal void RemoveVersion(KBVersion version)
        {
            m_versions.Remove(version);
            m_models.Remove(version.Model);
            m_models.Remove(version.Environment.TargetModel);
        }

        internal KBModel NewModel(string name)
        {
            var model = new KBModel(this, m_models.Count == 0 ? 1 : m_models.Max(m => m.Id) + 1) { Name = name };
            m_models.Add(model);
            return model;
        }

        /// <summary>The models that hold the given version of an entity (the design model of each version that has it).</summary>
        public IEnumerable<KBModel> GetModelsByEntityVersion(Guid type, int id, int versionId) =>
            m_versions.Select(v => v.Model).Where(m => m.Objects.Get(new EntityKey(type, id)) is KBObject o && o.VersionId == versionId).ToList();

        public void ReloadModels() { }

        private readonly List<Artech.Udm.Architecture.Common.EntityHistoryItem> m_history = new List<Artech.Udm.Architecture.Common.EntityHistoryItem>();

        /// <summary>Records an operation on an entity (the objects record their saves).</summary>
        public void AddHistory(EntityKey key, KBModel model, Artech.Udm.Architecture.Common.HistoryOperation operation, DateTime timestamp) =>
            m_history.Add(new Artech.Udm.Architecture.Common.EntityHistoryItem(key, model, operation, timestamp));

        /// <summary>The history of an entity in a model, oldest first.</summary>
        public IEnumerable<Artech.Udm.Architecture.Common.EntityHistoryItem> GetEntityHistoryByKeyModel(EntityKey key, KBModel model) =>
            m_history.Where(h => Equals(h.Key, key) && h.Model == model).ToList();

        public KBModel GetModel(int id) => m_models.FirstOrDefault(m => m.Id == id);
    }
}
