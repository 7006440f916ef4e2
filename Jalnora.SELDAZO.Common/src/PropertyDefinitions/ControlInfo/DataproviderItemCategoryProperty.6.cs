/*
 * Abstract string property whose visibility in the property grid follows the host's
 * IncludeDataProviderItemCategoryProperty flag.
 */
using Artech.Architecture.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    /// <summary>
    /// Represents the DataSource category variable name
    /// </summary>
    public abstract class DataproviderItemCategoryProperty : Property<string>
    {
        #region Methods

            protected override IPropertyVisible GetVisibleResolver()
            {
                // Each call builds a new resolver and ties it through DependsOn to that host flag,
                // so the flag alone decides visibility.
                return new DependantPropertyVisibleResolver()
                                           .DependsOn(Host, this, p => p.IncludeDataProviderItemCategoryProperty);
            }

        #endregion
    }
}
