// Stand-in for the host IDE SDK: a user control object.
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
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-8000-000000000019")]
    public partial class UserControl : KBObject
    {
        public UserControl(KBModel model) : base(model) { }

        public static UserControl Get(KBModel model, QualifiedName name) => model?.Objects.GetAll<UserControl>().FirstOrDefault(o => o.QualifiedName.Equals(name));

        public static UserControl Get(KBModel model, string name) => Get(model, new QualifiedName(name));

        public static UserControl Get(KBModel model, EntityKey key) => model?.Objects.Get(key) as UserControl;

        public static UserControl Get(KBModel model, int id) => model?.Objects.GetAll<UserControl>().FirstOrDefault(o => o.Id == id);

        public static UserControl Get(KBModel model, Guid objectGuid) => model?.Objects.GetAll<UserControl>().FirstOrDefault(o => o.Guid == objectGuid);

        public static IEnumerable<UserControl> GetAll(KBModel model) => model.Objects.GetAll<UserControl>();

        protected override void CreateParts() => new UserControlScreenTemplatePart(this);

        public UserControlScreenTemplatePart UserControlScreenTemplatePart => Parts.Get<UserControlScreenTemplatePart>();

        private readonly UserControlDefinition m_definition = new UserControlDefinition();

        public UserControlDefinition GetDefinition() => m_definition;
    }
}
