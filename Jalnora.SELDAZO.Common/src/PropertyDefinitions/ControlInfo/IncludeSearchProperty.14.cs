/*
 * Abstract boolean property whose static name "IncludeSearch" hides the base PropertyName through
 * new.
 */
using LanviRa.Utils;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class IncludeSearchProperty : Property<bool>
    {
        #region Properties

            public new static readonly string PropertyName = "IncludeSearch";

        #endregion
    }
}
