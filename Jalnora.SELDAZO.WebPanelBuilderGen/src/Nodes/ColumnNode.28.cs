using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Artech.Common.Framework.Selection;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Wrappers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Editors.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Node for defining a Grid's Column
	/// </summary>
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("ColumnContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.VisibleOnly, "ColumnContainerTable_{InternalName}", true)]
	public class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		/// <summary>
		/// Property InternalCaption
		/// </summary>
		public override string InternalCaption
		{
			get { return (string.IsNullOrEmpty(InternalName)) ? base.InternalCaption : InternalName; }
		}

		#region Properties

		/// <summary>
		/// Property ResponsiveSizes definition
		/// </summary>
		/// <returns></returns>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>(nameof(ResponsiveSizes)); }
			set { SetPropertyValue(nameof(ResponsiveSizes), value); }
		}

		/// <summary>
		/// Property Align definition
		/// </summary>
		/// <returns></returns>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Align_Enum Align
		{
			get { return GetPropertyValue<Align_Enum>(nameof(Align)); }
			set { SetPropertyValue(nameof(Align), value); }
		}

		/// <summary>
		/// Property VerticalAlign definition
		/// </summary>
		/// <returns></returns>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public VerticalAlign_Enum VerticalAlign
		{
			get { return GetPropertyValue<VerticalAlign_Enum>(nameof(VerticalAlign)); }
			set { SetPropertyValue(nameof(VerticalAlign), value); }
		}

		/// <summary>
		/// Property Height definition
		/// </summary>
		/// <returns></returns>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("")]
		[Category("Size")]
		public string Height
		{
			get { return GetPropertyValue<string>(nameof(Height)); }
			set { SetPropertyValue(nameof(Height), value); }
		}

		/// <summary>
		/// Property Width definition
		/// </summary>
		/// <returns></returns>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue("")]
		[Category("Size")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		public string Width
		{
			get { return GetPropertyValue<string>(nameof(Width)); }
			set { SetPropertyValue(nameof(Width), value); }
		}
		#endregion


		/// <summary>
		/// Determines if any property is visible or not
		/// </summary>
		/// <param name="propertyName">Name of the property</param>
		/// <param name="propertyBag">The properties bag</param>
		/// <returns>True if [is visible property] [the specified property name]</returns>
		/// <exception cref="WebPanelDesignerException"></exception>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Align, VerticalAlign, Width and Height are shown only when a non-default layout
			// generator is selected, and ResponsiveSizes only under the default one, so exactly
			// one of the two groups is visible at a time. Adding another property with an
			// OnParentChange visible resolver needs a branch here, or the throw below fires.
			if (propertyName == nameof(Align) || propertyName == nameof(VerticalAlign) || propertyName == nameof(Width) || propertyName == nameof(Height))
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum);
			else if (propertyName == nameof(ResponsiveSizes))
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum);
			else
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}


		/// <summary>
		/// Sets the default value for the models design properties .
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		/// <param name="properties">The properties.</param>
		/// <param name="value">The value.</param>
		/// <returns>
		/// <c>true</c> if the specified property name has default value; otherwise, <c>false</c>.
		/// </returns>
		/// <exception cref="WebPanelDesignerException"></exception>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Only ResponsiveSizes has a default resolver (OnAddOrRemoveNode). Any other property
			// name routed here throws instead of quietly getting no default.
			if (propertyName == nameof(ResponsiveSizes))
			{
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}
			else
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			// A null from the helper means no default exists, so false is returned and the
			// property keeps its own value.
			return (value != null);
		}

		/// <summary>
		/// Gets the rows and cells of this node
		/// </summary>
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// Gets the Web part representation in XML format (HTML for a WebPanel)
		/// </summary>
		/// <param name="webFormPart">The web form part.</param>
		/// <returns>
		/// The WebPanel XML Representation
		/// </returns>
		public string GetWebForm(WebFormPart webFormPart)
		{
			var stringBuilder = new StringBuilder();

			// The enum names, not their numeric values, are passed as the cell's alignment text.
			// Width and Height go through as typed, and an empty string is their declared default.
			stringBuilder.Append(WebFormHelper.BeginCell(
									Enum.GetName(typeof(Align_Enum), Align),
									Enum.GetName(typeof(VerticalAlign_Enum), VerticalAlign),
									Width,
									Height));
			// The contents must be written between BeginCell and EndCell so they end up inside
			// this column's cell. The helper appends to the same builder.
			WebFormHelper.GenerateAttributesInFormSection(this, ref stringBuilder, webFormPart);
			stringBuilder.Append(WebFormHelper.EndCell());

			return stringBuilder.ToString();
		}


		/// <summary>
		/// Gets the web form.
		/// </summary>
		/// <returns></returns>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			var result = new StringBuilder();
			// The name follows the ColumnContainerTable_{InternalName} pattern from the ControlDef
			// on this class, so it depends on InternalName.
			var fullHtmlTable = (string)GetControlNameFromId("ColumnContainerTable");
			((WebFormNode)this.FormDesignerPart.RootElement).NonDeletableTables.Add(fullHtmlTable);
			// This path uses ResponsiveSizes instead of the Align/Width/Height settings that
			// GetWebForm uses. That matches the property visibility rule above.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(
				fullHtmlTable,
				this.ResponsiveSizes,
				this,
				ref result,
				webFormPart);

			return result.ToString();
		}

		/// <summary>
		/// Returns the supported childs by this node, for this the FW will call
		/// this method on run-time
		/// </summary>
		/// <returns></returns>
		protected override IEnumerable<System.Type> GetSupportChildsTypes()
		{
			// If I am inside a filter node
			if (this.IsInsideParentType<FiltersNode>())
			{
				// Inside a filter only these four element kinds are offered, plus the shared
				// layout containers appended at the end.
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// If the parent is an attribute section
				if (this.IsInsideParentType<AttributesNode>())
				{
					// Attribute-level children are allowed only when the column sits within an
					// attributes section. The general elements below are offered either way.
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

				// SDT variables can be added only when the column is inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}

			// Groups, columns, tabs and separators are offered in every context, including inside
			// filters.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		/// <summary>
		/// Returns the list of the commands that can be used with this node
		/// </summary>
		/// <returns></returns>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Inside a filter node no commands are offered
			if (this.IsInsideParentType<FiltersNode>())
				yield break;

			// These commands are never offered inside a filter, which matches the reduced child
			// list there.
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
		/// Returns the Help Page ID for this node instance
		/// </summary>
		/// <returns>The Help Page ID</returns>
		public override int GetHelpPageId()
		{
			return 19990;
		}
	}
}
