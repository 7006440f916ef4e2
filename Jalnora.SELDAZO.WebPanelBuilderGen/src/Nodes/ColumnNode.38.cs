/*
 * Models one column cell of a web panel designer tree. Its layout settings are stored as
 * property-bag values, and which of them are shown depends on the root form's generator kind. It
 * emits markup in one of two forms: a classic cell wrapped around attribute markup, or responsive
 * attributes placed inside a named container table. When the responsive form is built, that
 * container table's name is recorded on the root WebFormNode's NonDeletableTables. The child node
 * types and add-commands it offers narrow when the column sits under a Filters or Attributes
 * ancestor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.Architecture.Common;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.Resolvers;
using System.ComponentModel;
using System.Xml.Serialization;
using Jalnora.Common.Helpers.Structures;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using System.Text;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Resources;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef( "ColumnContainerTable", ControlType_Enum.Group, ControlVisibilityType_Enum.Conditional, "ColumnContainerTable_{InternalName}", true )]
	[NodeDefinition( "Column", false, "LanviRa.Resources.Icons, Column", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName" )]
	public partial class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver( "OnParentChange" )]
		public Align_Enum Align
		{
			// Each accessor reads and writes the property bag under a PropertyName key, so the key
			// constants and these properties must stay in step.
			get { return GetPropertyValue<Align_Enum>(ColumnNode.PropertyName.ALIGN); }
			set { SetPropertyValue(ColumnNode.PropertyName.ALIGN, value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver( "OnParentChange" )]
		public VerticalAlign_Enum VerticalAlign
		{
			get { return GetPropertyValue<VerticalAlign_Enum>(ColumnNode.PropertyName.VERTICAL_ALIGN); }
			set { SetPropertyValue(ColumnNode.PropertyName.VERTICAL_ALIGN, value); }
		}

		[Category( "Size" )]
		[NodePropertyDefinition( ValidResolverType = typeof (MeasureValidResolver) )]
		[BaseDesignerNodeVisibleResolver( "OnParentChange" )]
		[DefaultValue( "" )]
		public string Height
		{
			get { return GetPropertyValue<string>(ColumnNode.PropertyName.HEIGHT); }
			set { SetPropertyValue(ColumnNode.PropertyName.HEIGHT, value); }
		}

		[NodePropertyDefinition( ValidResolverType = typeof( MeasureValidResolver ) )]
		[BaseDesignerNodeVisibleResolver( "OnParentChange" )]
		[DefaultValue( "" )]
		[Category( "Size" )]
		public string Width
		{
			get { return GetPropertyValue<string>(ColumnNode.PropertyName.WIDTH); }
			set { SetPropertyValue(ColumnNode.PropertyName.WIDTH, value); }
		}

		public override string InternalCaption
		{
			get
			{
				// An unnamed column falls back to the base caption; a named one shows its
				// InternalName.
				if (string.IsNullOrEmpty(InternalName))
					return base.InternalCaption;
				return InternalName;
			}
		}

		/// <summary>
		/// The classic size and alignment properties and ResponsiveSizes are mutually exclusive:
		/// exactly one group shows, depending on whether the root form uses the NewWebPanel
		/// generator. Any other name throws, so every property tagged with the visible resolver
		/// needs a case here.
		/// </summary>
		public bool IsVisibleProperty( string propertyName, IPropertyBag propertyBag )
		{
			switch ( propertyName )
			{
				case PropertyName.ALIGN:
				case PropertyName.VERTICAL_ALIGN:
				case PropertyName.HEIGHT:
				case PropertyName.WIDTH:
					return ( FormDesignerPart.RootElement as WebFormNode ).WebFormGenerator != WebFormGenerators_Enum.NewWebPanel;
				case PropertyName.RESPONSIVE_SIZES:
					return ( FormDesignerPart.RootElement as WebFormNode ).WebFormGenerator == WebFormGenerators_Enum.NewWebPanel;
				default:
					throw new WebPanelDesignerException( String.Format( Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path ) );
			}
		}

		/// <summary>
		/// Only ResponsiveSizes has a computed default. The result is true only when the helper
		/// returned a non-null value. Any other name throws instead of returning false.
		/// </summary>
		public bool GetDefaultValue( string propertyName, IPropertyBag properties, out object value )
		{
			switch ( propertyName )
			{
				case PropertyName.RESPONSIVE_SIZES:
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection( this );
					break;
				default:
					throw new WebPanelDesignerException( String.Format( Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path ) );
			}
			return value != null;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells( this );
		}

		public string GetWebForm( WebFormPart webFormPart )
		{

			StringBuilder webForm = new StringBuilder();
			// Align and VerticalAlign are passed as their enum member names, while Width and
			// Height pass through as raw strings that may be empty.
			webForm.Append( WebFormHelper.BeginCell( Enum.GetName( typeof( Align_Enum ), Align ), Enum.GetName( typeof( VerticalAlign_Enum ), VerticalAlign ), Width, Height ) );
			// The attribute markup is appended between the begin-cell and end-cell fragments, so
			// the order of these three calls fixes the cell nesting.
			WebFormHelper.GenerateAttributesInFormSection( this, ref webForm, webFormPart );
			webForm.Append( WebFormHelper.EndCell() );

			return webForm.ToString();
		}

		public string GetAbstractWebForm( WebFormPart webFormPart )
		{
			StringBuilder webForm = new StringBuilder();
			// Resolves the name of the container control declared by the class-level ControlDef,
			// whose name pattern is built from InternalName.
			string webPanelTable = (string)GetControlNameFromId( "ColumnContainerTable" );

			(FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(webPanelTable);

			// Responsive sizes are written against the container table name rather than a cell,
			// which is why that name is registered on the root first.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(webPanelTable, ResponsiveSizes, this, ref webForm, webFormPart );

			return webForm.ToString();
		}

		/// <summary>
		/// The Filters check wins over everything else. A column under a FiltersNode yields 4 types
		/// plus the 4 shared ones, 8 in all. A column with neither ancestor outside an SDT yields
		/// 14 plus 4, 18 in all. An Attributes ancestor adds 4 more, and an SDT context adds
		/// SDTVariableNode.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			ColumnNode column = this;

			if ( column.IsInsideParentType<FiltersNode>() )
			{
				yield return typeof( VariableNode );
				yield return typeof( ActionNode );
				yield return typeof( ComboNode );
				yield return typeof( TextBlockNode );
			}
			else
			{
				if ( column.IsInsideParentType<AttributesNode>() )
				{
					yield return typeof( VariableNode );
					yield return typeof( AttributeNode );
					yield return typeof( ActionNode );
					yield return typeof( ComboNode );
				}

				yield return typeof( ActionsNode );
				yield return typeof( AttributesNode );
				yield return typeof( WebComponentNode );
				yield return typeof( EmbeddedPageNode );
				yield return typeof( ImageNode );
				yield return typeof( TextBlockNode );
				yield return typeof( GridNode );
				yield return typeof( LayoutGridNode );
				yield return typeof( LayoutContentNode );
				yield return typeof( FreeStyleGridNode );
				yield return typeof( MultipleSelectionNode );
				yield return typeof( UserRegionNode );
				yield return typeof( QueryViewerNode );
				yield return typeof( WizardMainNode );

				if ( CommonHelpers.IsInsideSDT( column ) )
				{
					yield return typeof( SDTVariableNode );
				}
			}

			// These four container types are allowed in every case.
			yield return typeof( GroupNode );
			yield return typeof( ColumnsNode );
			yield return typeof( TabsNode );
			yield return typeof( LineSeparatorNode );
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Under a FiltersNode nothing is yielded. Otherwise the eight add-commands are yielded
			// as fresh instances on each enumeration.
			ColumnNode column = this;

			if ( !column.IsInsideParentType<FiltersNode>() )
			{
				yield return new CommandAddGridFromTransaction();
				yield return new CommandAddGridFromDataProvider();
				yield return new CommandAddGridFromSDT();
				yield return new CommandAddAttributesFromTransaction();
				yield return new CommandAddAttributesFromDataProvider();
				yield return new CommandAddAttributesFromSDT();
				yield return new CommandAddSDT();
				yield return new CommandAddMultipleSelection();
			}
		}

		public override int GetHelpPageId()
		{
			return 19990;
		}

		#region Propertys Members

		/// <summary>
		/// Hides the base PropertyName class. Each constant equals the matching property's name and
		/// is used as its property-bag key and resolver switch label.
		/// </summary>
		public new static class PropertyName
		{
			public const string ALIGN = "Align";
			public const string VERTICAL_ALIGN = "VerticalAlign";
			public const string HEIGHT = "Height";
			public const string WIDTH = "Width";

			public const string RESPONSIVE_SIZES = "ResponsiveSizes";
		}

		/// <summary>
		/// The default for this property is recomputed through GetDefaultValue when nodes are added
		/// or removed, and its visibility through IsVisibleProperty when the parent changes.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver( "OnParentChange" )]
		[BaseDesignerNodeDefaultValueResolver( "OnAddOrRemoveNode" )]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>( PropertyName.RESPONSIVE_SIZES ); }
			set { this.SetPropertyValue( PropertyName.RESPONSIVE_SIZES, value ); }
		}

		#endregion Propertys Members
	}
}
