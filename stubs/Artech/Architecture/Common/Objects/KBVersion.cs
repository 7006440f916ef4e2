// Stand-in for the host IDE SDK: a version of a knowledge base.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Descriptors;

namespace Artech.Architecture.Common.Objects
{
    public class KBVersion
    {
        public KBVersion(KnowledgeBase kb, int id, string name, KBModel model)
        {
            KB = kb;
            Id = id;
            Name = name;
            Model = model;
            Init();
        }

        public KnowledgeBase KB { get; }
        public int Id { get; }
        public string Name { get; set; }
        public KBModel Model { get; }
        public KBEnvironment Environment { get; private set; }
        public bool IsFrozen { get; set; }
        public string Description { get; set; }
        public KBVersion Parent { get; set; }

        private void Init()
        {
            Environment = new KBEnvironment(this, Model, KB.NewModel(Name + " target"));
            Model.Environment = Environment;
            Environment.TargetModel.Environment = Environment;
            // The environment's generator, as the IDE creates a knowledge base with its default environment.
            var generators = new Artech.Genexus.Common.ModelParts.GeneratorsPart(Environment.TargetModel);
            generators.Generators.Add(new Artech.Genexus.Common.Entities.GxGenerator("Default") { Model = Environment.TargetModel });
            Environment.TargetModel.Parts.Add(generators);
        }

        public void Delete()
        {
            if (Active == this)
                Active = null;
            KB.RemoveVersion(this);
        }

        public static KBVersion Get(KnowledgeBase kb, string name) => kb.Versions.FirstOrDefault(v => string.Equals(v.Name, name, StringComparison.OrdinalIgnoreCase));

        public static KBVersion Get(KnowledgeBase kb, int id) => kb.Versions.FirstOrDefault(v => v.Id == id);

        /// <summary>The version the host has made active; the design version until another is chosen.</summary>
        public static KBVersion GetActive(KnowledgeBase kb) => Active != null && Active.KB == kb ? Active : kb.DesignVersion;

        public static KBVersion Active { get; set; }
    }
}
