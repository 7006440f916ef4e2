/*
 * Declares property types for a toggle switch. An empty abstract string-valued base has two
 * abstract subclasses, whose protected constructors pass three strings up the chain: "OnText", "On
 * Text" and "ON" for SwitchOnProperty, and the matching "Off" strings for SwitchOffProperty. A
 * separate ToggleStyle-valued property sets its PropertyName in a static constructor.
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
using Artech.Common.Helpers;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class ControlSwitchPropertyBaseClass : LanviRa.Utils.Property<String>
    {
    }

    public abstract class SwitchOnProperty : ControlSwitchPropertyBaseClass
    {
        /// <summary>
        /// This constructor is protected, so only derived types can invoke it.
        /// </summary>
        protected SwitchOnProperty()
            : base("OnText", "On Text", "ON")
        { }
    }

    public abstract class SwitchOffProperty : ControlSwitchPropertyBaseClass
    {
        protected SwitchOffProperty()
            : base("OffText", "Off Text", "OFF")
        { }
    }

    public abstract class ToggleStyleProperty : LanviRa.Utils.Property<ToggleStyle>
    {
        /// <summary>
        /// This static constructor runs at most once per application domain, before the first
        /// instance or before a static member declared on this class is used.
        /// </summary>
        static ToggleStyleProperty()
        {
            ToggleStyleProperty.PropertyName = "ToggleStyle";
        }
    }
}
