// Stand-in for the host IDE SDK: a transaction object.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Objects.Themes;

namespace Artech.Genexus.Common.Objects
{
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-8000-000000000010")]
    public partial class Transaction : KBObject
    {
        public Transaction(KBModel model) : base(model) { }

        public static Transaction Get(KBModel model, QualifiedName name) => model?.Objects.GetAll<Transaction>().FirstOrDefault(o => o.QualifiedName.Equals(name));

        public static Transaction Get(KBModel model, string name) => Get(model, new QualifiedName(name));

        public static Transaction Get(KBModel model, EntityKey key) => model?.Objects.Get(key) as Transaction;

        public static Transaction Get(KBModel model, int id) => model?.Objects.GetAll<Transaction>().FirstOrDefault(o => o.Id == id);

        public static Transaction Get(KBModel model, Guid objectGuid) => model?.Objects.GetAll<Transaction>().FirstOrDefault(o => o.Guid == objectGuid);

        public static IEnumerable<Transaction> GetAll(KBModel model) => model.Objects.GetAll<Transaction>();

        protected override void CreateParts()
        {
            new StructurePart(this);
            new RulesPart(this);
            new EventsPart(this);
            new VariablesPart(this);
            new WebFormPart(this);
            new Artech.Packages.Patterns.Objects.PatternVirtualPart(this);
        }

        public StructurePart Structure => Parts.Get<StructurePart>();

        /// <summary>The level of that name in the structure; null when none.</summary>
        public TransactionLevel GetLevel(string levelName) =>
            Structure?.Root.GetAllItems<TransactionLevel>().FirstOrDefault(l => string.Equals(l.Name, levelName, StringComparison.OrdinalIgnoreCase));

        /// <summary>The attribute of that name in the structure; null when none.</summary>
        public TransactionAttribute GetAttribute(string name) => Structure?.GetAttribute(name);
        public RulesPart Rules => Parts.Get<RulesPart>();
        public EventsPart Events => Parts.Get<EventsPart>();
        public VariablesPart Variables => Parts.Get<VariablesPart>();
        public WebFormPart WebForm => Parts.Get<WebFormPart>();

        public IEnumerable<Signature> GetSignatures() => Rules.Signatures;
        public bool IsBusinessComponent { get => GetPropertyValue<bool>("IsBusinessComponent"); set => SetPropertyValue("IsBusinessComponent", value); }

        /// <summary>The attributes of every level of the structure.</summary>
        public IEnumerable<Attribute> GetAttributes() => Structure.GetAttributes().Select(a => a.Attribute).ToList();
    }
}
