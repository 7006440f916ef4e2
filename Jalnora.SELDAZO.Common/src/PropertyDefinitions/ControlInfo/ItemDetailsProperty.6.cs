/*
 * Abstract BasedOnReference property whose visibility follows the host's
 * IncludeItemDetailsProperty flag.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class ItemDetailsProperty : Property<BasedOnReference>
    {
        #region Methods

        #region Protected

        protected override IPropertyVisible GetVisibleResolver()
        {
            // This uses the same flag as DataproviderItemDetailsProperty, so changing that flag
            // shows or hides both properties at once.
            return new DependantPropertyVisibleResolver()
                                       .DependsOn(Host, this, p => p.IncludeItemDetailsProperty);
        }

        #endregion
        #endregion
    }
}
