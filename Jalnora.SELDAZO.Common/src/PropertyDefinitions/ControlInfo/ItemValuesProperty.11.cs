/*
 * Abstract BasedOnReference property that names itself "ItemValues".
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Language.Services.BasedOn;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class ItemValuesProperty : Property<BasedOnReference>
    {
        #region Properties

            /// <summary>
            /// This static field with new hides the base PropertyName, so only reads through this
            /// type give "ItemValues".
            /// </summary>
            public new static readonly string PropertyName = "ItemValues";

        #endregion
    }
}
