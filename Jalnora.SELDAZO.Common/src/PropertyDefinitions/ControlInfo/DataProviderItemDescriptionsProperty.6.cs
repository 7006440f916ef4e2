/*
 * Abstract string property whose static name "DataProviderItemDescriptions" hides the inherited
 * PropertyName through the new modifier.
 */
using LanviRa.Utils;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class DataProviderItemDescriptionsProperty : Property<string>
    {
        #region Properties

            public new static readonly string PropertyName = "DataProviderItemDescriptions";

        #endregion
    }
}
