/*
 * Defines the designer node for a column in a web panel form. Its size and alignment properties
 * are shown or hidden depending on whether the root web form uses the Bootstrap generator.
 * GetWebForm wraps the generated attributes section in a cell built from Align, VerticalAlign,
 * Width and Height. GetAbstractWebForm registers the column's container table on the root
 * WebFormNode and emits responsive attributes from ResponsiveSizes. The child types and commands
 * it offers shrink when the column sits inside a FiltersNode, and several members cast the form's
 * root element to WebFormNode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Jalnora.Architecture.Common.Entities;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resolvers;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using Jalnora.Udm.Framework.Structure;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Widgets;
using Jalnora.SELDAZO.ObjectDesigner.Packages;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using System.ComponentModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.Support;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("Column", false, "LanviRa.Resources.Icons, Column", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDefAttribute("ColumnContainerTable", ControlType_Enum.HTML, ControlVisibilityType_Enum.WPF, "ColumnContainerTable_{InternalName}", true)]
	public partial class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		public override string InternalCaption
		{
			get
			{
				// A null or empty InternalName falls back to the base caption, so the node never
				// shows a blank label.
				if (string.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}

				return InternalName;
			}
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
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

		[DefaultValue("")]
		[NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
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

        [DefaultValue("")]
		[NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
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

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Splits the layout properties into two exclusive groups by generator. Width, Height,
			// Align and VerticalAlign show only for non-Bootstrap forms, and ResponsiveSizes shows
			// only for Bootstrap, so exactly one group is visible at a time. Any other property
			// name reaches the throw below, so a new property with a visible resolver needs a case
			// here.
			switch (propertyName)
			{
				case "Width":
				case "Height":
				case "Align":
				case "VerticalAlign":
					return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Bootstrap);

				case "ResponsiveSizes":
					return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Bootstrap);
			}

			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// ResponsiveSizes is the only property with a default resolver; any other name throws.
			// The result reports whether the helper produced a value, so a null default returns
			// false.
			switch (propertyName)
			{
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			return value != null;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// Enum.GetName turns each alignment into its member name and yields null for a value
			// the enum does not define. Width and Height pass through as the raw measure strings.
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), Align), Enum.GetName(typeof(VerticalAlign_Enum), VerticalAlign), this.Width, this.Height));

			// The builder is passed by ref so the helper appends the column's attributes directly
			// between the opening cell and the EndCell appended next.
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());
			return sb.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// The same control name is both recorded in the root's NonDeletableTables and used to
			// generate the responsive attributes, so the container table it names is kept when the
			// form is regenerated.
			string fullyQualifiedName = this.GetControlNameFromId("ColumnContainerTable");

			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(fullyQualifiedName);

			WebFormHelper.GenerateResponsiveAttributesInFormSection(fullyQualifiedName, ResponsiveSizes, this, ref sb, webFormPart);

			return sb.ToString();
		}

		protected override IEnumerable<System.Type> GetSupportChildsTypes()
		{
			BaseDesignerNode parent = this;
			// The FiltersNode check comes first, so a column inside both a filters section and an
			// attributes section gets the short filter list. A column inside filters yields 4
			// types plus the 4 common ones at the end, 8 in total.
			if (parent.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Outside filters, an AttributesNode ancestor adds 4 data-entry types ahead of the
				// 14 general types. With the 4 common types this gives 22, or 23 when the column
				// is inside an SDT. Without an AttributesNode ancestor the counts are 18 and 19.
				if (parent.IsInsideParentType<AttributesNode>())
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
				if (CommonHelpers.IsInsideSDT(parent))
				{
					yield return typeof(SDTVariableNode);
				}
			}
			// These four container and separator types are yielded on every path, filter or not.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			BaseDesignerNode parent = this;
			// Inside a FiltersNode the iterator yields no commands at all. Elsewhere it offers the
			// eight grid, attribute, SDT and multiple-selection additions.
			if (!parent.IsInsideParentType<FiltersNode>())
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
			yield break;
		}
		public override int GetHelpPageId()
		{
			// A fixed identifier, returned the same way whatever the node's state or placement.
			return 19990;
		}
	}
}
