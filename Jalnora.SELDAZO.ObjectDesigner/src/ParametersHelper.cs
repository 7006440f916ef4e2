/*
 * Static checks over GeneXus objects: a candidate filter name built from a parameter's object
 * name, whether a data provider's first signature carries paging or ordering parameters, and
 * whether a rules source holds a parm rule.
 */
using System.Linq;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils.Helpers;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    public static class ParametersHelper
    {
        public static string CandidateParameterName(Parameter parameter)
            => parameter.Object.Name + "_Filter";

        public static bool ContainsPagingParameters(Artech.Genexus.Common.Objects.DataProvider dataprovider)
        {
            // Only the first signature is examined, and First throws when the data provider has
            // none.
            Signature dpSignature = dataprovider.GetSignatures().First();

            // && binds tighter than ||, so this is true when both Count and Skip are present, or
            // both PageNumber and PageSize are present, with names compared ignoring case.
            return dpSignature.Parameters.Any(p => Strings.EqualsIgnoreCase(p.Name, "Count"))
                   && dpSignature.Parameters.Any(p => Strings.EqualsIgnoreCase(p.Name, "Skip"))
                   || dpSignature.Parameters.Any(p => Strings.EqualsIgnoreCase(p.Name, "PageNumber"))
                   && dpSignature.Parameters.Any(p => Strings.EqualsIgnoreCase(p.Name, "PageSize"));
        }

        public static bool ContainsOrderByParameters(Artech.Genexus.Common.Objects.DataProvider dataprovider)
        {
            Signature dpSignature = dataprovider.GetSignatures().First();
            return dpSignature.Parameters.Any(p => p.Name.ToLowerInvariant() == "orderby" ||
                                                   p.Name.ToLowerInvariant() == "orderedby");
        }

        public static bool HasParmRule(string rulesSource)
        {
            BasicParser parser = new BasicParser(rulesSource);
            // A parm rule counts as present when the parser finds a block that opens with "parm("
            // and closes at ";".
            return parser.GetBlock(new[] { "parm(" }, new[] { ";" }) != null;
        }
    }
}
