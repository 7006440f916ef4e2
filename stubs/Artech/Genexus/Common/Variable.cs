// Stand-in for the host IDE SDK: a variable of an object.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;

namespace Artech.Genexus.Common
{
    public class Variable : PropertiesObject, ITypedObject, IAttributeTypedObject
    {
        private static int s_lastId;

        public Variable(VariablesPart part)
        {
            Part = part;
            Id = ++s_lastId;
        }

        public int Id { get; set; }

        public Variable(string name, VariablesPart part) : this(part)
        {
            Name = name;
        }

        public VariablesPart Part { get; }
        public KBModel Model => Part?.Model;
        public string Name { get; set; }
        private string m_description;
        private bool m_defaultDescription;

        /// <summary>The description given; after SetDefaultDescription, while none is given, the variable's name.</summary>
        public string Description { get => m_description ?? (m_defaultDescription ? Name : null); set => m_description = value; }

        /// <summary>Makes the variable's description its default one (its name, whatever name it is given); returns the variable.</summary>
        public Variable SetDefaultDescription()
        {
            m_description = null;
            m_defaultDescription = true;
            return this;
        }
        public bool IsStandard { get; set; }
        /// <summary>Whether the IDE defined the variable by itself (from its use in the form or code).</summary>
        public bool IsAutoDefined { get; set; }
        public bool IsCollection { get; set; }
        public eDBType Type { get; set; } = eDBType.NUMERIC;
        public int Length { get; set; } = 4;
        public int Decimals { get; set; }
        public bool Signed { get; set; }
        public Artech.Genexus.Common.Objects.Attribute AttributeBasedOn { get; set; }
        public Domain DomainBasedOn { get; set; }

        /// <summary>A new variable of the part given, with this one's name and definition.</summary>
        public Variable Clone(VariablesPart part)
        {
            var clone = new Variable(Name, part) { IsStandard = IsStandard };
            clone.CopyPropertiesFrom(this);
            return clone;
        }

        /// <summary>Takes the definition (all but the name) of another variable.</summary>
        public void CopyPropertiesFrom(Variable source)
        {
            Description = source.Description;
            IsCollection = source.IsCollection;
            Type = source.Type;
            Length = source.Length;
            Decimals = source.Decimals;
            Signed = source.Signed;
            AttributeBasedOn = source.AttributeBasedOn;
            DomainBasedOn = source.DomainBasedOn;
            foreach (string name in source.SetPropertyNames.ToList())
                SetPropertyValue(name, source.GetPropertyValue(name));
        }
    }
}
