/*
 * Specializes the filter summary flag for this builder. It is visible only for variable nodes that
 * report being inside a filters node, and its default comes from the shared resolver, which is
 * told to read the Visible property.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.FilterAttribute;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	internal class IncludeInFilterSummaryProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.FilterAttribute.IncludeInFilterSummaryProperty
	{
		public static IncludeInFilterSummaryProperty Instance { get; } = new IncludeInFilterSummaryProperty();

		private IncludeInFilterSummaryProperty() : base(new IncludeInFilterSummaryDefaultResolver())
		{
			VisibleResolver = new LocalVisibleResolver();
		}

		private class LocalVisibleResolver : IVisibleResolver
		{
			public string[] GetDependencies()
			{
				// Declares no dependencies and returns a new empty array on each call.
				return new string[] { };
			}

			public bool IsVisible(IPropertyBag properties)
			{
				VariableNode filterAttribute = ObjectDesignerResolverHelper.GetOwnerNode<VariableNode>(properties);
				return filterAttribute.IsInsideParentType<FiltersNode>();
			}
		}

	}

	internal class IncludeInFilterSummaryDefaultResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.FilterAttribute.IncludeInFilterSummaryDefaultResolver
	{
		/// <summary>
		/// Tells the shared default resolver the name of the property that holds the visibility it
		/// checks.
		/// </summary>
		protected override string GetIsVisiblePropertyName()
		{
			return "Visible";
		}
	}
}
