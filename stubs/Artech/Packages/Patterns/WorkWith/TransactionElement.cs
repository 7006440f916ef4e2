// Stand-in for the host IDE's own Work With pattern: a transaction element (the transaction, and the instance's levels).
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.WorkWith
{
    public class TransactionElement : WorkWithInstanceElement
    {
        public TransactionElement(PatternInstanceElement element, WorkWithInstance instance) : base(element, instance) { }

        public Transaction Transaction => Ref<Transaction>("Transaction");
        public IList<LevelElement> Levels => All("level", (e, i) => new LevelElement(e, i)).ToList();
    }
}
