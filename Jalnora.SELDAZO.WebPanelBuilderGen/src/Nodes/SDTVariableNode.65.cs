/*
 * Defines part of a designer node for a structured-data-type variable: its stored appearance and
 * responsive-design properties, and the rules that decide which properties the editor shows. Each
 * property reads and writes the node's property store under a string key equal to its own name, so
 * renaming a property means changing both strings. IsVisibleProperty answers per property name
 * from the parent node type, the root form's generator, this node's own flags and values in the
 * supplied property bag. NeedShowGridKey supplies the grid-key case.
 */
using System.Drawing.Design;
using System.ComponentModel;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.RulesEngine;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Procedure;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Pattern;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.Interfaces;
using Jalnora.SELDAZO.Common.SDK;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.Common.Structure;
using Jalnora.SELDAZO.Common.Utilities;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Menu;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.PatternParts.Parts.SDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Types.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utilities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resolvers;

using LanviRa.Resources;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The control and variable templates below embed {InternalName}, so each generated name, such
	// as SDTVar_{InternalName} for the variable itself, depends on this node's internal name;
	// editing a template changes the names the generated form refers to.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]

	[ControlDef("Label", ControlType.NORMAL, ControlVisibilityType.SOURCE, "TextBlock_var_{InternalName}", true)]

	[ControlDef("RequiredTextBlock", ControlType.NORMAL, ControlVisibilityType.SOURCE, "TextBlock_var_Required_{InternalName}", true)]

	[ControlDef("LeftText", ControlType.NORMAL, ControlVisibilityType.SOURCE, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType.NORMAL, ControlVisibilityType.SOURCE, "{InternalName}_var_RightText", true)]
	[ControlDef("ContextHelpImage", ControlType.NORMAL, ControlVisibilityType.SOURCE, "{InternalName}_var_ContextHelpImage", true)]

	[ControlDef("Variable", ControlType.NORMAL, ControlVisibilityType.SOURCE, "SDTVar_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType.NORMAL, ControlVisibilityType.SOURCE, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType.NORMAL, ControlVisibilityType.SOURCE, "Table_Container_{InternalName}", true)]

	[VariableDef("SelectionSummaryVariable", VariableVisibilityType.SOURCE, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType.SOURCE, "S_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType.SOURCE, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType.SOURCE, "GridKey_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip , IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		#region "Properties"
		#region Right Text
		// Shown only while the node is visible and RightText is non-empty; see the RightTextTheme
		// case in IsVisibleProperty.
		[Description("Right Text Class")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseClassType(BaseClassTypesEnum.TextRightType)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("RightText")]
		public ClassType RightTextTheme
		{
			// The key string must stay identical to the property name, because IsVisibleProperty
			// and the resolvers look values up by that name.
			get { return GetPropertyValue<ClassType>("RightTextTheme"); }
			set { SetPropertyValue("RightTextTheme", value); }
		}
		#endregion

		#region Responsive Design

		#region Auto Resize
		// When true, IsVisibleProperty hides Width and Height, since the size is then not set by
		// hand.
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		public bool AutoResize
		{
			get { return GetPropertyValue<bool>("AutoResize"); }
			set { SetPropertyValue("AutoResize", value); }
		}
		#endregion

		#region Width
		// Values are checked by MeasureValidResolver; the field is visible only while AutoResize
		// is false.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}
		#endregion

		#region Height
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}
		#endregion

		#region Show In Extra Small
		// All four ShowIn flags share one visibility rule: shown only when the parent is a
		// grid-columns node and the root form uses the HTML generator.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool ShowInExtraSmall
		{
			get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
			set { SetPropertyValue("ShowInExtraSmall", value); }
		}
		#endregion

		#region Show In Small
		// The defaults chain upward: ShowInSmall names ShowInMedium as its default source,
		// ShowInMedium names ShowInLarge, and ShowInLarge defaults to true.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		public bool ShowInSmall
		{
			get { return GetPropertyValue<bool>("ShowInSmall"); }
			set { SetPropertyValue("ShowInSmall", value); }
		}
		#endregion

		#region Show In Medium
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		public bool ShowInMedium
		{
			get { return GetPropertyValue<bool>("ShowInMedium"); }
			set { SetPropertyValue("ShowInMedium", value); }
		}
		#endregion

		#region Show In Large
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		[DefaultValue(true)]
		public bool ShowInLarge
		{
			get { return GetPropertyValue<bool>("ShowInLarge"); }
			set { SetPropertyValue("ShowInLarge", value); }
		}

		#endregion
		#endregion

		// Decides editor visibility for one named property. Some cases read this node's own
		// current values (Visible, Readonly, Required) while others read the supplied property
		// bag, so the answer can mix stored state with pending edits. Any name without a case
		// throws, so a new property routed here needs its own case.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "LeftText":
				case "RightText":
					// Exact type comparison, so a subclass of GridColumnsNode does not qualify,
					// unlike the `is` checks used for ConditionalCellClasses and the ShowIn flags.
					return Visible && GetParent().GetType() == typeof(GridColumnsNode);

				case "LeftTextTheme":
					// A null or empty LeftText hides its theme, because there is no text to style.
					return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));

				case "RightTextTheme":
					return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));

				case "DescriptionTheme":
					// Unlike the text themes, this does not depend on Visible.
					return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && GetParent().GetType() == typeof(GridColumnsNode);

				case "Tooltip":
					return propertyBag.GetPropertyValue<bool>("Visible");

				case "AlternateText":
				{
					// With no item selected the result is null and AlternateText stays hidden; it
					// shows only for an item based on an image type.
					SDTItem selectedItem = PropertyToSDTITem(propertyBag);
					return (selectedItem != null && IsImageVariable(selectedItem.SDTBasedOn, Instance.Model));
				}

				case "Height":
					// Example: AutoResize true hides both Height and Width; false shows both.
					return !propertyBag.GetPropertyValue<bool>("AutoResize");

				case "Width":
					return !propertyBag.GetPropertyValue<bool>("AutoResize");

				case "SelectedKey":
					return NeedShowGridKey;

				case "AllowRuntimeColumnSelection":
					// Needs both a grid-columns parent and the grid's runtime column selection
					// option; SelectedByDefault further requires this node's own
					// AllowRuntimeColumnSelection.
					return (GetParent() is GridColumnsNode) && (GetParent().GetParent() as GridNode).AllowRuntimeColumnSelection;

				case "SelectedByDefault":
					return (GetParent() is GridColumnsNode) && (GetParent().GetParent() as GridNode).AllowRuntimeColumnSelection && AllowRuntimeColumnSelection;

				case "ReturnOnClick":
					// Click-return behaviour is offered only for read-only variables.
					return Readonly;

				case "MaxNumbersOfLines":
					// Always hidden for this node type, whatever the bag holds.
					return false;

				case "ConditionalCellClasses":
					return GetParent() is GridColumnsNode;

				case "NoSkip":
					return GetParent().GetType() == typeof(GridColumnsNode);

				case "InviteMessage":
					return !propertyBag.GetPropertyValue<bool>("Readonly");

				case "ContextualHelpValue":
					return propertyBag.GetPropertyValue<bool>("Visible") && !propertyBag.GetPropertyValue<bool>("ReadOnly");

				case "Required":
					return Visible && !propertyBag.GetPropertyValue<bool>("Readonly");

				case "RequiredSymbol":
				case "RequiredSymbolTheme":
					// The required symbol appears only for an editable, required field and never
					// when the root form uses the HTML generator.
					return Required && !Readonly && (Instance.RootNode as WebFormNode).Generator != WebFormGenerators.HTML;

				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
					return (GetParent() is GridColumnsNode) && (Instance.RootNode as WebFormNode).Generator == WebFormGenerators.HTML;

				default:
					// The error message carries both the property name and this node's name.
					throw new WebPanelDesignerException(string.Format(Errors.UNDETERMINED_VISIBLE_PROPERTY, propertyName, NodeName));
			}
		}


		// True only when the node sits inside a grid whose columns are not forced read-only; this
		// decides whether SelectedKey is shown.
		internal bool NeedShowGridKey
		{
			get
			{
				BaseGridNode grid = GetBaseGridNodeIfInsideGrid();

				// Outside any grid the lookup yields null, giving false.
				return grid != null && (!grid.ColumnsAsReadonly);
			}
		}
		#endregion
	}
}
