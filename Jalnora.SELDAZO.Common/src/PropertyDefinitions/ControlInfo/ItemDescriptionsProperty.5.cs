/*
 * Abstract BasedOnReference property that names itself "ItemDescriptions".
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class ItemDescriptionsProperty : Property<BasedOnReference>
    {
        #region Properties

            /// <summary>
            /// Because this is static and uses new, the name is found only through this type, not
            /// through the base type.
            /// </summary>
            public new static readonly string PropertyName = "ItemDescriptions";

        #endregion
    }
}
