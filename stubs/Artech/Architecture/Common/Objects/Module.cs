// Stand-in for the host IDE SDK: a module of a model: objects are grouped in modules.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Descriptors;
using Artech.Udm.Framework.References;

namespace Artech.Architecture.Common.Objects
{
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-8000-000000000001")]
    public class Module : KBObject
    {
        public Module(KBModel model) : base(model) { }

        public bool IsRoot => Parent == null && Name == RootName;

        public IEnumerable<Module> Submodules => Model.Objects.GetAll<Module>().Where(m => m.Parent == this).ToList();
        public const string RootName = "Root Module";

        public static Module Get(KBModel model, QualifiedName name) => model?.Objects.GetAll<Module>().FirstOrDefault(m => m.QualifiedName.Equals(name));

        public static Module GetRoot(KBModel model) => model?.Objects.GetAll<Module>().FirstOrDefault(m => m.IsRoot);
    }
}
