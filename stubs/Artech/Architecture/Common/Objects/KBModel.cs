// Stand-in for the host IDE SDK: a model of a knowledge base (design model or a version): its objects, properties and references.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Descriptors;
using Artech.Udm.Framework.References;

namespace Artech.Architecture.Common.Objects
{
    public class KBModel : Entity
    {
        public static readonly Guid ModelType = new Guid("7b2c4f1e-1a0d-4e2b-9a55-3f1d2c6b0a01");
        private readonly List<EntityReference> m_references = new List<EntityReference>();

        public KBModel(KnowledgeBase kb, int id)
        {
            KB = kb;
            Model = this;
            Key = new EntityKey(ModelType, id);
            Objects = new KBObjectCollection(this);
        }

        public KnowledgeBase KB { get; }
        public KBObjectCollection Objects { get; }
        public KBVersion KBVersion => Environment?.Version;
        public KBEnvironment Environment { get; internal set; }
        public bool IsReadOnly { get; set; }
        /// <summary>Whether the model's changes can be saved (a read-only model's cannot).</summary>
        public bool AllowSave => !IsReadOnly;
        /// <summary>Whether the model belongs to a knowledge base.</summary>
        public bool IsValid => KB != null;
        public string TargetPath { get; set; }
        public bool IsDesignModel => KB.DesignModel == this;
        public Module RootModule => Module.GetRoot(this);

        /// <summary>A version's own model is a design model; an environment's model is a target model.</summary>
        public new Artech.Architecture.Common.Objects.ModelType Type => KB.Versions.Any(v => v.Model == this) ? Artech.Architecture.Common.Objects.ModelType.DesignModel : Artech.Architecture.Common.Objects.ModelType.TargetModel;

        /// <summary>The parts of a model (its data stores, generators …).</summary>
        public KBModelParts Parts { get; } = new KBModelParts();

        /// <summary>A typed view of this model (e.g. GxModel).</summary>
        public T GetAs<T>() where T : class => Activator.CreateInstance(typeof(T), this) as T;

        public KBModel GetDesignModel() => KB.DesignModel;

        public IList<EntityReference> References => m_references;

        /// <summary>The references to the entity: those recorded, and each table's to the attributes it stores.</summary>
        public IEnumerable<EntityReference> GetReferencesTo(EntityKey key) => m_references.Where(r => r.To == key)
            .Concat(Objects.Get(key) is Artech.Genexus.Common.Objects.Attribute attribute ? Artech.Genexus.Common.Objects.Table.GetAll(this).Where(t => t.GetAttributes().Contains(attribute)).Select(t => new EntityReference(this, t.Key, key, 0, ReferenceType.Hard)) : Enumerable.Empty<EntityReference>()).ToList();
        public IEnumerable<EntityReference> GetReferencesTo(EntityKey key, int linkType) => GetReferencesTo(key);
        public IEnumerable<EntityReference> GetReferencesFrom(EntityKey key) => m_references.Where(r => r.From == key).ToList();
        public IEnumerable<EntityReference> GetReferencesFrom(EntityKey key, int linkType) => GetReferencesFrom(key);

        /// <summary>The references from the entity (the stand-in holds only references to objects).</summary>
        public IEnumerable<EntityReference> GetReferencesFrom(EntityKey key, Artech.Udm.Framework.References.Enums.ReferenceFilterFlags filter) => GetReferencesFrom(key);
        public IEnumerable<EntityReference> GetReferencesFrom(EntityKey key, int linkType, Guid[] toTypes) => GetReferencesFrom(key).Where(r => toTypes.Contains(r.To.Type)).ToList();

        public IEnumerable<EntityReference> GetReferencesTo(KBObject obj) => GetReferencesTo(obj.Key);

        public override void Save() { }

        public KBObjectQuery<T> GetObjects<T>() where T : KBObject => new KBObjectQuery<T>(this);

        /// <summary>The objects having a part of the given type.</summary>
        public IEnumerable<Entity> GetEntitiesByType(Guid partType) => Objects.Where(o => o.Parts.Any(p => p.Type == partType)).ToList();

        /// <summary>The key of the object the entity of that key belongs to.</summary>
        public EntityKey GetCompoundKey(EntityKey key) => Objects.Get(key)?.Key;

        public KBObject GetKBObjectFromGUID(Guid objectGuid) => KBObject.Get(this, objectGuid);

        public IEnumerable<EntityReference> GetReferencesTo(EntityKey key, int linkType, Guid[] fromTypes) => GetReferencesTo(key).Where(r => fromTypes.Contains(r.From.Type)).ToList();

        public override PropertiesDefinition GetPropertiesDefinition() => PropertiesDefinition.GetRegistered(DefinitionsHelper.GetPropertiesDefinitionKey<KBModel>()) ?? base.GetPropertiesDefinition();
    }
}
