/*
 * Models one column cell of a web panel layout in the designer and turns it into form markup in
 * one of two ways, chosen by the root WebFormNode's WebFormGenerator setting. Under
 * WorkWithForWebAbstract, GetAbstractWebForm registers the column's container table on the root
 * and emits responsive attributes into it. For any other generator, GetWebForm wraps the attribute
 * output in a begin/end cell pair. Property visibility follows the same switch, and the allowed
 * children and commands shrink when the column sits under a FiltersNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using Artech.Architecture.UI.Framework.Impls;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Misc;
using Jalnora.SELDAZO.WebPanelBuilderGen.Picture;
using Artech.Udm.Framework;
using LanviRa.Resources;

using Artech.Common.Properties;

using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof (Icons), InternalNameVisible = true,
			InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("ColumnContainerTable", ControlType_Enum.Single, ControlVisibilityType_Enum.AlwaysVisible,
		"ColumnContainerTable_{InternalName}", true)]
	public class ColumnNode : BaseDesignerNode , IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		public override String InternalCaption
		{
			// Falls back to the base caption when InternalName is null or empty, so an unnamed
			// column still shows a caption.
			get { return String.IsNullOrEmpty((string) InternalName) ? (string) base.InternalCaption : InternalName; }
		}

		/// <summary>
		/// Values live in the node's property bag under string keys. These keys must match the
		/// names used in IsVisibleProperty and GetDefaultValue, or those resolvers throw.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Align_Enum Align
		{
			get { return GetPropertyValue<Align_Enum>("Align"); }
			set { SetPropertyValue("Align", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public VerticalAlign_Enum VerticalAlign
		{
			get { return GetPropertyValue<VerticalAlign_Enum>("VerticalAlign"); }
			set { SetPropertyValue("VerticalAlign", value); }
		}

		[NodePropertyDefinition(ValidResolverType = typeof (MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Size")]
		[DefaultValue("")]
		public String Height
		{
			get { return GetPropertyValue<String>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Size")]
		[DefaultValue("")]
		public String Width
		{
			get { return GetPropertyValue<String>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		/// <summary>
		/// The four fixed-layout properties and ResponsiveSizes are visible under opposite
		/// conditions, so for a given generator exactly one group shows. Any property name not
		/// listed throws instead of returning a default.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Align":
				case "Width":
				case "Height":
				case "VerticalAlign":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WorkWithForWebAbstract;
				case "ResponsiveSizes":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WorkWithForWebAbstract;
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// ResponsiveSizes is the only property with a default resolver, and the result is true
		/// only when the helper returns a non-null value. Any other name throws, so adding the
		/// default-value resolver attribute to another property needs a new case here.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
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
		/// The order matters. BeginCell opens the cell using the enum names of Align and
		/// VerticalAlign and the raw Width and Height strings. The attribute helper then appends
		/// into the same builder through ref, and EndCell closes the cell around that output.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder WebForm = new StringBuilder();

			WebForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), this.Align), Enum.GetName(typeof(VerticalAlign_Enum), this.VerticalAlign), this.Width, this.Height));
			WebFormHelper.GenerateAttributesInFormSection(this, ref WebForm, webFormPart);
			WebForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());

			return WebForm.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder WebForm = new StringBuilder();
			// The name comes from the ControlDef entry "ColumnContainerTable", whose pattern is
			// ColumnContainerTable_{InternalName}. A column named Main therefore yields
			// ColumnContainerTable_Main.
			string tableForAttributes = (string)GetControlNameFromId("ColumnContainerTable");
			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(tableForAttributes);
			WebFormHelper.GenerateResponsiveAttributesInFormSection(tableForAttributes, ResponsiveSizes, this, ref WebForm, webFormPart);

			return WebForm.ToString();
		}
		#endregion

		/// <summary>
		/// FiltersNode is checked first, so a column under both a FiltersNode and an AttributesNode
		/// gets the filter list. That list has eight types: Variable, Action, ActionGroup and
		/// TextBlock, plus the four layout containers yielded at the end.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Under an AttributesNode, the attribute-level types are offered in addition to
				// the general list below, not instead of it.
				if (IsInsideParentType<AttributesNode>())
				{
					yield return typeof (VariableNode);
					yield return typeof (AttributeNode);
					yield return typeof (ActionNode);
					yield return typeof (ActionGroupNode);
				}
				yield return typeof (ActionsNode);
				yield return typeof (AttributesNode);
				yield return typeof (WebComponentNode);
				yield return typeof (EmbeddedPageNode);
				yield return typeof (ImageNode);
				yield return typeof (TextBlockNode);
				yield return typeof (GridNode);
				yield return typeof (LayoutGridNode);
				yield return typeof (LayoutContentNode);
				yield return typeof (FreeStyleGridNode);
				yield return typeof (MultipleSelectionNode);
				yield return typeof (UserRegionNode);
				yield return typeof (QueryViewerNode);
				yield return typeof(WizardMainNode);

				// SDTVariableNode is offered only when the column is nested inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof (SDTVariableNode);
				}
			}
			// These four layout containers are yielded in every case.
			yield return typeof (GroupNode);
			yield return typeof (ColumnsNode);
			yield return typeof (TabsNode);
			yield return typeof (LineSeparatorNode);
		}

		#region IGetCommands members
		/// <summary>
		/// A column inside a FiltersNode offers no commands. Anywhere else it offers these eight
		/// commands in the order shown.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (IsInsideParentType<FiltersNode>())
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

		#region IGetHelpPageId Members

		public override int GetHelpPageId()
		{
			return 19990;
		}

		#endregion
	}
}
