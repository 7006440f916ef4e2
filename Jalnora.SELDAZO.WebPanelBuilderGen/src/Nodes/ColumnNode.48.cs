/*
 * Models a layout column in the web panel designer and turns it into web form text. The root
 * WebFormNode's generator setting decides which layout properties the column shows: Bootstrap3
 * forms get ResponsiveSizes, while other forms get Width, Height, Align and VerticalAlign.
 * GetWebForm wraps the attribute section output in a cell that carries the fixed size and
 * alignment. GetAbstractWebForm names the column's container table, adds that name to the root's
 * NonDeletableTables, and writes the responsive attributes against it. Being nested inside a
 * FiltersNode or an AttributesNode changes which child node types are allowed, and inside a
 * FiltersNode no commands are offered.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("ColumnContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "ColumnContainerTable_{InternalName}", true)]
	public partial class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		#region Overrides

		public override string InternalCaption
		{
			// Falls back to the base caption while InternalName is null or empty, so a column
			// without a name still shows a caption in the tree.
			get { return (String.IsNullOrEmpty(this.InternalName)) ? base.InternalCaption : this.InternalName; }
		}
		#endregion

		#region Designer Properties

		/// <summary>
		/// Its default value comes from GetDefaultValue and its visibility from IsVisibleProperty,
		/// both in this class; only Bootstrap3 forms show it.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}

		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		public Align_Enum Align
		{
			get { return this.GetPropertyValue<Align_Enum>("Align"); }
			set { this.SetPropertyValue("Align", value); }
		}

		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		public VerticalAlign_Enum VerticalAlign
		{
			get { return this.GetPropertyValue<VerticalAlign_Enum>("VerticalAlign"); }
			set { this.SetPropertyValue("VerticalAlign", value); }
		}

		/// <summary>
		/// Kept as free text and checked by MeasureValidResolver rather than parsed here; an empty
		/// string is the declared default.
		/// </summary>
		[Category("Size")]
		[DefaultValue("")]
		[NodePropertyDefinitionAttribute(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		public string Height
		{
			get { return this.GetPropertyValue<string>("Height"); }
			set { this.SetPropertyValue("Height", value); }
		}

		[Category("Size")]
		[DefaultValue("")]
		[NodePropertyDefinitionAttribute(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		public string Width
		{
			get { return this.GetPropertyValue<string>("Width"); }
			set { this.SetPropertyValue("Width", value); }
		}

		#endregion

		#region INodeIsVisibleProperty Members

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Each case reads the generator of the root WebFormNode, and the two groups are exact
			// complements. With Bootstrap3, ResponsiveSizes returns true and the four fixed layout
			// properties return false; with any other generator the results are reversed.
			switch (propertyName)
			{
				case "ResponsiveSizes":
					{
						return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Bootstrap3);
					}
				case "Width":
				case "Height":
				case "Align":
				case "VerticalAlign":
					{
						return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Bootstrap3);
					}
				default:
					{
						// An unlisted property name is treated as a wiring error and throws,
						// rather than being hidden or shown.
						throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
					}
			}
		}
		#endregion

		#region INodeGetDefaultValue Members

		/// <summary>
		/// The result reports whether a default was produced. Only ResponsiveSizes is supported,
		/// and any other name throws instead of returning false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			switch (propertyName)
			{
				case "ResponsiveSizes":
					{
						value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
						break;
					}
				default:
					{
						throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
					}
			}

			// A null from the helper leaves value null and returns false, so the caller gets no
			// default.
			return (value != null);
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}
		#endregion

		#region GetWebForm Members

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder wf = new StringBuilder();

			// The enum values are passed by name, for example Align converted through
			// Enum.GetName. The attribute section must be appended between BeginCell and EndCell
			// so that its output sits inside this cell.
			wf.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), this.Align), Enum.GetName(typeof(VerticalAlign_Enum), this.VerticalAlign), this.Width, this.Height));
			WebFormHelper.GenerateAttributesInFormSection(this, ref wf, webFormPart);

			wf.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());

			return wf.ToString();
		}
		#endregion

		#region GetAbstractWebForm Members

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder wf = new StringBuilder();
			// The id matches the ControlDef declared on the class, whose name pattern is
			// ColumnContainerTable_{InternalName}.
			String columnContainerTableControlName = this.GetControlNameFromId("ColumnContainerTable");
			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(columnContainerTableControlName);
			// This is the same ResponsiveSizes that IsVisibleProperty shows only for Bootstrap3
			// forms.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(columnContainerTableControlName, ResponsiveSizes, this, ref wf, webFormPart);

			return wf.ToString();
		}
		
		#endregion

		#region GetSupportedChilds Members

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			Type node = null;
			// Inside a FiltersNode the column allows just four field-like types and then jumps to
			// the shared types below. For example, it yields VariableNode, ActionNode, ComboNode,
			// TextBlockNode, then GroupNode, ColumnsNode, TabsNode and LineSeparatorNode, eight
			// types in all.
			if ((this as IBaseDesignerNode).IsInsideParentType<FiltersNode>())
			{
				node = typeof(VariableNode);
				yield return node;
				node = typeof(ActionNode);
				yield return node;
				node = typeof(ComboNode);
				yield return node;
				node = typeof(TextBlockNode);
				yield return node;
			}
			else
			{
				// Inside an AttributesNode, field types such as AttributeNode are allowed first;
				// after that the general content types follow in every non-filter case.
				if ((this as IBaseDesignerNode).IsInsideParentType<AttributesNode>())
				{
					node = typeof(VariableNode);
					yield return node;
					node = typeof(AttributeNode);
					yield return node;
					node = typeof(ActionNode);
					yield return node;
					node = typeof(ComboNode);
					yield return node;
				}

				node = typeof(ActionsNode);
				yield return node;
				node = typeof(AttributesNode);
				yield return node;
				node = typeof(WebComponentNode);
				yield return node;
				node = typeof(EmbeddedPageNode);
				yield return node;
				node = typeof(ImageNode);
				yield return node;
				node = typeof(TextBlockNode);
				yield return node;
				node = typeof(GridNode);
				yield return node;
				node = typeof(LayoutGridNode);
				yield return node;
				node = typeof(LayoutContentNode);
				yield return node;
				node = typeof(FreeStyleGridNode);
				yield return node;
				node = typeof(MultipleSelectionNode);
				yield return node;
				node = typeof(UserRegionNode);
				yield return node;
				node = typeof(QueryViewerNode);
				yield return node;
				node = typeof(WizardMainNode);
				yield return node;

				// SDTVariableNode is offered only when the column lies within an SDT context.
				if (CommonHelpers.IsInsideSDT(this))
				{
					node = typeof(SDTVariableNode);
					yield return node;
				}
			}

			// These four structural types are yielded in every branch, so nested groups, columns,
			// tabs and separators are always possible.
			node = typeof(GroupNode);
			yield return node;
			node = typeof(ColumnsNode);
			yield return node;
			node = typeof(TabsNode);
			yield return node;
			node = typeof(LineSeparatorNode);
			yield return node;

			yield break;
		}
		#endregion

		#region IGetCommands Members

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// A column under a FiltersNode exposes no commands at all; everywhere else it offers
			// the same eight add commands in this order.
			if ((this as IBaseDesignerNode).IsInsideParentType<FiltersNode>())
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

		/// <summary>
		/// Returns a fixed help page id, the same for every column node.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19990;
		}
	}
}
