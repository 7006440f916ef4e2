/*
 * Defines a designer node for one form column. It exposes layout properties that the property grid
 * shows or hides according to whether the root web form uses the responsive generator. It renders
 * the column either as a table cell wrapping its attributes section or as a responsive container
 * table. Property values are read and written through the base node's GetPropertyValue and
 * SetPropertyValue by name. The child types and commands it offers depend on whether the column
 * sits inside a filters or attributes node.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Udm.Framework.Base;

using LanviRa.Resources;





namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("ColumnContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Container, "ColumnContainerTable_{InternalName}", true)]
	public class ColumnNode : BaseDesignerNode, IWebFormGenerator , IGetCommands , IAbstractWebFormGenerator , INodeGetDefaultValue , INodeIsVisibleProperty , IGetRowsCells 
	{
		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty, so an unnamed column
		/// still shows a caption.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (String.IsNullOrEmpty(InternalName))
					return base.InternalCaption;
				return InternalName;
			}
		}

		/// <summary>
		/// Shown only under the responsive generator (see IsVisibleProperty). Its default comes
		/// from GetDefaultValue.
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



		/// <summary>
		/// Accepts only what MeasureValidResolver allows. An empty string is the default and means
		/// no height is set. Width below follows the same rules.
		/// </summary>
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue("")]
		[Category("Size")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue("")]
		[Category("Size")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}



		/// <summary>
		/// The four classic layout properties and ResponsiveSizes are mutually exclusive. When
		/// WebFormGenerator is ResponsiveForm, only ResponsiveSizes is visible; otherwise only
		/// Align, VerticalAlign, Height and Width are. Any other property name reaching this
		/// resolver throws, naming the property and this node's Path.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "VerticalAlign" || propertyName == "Align" || propertyName == "Height" || propertyName == "Width")
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveForm;
			if (propertyName == "ResponsiveSizes")
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveForm;
			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// Reports a default only for ResponsiveSizes, and only when the helper yields a non-null
		/// value. A null value returns false, so no default is applied. Any other property name
		/// throws.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "ResponsiveSizes")
			{
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
				return value != null;
			}

			value = null;
			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// The attributes section is appended between BeginCell and EndCell, so its output lands
		/// inside one cell built from Align, VerticalAlign, Width and Height. Reordering these
		/// three steps would leave that content outside the cell.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder str = new StringBuilder();

			str.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Align.ToString(), VerticalAlign.ToString(), Width, Height));

			WebFormHelper.GenerateAttributesInFormSection(this, ref str, webFormPart);

			str.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());

			return str.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder str = new StringBuilder();

			// The id refers to the ControlDef declared on this class, whose name pattern is
			// "ColumnContainerTable_{InternalName}". The resolved name is recorded in the root
			// form's NonDeletableTables before the responsive attributes are generated into that
			// table.
			string tableName = (string)GetControlNameFromId(@"ColumnContainerTable");

			(FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(tableName);

			WebFormHelper.GenerateResponsiveAttributesInFormSection(tableName, ResponsiveSizes, this, ref str, webFormPart);

			return str.ToString();
		}

		/// <summary>
		/// The FiltersNode check comes first, so a column under both a filters and an attributes
		/// node gets the filter set. Inside an attributes node, field-level types are added ahead
		/// of the general list. SDTVariableNode is offered only within an SDT. Every case ends with
		/// the four container types.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				if (IsInsideParentType<AttributesNode>())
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
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		/// <summary>
		/// Inside a filters node no commands are offered. Everywhere else, the eight add-grid,
		/// add-attributes, SDT and multiple-selection commands appear.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (!IsInsideParentType<FiltersNode>())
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

		public override int GetHelpPageId()
		{
			return 19990;
		}
	}
}
