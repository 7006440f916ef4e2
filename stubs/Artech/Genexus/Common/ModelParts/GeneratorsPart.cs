// Stand-in for the host IDE SDK: the generators of a model.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Genexus.Common.Entities;

namespace Artech.Genexus.Common.ModelParts
{
    public class GeneratorsPart : KBModelPart
    {
        public GeneratorsPart(KBModel model) : base(model) { }

        public List<GxGenerator> Generators { get; } = new List<GxGenerator>();
    }
}
