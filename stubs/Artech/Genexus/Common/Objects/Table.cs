// Stand-in for the host IDE SDK: a table object.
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
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-8000-00000000001c")]
    public partial class Table : KBObject
    {
        public Table(KBModel model) : base(model) { }

        public static Table Get(KBModel model, QualifiedName name) => model?.Objects.GetAll<Table>().FirstOrDefault(o => o.QualifiedName.Equals(name));

        public static Table Get(KBModel model, string name) => Get(model, new QualifiedName(name));

        public static Table Get(KBModel model, EntityKey key) => model?.Objects.Get(key) as Table;

        public static Table Get(KBModel model, int id) => model?.Objects.GetAll<Table>().FirstOrDefault(o => o.Id == id);

        public static Table Get(KBModel model, Guid objectGuid) => model?.Objects.GetAll<Table>().FirstOrDefault(o => o.Guid == objectGuid);

        public static IEnumerable<Table> GetAll(KBModel model) => model.Objects.GetAll<Table>();

        public Artech.Genexus.Common.Parts.TableIndexes TableIndexes { get; } = new Artech.Genexus.Common.Parts.TableIndexes();
    }
}
