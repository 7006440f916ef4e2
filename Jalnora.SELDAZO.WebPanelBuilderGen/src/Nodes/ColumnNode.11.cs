/*
 * Designer node for a column in a web panel form. Its layout properties show or hide depending on
 * the root WebFormNode's WebFormGenerator value: ResponsiveSizes when it is 0, alignment and size
 * when it is not. GetWebForm renders a classic cell that wraps the attributes section, while
 * GetAbstractWebForm emits responsive attributes under a generated container table name. The child
 * types and add commands it offers depend on whether it sits inside a FiltersNode or an
 * AttributesNode.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using System.ComponentModel;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("ColumnContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Generated, "ColumnContainerTable_{InternalName}", true)]
	public partial class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty, so an unnamed column
		/// still shows a caption.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if(string.IsNullOrEmpty(InternalName))
					return base.InternalCaption;
				else
					return InternalName;
			}
		}
		#region Properties

		/// <summary>
		/// Its default comes from GetDefaultValue and its visibility from IsVisibleProperty, which
		/// is evaluated again when the parent changes.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Align_Enum Align
		{
			get { return base.GetPropertyValue<Align_Enum>("Align"); }
			set { this.SetPropertyValue("Align", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public VerticalAlign_Enum VerticalAlign
		{
			get { return base.GetPropertyValue<VerticalAlign_Enum>("VerticalAlign"); }
			set { this.SetPropertyValue("VerticalAlign", value); }
		}

		/// <summary>
		/// Values are checked by MeasureValidResolver, and the property is shown only when the
		/// generator value is non-zero.
		/// </summary>
		[Category("Size")]
		[DefaultValue("")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Height
		{
			get { return base.GetPropertyValue<String>("Height"); }
			set { this.SetPropertyValue("Height", value); }
		}
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("")]
		[Category("Size")]
		public string Width
		{
			get { return base.GetPropertyValue<String>("Width"); }
			set { this.SetPropertyValue("Width", value); }
		}


		#endregion Properties
		#region IVisibilityResolver Members

		/// <summary>
		/// Splits the properties into two mutually exclusive sets by the root's WebFormGenerator
		/// value. Any other property name throws, so a new property that carries a visibility
		/// resolver attribute needs its own branch here. Expects the root element to be a
		/// WebFormNode.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ResponsiveSizes")
			{
				return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == 0);
			}
			else if(propertyName == "VerticalAlign" || propertyName == "Align" || propertyName == "Width" || propertyName == "Height")
			{
				return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != 0);
			}
			else
			{
				throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName,this.Path));
			}
		}

		#endregion

		#region IDefaultValueResolver Members

		/// <summary>
		/// Only ResponsiveSizes has a default resolver, and any other name throws. The method
		/// returns true only when WebFormHelper supplies a non-null value.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "ResponsiveSizes")
			{
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}
			else
			{
				throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName,this.Path));
			}
			return (value != null);
		}

		#endregion

		#region IGetRowsCells Members

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		#endregion

		#region IWebFormGenerator Members

		/// <summary>
		/// Builds the output in three steps: it opens a cell with alignment, width and height,
		/// appends the attributes section to the same builder, then closes the cell.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// Enum.GetName passes the alignment members' names as text rather than their numeric
			// values.
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), this.Align), Enum.GetName(typeof(VerticalAlign_Enum), this.VerticalAlign), this.Width,  this.Height));
			WebFormHelper.GenerateAttributesInFormSection(this,ref sb, webFormPart);
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());

			return sb.ToString();
		}
		#endregion

		#region IAbstractWebFormGenerator Members
		/// <summary>
		/// Besides returning markup, each call adds the container table's control name to the
		/// root's shared NonDeletableTables collection.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// Resolves the control name for the id declared in this class's ControlDef attribute,
			// whose pattern is ColumnContainerTable_{InternalName}.
			string controlName = this.GetControlNameFromId("ColumnContainerTable");
			((this.FormDesignerPart.RootElement as WebFormNode)).NonDeletableTables.Add(controlName);
			WebFormHelper.GenerateResponsiveAttributesInFormSection(controlName, this.ResponsiveSizes, this, ref sb, webFormPart);

			return sb.ToString();
		}

		#endregion
		#region INodeGetSupportChild Members

		/// <summary>
		/// Yields the allowed child types lazily. The FiltersNode check comes first, so a column
		/// that is inside both a FiltersNode and an AttributesNode gets only the filter set.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// An AttributesNode ancestor adds the field-level types in front of the general
				// content types.
				if (this.IsInsideParentType<AttributesNode>())
				{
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
				// SDTVariableNode is offered only when the column is inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}
			// These four container types are allowed in every case.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}
		#endregion
		#region IGetCommands Members
		/// <summary>
		/// Offers no commands inside a FiltersNode and otherwise offers eight commands that add
		/// grids, attributes, an SDT or a multiple selection.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (!this.IsInsideParentType<FiltersNode>())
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
		#endregion
		/// <summary>
		/// Returns a fixed help page identifier for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19990;
		}
	}
}
