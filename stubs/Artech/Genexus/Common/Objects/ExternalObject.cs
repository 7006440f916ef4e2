// Stand-in for the host IDE SDK: an external object.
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
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-8000-000000000023")]
    public partial class ExternalObject : KBObject
    {
        public ExternalObject(KBModel model) : base(model) { }

        public static ExternalObject Get(KBModel model, QualifiedName name) => model?.Objects.GetAll<ExternalObject>().FirstOrDefault(o => o.QualifiedName.Equals(name));

        public static ExternalObject Get(KBModel model, string name) => Get(model, new QualifiedName(name));

        public static ExternalObject Get(KBModel model, EntityKey key) => model?.Objects.Get(key) as ExternalObject;

        public static ExternalObject Get(KBModel model, int id) => model?.Objects.GetAll<ExternalObject>().FirstOrDefault(o => o.Id == id);

        public static ExternalObject Get(KBModel model, Guid objectGuid) => model?.Objects.GetAll<ExternalObject>().FirstOrDefault(o => o.Guid == objectGuid);

        public static IEnumerable<ExternalObject> GetAll(KBModel model) => model.Objects.GetAll<ExternalObject>();

        /// <summary>The events the object declares.</summary>
        public List<ExternalObjectEvent> Events { get; } = new List<ExternalObjectEvent>();
    }
}
