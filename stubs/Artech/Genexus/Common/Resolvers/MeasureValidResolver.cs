// Stand-in for the host IDE SDK: accepts a measure (width, height, size) property value: empty, or a number with an optional unit ("100", "100%", "250px", "1.5em").
using System.Text.RegularExpressions;
using Artech.Common.Properties;

namespace Artech.Genexus.Common.Resolvers
{
    public class MeasureValidResolver : IValidResolver
    {
        private static readonly Regex s_measure = new Regex(@"^\s*\d+(\.\d+)?\s*(px|%|em|rem|pt|dip)?\s*$", RegexOptions.IgnoreCase);

        public bool IsValid(IPropertyBag propertyBag, object value)
        {
            string measure = value as string;
            return string.IsNullOrEmpty(measure) || s_measure.IsMatch(measure);
        }

        public string[] GetDependencies() => ResolverHelper.NoDependencies;
    }
}
