// Stand-in for the host IDE SDK: a folder of a model.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Descriptors;
using Artech.Udm.Framework.References;

namespace Artech.Architecture.Common.Objects
{
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-8000-000000000002")]
    public class Folder : KBObject
    {
        public Folder(KBModel model) : base(model) { }

        public static Folder Get(KBModel model, QualifiedName name) => model?.Objects.GetAll<Folder>().FirstOrDefault(f => f.QualifiedName.Equals(name));
    }
}
