/*
 * Abstract property of ToggleStyle type whose static name "ToggleStyle" hides the inherited
 * PropertyName.
 */
using LanviRa.Utils;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class ToggleStyleProperty : Property<ToggleStyle>
    {
        #region Properties

            public new static readonly string PropertyName = "ToggleStyle";

        #endregion
    }
}
