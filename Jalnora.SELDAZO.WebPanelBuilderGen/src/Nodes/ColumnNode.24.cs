/*
 * Represents one column in a web panel designer layout. It shows alignment and size properties
 * when the root web form does not use the responsive generator, and shows ResponsiveSizes when it
 * does. GetWebForm wraps the column's attribute markup in a cell, while GetAbstractWebForm marks
 * the column's container table as non-deletable on the root before emitting responsive markup. The
 * allowed child types and the commands offered depend on whether the column sits inside a filters
 * or attributes section.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Jalnora.Common.Framework;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Resources;
using WebPanelDesignerException = Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException;
using Messages = LanviRa.Resources.Messages;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ControlDef declares a container table whose control name is built from InternalName;
	/// GetAbstractWebForm looks it up by the id "ColumnContainerTable".
	/// </summary>
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("ColumnContainerTable", ControlType_Enum.FormControlStructure, ControlVisibilityType_Enum.AttributesSectionLayout, "ColumnContainerTable_{InternalName}", true)]
	public class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty.
		/// </summary>
		public override string InternalCaption => string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;

		#region Properties
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			// Values live in the base property bag under string keys, so these names must match
			// the cases handled in IsVisibleProperty and GetDefaultValue.
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		#region Align
		public enum Align_Enum
		{
			/// <summary>
			/// Default has an empty UI name, but GetWebForm passes Enum.GetName, so the helper
			/// receives the string "Default".
			/// </summary>
			[PropertyValueUIName(UIName = "")]
			Default,
			[PropertyValueUIName(UIName = "Center")]
			Center,
			[PropertyValueUIName(UIName = "Left")]
			Left,
			[PropertyValueUIName(UIName = "Right")]
			Right
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Align_Enum Align
		{
			get { return GetPropertyValue<Align_Enum>("Align"); }
			set { SetPropertyValue("Align", value); }
		}
		#endregion

		#region VerticalAlign
		public enum VerticalAlign_Enum
		{
			[PropertyValueUIName(UIName = "")]
			Default,
			[PropertyValueUIName(UIName = "Top")]
			Top,
			[PropertyValueUIName(UIName = "Middle")]
			Middle,
			[PropertyValueUIName(UIName = "Bottom")]
			Bottom
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public VerticalAlign_Enum VerticalAlign
		{
			get { return GetPropertyValue<VerticalAlign_Enum>("VerticalAlign"); }
			set { SetPropertyValue("VerticalAlign", value); }
		}
		#endregion

		#region Height

		/// <summary>
		/// Height is a free-form string checked by MeasureValidResolver and is empty by default.
		/// </summary>
		[NodePropertyDefinition(ValidResolverType=typeof(MeasureValidResolver))]
		[DefaultValue("")]
		[Category("Size")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		#endregion
		#region Width
		[NodePropertyDefinition(ValidResolverType=typeof(MeasureValidResolver))]
		[DefaultValue("")]
		[Category("Size")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}
		#endregion
		#endregion
		/// <summary>
		/// The four layout properties and ResponsiveSizes are mutually exclusive: whichever way the
		/// root's WebFormGenerator is set, exactly one group is visible. Any other property name
		/// throws, so a new property carrying the OnParentChange resolver needs a case here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "VerticalAlign":
				case "Width":
				case "Align":
				case "Height":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive;
				case "ResponsiveSizes":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}

		/// <summary>
		/// Only ResponsiveSizes has a default resolver; any other name throws. The return value
		/// reports whether the helper produced a non-null default.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
			return value != null;
		}

		#region IWebFormGenerator

		/// <summary>
		/// The helper's result is cast to a jagged string array of rows and cells.
		/// </summary>
		public string[][] GetRowsCells()
		{
			return (string[][])WebFormHelper.GetRowsCells(this);
		}
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;

			sb = new StringBuilder();
			// The steps must stay in this order: the cell is opened with the alignment names,
			// Width and Height, then the attributes are appended to the same builder by ref, and
			// finally the cell is closed. Dropping EndCell would leave the cell unclosed in the
			// output.
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), Align), Enum.GetName(typeof(VerticalAlign_Enum), VerticalAlign), Width, Height));
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());

			return sb.ToString();
		}

		#endregion

		#region IAbstractWebFormGenerator

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;
			string attributesTableControlName;

			sb = new StringBuilder();

			//Get Attributes Table Control
			attributesTableControlName = (string)GetControlNameFromId("ColumnContainerTable");

			(FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(attributesTableControlName);

			// Before this call, the container table name is resolved from its control id and added
			// to the root's NonDeletableTables, so the table is registered on every abstract
			// generation.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(attributesTableControlName, ResponsiveSizes, this, ref sb, webFormPart);
			
			return sb.ToString();

		}
		#endregion

		/// <summary>
		/// Inside a FiltersNode only four content types are offered. Otherwise the four extra types
		/// apply only under an AttributesNode, and SDTVariableNode only inside an SDT. GroupNode,
		/// ColumnsNode, TabsNode and LineSeparatorNode are yielded in every case; for example, a
		/// filters column allows 4 + 4 = 8 child types.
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
				if (IsInsideParentType<AttributesNode>())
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
				if (CommonHelpers.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		/// <summary>
		/// Filters columns offer no commands at all; everywhere else the same eight add commands
		/// are returned.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (IsInsideParentType<FiltersNode>())
				yield break;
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
		/// Returns a fixed help page id for every column node.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19990;
		}
	}
}
