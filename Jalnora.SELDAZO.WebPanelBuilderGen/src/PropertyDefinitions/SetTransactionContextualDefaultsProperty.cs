/*
 * Defines a boolean grid property that turns on contextual defaults from the grid's base
 * transaction. It is visible only when the same property bag has a non-null "BaseTrn" reference.
 * Listing "BaseTrn" as a dependency makes the visibility update when that reference changes.
 * SetAsContextualDefaultForProperty reads this value on the grid to decide whether variables show
 * their contextual-default property.
 */
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class SetTransactionContextualDefaultsProperty : Property<bool>
	{
		public const string Name = "SetTransactionContextualDefaults";

        protected SetTransactionContextualDefaultsProperty()
            : base(
            SetTransactionContextualDefaultsProperty.Name,
            "Set transaction contextual defaults")
        {
			ReturnDefault = ReturnDefaultOption.Inmediate;
            Resolvers = new MyResolvers();
        }
        #region IResolver Members

        private class MyResolvers : IVisibleResolver
        {
            readonly string[] dependencies = new string[] { "BaseTrn" };
            public string[] GetDependencies()
            {
                return dependencies;
            }

            public bool IsVisible(IPropertyBag properties)
            {
                return properties.GetPropertyValue<KBObjectReference>("BaseTrn") != null;
            }
        }
        #endregion IResolver Members
		#region Static
		/// <summary>
		/// Single shared instance, used here and by the variable-level contextual default resolver.
		/// </summary>
		public readonly static SetTransactionContextualDefaultsProperty Instance = new SetTransactionContextualDefaultsProperty();
		#endregion
	}
}
