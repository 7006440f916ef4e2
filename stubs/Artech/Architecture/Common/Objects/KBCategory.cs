// Stand-in for the host IDE SDK: a category object, found by name in a model.
using System.Linq;

namespace Artech.Architecture.Common.Objects
{
    [System.Runtime.InteropServices.Guid("c804fdbe-7c4d-4d4b-a7fb-1d1d2c9b0a11")]
    public class KBCategory : KBObject
    {
        public KBCategory(KBModel model) : base(model) { }

        public static KBCategory Get(KBModel model, string name) => model?.Objects.OfType<KBCategory>().FirstOrDefault(c => string.Equals(c.Name, name, System.StringComparison.OrdinalIgnoreCase));
    }
}
