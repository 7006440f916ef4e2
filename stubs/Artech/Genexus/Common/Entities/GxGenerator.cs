// Stand-in for the host IDE SDK: a generator of an environment.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;

namespace Artech.Genexus.Common.Entities
{
    public class GxGenerator : PropertiesObject
    {
        public GxGenerator(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
        public PropertiesObject Properties => this;
        public override string ToString() => Name;

        /// <summary>The generator's kind, by number.</summary>
        public int Generator { get; set; }
        /// <summary>The model of the environment the generator belongs to.</summary>
        public KBModel Model { get; set; }
    }
}
