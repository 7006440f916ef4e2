// Stand-in for the host IDE's own Work With pattern: an action.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.WorkWith
{
    public class ActionElement : WorkWithInstanceElement
    {
        public ActionElement(PatternInstanceElement element, WorkWithInstance instance) : base(element, instance) { }

        public string Name => Str("Name");
        public string Caption => Str("Caption");
        public string Condition => Str("Condition");
        public string CustomCode => Str("CustomCode");
        public KBObject Gxobject => Ref<KBObject>("Gxobject");
        public ParametersElement Parameters => Child("parameters", (e, i) => new ParametersElement(e, i));
        public bool InGrid => Bool("InGrid");
        public bool MultiRowSelection => Bool("MultiRowSelection");
        public Image Image => Ref<Image>("Image");
        public Image DisabledImage => Ref<Image>("DisabledImage");
        public string Tooltip => Str("Tooltip");
        public string ButtonClass => Str("ButtonClass");
    }
}
