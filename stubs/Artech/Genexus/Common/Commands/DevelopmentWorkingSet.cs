// Stand-in for the host IDE SDK: the model a build works on.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;

namespace Artech.Genexus.Common.Commands
{
    public class DevelopmentWorkingSet
    {
        public DevelopmentWorkingSet(KBModel targetModel)
        {
            TargetModel = targetModel;
        }

        public KBModel TargetModel { get; }
    }
}
