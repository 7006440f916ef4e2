/*
 * Visibility resolver that hides whatever property it is attached to, reporting no dependencies
 * and always answering false.
 */
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    public class PropertyInvisibleResolver : IVisibleResolver
    {
        public PropertyInvisibleResolver()
        {
        }

        public string[] GetDependencies() => null;

        public bool IsVisible(IPropertyBag properties) => false;

    }
}
