// Stand-in for the host IDE SDK: a web panel object.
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
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-8000-000000000011")]
    public partial class WebPanel : KBObject
    {
        public WebPanel(KBModel model) : base(model) { }

        /// <summary>The panel as the IDE loads it by name: an instance of its own, read from the stored one (its changes reach
        /// the model when it is saved). An object of a kind declared by a package is the stored one.</summary>
        public static WebPanel Get(KBModel model, QualifiedName name)
        {
            WebPanel stored = model?.Objects.GetAll<WebPanel>().FirstOrDefault(o => o.QualifiedName.Equals(name));
            if (stored == null || stored.TypeGuid != stored.GetType().GUID)
                return stored;
            var loaded = (WebPanel)Activator.CreateInstance(stored.GetType(), model);
            KBObjectXml.ReadInto(KBObjectXml.Write(new System.Xml.XmlDocument(), stored), loaded);
            loaded.Key = stored.Key;
            loaded.Guid = stored.Guid;
            loaded.Parent = stored.Parent;
            // Each part is its default, or not, as the stored one is (its content as read), with the same generated content.
            foreach (KBObjectPart part in loaded.Parts)
                if (stored.Parts.Get(part.Type) is KBObjectPart from)
                    (part.Default.CanCalculate, part.IsDefault, part.Default.Content) = (from.Default.CanCalculate, from.IsDefault, from.Default.Content);
            return loaded;
        }

        public static WebPanel Get(KBModel model, string name) => Get(model, new QualifiedName(name));

        public static WebPanel Get(KBModel model, EntityKey key) => model?.Objects.Get(key) as WebPanel;

        public static WebPanel Get(KBModel model, int id) => model?.Objects.GetAll<WebPanel>().FirstOrDefault(o => o.Id == id);

        public static WebPanel Get(KBModel model, Guid objectGuid) => model?.Objects.GetAll<WebPanel>().FirstOrDefault(o => o.Guid == objectGuid);

        public static IEnumerable<WebPanel> GetAll(KBModel model) => model.Objects.GetAll<WebPanel>();

        protected override void CreateParts()
        {
            new WebFormPart(this);
            new RulesPart(this);
            new EventsPart(this);
            new VariablesPart(this);
            new ConditionsPart(this);
        }

        public WebFormPart WebForm => Parts.Get<WebFormPart>();
        public VariablesPart Variables => Parts.Get<VariablesPart>();
        public RulesPart Rules => Parts.Get<RulesPart>();
        public EventsPart Events => Parts.Get<EventsPart>();
        public ConditionsPart Conditions => Parts.Get<ConditionsPart>();

        /// <summary>Properties every web panel has: whether it is generated (by default it is) and its integrated security level.</summary>
        protected override void ExtendObjectPropertyDefinition(PropertiesDefinition props)
        {
            if (props.Get("GenerateObject") == null)
                props.Add(new PropDefinition("GenerateObject", typeof(bool), "General", "Generate object", true));
            if (props.Get("IntegratedSecurityLevel") == null)
                props.Add(new PropDefinition("IntegratedSecurityLevel", typeof(string), "Security", "Integrated security level"));
            // Its theme, too (a pattern's build resets it when no theme is given).
            if (props.Get("Theme") == null)
                props.Add(new PropDefinition("Theme", typeof(KBObjectReference), "Appearance", "Theme"));
        }

        public IEnumerable<Signature> GetSignatures() => Rules.Signatures;
    }
}
