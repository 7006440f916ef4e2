/*
 * Specializes the freeze-column-titles property for grid columns in the web panel builder, keeps
 * one shared instance and installs local visible, default and values resolvers. Every resolver
 * starts from the GridColumnsNode that owns the property bag. Visibility depends on whether that
 * grid has infinite scroll. The default and the allowed values both depend on
 * GenerateGridSettings, which asks the parent base grid whether grid settings should be generated.
 */
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.ExtendProperties
{
	public class FreezeColumnTitlesProperty : Jalnora.SELDAZO.Common.FreezeColumnTitlesProperty
	{
		public static FreezeColumnTitlesProperty Instance
		{
			get
			{
				return s_Instance;
			}
		}

		protected FreezeColumnTitlesProperty()	: base()
		{
			VisibleResolver = new LocalVisibleResolver();
			DefaultResolver = new LocalDefaultResolver();
			ValuesResolver = new LocalValuesResolver();
		}
		
		protected class LocalVisibleResolver : AbstractVisibleResolver
		{
			public override bool HasInfiniteScrollInGrid(IPropertyBag properties)
			{
				return Jalnora.SELDAZO.ObjectDesigner.Resolvers.ObjectDesignerResolverHelper.GetOwnerNode<GridColumnsNode>(properties).HasInfiniteScrollInGrid();
			}
			
			public override string[] GetDependencies()
			{
				// PagingMode and ScrollBar are reported as the properties this visibility result
				// depends on.
				return new string [] { "PagingMode", "ScrollBar" };
			}
		}

		protected class LocalDefaultResolver : AbstractDefaultResolver
		{
			protected override bool GetGenerateGridSettings(IPropertyBag properties)
			{
				return GenerateGridSettings(properties);
			}
		}

		protected class LocalValuesResolver: AbstractValuesResolver
		{
			protected override bool GetGenerateGridSettings(IPropertyBag properties)
			{
				return GenerateGridSettings(properties);
			}
		}

		/// <summary>
		/// This method is public and static so that both local resolvers share one lookup. It finds
		/// the owning GridColumnsNode, then its parent base grid, and returns that grid's
		/// ShouldGenerateGridSettings answer.
		/// </summary>
		public	static	bool	GenerateGridSettings(IPropertyBag properties)
		{
			GridColumnsNode ownerNode = Jalnora.SELDAZO.ObjectDesigner.Resolvers.ObjectDesignerResolverHelper.GetOwnerNode<GridColumnsNode>(properties);
			BaseGridNode gridNode = ownerNode.GetParentBaseGridNode();
			return gridNode.ShouldGenerateGridSettings();
		}

		static	readonly	FreezeColumnTitlesProperty		s_Instance = new FreezeColumnTitlesProperty();
	}
}
