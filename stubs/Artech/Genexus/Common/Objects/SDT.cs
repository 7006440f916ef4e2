// Stand-in for the host IDE SDK: a structured data type object.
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
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-8000-000000000015")]
    public partial class SDT : KBObject
    {
        public SDT(KBModel model) : base(model) { }

        public static SDT Get(KBModel model, QualifiedName name) => model?.Objects.GetAll<SDT>().FirstOrDefault(o => o.QualifiedName.Equals(name));

        public static SDT Get(KBModel model, string name) => Get(model, new QualifiedName(name));

        public static SDT Get(KBModel model, EntityKey key) => model?.Objects.Get(key) as SDT;

        public static SDT Get(KBModel model, int id) => model?.Objects.GetAll<SDT>().FirstOrDefault(o => o.Id == id);

        public static SDT Get(KBModel model, Guid objectGuid) => model?.Objects.GetAll<SDT>().FirstOrDefault(o => o.Guid == objectGuid);

        public static IEnumerable<SDT> GetAll(KBModel model) => model.Objects.GetAll<SDT>();

        protected override void CreateParts() => new SDTStructurePart(this);

        public SDTStructurePart SDTStructure => Parts.Get<SDTStructurePart>();

        /// <summary>The item a field specifier names ("Level1.Item(0).Level2.Field": names of levels and the item, case ignored; parts that name nothing, such as "Item(0)", are passed over); null when it names a level or nothing.</summary>
        public SDTItem GetSDTItem(string fieldSpecifier)
        {
            if (fieldSpecifier == null || SDTStructure == null)
                return null;
            ISDTStructureItem current = SDTStructure.Root;
            foreach (string element in fieldSpecifier.Split('.'))
            {
                if (current is SDTLevel level && level.Items.OfType<ISDTStructureItem>().FirstOrDefault(i => string.Equals(i.Name, element, StringComparison.OrdinalIgnoreCase)) is ISDTStructureItem next)
                    current = next;
            }
            return current as SDTItem;
        }

        /// <summary>The level of that name (the root level when it is the structure's name); null when none.</summary>
        public SDTLevel GetLevel(string levelName) =>
            SDTStructure?.Root.GetAllItems<SDTLevel>().FirstOrDefault(l => string.Equals(l.Name, levelName, StringComparison.OrdinalIgnoreCase));
    }
}
