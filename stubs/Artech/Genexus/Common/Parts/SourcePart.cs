// Stand-in for the host IDE SDK: a part holding source code (rules, events, procedure source).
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

namespace Artech.Genexus.Common.Parts
{
    public abstract class SourcePart : KBObjectPart, IHasVariableReferences
    {
        protected SourcePart(KBObject obj) : base(obj) { }

        private string m_source = string.Empty;

        /// <summary>The source; once set (by hand: the pattern's generation marks its own content default again), the part is no longer its default.</summary>
        public string Source { get => m_source; set { m_source = value; IsDefault = false; } }

        public override string SerializedContent { get => Source; set => Source = value ?? string.Empty; }

        /// <summary>Each distinct &amp;name written in the source.</summary>
        public IEnumerable<VariableReference> GetReferencedVariables() =>
            System.Text.RegularExpressions.Regex.Matches(Source ?? string.Empty, @"&(\w+)")
                .Cast<System.Text.RegularExpressions.Match>()
                .Select(m => m.Groups[1].Value)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .Select(n => new VariableReference(n))
                .ToList();
    }
}
