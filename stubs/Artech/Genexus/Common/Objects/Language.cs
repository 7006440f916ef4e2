// Stand-in for the host IDE SDK: a language object.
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
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-8000-00000000001a")]
    public partial class Language : KBObject
    {
        public Language(KBModel model) : base(model) { }

        public static Language Get(KBModel model, QualifiedName name) => model?.Objects.GetAll<Language>().FirstOrDefault(o => o.QualifiedName.Equals(name));

        public static Language Get(KBModel model, string name) => Get(model, new QualifiedName(name));

        public static Language Get(KBModel model, EntityKey key) => model?.Objects.Get(key) as Language;

        public static Language Get(KBModel model, int id) => model?.Objects.GetAll<Language>().FirstOrDefault(o => o.Id == id);

        public static Language Get(KBModel model, Guid objectGuid) => model?.Objects.GetAll<Language>().FirstOrDefault(o => o.Guid == objectGuid);

        public static IEnumerable<Language> GetAll(KBModel model) => model.Objects.GetAll<Language>();

        protected override void CreateParts() => new LanguageStructurePart(this);

        public LanguageStructurePart LNGStructure => Parts.Get<LanguageStructurePart>();
    }
}
