/*
 * Describes a column in the web panel designer and turns it into form markup. The classic layout
 * properties (Align, VerticalAlign, Width, Height) and ResponsiveSizes are never visible together;
 * IsVisibleProperty picks one set from the root WebFormNode's WebFormGenerator. GetWebForm wraps
 * the column's attribute markup in a table cell, while GetAbstractWebForm marks the column's
 * container table as non-deletable on the root node and emits responsive attributes. The allowed
 * child node types and designer commands depend on whether the column sits inside a FiltersNode or
 * an AttributesNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ColumnContainerTable control declared here is the one GetAbstractWebForm looks up by
	/// that id to get the container table's name.
	/// </summary>
	[NodeDefinitionAttribute("Column", false, "LanviRa.Resources.Icons, Column", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDefAttribute("ColumnContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.DesignAndRuntime, "ColumnContainerTable_{InternalName}", true)]
	public class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		/// <summary>
		/// Uses the InternalName as the caption, or the base caption when InternalName is null or
		/// empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(this.InternalName))
				{
					return base.InternalCaption;
				}
				else
				{
					return (string)this.InternalName;
				}
			}
		}

		#region Properties

		/// <summary>
		/// The default value comes from GetDefaultValue and the visibility from IsVisibleProperty,
		/// both in this class.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolverAttribute("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[NodePropertyDefinition]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}

		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[NodePropertyDefinition]
		public Align_Enum Align
		{
			get { return GetPropertyValue<Align_Enum>("Align"); }
			set { this.SetPropertyValue("Align", value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		public VerticalAlign_Enum VerticalAlign
		{
			get { return GetPropertyValue<VerticalAlign_Enum>("VerticalAlign"); }
			set { this.SetPropertyValue("VerticalAlign", value); }
		}
		/// <summary>
		/// Values are checked by MeasureValidResolver; the empty default means no height is set.
		/// </summary>
		[Category("Size")]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { this.SetPropertyValue("Height", value); }
		}
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[Category("Size")]
		[DefaultValue("")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { this.SetPropertyValue("Width", value); }
		}

		#endregion

		#region Visible
		/// <summary>
		/// Align, VerticalAlign, Height and Width are visible only when the root form's generator
		/// is not Responsive, and ResponsiveSizes only when it is. Each branch reads the generator
		/// from the root element taken as a WebFormNode.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Align")
			{
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive;
			}
			else if (propertyName == "VerticalAlign")
			{
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive;
			}
			else if (propertyName == "Height")
			{
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive;
			}
			else if (propertyName == "Width")
			{
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive;
			}
			else if (propertyName == "ResponsiveSizes")
			{
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
			}
			else
			{
				// Any property that uses a visibility resolver attribute but has no branch above
				// ends here with an exception, so adding such a property needs a matching branch.
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}
		#endregion

		#region Default Values
		/// <summary>
		/// Only ResponsiveSizes has a computed default. The method returns true only when the
		/// helper produced a non-null value. Any other property name throws instead of returning
		/// false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "ResponsiveSizes")
			{
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}
			else
			{
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			return value != null;
		}
		#endregion

		/// <summary>
		/// The row and cell layout is computed entirely by WebFormHelper from this node.
		/// </summary>
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

        /// <summary>
        /// Builds markup in three steps on one builder: open a cell, let the helper append the
        /// attribute markup through the ref parameter, then close the cell.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder code;
            code = new StringBuilder();

            // Enum.GetName passes the enum member names, not their numbers, together with the raw
            // Width and Height strings.
            code.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), this.Align), Enum.GetName(typeof(VerticalAlign_Enum), this.VerticalAlign),
                this.Width, this.Height));
            WebFormHelper.GenerateAttributesInFormSection(this, ref code, webFormPart);
            code.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());

            return code.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder code;
            string controlName = string.Empty;
            code = new StringBuilder();
            // Gets the runtime name of the table declared by the ControlDef attribute on this
            // class.
            controlName = (string)this.GetControlNameFromId("ColumnContainerTable");
            ((this.FormDesignerPart.RootElement) as WebFormNode).NonDeletableTables.Add(controlName);
            // The responsive markup targets the container table by name and uses this column's
            // ResponsiveSizes.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(controlName, ResponsiveSizes, this, ref code, webFormPart);

            return code.ToString();
        }

        /// <summary>
        /// The FiltersNode check comes first, so a column under both a FiltersNode and an
        /// AttributesNode gets only the four filter types.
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
				// AttributeNode and the other input types are added only under an AttributesNode.
				// The content types after this block are offered in every case outside filters.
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
				// SDTVariableNode is allowed only when CommonHelpers reports that the node is
				// inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}
			// These layout containers are allowed in every case, filters included.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}
		/// <summary>
		/// Inside a FiltersNode the sequence is empty. Otherwise each enumeration yields eight new
		/// command instances for adding grids, attributes, an SDT and multiple selection.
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

		#region Help

		/// <summary>
		/// Returns a fixed help page id for column nodes.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19990;
		}

		#endregion
	}
}
