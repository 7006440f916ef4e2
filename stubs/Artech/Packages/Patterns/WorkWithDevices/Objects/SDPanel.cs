// Stand-in for the host IDE SDK: a panel for smart devices (Work With Devices), with its layout, rules, events and variables.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.WorkWithDevices.Parts;

namespace Artech.Packages.Patterns.WorkWithDevices.Objects
{
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-8000-000000000028")]
    public class SDPanel : KBObject
    {
        public SDPanel(KBModel model) : base(model) { }

        public static SDPanel Get(KBModel model, int id) => model?.Objects.GetAll<SDPanel>().FirstOrDefault(o => o.Id == id);

        public static SDPanel Get(KBModel model, QualifiedName name) => KBObject.Get(model, typeof(SDPanel).GUID, name) as SDPanel;

        public static IEnumerable<SDPanel> GetAll(KBModel model) => model.Objects.GetAll<SDPanel>();

        protected override void CreateParts()
        {
            new VirtualLayoutPart(this);
            new VirtualRulesPart(this);
            new VirtualEventsPart(this);
            new VariablesPart(this);
            PatternPart = new Artech.Packages.Patterns.Objects.PatternInstancePart(this);
        }

        public T GetPart<T>() where T : KBObjectPart => Parts.Get<T>();

        /// <summary>The pattern part of the panel, holding its element tree.</summary>
        public Artech.Packages.Patterns.Objects.PatternInstancePart PatternPart { get; private set; }

        /// <summary>A part got and changed by the caller is marked changed, to be saved with the panel.</summary>
        public void AfterPartUsed(KBObjectPart part)
        {
            if (part != null)
                part.Dirty = true;
        }
    }
}
