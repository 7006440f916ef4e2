/*
 * Decides which designer properties of an SDT variable node appear in the property grid, and
 * reports whether an enclosing grid needs a key. IsVisibleProperty switches on the property name
 * and combines the node's own state (Visible, Readonly, Required, DatePicker), values read from
 * the passed property bag, the parent node's type and the root web form's generator. Some cases
 * build on other members: DisplayFlat re-enters the DatePicker case, and SelectedKey delegates to
 * NeedShowGridKey. A property name with no case raises an exception.
 */
using Artech.Core.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Parts.SDT;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.GenerationHelpers.IdentifierFormat;
using Jalnora.SELDAZO.GenerationHelpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Artech.Genexus.Common.Properties.Validation;
using Artech.Genexus.Common.Parts.Variables;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each control and variable name pattern embeds {InternalName}, so a node named Foo owns a
	// variable control SDTVar_Foo and a row selection variable S_Foo.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof (Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("RequiredTextBlock", ControlType_Enum.LocalProperty, ControlVisibilityType_Enum.Always, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.LocalProperty, ControlVisibilityType_Enum.Always, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.LocalProperty, ControlVisibilityType_Enum.Always, "Table_Container_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.LocalProperty, ControlVisibilityType_Enum.Always, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.LocalProperty, ControlVisibilityType_Enum.Always, "SDTVar_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.LocalProperty, ControlVisibilityType_Enum.Always, "{InternalName}_var_LeftText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.LocalProperty, ControlVisibilityType_Enum.Always, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.LocalProperty, ControlVisibilityType_Enum.Always, "{InternalName}_var_RightText", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Constraint, "S_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Constraint, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.LocalProperty, ControlVisibilityType_Enum.Always, "{InternalName}_GridSettingsContainer", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Constraint, "SelectionSummary_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.LocalProperty, ControlVisibilityType_Enum.Always, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Constraint, "GridKey_{InternalName}", true)]
	
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn
	{
		
		// Some cases read the property bag being edited and others read the node's own properties,
		// so the two sources are not interchangeable here.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "RightTextTheme":
					// The theme is hidden while the right text is null or empty, since there is
					// nothing to style.
					return this.Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));

				case "LeftTextTheme":
					return this.Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));

				case "RightText":
				case "LeftText":
					// This compares the exact runtime type, so a parent of a type derived from
					// GridColumnsNode does not count as a grid column here.
					return this.Visible && this.Parent.GetType() != typeof(GridColumnsNode);

				case "Required":
					return this.Visible && !propertyBag.GetPropertyValue<bool>("Readonly");

				case "RequiredSymbol":
				case "RequiredSymbolTheme":
					// Casts the root to WebFormNode. The symbol shows only for required, editable
					// fields on forms whose generator is not AbstractWebForm.
					return this.Required && !this.Readonly && (this.Instance.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AbstractWebForm;

				case "DescriptionTheme":
					return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && this.Parent.GetType() != typeof(GridColumnsNode);

				case "ReturnOnClick":
					return this.Readonly;
					
				case "ContextualHelpValue":
					return propertyBag.GetPropertyValue<bool>("Visible") && !propertyBag.GetPropertyValue<bool>("ReadOnly");

				case "InviteMessage":
					return !propertyBag.GetPropertyValue<bool>("Readonly");
				
				case "SelectedKey":
					return this.NeedShowGridKey;

				case "SelectedByDefault":
					// Both the owning grid and this column must allow runtime column selection.
					// Parent.Parent is cast to GridNode.
					return Parent is GridColumnsNode && (Parent.Parent as GridNode).AllowRuntimeColumnSelection && this.AllowRuntimeColumnSelection;
				
				case "AlternateText":
					// A null item hides AlternateText, and so does a resolved item whose type is
					// not an image.
					SDTItem sdtToControl = this.PropertyToSDTITem(propertyBag);
					return sdtToControl != null && this.IsImageVariable(sdtToControl.TypeReference, this.Instance.Model);
				
				case "Tooltip":
					return propertyBag.GetPropertyValue<bool>("Visible");
					
				case "ConditionalCellClasses":
					return Parent is GridColumnsNode;
					
				case "AllowRuntimeColumnSelection":
					return Parent is GridColumnsNode && (Parent.Parent as GridNode).AllowRuntimeColumnSelection;
					
				case "DatePicker":
					SDTItem sdtToComplete = this.PropertyToSDTITem(propertyBag);
					// A read-only node never shows the date picker, even for a date-typed item.
					return !this.Readonly && sdtToComplete != null && this.IsDateVariable(sdtToComplete.TypeReference, this.KBModel);

				case "DisplayFlat":
					// Both checks are needed: DisplayFlat shows only when DatePicker is set and
					// DatePicker itself is visible, so a read-only node hides both.
					return this.DatePicker && this.IsVisibleProperty("DatePicker", propertyBag);

				// Explicit sizes matter only when AutoResize is off.
				case "Height":
					return (!propertyBag.GetPropertyValue<bool>("AutoResize"));

				case "Width":
					return (!propertyBag.GetPropertyValue<bool>("AutoResize"));
   
				case "NoSkip":
					return this.Parent.GetType() != typeof(GridColumnsNode);

				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
					// The per-breakpoint flags apply only to grid columns on abstract web forms.
					return Parent is GridColumnsNode && (this.Instance.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractWebForm;

				case "MaxNumbersOfLines":
					// Always hidden, whatever the bag holds.
					return false;

				default:
					// Any property name without a case ends here, and the message includes the
					// name and the object.
					throw new WebPanelDesignerException(string.Format(MessagesProvider.WP_HiddenPropertyNotConfigured, propertyName, KBObject));
			}
		}

		// Used by the SelectedKey case. It is false outside a grid, and inside one it is true only
		// when the grid's data provider type is not UseNavigationInformation.
		internal bool NeedShowGridKey
		{
			get
			{
				BaseGridNode parentGridNode = GetBaseGridNodeIfInsideGrid();
				return (parentGridNode != null && GridGenerator.GetGridDataProviderType(parentGridNode) != GridDataProviderType_Enum.UseNavigationInformation);
			}
		}
	}
}
