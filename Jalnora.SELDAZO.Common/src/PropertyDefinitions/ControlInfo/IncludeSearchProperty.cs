/*
 * Declares an abstract boolean property, off by default, whose visibility depends only on the
 * control type. The resolver shows it when that type is in the shared ControlsWithSearch
 * collection of the Helpers class. It reads the type under the name returned by an overridable
 * method and lists that same name as its only dependency, so an override moves both together.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Resources;
using LanviRa.Utils;
using System.Linq;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class IncludeSearchProperty : Property<bool>
    {
        public const string Name = "IncludeSearch";

        protected IncludeSearchProperty() : base(Name, "Include search")
        {
            DefaultValue = false;
            Category = "item\\Dynamic combo box LanviRa";
            ReturnDefault = ReturnDefaultOption.WhenInvisible;
            VisibleResolver = new IncludeSearchVisibleResolver();
        }
    }

    /// <summary>
    /// Shown only for control types in Helpers.ControlsWithSearch.
    /// </summary>
    public class IncludeSearchVisibleResolver : IVisibleResolver
    {
        protected virtual string GetControlTypePropertyName()
        {
            return "ControlType";
        }

        protected virtual LanviRaControlType_Enum GetControlType(IPropertyBag properties)
        {
            return properties.GetPropertyValue<LanviRaControlType_Enum>(GetControlTypePropertyName());
        }

        public virtual string[] GetDependencies()
        {
            return new string[] { GetControlTypePropertyName() };
        }

        public virtual bool IsVisible(IPropertyBag properties)
        {
            // Contains comes from System.Linq here, so ControlsWithSearch can be any enumerable of
            // control types.
            return Helpers.Helpers.ControlsWithSearch.Contains(GetControlType(properties));
        }
    }
}
