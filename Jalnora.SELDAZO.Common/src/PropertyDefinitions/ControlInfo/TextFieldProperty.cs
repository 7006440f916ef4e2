/*
 * Declares five abstract property types for a text field: a mask string, a Boolean numeric-mask
 * flag, an OutputValue, a CasingValue and a DecimalSeparatorInput. Each differs from the others
 * only in its value type and in the PropertyName its static constructor assigns. That name is the
 * class name without the trailing "Property", for example "Mask" for MaskProperty. No type here
 * adds validation or other members.
 */
using System;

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
    public abstract class MaskProperty : LanviRa.Utils.Property<String>
    {
        /// <summary>
        /// Each static constructor in this file runs at most once per application domain, before
        /// the first instance or before a static member declared on its class is used.
        /// </summary>
        static MaskProperty()
        {
            MaskProperty.PropertyName = "Mask";
        }
    }

    public abstract class IsNumericMaskProperty : LanviRa.Utils.Property<Boolean>
    {
        static IsNumericMaskProperty()
        {
            IsNumericMaskProperty.PropertyName = "IsNumericMask";
        }
    }

    public abstract class OutputValueProperty : LanviRa.Utils.Property<OutputValue>
    {
        static OutputValueProperty()
        {
            OutputValueProperty.PropertyName = "OutputValue";
        }
    }

    public abstract class CasingProperty : LanviRa.Utils.Property<CasingValue>
    {
        static CasingProperty()
        {
            CasingProperty.PropertyName = "Casing";
        }
    }

    public abstract class DecimalSeparatorInputProperty : LanviRa.Utils.Property<DecimalSeparatorInput>
    {
        static DecimalSeparatorInputProperty()
        {
            DecimalSeparatorInputProperty.PropertyName = "DecimalSeparatorInput";
        }
    }
}
