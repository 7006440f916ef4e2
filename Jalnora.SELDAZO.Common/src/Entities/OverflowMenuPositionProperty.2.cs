/*
 * Defines the property descriptor for OverflowMenuPositionEnum values and sets up its name and
 * shared instance.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Entities;

namespace Jalnora.SELDAZO.Common.Entities
{
    public class OverflowMenuPositionProperty : LanviRa.Utils.Property<OverflowMenuPositionEnum>
    {
        /// <summary>
        /// The name is assigned before Instance is built, and both run only once, on first use of
        /// this derived type.
        /// </summary>
        static OverflowMenuPositionProperty()
        {
            PropertyName = "OverflowMenuPosition";
            Instance = new OverflowMenuPositionProperty();
        }
    }
}
