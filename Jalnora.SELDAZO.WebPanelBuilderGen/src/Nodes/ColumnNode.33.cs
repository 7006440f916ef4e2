/*
 * Models a designer column that stores its layout settings in a keyed property bag and turns them
 * into form markup. Which settings are shown depends on the generator chosen on the root web form
 * node: responsive sizes for a layout grid, otherwise plain alignment and size. GetWebForm wraps
 * the children's generated attributes in a cell built from the alignment and size values.
 * GetAbstractWebForm registers the column's container table as non-deletable on the root node,
 * then emits responsive attributes. The allowed child types and commands depend on whether the
 * column sits inside filters, attributes or an SDT.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interoperability.UDMHelpers;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.Genexus.Common.Parts;
using LanviRa.Resources;
using my = Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Represents a Column.
	/// </summary>
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons),
		InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("ColumnContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.DesignTimeAndRunTime, "ColumnContainerTable_{InternalName}", true)]
	public class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{

		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption when InternalName is null or empty, so an unnamed
				// column still has a caption.
				return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
			}
		}

		/// <summary>
		/// The values of the layout in each responsive level.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public ResponsiveSizes ResponsiveSizes
		{
			get
			{
				// The key string has to match the "ResponsiveSizes" cases in IsVisibleProperty and
				// GetDefaultValue, which the resolver attributes on this property reach by name.
				return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
			}
			set
			{
				SetPropertyValue("ResponsiveSizes", value);
			}
		}

		/// <summary>
		/// Column alignment.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public Align_Enum Align
		{
			get
			{
				return GetPropertyValue<Align_Enum>("Align");
			}
			set
			{
				SetPropertyValue("Align", value);
			}
		}

		/// <summary>
		/// Column vertical alignment.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public VerticalAlign_Enum VerticalAlign
		{
			get
			{
				return GetPropertyValue<VerticalAlign_Enum>("VerticalAlign");
			}
			set
			{
				SetPropertyValue("VerticalAlign", value);
			}
		}

		/// <summary>
		/// Control height.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue("")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Size")]
		public string Height
		{
			get
			{
				return GetPropertyValue<string>("Height");
			}
			set
			{
				SetPropertyValue("Height", value);
			}
		}

		/// <summary>
		/// Control width.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Size")]
		[DefaultValue("")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		public string Width
		{
			get
			{
				return GetPropertyValue<string>("Width");
			}
			set
			{
				SetPropertyValue("Width", value);
			}
		}

		/// <summary>
		/// Height, Width, Align and VerticalAlign are visible only when the root generator is not
		/// LayoutGrid, and ResponsiveSizes only when it is, so exactly one of the two sets shows at
		/// a time. Any other name throws, so a new property tagged with the visible resolver needs
		/// its own case here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case ("Height"):
				case ("Width"):
				case ("Align"):
				case ("VerticalAlign"):
					return ((base.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.LayoutGrid);
				case ("ResponsiveSizes"):
					return ((base.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.LayoutGrid);
				default:
					throw new my.WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, base.Path));
			}
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Assigning null first lets the method return false when the helper yields no default
			// value.
			value = null;
			// ResponsiveSizes is the only property with a computed default; any other name
			// reaching this resolver throws.
			switch (propertyName)
			{
				case ("ResponsiveSizes"):
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					throw new my.WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, base.Path));
			}
			return value != null;
		}

		/// <summary>
		/// The rows and cell corresponding to it.
		/// </summary>
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// Generation in the formDesigner.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;
			sb = new StringBuilder();
			// The enum values are passed as their names, and Width and Height default to empty
			// strings, so an untouched column opens a cell with no explicit size.
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), this.Align), Enum.GetName(typeof(VerticalAlign_Enum), this.VerticalAlign), this.Width, this.Height));
			// The attributes are appended by reference into the same builder between BeginCell and
			// EndCell, so this order keeps the children's output inside the cell.
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());
			return sb.ToString();
		}

		/// <summary>
		/// Generation in the table.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;
			sb = new StringBuilder();
			// The id matches the ControlDef declared on this class. The resolved name is added to
			// the root node's NonDeletableTables before the responsive attributes are generated
			// for that same table.
			string tableControlName = (string)this.GetControlNameFromId("ColumnContainerTable");
			(base.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(tableControlName);
			WebFormHelper.GenerateResponsiveAttributesInFormSection(tableControlName, this.ResponsiveSizes, this, ref sb, webFormPart);
			return sb.ToString();
		}

		/// <summary>
		/// Child controls.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Inside filters, only variables, actions, combos and text blocks are added here.
			// Every other location gets the broader list below.
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// An attributes ancestor additionally allows variables, attributes, actions and
				// combos ahead of the general list.
				if (this.IsInsideParentType<AttributesNode>())
				{
					yield return typeof(VariableNode);
					yield return typeof(AttributeNode);
					yield return typeof(ActionNode);
					yield return typeof(ComboNode);
				}
				yield return typeof(ActionsNode);
				yield return typeof(AttributesNode);
				yield return typeof(WebComponentNode);
				yield return typeof(EmbeddedPageNode);
				yield return typeof(ImageNode);
				yield return typeof(TextBlockNode);
				yield return typeof(GridNode);
				yield return typeof(LayoutGridNode);
				yield return typeof(LayoutContentNode);
				yield return typeof(FreeStyleGridNode);
				yield return typeof(MultipleSelectionNode);
				yield return typeof(UserRegionNode);
				yield return typeof(QueryViewerNode);
				yield return typeof(WizardMainNode);

				// SDT variables are offered only when the column lies inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}
			// Groups, nested columns, tabs and separators are allowed in every branch.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		/// <summary>
		/// Returns the commands supported by the column.
		/// </summary>
		/// <returns>List of commands.</returns>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Inside filters, the enumeration ends at once and yields no commands at all.
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield break;
			}
			// Elsewhere, the same eight add commands are offered regardless of any other ancestor.
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromDataProvider();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddSDT();
			yield return new CommandAddMultipleSelection();
		}

		/// <summary>
		/// Returns the identifier of the help page associated to the control.
		/// </summary>
		/// <returns>The identifier to be provided to browser.</returns>
		public override int GetHelpPageId()
		{
			// A constant identifier, returned the same way for every column regardless of its
			// state.
			return 19990;
		}
	}
}
