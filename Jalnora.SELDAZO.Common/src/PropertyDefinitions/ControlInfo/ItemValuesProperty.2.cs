/*
 * Declares an abstract property type whose value is a BasedOnReference. Its static constructor
 * sets PropertyName to "ItemValues", and everything else comes from the LanviRa.Utils.Property
 * base.
 */
using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Resources;
using Artech.Genexus.Common.Objects;
using Artech.Common;
using Artech.Architecture.Common.Events;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Collections;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class ItemValuesProperty : LanviRa.Utils.Property<BasedOnReference>
    {
        /// <summary>
        /// A static constructor runs at most once per application domain, before the first instance
        /// or before a static member declared on this class is used.
        /// </summary>
        static ItemValuesProperty()
        {
            ItemValuesProperty.PropertyName = "ItemValues";
        }
    }
}
