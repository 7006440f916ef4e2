// Stand-in for the host IDE SDK: the rules part of an object.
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
using Artech.Common.Collections;

namespace Artech.Genexus.Common.Parts
{
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-9000-000000000002")]
    public class RulesPart : SourcePart
    {
        public RulesPart(KBObject obj) : base(obj) { }

        /// <summary>
        /// The signatures written in parm rules: parm(in:&amp;a, out:B, &amp;c); each parameter is
        /// the object's variable (&amp;name) or an attribute, with its access (in, out, inout).
        /// </summary>
        public IBaseCollection<Signature> Signatures
        {
            get
            {
                var result = new BaseCollection<Signature>();
                foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(Source ?? string.Empty, @"\bparm\s*\((.*?)\)\s*;", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline))
                {
                    var signature = new Signature();
                    foreach (string raw in m.Groups[1].Value.Split(','))
                    {
                        string text = raw.Trim();
                        if (text.Length == 0)
                            continue;
                        var p = new Parameter();
                        int colon = text.IndexOf(':');
                        if (colon > 0)
                        {
                            string access = text.Substring(0, colon).Trim().ToLowerInvariant();
                            p.Accessor = access == "in" ? RuleDefinition.ParameterAccess.In : access == "out" ? RuleDefinition.ParameterAccess.Out : RuleDefinition.ParameterAccess.InOut;
                            text = text.Substring(colon + 1).Trim();
                        }
                        p.IsAttribute = !text.StartsWith("&");
                        p.Name = text.TrimStart('&');
                        if (p.IsAttribute)
                            p.Object = Artech.Genexus.Common.Objects.Attribute.Get(Model, p.Name);
                        else
                            p.Object = KBObject.Parts.Get<VariablesPart>()?.GetVariable(p.Name);
                        signature.Parameters.Add(p);
                    }
                    result.Add(signature);
                }
                return result;
            }
        }
    }
}
