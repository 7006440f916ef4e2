/*
 * Abstract string property whose visibility follows the host's IncludeItemDetailsProperty flag.
 */
using Artech.Architecture.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class DataproviderItemDetailsProperty : Property<string>
    {
        #region Methods

            #region Protected

               protected override IPropertyVisible GetVisibleResolver()
               {
                   // This uses the same host flag as ItemDetailsProperty, so changing that flag
                   // affects both properties together.
                   return new DependantPropertyVisibleResolver()
                                              .DependsOn(Host, this, p => p.IncludeItemDetailsProperty);
               }
            #endregion

        #endregion
    }
}
