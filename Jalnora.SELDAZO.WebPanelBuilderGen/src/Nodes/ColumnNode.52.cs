/*
 * Represents a column in a web panel designer tree and turns it into form markup. Its layout
 * properties show or hide depending on the root WebFormNode's generator. When that generator is
 * Bootstrap, only ResponsiveSizes is visible and GetAbstractWebForm emits responsive markup. For
 * any other generator, Align, VerticalAlign, Width and Height are visible and GetWebForm wraps the
 * attributes section in a cell. The node's ancestors decide which child node types and which
 * commands it offers.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using System.ComponentModel;

	using Artech.Common.Properties;
	using Artech.Common.Helpers;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Definitions;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;

	using LanviRa.Resources;

	using Jalnora.SELDAZO.Common.Helpers;
	using Artech.Genexus.Common.Resolvers;
	using Artech.Genexus.Common.CustomTypes;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

	/// <summary>
	/// The ControlDef id "ColumnContainerTable" is the same string GetAbstractWebForm passes to
	/// GetControlNameFromId, so the two must stay in step.
	/// </summary>
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("ColumnContainerTable", ControlType_Enum.ContainerTable, ControlVisibilityType_Enum.Visible, "ColumnContainerTable_{InternalName}", true)]
	public class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		/// <summary>
		/// The default for this property comes from GetDefaultValue, and its visibility comes from
		/// IsVisibleProperty.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public Align_Enum Align
		{
			get { return base.GetPropertyValue<Align_Enum>("Align"); }
			set { base.SetPropertyValue("Align", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public VerticalAlign_Enum VerticalAlign
		{
			get { return base.GetPropertyValue<VerticalAlign_Enum>("VerticalAlign"); }
			set { base.SetPropertyValue("VerticalAlign", value); }
		}

		/// <summary>
		/// The value is a free-text measure checked by MeasureValidResolver. It defaults to an
		/// empty string, and GetWebForm passes it unchanged to BeginCell.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Size")]
		[DefaultValue("")]
		public string Height
		{
			get { return base.GetPropertyValue<string>("Height"); }
			set { this.SetPropertyValue("Height", value); }
		}

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Size")]
		[DefaultValue("")]
		public string Width
		{
			get { return base.GetPropertyValue<string>("Width"); }
			set { this.SetPropertyValue("Width", value); }
		}

		#region IAbstractWebFormGenerator Members

		/// <summary>
		/// The four classic layout properties and ResponsiveSizes get opposite answers, so for a
		/// given generator exactly one of the two groups is visible. Any other property name
		/// throws, so a new property that uses the OnParentChange visible resolver needs its own
		/// branch here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (string.Equals(propertyName, "Height") || string.Equals(propertyName, "VerticalAlign") || string.Equals(propertyName, "Align") || string.Equals(propertyName, "Width"))
			{
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.BOOTSTRAP;
			}

			if (string.Equals(propertyName, "ResponsiveSizes"))
			{ 
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.BOOTSTRAP;
			}

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// Only ResponsiveSizes has a default. A null from the helper returns false, which means no
		/// default is supplied. Any other name throws, as in IsVisibleProperty.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (string.Equals(propertyName, "ResponsiveSizes"))
			{
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
				return value != null;
			}

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// This is the non-Bootstrap path. The attributes section is written between BeginCell and
		/// EndCell, so the cell is opened before and closed after the content. Align and
		/// VerticalAlign are passed by their enum names, for example "Left".
		/// </summary>
		public string GetWebForm(Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder builder = new StringBuilder();
			builder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Align.ToString(), VerticalAlign.ToString(), this.Width, this.Height));
			WebFormHelper.GenerateAttributesInFormSection(this, ref builder, webFormPart);
			builder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());
			return builder.ToString();
		}

		/// <summary>
		/// This is the Bootstrap path. The call is not read-only, because it adds the resolved
		/// control name to the root form's NonDeletableTables every time it runs.
		/// </summary>
		public string GetAbstractWebForm(Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder builder = new StringBuilder();
			string controlName = this.GetControlNameFromId("ColumnContainerTable");
			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(controlName);
			WebFormHelper.GenerateResponsiveAttributesInFormSection(controlName, this.ResponsiveSizes, this, ref builder, webFormPart);
			return builder.ToString();
		}

		#endregion

		/// <summary>
		/// The caption falls back to the base caption when InternalName is null or empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(this.InternalName))
					return base.InternalCaption;
				return this.InternalName;
			}
		}

		#region IGetCommands Members

		/// <summary>
		/// The FiltersNode check comes first, so a column inside both a FiltersNode and an
		/// AttributesNode gets the filter list. In that case it offers Variable, Action, Combo and
		/// TextBlock plus the four container types at the end. Inside an AttributesNode only,
		/// Variable, Attribute, Action and Combo are added ahead of the general list.
		/// SDTVariableNode is offered only inside an SDT.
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
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		/// <summary>
		/// No commands are offered inside a FiltersNode. Everywhere else, the same eight commands
		/// are yielded in a fixed order.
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
		}

		#endregion

		/// <summary>
		/// The help page id is a constant and does not depend on the node's state.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19990;
		}
	}
}
