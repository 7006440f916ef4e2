// Stand-in for the host IDE SDK: a translation message object.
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
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-8000-000000000024")]
    public partial class TranslationMessage : KBObject
    {
        public TranslationMessage(KBModel model) : base(model) { }

        public static TranslationMessage Get(KBModel model, QualifiedName name) => model?.Objects.GetAll<TranslationMessage>().FirstOrDefault(o => o.QualifiedName.Equals(name));

        public static TranslationMessage Get(KBModel model, string name) => Get(model, new QualifiedName(name));

        public static TranslationMessage Get(KBModel model, EntityKey key) => model?.Objects.Get(key) as TranslationMessage;

        public static TranslationMessage Get(KBModel model, int id) => model?.Objects.GetAll<TranslationMessage>().FirstOrDefault(o => o.Id == id);

        public static TranslationMessage Get(KBModel model, Guid objectGuid) => model?.Objects.GetAll<TranslationMessage>().FirstOrDefault(o => o.Guid == objectGuid);

        public static IEnumerable<TranslationMessage> GetAll(KBModel model) => model.Objects.GetAll<TranslationMessage>();

        public static IEnumerable<TranslationMessage> GetAll(KnowledgeBase kb) => GetAll(kb.DesignModel);
    }
}
