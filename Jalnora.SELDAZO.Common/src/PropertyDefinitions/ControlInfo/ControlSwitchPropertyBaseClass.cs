/*
 * Defines the on and off texts of a switch control as two abstract string properties that share
 * one base class. The base class's static constructor fills static names, descriptions and default
 * texts. Each subclass forwards its own name, description and default to the base constructor,
 * which passes them to Property<string>.
 */
using System.Linq.Expressions;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Helper;
using Artech.Architecture.UI.Framework.Resolvers;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Helper;
using Artech.Common.Helpers.Reflection;
using Jalnora.SELDAZO.Common.Properties;
using LanviRa.Utils;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Properties;
using Jalnora.SELDAZO.Common.Design;
using Artech.Genexus.Common.Messages;
using Artech.Common.Services.AbstractNavigation;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo 
{
    public abstract partial class ControlSwitchPropertyBaseClass : Property<string>
    {
        /// <summary>
        /// Both subclasses read these shared static members rather than keeping their own copies,
        /// so changing a value here changes it for both.
        /// </summary>
        static ControlSwitchPropertyBaseClass()
        {
            OffTextProperty = "OffText";
            OnTextDescription = "On Text";
            OnTextProperty = "OnText";
            OffTextDescription = "Off Text";
            OnTextDefaultValue = "ON";
            OffTextDefaultValue = "OFF";
        }

        /// <summary>
        /// Kept protected so that only subclasses such as SwitchOnProperty and SwitchOffProperty
        /// choose the name, description and default.
        /// </summary>
        protected ControlSwitchPropertyBaseClass(string propertyName, string description,
            string defaultValue)
            : base(propertyName, description, defaultValue)
        {
        }


    }

    public abstract class SwitchOnProperty : ControlSwitchPropertyBaseClass
    {
        protected SwitchOnProperty() : base(OnTextProperty, OnTextDescription, OnTextDefaultValue) {}
    }

    /// <summary>
    /// Mirrors SwitchOnProperty, using the "OffText" name, "Off Text" description and "OFF"
    /// default.
    /// </summary>
    public abstract class SwitchOffProperty : ControlSwitchPropertyBaseClass
    {
        protected SwitchOffProperty() : base(OffTextProperty, OffTextDescription, OffTextDefaultValue) { }
    }
}
