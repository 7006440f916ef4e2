/*
 * Abstract string property whose visibility follows the host's IncludeItemTrailingTextProperty
 * flag.
 */
using Artech.Architecture.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class DataproviderItemTrailingTextProperty : Property<string>
    {
        #region Methods

            #region Protected
                protected override IPropertyVisible GetVisibleResolver()
                {
                    // This flag is also read by ItemTrailingTextProperty, so both properties are
                    // shown or hidden together.
                    return new DependantPropertyVisibleResolver()
                                               .DependsOn(Host, this, p => p.IncludeItemTrailingTextProperty);
                }
            #endregion

        #endregion
    }
}
