// Stand-in for the host IDE's own Work With pattern: an instance (its transaction element, whose levels hold a selection and a view).
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.WorkWith
{
    public class WorkWithInstance
    {
        public WorkWithInstance(PatternInstance instance)
        {
            PatternInstance = instance;
            PatternInstanceElement trn = instance.PatternPart.RootElement?.Children.FirstOrDefault(c => c.Name == "transaction");
            Transaction = trn == null ? null : new TransactionElement(trn, this);
        }

        public static WorkWithInstance Load(PatternInstance instance) => new WorkWithInstance(instance);

        public PatternInstance PatternInstance { get; }
        public KBModel Model => PatternInstance.Model;
        public TransactionElement Transaction { get; }
        public IList<LevelElement> Levels => Transaction == null ? new List<LevelElement>() : Transaction.Levels;
    }
}
