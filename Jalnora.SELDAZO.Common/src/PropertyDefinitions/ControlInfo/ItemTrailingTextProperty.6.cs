/*
 * Abstract BasedOnReference property whose visibility depends on the host's
 * IncludeItemTrailingTextProperty flag.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class ItemTrailingTextProperty : Property<BasedOnReference>
    {
        #region Methods

            #region Protected
               protected override IPropertyVisible GetVisibleResolver()
               {
                    // DataproviderItemTrailingTextProperty reads this same flag, so changing it
                    // shows or hides both properties together.
                    return new DependantPropertyVisibleResolver()
                                               .DependsOn(Host, this, p => p.IncludeItemTrailingTextProperty);
               }
            #endregion

        #endregion

    }
}
