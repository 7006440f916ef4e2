/*
 * Declares the NewItemComponentTitle string property. It is empty by default and shows under the
 * same conditions as the add-item caption, through AddItemPropertiesResolver.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class AddItemComponentTitleProperty : Property<string>
    {
        /// <summary>
        /// A constant, so the property can be named without an instance, for example in a
        /// resolver's dependency list.
        /// </summary>
        public const string Name = "NewItemComponentTitle";

        protected AddItemComponentTitleProperty(IControlInfoResolverProxy proxy) : base(Name, "Add item component title")
        {
            DefaultValue = string.Empty;
            Category = "item\\Dynamic combo box LanviRa";
            VisibleResolver = new AddItemPropertiesResolver(proxy);
        }
    }
}
