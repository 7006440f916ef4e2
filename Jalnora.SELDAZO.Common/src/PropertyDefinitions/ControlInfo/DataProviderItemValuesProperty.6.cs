/*
 * Abstract string property whose static PropertyName "DataProviderItemValues" hides the inherited
 * field through new.
 */
using LanviRa.Utils;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class DataProviderItemValuesProperty : Property<string>
    {
        #region Properties

            public new static readonly string PropertyName = "DataProviderItemValues";

        #endregion
    }
}
