/*
 * Represents one column of a web panel designer tree and turns it into form markup. Its layout
 * values live in the node's property bag, and the root WebFormNode's generator decides which of
 * them the property grid shows: DynamicGrid shows ResponsiveSizes, while every other generator
 * shows Align, VerticalAlign, Height and Width. GetWebForm wraps the generated attributes in a
 * cell. GetAbstractWebForm instead registers the column's container table with the root as
 * non-deletable and emits responsive attributes for it. Allowed child node types and offered
 * commands both depend on whether the column sits inside a FiltersNode or an AttributesNode.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The container table's name is built from InternalName, and GetAbstractWebForm resolves that
	/// same "ColumnContainerTable" id to a control name.
	/// </summary>
	[ControlDef("ColumnContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.TableRegion, "ColumnContainerTable_{InternalName}", true)]
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = new string[] { "InternalName" })]
	public class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		public override string InternalCaption
		{
			// An unnamed column falls back to the base caption, so a null or empty InternalName
			// still yields a caption.
			get { return string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName; }
		}

		#region Properties

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnAddOrRemoveNode")]
		public Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
		{
			// The bag key must equal the property name, because IsVisibleProperty and
			// GetDefaultValue receive names as plain strings and branch on them.
			get { return GetPropertyValue<Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		public Align_Enum Align
		{
			get { return GetPropertyValue<Align_Enum>("Align"); }
			set { SetPropertyValue("Align", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		public VerticalAlign_Enum VerticalAlign
		{
			get { return GetPropertyValue<VerticalAlign_Enum>("VerticalAlign"); }
			set { SetPropertyValue("VerticalAlign", value); }
		}

		[System.ComponentModel.Category("Size")]
		[NodePropertyDefinition(ValidResolverType = typeof(Genexus.Common.Resolvers.MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[System.ComponentModel.DefaultValue("")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		[System.ComponentModel.Category("Size")]
		[NodePropertyDefinition(ValidResolverType = typeof(Genexus.Common.Resolvers.MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[System.ComponentModel.DefaultValue("")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}
		#endregion

		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			// The two groups are complementary, so exactly one is visible for a given generator:
			// under DynamicGrid, Align returns false and ResponsiveSizes returns true, and under
			// any other generator the reverse holds.
			if (propertyName == "Align" ||
				propertyName == "VerticalAlign" ||
				propertyName == "Height" ||
				propertyName == "Width")
			{
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.DynamicGrid;
			}
			else if (propertyName == "ResponsiveSizes")
			{
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.DynamicGrid;
			}
			else
			{
				// Any other name reaching this method throws, so a new property that carries the
				// visible resolver attribute needs its own branch here.
				throw new WebPanelBuilderGen.Exception.WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			if (propertyName == "ResponsiveSizes")
			{
				// ResponsiveSizes is the only property with a default resolver attribute, and its
				// default is computed by the helper from this node's position.
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}
			else
			{
				throw new WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}

			// A null from the helper makes the method return false, which reports that no default
			// exists.
			return value != null;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sbWebForm = new StringBuilder();

			// Align and VerticalAlign are passed as their enum member names, while Width and
			// Height are passed as raw strings that default to empty.
			sbWebForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), this.Align),
																			   Enum.GetName(typeof(VerticalAlign_Enum), this.VerticalAlign),
																			   this.Width,
																			   this.Height));
			// The contained attributes are generated after BeginCell and before EndCell, so the
			// cell markup encloses them; reordering these calls would put the content outside the
			// cell.
			WebFormHelper.GenerateAttributesInFormSection(this, ref sbWebForm, webFormPart);
			sbWebForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());

			return sbWebForm.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sbWebForm = new StringBuilder();
			// The column's table name is registered in the root's NonDeletableTables on every
			// call, before any markup is produced.
			string node = this.GetControlNameFromId("ColumnContainerTable");
			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(node);
			// The abstract form uses ResponsiveSizes, the property shown under DynamicGrid, rather
			// than the alignment and size values.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(node, this.ResponsiveSizes, this, ref sbWebForm, webFormPart);
			return sbWebForm.ToString();
		}


		#region overriden inherited methods
		// Inside a FiltersNode only four control types are allowed besides the four always yielded
		// at the end. For example, TextBlockNode is accepted there but GridNode is not. Elsewhere
		// the general list applies, and attribute-level controls are added first when an
		// AttributesNode is an ancestor.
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

				// SDTVariableNode is offered only when the column lies inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}

			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// A column inside a FiltersNode offers no commands; any other column offers all eight
			// add commands.
			if (!this.IsInsideParentType<FiltersNode>())
			{
				yield return new WebPanelBuilderGen.Commands.CommandAddGridFromTransaction();
				yield return new WebPanelBuilderGen.Commands.CommandAddGridFromDataProvider();
				yield return new WebPanelBuilderGen.Commands.CommandAddGridFromSDT();
				yield return new WebPanelBuilderGen.Commands.CommandAddAttributesFromTransaction();
				yield return new WebPanelBuilderGen.Commands.CommandAddAttributesFromDataProvider();
				yield return new WebPanelBuilderGen.Commands.CommandAddAttributesFromSDT();
				yield return new WebPanelBuilderGen.Commands.CommandAddSDT();
				yield return new WebPanelBuilderGen.Commands.CommandAddMultipleSelection();
			}
		}
		#endregion

		public override int GetHelpPageId()
		{
			return 19990;
		}
	}
}
