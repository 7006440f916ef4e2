/*
 * Models one column of a web panel layout in the designer: what child nodes it accepts, which
 * properties it shows, which add commands it offers, and how it turns into web form markup. Where
 * the node sits in the tree decides its child types and commands, so a column under a FiltersNode
 * is much more limited than one elsewhere. The root WebFormNode's generator setting decides
 * whether the fixed layout properties or the responsive sizes are shown. GetWebForm wraps the
 * generated section content in a table cell, while GetAbstractWebForm registers the column's
 * container table on the root and emits responsive markup.
 */
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System;
using System.ComponentModel;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ColumnContainerTable", ControlType_Enum.HTML, ControlVisibilityType_Enum.HTML_DESIGN, "ColumnContainerTable_{InternalName}", true)]
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true,
		InternalNameDescription = "ControlName",
		CaptionProperties = "InternalName")]
	public class ColumnNode : BaseDesignerNode, IWebFormGenerator,
		IGetCommands,
		IAbstractWebFormGenerator,
		INodeGetDefaultValue,
		INodeIsVisibleProperty,
		IGetRowsCells
	{
		#region Non-Public Methods

		/// <summary>
		/// Under a FiltersNode the column accepts only variables, actions, action groups and text
		/// blocks, plus the four shared containers at the end, so eight types in all. Elsewhere it
		/// accepts the full set of content nodes.
		/// </summary>
		protected override System.Collections.Generic.IEnumerable<Type> GetSupportChildsTypes()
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
				// Inside an AttributesNode, variables, attributes and actions can be placed
				// directly in the column, ahead of the general list.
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
				//Layout Container
				yield return typeof(LayoutContentNode);
				yield return typeof(FreeStyleGridNode);
				yield return typeof(MultipleSelectionNode);
				yield return typeof(UserRegionNode);
				yield return typeof(QueryViewerNode);
				yield return typeof(WizardMainNode);
				// SDT variables are offered only when CommonHelpers finds this node inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}
			// These four types are returned on every path, so any column can hold groups, nested
			// columns, tabs and separators.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}
		#endregion

		#region Public methods

		public override string InternalCaption
		{
			get
			{
				// The cast shows InternalName is not typed as string. When it is null or empty the
				// base caption is used, otherwise the control name becomes the caption.
				if (String.IsNullOrEmpty((string)InternalName))
					return (string)base.InternalCaption;

				return (string)InternalName;
			}
		}

		#region ResponsiveSize

		/// <summary>
		/// The property key string must match the "ResponsiveSizes" cases in IsVisibleProperty and
		/// GetDefaultValue below.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}

		#endregion

		#region Align

		public enum Align_Enum
		{
			Default = 0,
			Left,
			Center,
			Right,
			Justify
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Align_Enum Align
		{
			get { return base.GetPropertyValue<Align_Enum>("Align"); }
			set { SetPropertyValue("Align", value); }
		}
		#endregion

		#region VerticalAlign

		public enum VerticalAlign_Enum
		{
			/// <summary>
			/// Default (0) means no value has been chosen. GetWebForm still passes its name,
			/// "Default", to BeginCell, as it does for Align.
			/// </summary>
			[Description("Not set")]
			Default = 0,
			Top,
			Middle,
			Bottom,
			Baseline
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public VerticalAlign_Enum VerticalAlign
		{
			get { return base.GetPropertyValue<VerticalAlign_Enum>("VerticalAlign"); }
			set { SetPropertyValue("VerticalAlign", value); }
		}


		#endregion

		#region Height

		/// <summary>
		/// Height and Width are free-form strings checked by MeasureValidResolver and default to
		/// empty. They are passed unchanged to BeginCell.
		/// </summary>
		[Category("Size")]
		[NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Height { get { return base.GetPropertyValue<string>("Height"); } set { SetPropertyValue("Height", value); } }

		#endregion

		#region Width

		[Category("Size")]
		[NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Width { get { return base.GetPropertyValue<string>("Width"); } set { SetPropertyValue("Width", value); } }
		#endregion

		#region INodeIsVisibleProperty Members

		/// <summary>
		/// Align, VerticalAlign, Height and Width are visible only when the root generator is not
		/// Dynamic, and ResponsiveSizes only when it is, so each property is visible under exactly
		/// one generator setting. Any other name throws, so a new property that uses the visibility
		/// resolver needs its own case here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Align":
				case "VerticalAlign":
				case "Height":
				case "Width":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Dynamic;
				case "ResponsiveSizes":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Dynamic;
				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		#endregion

		#endregion

		#region INodeGetDefaultValue Members

		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			// value is cleared first so the out parameter is always assigned. The method returns
			// true only when the helper produced a non-null default.
			value = null;
			switch (propertyName)
			{
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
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

		#region IBaseDesignerNodeWebFormImplementable Members

		/// <summary>
		/// The order of steps matters. BeginCell opens a cell from the enum names of Align and
		/// VerticalAlign plus the raw Width and Height, for example "Center", "Default", "100%",
		/// "". The section content is then appended into the same builder through ref, and EndCell
		/// closes the cell around it.
		/// </summary>
		public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), Align), Enum.GetName(typeof(VerticalAlign_Enum), VerticalAlign), Width, Height));

			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());

			return sb.ToString();
		}

		#endregion

		#region Implementation of IBaseDesignerNodeAbstractWebFormImplementable

		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// The id "ColumnContainerTable" matches the ControlDef on the class, whose name
			// pattern is "ColumnContainerTable_{InternalName}".
			string controlName = (string)this.GetControlNameFromId("ColumnContainerTable");

			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(controlName);
			WebFormHelper.GenerateResponsiveAttributesInFormSection(controlName, this.ResponsiveSizes, this, ref sb, webFormPart);

			return sb.ToString();
		}

		#endregion

		#region IGetCommands Members

		public System.Collections.Generic.IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// A column inside a FiltersNode offers no commands. Elsewhere the same eight add
			// commands are always returned, in a fixed order.
			if (this.IsInsideParentType<FiltersNode>())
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

		#endregion

		#region Public members
		public override int GetHelpPageId()
		{
			return 19990;
		}
		#endregion
	}
}
