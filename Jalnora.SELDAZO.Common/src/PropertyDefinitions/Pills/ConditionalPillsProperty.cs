/*
 * Abstract base for the ConditionalPills property. It names a custom editor by its type name and
 * sets as default an empty ConditionalPills instance, created once per property object.
 */
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Pills
{
    public abstract class ConditionalPillsProperty : Property<ConditionalPills>
    {
        public const string PropertyName = "ConditionalPills";
        protected ConditionalPillsProperty(IPillPropertiesContextProxy contextProxy) : base(PropertyName)
        {
            this.EditorTypeName = "K2B.Packages.Editors.UI.Editor.ConditionalPillsEditor";
            this.DefaultValue = new ConditionalPills();
        }
    }
}
