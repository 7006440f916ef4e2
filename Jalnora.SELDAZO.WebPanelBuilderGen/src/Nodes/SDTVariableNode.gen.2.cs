/*
 * Describes an SDT variable node on a web panel design for the designer. Class attributes register
 * the node and the controls and variables it produces, each named by a pattern built around the
 * node's internal name. The properties read and write their values through the base node's
 * GetPropertyValue and SetPropertyValue under a string key that matches the property name.
 * IsVisibleProperty decides which properties the designer shows, using the node's parent, the form
 * generator and other values in the property bag. NeedShowGridKey asks the enclosing grid, if
 * there is one, whether a key must be shown for row selection.
 */
using System.ComponentModel;
using System.Xml.Serialization;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Tasks;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Architecture.Common.Categories;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using AbstractWebFormGenerators_Enum = Jalnora.SELDAZO.ObjectDesigner.Interop.AbstractWebFormGenerators_Enum;
	using WebFormGenerators_Enum = Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum;
	using SecureConnection_Enum = Jalnora.SELDAZO.ObjectDesigner.Interop.SecureConnection_Enum;
	using RestMethodAuthenticationMode_Enum = Jalnora.SELDAZO.ObjectDesigner.Interop.RestMethodAuthenticationMode_Enum;
	using RestMethodType_Enum = Jalnora.SELDAZO.ObjectDesigner.Interop.RestMethodType_Enum;
	using ApplicationServer_Enum = Jalnora.SELDAZO.ObjectDesigner.Interop.ApplicationServer_Enum;

	// Each ControlDef or VariableDef pairs a logical name, such as "Variable", with a name pattern
	// containing {InternalName}, so the generated names vary per node instance.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("ContextHelpImage", ControlType_Enum.Menu, ControlVisibilityType_Enum.Always, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("TableContainer", ControlType_Enum.Menu, ControlVisibilityType_Enum.Always, "Table_Container_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Menu, ControlVisibilityType_Enum.Always, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Menu, ControlVisibilityType_Enum.Always, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Menu, ControlVisibilityType_Enum.Always, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Menu, ControlVisibilityType_Enum.Always, "{InternalName}_var_RightText", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Always, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Always, "S_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Always, "GridKey_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Menu, ControlVisibilityType_Enum.Always, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Menu, ControlVisibilityType_Enum.Always, "{InternalName}_var_LeftText", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Always, "SelectionSummary_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Menu, ControlVisibilityType_Enum.Always, "SDTVar_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		#region Properties

		// The default comes from the OnParentChange resolver. The property is tied to RightText,
		// and IsVisibleProperty shows it only while RightText is non-empty.
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("RightText")]
		[Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassType(Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassTypesEnum.GridCellsTextBlock)]
		[Description("Right Text Class")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType RightTextTheme
		{
			get { return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("RightTextTheme"); }
			set { SetPropertyValue("RightTextTheme", value); }
		}

		// When this is true, IsVisibleProperty hides Width and Height, so the explicit size is
		// only edited for non-resizing variables.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		[Category("Appearance")]
		public bool AutoResize
		{
			get { return GetPropertyValue<bool>("AutoResize"); }
			set { SetPropertyValue("AutoResize", value); }
		}

		// Values are validated by MeasureValidResolver, and the default resolves from BasedOn like
		// AutoResize.
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		[NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
		[Category("Appearance")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		[NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
		[Category("Appearance")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}
		// The four ShowIn flags form a default chain. ExtraSmall resolves on parent change, Small
		// from Medium, Medium from Large, and Large defaults to true.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		public bool ShowInExtraSmall
		{
			get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
			set { SetPropertyValue("ShowInExtraSmall", value); }
		}
		// If ShowInMedium is left unset, its default comes from ShowInLarge, and this flag then
		// takes its default from ShowInMedium.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		public bool ShowInSmall
		{
			get { return GetPropertyValue<bool>("ShowInSmall"); }
			set { SetPropertyValue("ShowInSmall", value); }
		}
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		public bool ShowInMedium
		{
			get { return GetPropertyValue<bool>("ShowInMedium"); }
			set { SetPropertyValue("ShowInMedium", value); }
		}
		// This is the end of the default chain, so a column with no responsive settings is shown
		// on large screens.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		public bool ShowInLarge
		{
			get { return GetPropertyValue<bool>("ShowInLarge"); }
			set { SetPropertyValue("ShowInLarge", value); }
		}
		#endregion

		#region Node overrides
		#region Properties visibility

		// Some cases read this node's own members (Visible, Required, Readonly, Parent), and
		// others read the supplied property bag. Any property name without a case here makes the
		// call throw WebPanelDesignerException instead of returning false.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "RightText":
				case "LeftText":
					// This compares the exact runtime type, so a subclass of GridColumnsNode would
					// not qualify, unlike the "is" checks used for the responsive flags.
					return Visible && Parent.GetType() == typeof(GridColumnsNode);

				case "RightTextTheme":
					return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));

				case "LeftTextTheme":
					return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));

				case "Width":
				case "Height":
					// Width and Height are shown only when AutoResize in the bag is false.
					return !propertyBag.GetPropertyValue<bool>("AutoResize");

				case "MaxNumbersOfLines":
					return false;

				case "Tooltip":
					return propertyBag.GetPropertyValue<bool>("Visible");

				case "ContextualHelpValue":
					return propertyBag.GetPropertyValue<bool>("Visible") && !propertyBag.GetPropertyValue<bool>("ReadOnly");

				case "InviteMessage":
					return !propertyBag.GetPropertyValue<bool>("Readonly");

				case "Required":
					return Visible && !propertyBag.GetPropertyValue<bool>("Readonly");

				case "RequiredSymbol":
				case "RequiredSymbolTheme":
					// The symbol is offered only for required, editable variables when the root
					// form's generator is not Responsive, the opposite condition to the ShowIn
					// flags below.
					return Required && !Readonly && (Instance.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive;

				case "NoSkip":
					return Parent.GetType() == typeof(GridColumnsNode);

				case "DescriptionTheme":
					return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && Parent.GetType() == typeof(GridColumnsNode);

				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
					// The responsive flags apply only to grid columns and only under the
					// Responsive generator.
					return Parent is GridColumnsNode && (Instance.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;

				case "AllowRuntimeColumnSelection":
					// This depends on the grid two levels up; for example, if the grid disables
					// runtime column selection, both this option and SelectedByDefault are hidden.
					return Parent is GridColumnsNode && (Parent.Parent as GridNode).AllowRuntimeColumnSelection;

				case "SelectedByDefault":
					// SelectedByDefault also needs this column's own AllowRuntimeColumnSelection,
					// so it appears only when both the grid and the column opt in.
					return Parent is GridColumnsNode && (Parent.Parent as GridNode).AllowRuntimeColumnSelection && AllowRuntimeColumnSelection;

				case "ReturnOnClick":
					// ReturnOnClick is offered only for read-only variables.
					return Readonly;

				case "AlternateText":
					// The SDT item is resolved from the bag. Alternate text is shown only when an
					// item is found and its BasedOn is an image variable in the current model.
					SDTItem sdtItem = PropertyToSDTITem(propertyBag);
					return sdtItem != null && IsImageVariable(sdtItem.BasedOn, Instance.Model);

				case "ConditionalCellClasses":
					return Parent is GridColumnsNode;

				case "SelectedKey":
					// Visibility of the grid key follows NeedShowGridKey, which depends on the
					// enclosing grid.
					return NeedShowGridKey;

				default:
					// The message combines the unknown name with this node's ShortDescription.
					throw new WebPanelDesignerException(string.Format(Resources.UnknowProperty, propertyName, this.ShortDescription));
			}
		}

		#endregion
		#endregion

		// This returns false when the node is not inside a grid (GetBaseGridNodeIfInsideGrid
		// returns null). Otherwise it defers to that grid's NeedToShowKeyForRowSelectionSDT.
		internal bool NeedShowGridKey
		{
			get
			{
				BaseGridNode baseGridNode = this.GetBaseGridNodeIfInsideGrid();
				return baseGridNode != null && baseGridNode.NeedToShowKeyForRowSelectionSDT();
			}
		}
	}
}
