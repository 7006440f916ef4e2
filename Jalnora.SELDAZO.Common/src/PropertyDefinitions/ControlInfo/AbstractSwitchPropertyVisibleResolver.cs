/*
 * Base class for visibility resolvers that show a property only when the control type, which each
 * subclass reads from the bag, equals Switch. The control-type property named by the subclass is
 * the only declared dependency.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class AbstractSwitchPropertyVisibleResolver : IVisibleResolver
    {
        protected abstract string GetControlTypePropertyName();
        protected abstract LanviRaControlType_Enum GetControlType(IPropertyBag properties);

        public virtual string[] GetDependencies()
        {
            return new[] { GetControlTypePropertyName() };
        }

        public virtual bool IsVisible(IPropertyBag properties)
        {
            // Any other control type, including the add-on's own 400+ controls, hides the
            // property.
            return GetControlType(properties) == LanviRaControlType_Enum.Switch;
        }
    }
}
