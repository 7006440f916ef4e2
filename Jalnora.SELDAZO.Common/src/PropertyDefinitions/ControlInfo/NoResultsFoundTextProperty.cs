/*
 * Declares an abstract string property and its resolver, which shows the property only for the
 * dynamic list box, dynamic combo box and suggest control types. The type is read under a name
 * given by an overridable method. That same name is the resolver's only dependency, so overriding
 * it keeps the lookup and the dependency aligned.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    /// <summary>
    /// Text shown when a list has no items; the default is a message key.
    /// </summary>
    public abstract class NoResultsFoundTextProperty : Property<string>
    {
        /// <summary>
        /// Internal, so the name constant can be used only inside this assembly even though the
        /// property class is public.
        /// </summary>
        internal static readonly string PropertyName = "NoResultsFoundText";
        protected NoResultsFoundTextProperty() : base(PropertyName, PropertyName)
        {
            // This class stores the key as is and does not translate it.
            DefaultValue = "K2BT_NoItems";
            Category = "item\\Dynamic combo box LanviRa";
            VisibleResolver = new NoResultsFoundTextVisibleResolver();
        }
    }

    public class NoResultsFoundTextVisibleResolver : IVisibleResolver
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
            // Like the extended control resolver but without Toggle.
            return GetControlType(properties) == LanviRaControlType_Enum.DynamicListBoxLanviRa || GetControlType(properties) == LanviRaControlType_Enum.DynamicComboBoxLanviRa ||
                GetControlType(properties) == LanviRaControlType_Enum.SuggestLanviRa;
        }
    }
}
