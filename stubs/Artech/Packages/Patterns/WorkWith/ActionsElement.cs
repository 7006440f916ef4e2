// Stand-in for the host IDE's own Work With pattern: the actions of a grid or tab.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.WorkWith
{
    public class ActionsElement : WorkWithElements<ActionElement>
    {
        public ActionsElement(PatternInstanceElement element, WorkWithInstance instance)
            : base(element, instance, "action", (e, i) => new ActionElement(e, i)) { }
    }
}
