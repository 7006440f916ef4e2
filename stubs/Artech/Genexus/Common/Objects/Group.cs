// Stand-in for the host IDE SDK: a subtype group object.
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
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-8000-00000000001f")]
    public partial class Group : KBObject
    {
        public Group(KBModel model) : base(model) { }

        public static Group Get(KBModel model, QualifiedName name) => model?.Objects.GetAll<Group>().FirstOrDefault(o => o.QualifiedName.Equals(name));

        public static Group Get(KBModel model, string name) => Get(model, new QualifiedName(name));

        public static Group Get(KBModel model, EntityKey key) => model?.Objects.Get(key) as Group;

        public static Group Get(KBModel model, int id) => model?.Objects.GetAll<Group>().FirstOrDefault(o => o.Id == id);

        public static Group Get(KBModel model, Guid objectGuid) => model?.Objects.GetAll<Group>().FirstOrDefault(o => o.Guid == objectGuid);

        public static IEnumerable<Group> GetAll(KBModel model) => model.Objects.GetAll<Group>();

        /// <summary>The attributes of the group, named (comma separated) in its "Attributes" property.</summary>
        public IList<Attribute> GetAttributes() => (GetPropertyValue<string>("Attributes") ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(n => Attribute.Get(Model, n.Trim())).Where(a => a != null).ToList();

        /// <summary>The group's members: each attribute of the group with the attribute it is a subtype of.</summary>
        public GroupStructurePart GroupStructure
        {
            get
            {
                var structure = new GroupStructurePart();
                structure.Members.AddRange(GetAttributes().Select(a => new GroupMember { Subtype = a, Supertype = a.SuperType }));
                return structure;
            }
        }

        /// <summary>The groups holding the attribute.</summary>
        public static IEnumerable<Group> GetWithAttribute(Attribute attribute) => GetAll(attribute.Model).Where(g => g.GetAttributes().Contains(attribute)).ToList();
    }
}
