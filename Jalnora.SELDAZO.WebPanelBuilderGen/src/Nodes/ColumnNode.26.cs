/*
 * Represents a form column in the web panel designer and writes its markup in one of two ways,
 * chosen by the root WebFormNode's generator. For the non-panel generators, the Align,
 * VerticalAlign, Height and Width properties shape a table cell that wraps the attributes output.
 * For the panel-based generator, ResponsiveSizes drives responsive attribute output for a named
 * container table, which is also recorded as non-deletable on the root. The allowed child node
 * types and the offered commands narrow when the column sits inside a filters section.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using SELDAZO.Common.Interfaces;
using LanviRa.Resources;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resolvers;
using Jalnora.Genexus.Common.Resolvers;
using System.ComponentModel;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(LanviRa.Resources.Icons), InternalNameVisible = true,
		InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("ColumnContainerTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Table, 
		Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Hidden, "ColumnContainerTable_{InternalName}", true)]
	public partial class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty,
		IGetRowsCells
	{
		public override string InternalCaption
		{
			// Falls back to the base caption when InternalName is null or empty, so an unnamed
			// column still shows a caption.
			get { return string.IsNullOrEmpty(this.InternalName) ? (string)base.InternalCaption : (string)this.InternalName; }
		}
		#region NODE PROPERTIES

		/// <summary>
		/// Shown only under the panel-based generator (see IsVisibleProperty); its default comes
		/// from GetDefaultValue and is re-resolved when nodes are added or removed.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ColumnNode.Align_Enum Align
		{
			get { return this.GetPropertyValue<ColumnNode.Align_Enum>("Align"); }
			set { this.SetPropertyValue("Align", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ColumnNode.VerticalAlign_Enum VerticalAlign
		{
			get { return this.GetPropertyValue<ColumnNode.VerticalAlign_Enum>("VerticalAlign"); }
			set { this.SetPropertyValue("VerticalAlign", value); }
		}

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue("")]
		[Category("Size")]
		public string Height
		{
			get { return this.GetPropertyValue<string>("Height"); }
			set { this.SetPropertyValue("Height", value); }
		}

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue("")]
		[Category("Size")]
		public string Width
		{
			get { return this.GetPropertyValue<string>("Width"); }
			set { this.SetPropertyValue("Width", value); }
		}

		#endregion

		/// <summary>
		/// The two property groups are mutually exclusive: Align, VerticalAlign, Height and Width
		/// are visible for every generator except PanelBased, while ResponsiveSizes is visible only
		/// for PanelBased. Any other property name throws, so a new property with a visible
		/// resolver must get a branch here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			if (propertyName == "Align" || propertyName == "VerticalAlign" || propertyName == "Height" || propertyName == "Width") {
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.PanelBased ? true : false;
			}
			else if (propertyName == "ResponsiveSizes") {
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.PanelBased;
			}
			else {
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, 
									this.Path));
			}
		}

		/// <summary>
		/// Only ResponsiveSizes has a default; it is computed from this node's attributes section,
		/// and the method reports success only when the helper returns non-null. Any other property
		/// name throws.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "ResponsiveSizes") {
				value = null;
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}
			else {
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName,
					this.Path));
			}
			return value != null;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// Output order matters: the cell is opened, the attributes section is written inside it,
		/// then the cell is closed. Alignment values are passed as enum member names, and Width and
		/// Height as raw strings, which default to empty.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(ColumnNode.Align_Enum), this.Align),
				Enum.GetName(typeof(ColumnNode.VerticalAlign_Enum), this.VerticalAlign), this.Width, this.Height));
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());
			return sb.ToString();
		}

		/// <summary>
		/// The container table name is resolved from the ControlDef id "ColumnContainerTable",
		/// whose pattern is "ColumnContainerTable_{InternalName}". The name is added to the root's
		/// NonDeletableTables before the responsive attributes are generated for that table.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			string tableName;
			tableName = (string)this.GetControlNameFromId("ColumnContainerTable");
			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(tableName);
			WebFormHelper.GenerateResponsiveAttributesInFormSection(tableName, this.ResponsiveSizes, this, ref sb, webFormPart);
			return sb.ToString();
		}

		/// <summary>
		/// The FiltersNode check runs first, so a column inside filters gets only the four input
		/// types, even if it is also inside an attributes section. Otherwise, input types are added
		/// inside an AttributesNode, then the general content types, and SDTVariableNode only
		/// inside an SDT.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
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
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}
			// These layout containers are offered in every case, including inside filters.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
			yield break;
		}

		/// <summary>
		/// A column inside filters offers no commands; anywhere else it offers the eight grid,
		/// attributes, SDT and multiple-selection commands.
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
			yield break;
		}

		/// <summary>
		/// Returns a fixed help page identifier for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19990;
		}

	}
}
