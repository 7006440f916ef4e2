/*
 * Defines the designer node for one column of a web panel layout and turns it into form markup.
 * Its layout properties live in the node's property bag, and the root WebFormNode's generator
 * decides which of them are shown: Align, VerticalAlign, Width and Height for the classic
 * generator, ResponsiveSizes for the responsive one. GetWebForm wraps the column's content in a
 * table cell for the classic form. GetAbstractWebForm registers the column's container table with
 * the root node and emits its responsive attributes. The allowed child types and the offered
 * commands depend on whether the column sits under a FiltersNode or an AttributesNode.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Collections.Generic;

using Artech.Common.Extensions;
using Artech.Common.Properties;
using Artech.Common.Helpers.WinForms;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ControlDef declares the container table whose name GetAbstractWebForm resolves from the
	/// id "ColumnContainerTable".
	/// </summary>
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("ColumnContainerTable", ControlType_Enum.Container, ControlVisibilityType_Enum.TableCell, "ColumnContainerTable_{InternalName}", true)]
	public class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty.
		/// </summary>
		public override string InternalCaption
		{
			get { return !String.IsNullOrEmpty(InternalName) ? InternalName : base.InternalCaption; }
		}

		/// <summary>
		/// The default value comes from GetDefaultValue and visibility from IsVisibleProperty, both
		/// of which handle "ResponsiveSizes".
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get
			{
				return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
			}
			set
			{
				SetPropertyValue("ResponsiveSizes", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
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

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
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
		/// An empty string, the default, means no width is set; other values must pass
		/// MeasureValidResolver.
		/// </summary>
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("")]
		[Category("Size")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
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

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("")]
		[Category("Size")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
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
		/// The two groups exclude each other: under the Responsive generator only ResponsiveSizes
		/// is visible, otherwise only the four classic layout properties are. Any other name
		/// throws, so a new property with a visible resolver needs a case here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Align":
				case "VerticalAlign":
				case "Width":
				case "Height":
					return (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive;
				case "ResponsiveSizes":
					return (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// Only ResponsiveSizes is resolved here, and the method returns true only when the helper
		/// produced a non-null value. Any other name throws.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}

			return value != null;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		#region IWebFormGenerator Members

		/// <summary>
		/// The helper appends the column's content into the same builder through ref, between
		/// BeginCell and EndCell. Align and VerticalAlign are passed as their enum member names.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), Align), Enum.GetName(typeof(VerticalAlign_Enum), VerticalAlign), this.Width, this.Height));
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());
			return sb.ToString();
		}

		#endregion IWebFormGenerator Members

		#region IAbstractWebFormGenerator Members

		/// <summary>
		/// The resolved table name is added to the root's NonDeletableTables before the responsive
		/// attributes are appended under that same id.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			string tableId;
			StringBuilder sb = new StringBuilder();

			tableId = GetControlNameFromId("ColumnContainerTable");

			(((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).NonDeletableTables.Add(tableId);

			WebFormHelper.GenerateResponsiveAttributesInFormSection(tableId, this.ResponsiveSizes, this, ref sb, webFormPart);

			return sb.ToString();
		}

		#endregion

		/// <summary>
		/// The FiltersNode check comes first, so a column under both a FiltersNode and an
		/// AttributesNode gets only the short filter list.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(TextBlockNode);
				yield return typeof(GroupNode);
				yield return typeof(ColumnsNode);
				yield return typeof(TabsNode);
				yield return typeof(LineSeparatorNode);

				// Stops here so that filter columns never receive the general child types below.
				yield break;
			}

			if (this.IsInsideParentType<AttributesNode>())
			{
				// Field-level children are offered only inside an AttributesNode, in addition to
				// the general list that follows.
				yield return typeof(VariableNode);
				yield return typeof(AttributeNode);
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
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

			// SDT variables can be children only when the column is inside an SDT.
			if (CommonHelpers.IsInsideSDT(this))
			{
				yield return typeof(SDTVariableNode);
			}

			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		#region IGetCommands Members

		/// <summary>
		/// Inside a FiltersNode the sequence is empty. Everywhere else it yields the eight commands
		/// that add grids, attributes, an SDT or a multiple selection.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield break;
			}

			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromDataProvider();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddSDT();
			yield return new CommandAddMultipleSelection();
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 19990;
		}
	}
}
