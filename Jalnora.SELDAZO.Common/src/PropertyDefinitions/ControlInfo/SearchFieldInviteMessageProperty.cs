/*
 * Declares the search invite message property, which defaults to a fixed string, and its resolver.
 * The resolver adds one rule to IncludeSearchVisibleResolver: IncludeSearch must be set. The
 * message therefore shows only when the search field could show and is turned on.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Resources;
using LanviRa.Utils;
using System.Linq;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class SearchFieldInviteMessageProperty : Property<string>
    {
        public const string Name = "SearchFieldInviteMessage";

        protected SearchFieldInviteMessageProperty() : base(Name, "Search invite message")
        {
            DefaultValue = "K2BT_Search";
            Category = "item\\Dynamic combo box LanviRa";
            VisibleResolver = new SearchFieldInviteMessageVisibleResolver();
        }
    }

    public class SearchFieldInviteMessageVisibleResolver : IncludeSearchVisibleResolver
    {
        public override string[] GetDependencies()
        {
            // IncludeSearch is appended so that turning it on or off makes visibility be evaluated
            // again.
            return base.GetDependencies().Append(IncludeSearchProperty.Name).ToArray();
        }

        public override bool IsVisible(IPropertyBag properties)
        {
            return base.IsVisible(properties) && properties.GetPropertyValue<bool>(IncludeSearchProperty.Name);
        }
    }
}
