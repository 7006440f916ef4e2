/*
 * Builds the form markup and the variable definitions for a designer node bound to one field
 * (FieldSpecifier) of a referenced SDT. GetWebForm and GetAbstractWebForm each pick a grid-column
 * path or an attributes-section path, depending on whether the parent is a GridColumnsNode. Each
 * path first fills a shared property dictionary from node settings and any ControlInfo child, then
 * adds format-specific entries before calling the WebForm or WebLayoutHelper builders.
 * GetVariables defines the SDT-typed variable, the visibility variables, the selection variables
 * and the caption variables, and yields the grid key variable. GetSDTFromReference underlies every
 * SDT lookup, resolving the reference against Part.Model.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Core.UI;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interfaces;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using UIPersistenceTree = Form.Persistence.UIPersistenceTree;
using Artech.Genexus.Common.Helpers;
using LanviRa.Resources;
using WebFormHelper = Jalnora.SELDAZO.Common.Helpers.WebFormHelper;
using ThemeHelper = Jalnora.SELDAZO.Common.Helpers.ThemeHelper;
using WebLayoutHelper = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper;
using WebForm = Artech.Genexus.Common.Helpers.WebForm;
using Artech.Genexus.Common.Objects;

// The name templates below match the strings built in the methods, with {InternalName} standing
// for the node name. For example, the Label template "TextBlock_var_{InternalName}" is the same
// pattern GenerateWebDescription uses with this.Name.
[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible=false, InternalNameDescription="Name", CaptionProperties="SDT:Field")]
[ControlDefAttribute("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Named, "{InternalName}_var_ContextHelpImage", true)]
[ControlDefAttribute("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Named, "Table_Container_{InternalName}", true)]
[ControlDefAttribute("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Named, "TextBlock_var_Required_{InternalName}", true)]
[ControlDefAttribute("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Named, "{InternalName}_ColumnsFilterSection", true)]
[ControlDefAttribute("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Named, "RunTimeSelector_TextBlock_{InternalName}", true)]
[ControlDefAttribute("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Named, "{InternalName}_var_RightText", true)]
[VariableDefAttribute("IsVisibleSDTVariable", VariableVisibilityType_Enum.Named, "IsVisibleSDTVar_{InternalName}", true)]
[VariableDefAttribute("RowSelectionVariable", VariableVisibilityType_Enum.Named, "S_{InternalName}", true)]
[VariableDefAttribute("GridKeySDT", VariableVisibilityType_Enum.Named, "GridKey_{InternalName}", true)]
[ControlDefAttribute("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Named, "TextBlock_var_{InternalName}", true)]
[ControlDefAttribute("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Named, "{InternalName}_var_LeftText", true)]
[VariableDefAttribute("SelectionSummaryVariable", VariableVisibilityType_Enum.Named, "SelectionSummary_{InternalName}", true)]
[ControlDefAttribute("Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Named, "SDTVar_{InternalName}", true)]
public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
{
	#region Generators
	#region WebForm
	// Checks the item's data type before the control type, so a DATE item shown as a check box
	// still gets dateTheme. The fallback returns the plain defaultTheme string rather than a
	// ClassType, which is why the return type is Object.
	internal Object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
	{
		SDTItem item = (SDTItem)GetSDTFromReference(SDT).GetItem(FieldSpecifier);
		if (item.EffectiveType == eDBType.DATE)
			return new ClassType(model, dateTheme);
		else if (item.EffectiveType == eDBType.DATETIME)
			return new ClassType(model, dateTimeTheme);
		else if (this.IsControlInfo(LanviRaControlType_Enum.BooleanCombo) || this.IsControlInfo(LanviRaControlType_Enum.Check))
			return new ClassType(model, checkBoxTheme);
		else
			return defaultTheme;
	}

	// Picks the label class in priority order: the abstract layout always uses "Label", then
	// filters, then attribute sections inside a grid or multiple selection, then all other cases.
	private ClassType GetDefaultDescriptionThemeValue()
	{
		if ((Part.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractLayout)
			return new ClassType(Part.Model, "Label");
		else if (base.IsInsideParentType<FiltersNode>())
		{
			// With DescriptionLayout "Top" this gives "TextBlock_FilterDesc_Block"; any other
			// layout gives "TextBlock_FilterDesc".
			return new ClassType(Part.Model, $"TextBlock_FilterDesc{(DescriptionLayout == "Top" ? "_Block" : "")}");
		}
		else
		{
			AttributesNode attNode = this.GetParent<AttributesNode>();
			// The BoxTitle class applies only when the nearest AttributesNode sits directly under
			// a grid or a MultipleSelectionNode; a missing AttributesNode falls through to
			// TrnAttDesc.
			if (attNode != null && (attNode.Parent is Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseGridNode || attNode.Parent is MultipleSelectionNode))
				return new ClassType(Part.Model, $"TextBlock_BoxTitle{(DescriptionLayout == "Top" ? "_Block" : "")}");
			else
				return new ClassType(Part.Model, $"TextBlock_TrnAttDesc{(DescriptionLayout == "Top" ? "_Block" : "")}");
		}
	}

	public string GenerateWebDescription
	{
		// Emits the label text block, followed by the required-symbol block only when the field is
		// editable and required. For Name "Customer" these are "TextBlock_var_Customer" and
		// "TextBlock_var_Required_Customer", matching the Label and RequiredTextBlock control
		// names.
		get { return string.Concat(WebForm.TextBlock($"TextBlock_var_{this.Name}",
							DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty,
							Description),
							!Readonly && Required ? 
								WebForm.TextBlock($"TextBlock_var_Required_{this.Name}",
																RequiredSymbolTheme != null ? RequiredSymbolTheme.ToString() : string.Empty,
																RequiredSymbol) : String.Empty); }
	}

	public string GetWebForm(WebFormPart webFormPart)
	{
		Dictionary<string, Object> properties;
		string themeStr;

		// As a grid column, the node yields a single grid-variable element whose caption carries
		// the required marker. For example, Description "Name", Required true and Readonly false
		// give "Name *".
		if (this.Parent is GridColumnsNode)
		{
			GetPropertiesForGridVariable(out properties, out themeStr);
			AppendWebFormSpecificProperties(properties);
			return WebForm.GridVariable(this.GetVariableSDT(), themeStr, 
			$"{Description}{(!Readonly && Required ? " *" : "")}", Visible, null, properties);
		}

		StringBuilder webForm = new StringBuilder();

		// The specific properties are applied after the base set and the ControlInfo values, so
		// the indexer assignments in AppendWebFormSpecificProperties replace any "invitemsg" or
		// "MaxTextNumberLines" already present.
		GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
		AppendWebFormSpecificProperties(properties);

		// The output order is left text, then the variable, then right text. Each optional text
		// block appears only when its text is non-empty.
		if (!string.IsNullOrEmpty(LeftText))
			webForm.Append(WebForm.TextBlock($"{this.Name}_var_LeftText",
																		LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty,
																		LeftText));

		webForm.Append(WebForm.Variable(this.GetVariableSDT(), themeStr, null, properties));

		if (!string.IsNullOrEmpty(RightText))
			webForm.Append(WebForm.TextBlock($"{this.Name}_var_RightText",
																		RightTextTheme != null ? RightTextTheme.ToString() : string.Empty,
																		RightText));
		return webForm.ToString();
	}

	private void AppendWebFormSpecificProperties(Dictionary<string, Object> properties)
	{
		// The invite message and the line limit only matter for editable input, so both are
		// skipped when Readonly is set; a MaxNumbersOfLines of zero or less also adds nothing.
		if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
		{
			properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
		}
		if (!Readonly && MaxNumbersOfLines > 0)
		{
			properties["MaxTextNumberLines"] = MaxNumbersOfLines;
		}

		if (!String.IsNullOrEmpty(Tooltip))
		{
			properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
		}
	}

	// Builds the attributes-section property set. Width and height are emitted only when
	// AutoResize is off, and ControlInfo properties are merged last into the same dictionary.
	private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, Object> properties, out string themeStr)
	{
		properties = new Dictionary<string, object>();

		properties.Add("ReadOnly", Readonly);
		properties.Add("AutoResize", AutoResize);
		properties.Add("FieldSpecifier", FieldSpecifier);
		properties.Add("ControlName", GetControlName("Variable"));

		if (!AutoResize)
		{
			if (!string.IsNullOrEmpty(Width))
			{
				properties.Add("GxWidth", Width);
			}
			if (!string.IsNullOrEmpty(Height))
			{
				properties.Add("GxHeight", Height);
			}
		}

		// Stores the format as its enum-converter string form rather than the raw enum value.
		properties.Add("GxFormat", TypeDescriptor.GetConverter(typeof(Format_Enum)).ConvertToString(Format));

		ControlInfoNode ctrlInfoNode;
		if ((ctrlInfoNode = this.GetNodeWithInnerNode("ControlInfo") as ControlInfoNode) != null)
			ctrlInfoNode.GetControlInfoProperties(properties);
		themeStr = Theme != null ? Theme.ToString() : string.Empty;
	}

	// Mirrors the attributes-section builder but uses the grid-column keys (ColReadOnly,
	// ColAutoResize, ColWidth), takes the field specifier from GetFieldSpecifier(), and adds
	// ReturnOnClick.
	private void GetPropertiesForGridVariable(out Dictionary<string, Object> properties, out string themeStr)
	{
		properties = new Dictionary<string, object>();

		properties.Add("ColReadOnly", Readonly);
		properties.Add("ColAutoResize", AutoResize);
		properties.Add("FieldSpecifier", GetFieldSpecifier());
		properties.Add("ControlName", GetControlName("Variable"));

		if (!AutoResize)
		{
			if (!string.IsNullOrEmpty(Width))
			{
				properties.Add("ColWidth", Width);
			}
			if (!string.IsNullOrEmpty(Height))
			{
				properties.Add("Height", Height);
			}
		}

		themeStr = Theme != null ? Theme.ToString() : string.Empty;
		properties.Add("ReturnOnClick", ReturnOnClick);

		ControlInfoNode ctrlInfoNode;
		if ((ctrlInfoNode = this.GetNodeWithInnerNode("ControlInfo") as ControlInfoNode) != null)
			ctrlInfoNode.GetControlInfoProperties(properties);
	}

	// Uses the same parent test as GetWebForm, so a node gets the grid form under GridColumnsNode
	// in both the classic and the abstract layouts.
	public string GetAbstractWebForm(WebFormPart webFormPart)
	{
		if (this.Parent is GridColumnsNode)
			return GetAbstractWebFormForGrid();
		return GetAbstractWebFormForAttributesSection();
	}

	private string GetAbstractWebFormForAttributesSection()
	{
		Dictionary<string, Object> properties;
		string themeStr;

		GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
		AppendAbstractSpecificProperties(properties);

		// The required class is appended even when Readonly is set. Theme "Attribute" becomes
		// "Attribute Attribute_Required", and a null theme becomes " Attribute_Required".
		themeStr = Required ? themeStr + " Attribute_Required" : themeStr;
		string description = Description;
		return WebLayoutHelper.Variable(this.GetVariableSDT(), themeStr, description, null, properties);
	}

	private void AppendAbstractSpecificProperties(Dictionary<string, Object> properties)
	{
		if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
		{
			properties["inviteMessage"] = InviteMessage;
		}
		if (!Readonly && MaxNumbersOfLines > 0)
		{
			properties["MaxTextNumberLines"] = MaxNumbersOfLines;
		}
		// Suppresses the control's own label when there is no description or when the description
		// is generated separately.
		if (string.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
		{
			properties["labelPosition"] = "None";
		}

		if (!String.IsNullOrEmpty(Tooltip))
		{
			properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
		}

		if (!string.IsNullOrEmpty(AlternateText))
		{
			properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
		}
	}

	// Starts from the grid property set and adds responsive column classes and column visibility.
	// The invite message, tooltip and alternate text are written with the same quote parsing as
	// the attributes path.
	private string GetAbstractWebFormForGrid()
	{
		Dictionary<string, Object> properties;
		string themeStr;

		GetPropertiesForGridVariable(out properties, out themeStr);

		// The display mode comes from the enclosing GridNode, and the class string is trimmed and
		// then given a single leading space.
		properties["ColumnClass"] = " " + WebLayoutHelper.GetResponsiveColumnClasses(base.GetParent<GridNode>().GetDisplayMode(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).Trim();
		properties["ColVisible"] = Visible;

		if (!string.IsNullOrEmpty(InviteMessage) && !Readonly)
		{
			properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
		}
		if (!string.IsNullOrEmpty(Tooltip))
		{
			properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
		}
		if (!string.IsNullOrEmpty(AlternateText))
		{
			properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
		}

		return WebLayoutHelper.SimpleGridVariable(this.GetVariableSDT(), themeStr, $"{Description}{(!Readonly && Required ? " *" : "")}", null, properties);
	}

	// Looks up the SDT item named by FieldSpecifier and defines the given variable from that item.
	public void DefineVariableBasedOnSDTITem(Jalnora.Genexus.Common.Variable var)
	{
		SDTItem item = (SDTItem)GetSDTFromReference(SDT).GetItem(FieldSpecifier);

		var.DefineUsingSDTItem(item);
	}
	#endregion

	#region Web, NetCore, Angular Variables
	// This is an iterator, so none of the variable definitions below run until the caller
	// enumerates the result. Only the grid key variable is yielded; the others are created in
	// varParts as side effects.
	public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
	{
		// GetVariableSDT() acts like the control's name, and here it's being used as well.
		// It's an exception in the code... Other nodes use GetVariableSDT() only to define the variable.
		if (this.GetVariableSDT() == null)
			yield break;

		// 1) Define the variables for the "visible" property and "isVisibleAuxSDT" variables
		if (this.NeedsIsVisibleVariable())
		{
			// Both visibility variables are keyed by names derived from the node's variable name.
			// The first is a boolean, and the second is typed by the SDT that
			// GetOrCreateVisibleProperty returns.
			Jalnora.Genexus.Common.Variable visible = varParts.Variables.Get<Jalnora.Genexus.Common.Variable>(VariableVisibility(this.GetVariableSDT()));
			visible.DefineSimpleType(eDBType.BOOLEAN);

			Jalnora.Genexus.Common.Variable isVisibleAux = varParts.Variables.Get<Jalnora.Genexus.Common.Variable>(IsVisibleVariable(this.GetVariableSDT()));
			isVisibleAux.DefineSDTType(GetOrCreateVisibleProperty(), isCollection: false);
		}

		// 2) Define the variable for the SDT component
		Jalnora.Genexus.Common.Variable sdtVariable = varParts.Variables.Get<Jalnora.Genexus.Common.Variable>(this.GetVariableSDT());
		// The item is kept for the selection-summary caption in step 5; the variable itself is
		// defined through DefineVariableBasedOnSDTITem.
		Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem = GetSDTFromReference(SDT).GetItem(FieldSpecifier) as SDTItem;
		this.DefineVariableBasedOnSDTITem(sdtVariable);

		bool includeCaption = false;
		bool addGxTypeInCaption = true;
		// Steps 3 to 5 apply only to nodes used as grid SDT variables.
		if (this.WebFormVariableType == VariableType.GridSDTVariable)
		{
			// 3) Define the key variable, if this node is inside a grid and it's either "Edit" or "Direct Update"
			BaseGridNode baseGridNode = this.GetBaseGridNodeIfInsideGrid();
			if (baseGridNode != null && baseGridNode.WorkWithMode != WorkWithForWebGridMode.ReadOnly)
			{
				// The collection name comes from the grid, and the key type name follows the SDT.
				// For an SDT named Order the key type is "GxSDT_Order_GridKey".
				yield return new FormVariable(GridKeySDTVar(this.GetVariableSDT()), this, baseGridNode.GetCollectionName(this), "GxSDT_" + SDT.Name + "_GridKey", igniteObject: true);
			}

			// 4) Define the "selectionColumn" variable for checkbox or radio button
			if (baseGridNode != null && (this.ControlType == ControlTypeIDs.Check || this.ControlType == ControlTypeIDs.Radio))
			{
				var rowSelectionVariable = varParts.AppendNewVariable(RowSelectionVariable(this.GetVariableSDT()));
				rowSelectionVariable.DefineSDTType(baseGridNode.SelectionVariableSDT, isCollection: false, igniteObject: true);
			}

			// 5) Define the captions used in the multi select section summary
			if (this is GridMultiSelectionCalculableNode && ((GridMultiSelectionCalculableNode)this).IsNeededInMultiSelectSectionSummary )
			{
				// CheckboxList and ComboBox multi-selection produce a caption with the detail
				// property, Radiobutton produces a caption without it, and any other selection
				// type produces none. A plain Combo control is considered only when the
				// multi-select branch does not apply.
				if (((GridMultiSelectionCalculableNode)this).MultipleSelectionType == MultipleSelectionType.CheckboxList || ((GridMultiSelectionCalculableNode)this).MultipleSelectionType == MultipleSelectionType.ComboBox)
				{
					includeCaption = true;
				} else if (((GridMultiSelectionCalculableNode)this).MultipleSelectionType == MultipleSelectionType.Radiobutton) {
					includeCaption = true;
					addGxTypeInCaption = false;
				}

			} else if (this.ControlType == ControlTypeIDs.Combo)
			{
				includeCaption = true;
			}
			if (includeCaption)
			{
				Jalnora.Genexus.Common.Variable selectionSummaryVariable = varParts.AppendNewVariable(SelectionSummaryVariable(this.GetVariableSDT()));
				// For SDT "Order" and field "Status" the detail spec is
				// "detailPropertyName=>Order.GxTv_Order_Status01%value".
				if(addGxTypeInCaption)
					selectionSummaryVariable.DefineUsingKBObject(sdtItem, $"detailPropertyName=>{SDT.Name}.GxTv_{SDT.Name}_{FieldSpecifier}01%value");
				else
					selectionSummaryVariable.DefineUsingKBObject(sdtItem);
			}
		}		
	}

	// Returns true only inside a GridNode that has dynamic rows and also allows runtime column
	// selection; with no GridNode it returns false.
	private bool NeedsIsVisibleVariable()
	{
		GridNode gridNode = this.GetParent<GridNode>();
		if (gridNode == null || !gridNode.IsGridWithDynamicRows())
			return false;

		return gridNode.AllowsRuntimeColumnSelection();
	}

	public string GetColumnFiltersSectionControlName()
	{
		return GetControlName("ColumnsFilterSection");
	}

	// Returns the enclosing grid only when this node is registered in its GridSDTVariables. A node
	// nested under a grid but missing from that list gets null.
	public BaseGridNode GetBaseGridNodeIfInsideGrid()
	{
		BaseGridNode baseGridNode = this.GetParent<BaseGridNode>();
		if (baseGridNode != null && baseGridNode.GridSDTVariables.Contains(this))
			return baseGridNode;

		return null;
	}
	#endregion

	#region Helper Methods
	// Returns null when the reference is null, cannot be resolved in Part.Model, or resolves to an
	// object that is not an SDT.
	public SDT GetSDTFromReference(KBObjectReference objref)
	{
		if (objref == null)
			return null;

		KBObject sdtSource = objref.GetKBObject(Part.Model);
		if (sdtSource != null && sdtSource is SDT)
			return sdtSource as SDT;

		return null;
	}
	#endregion
	#endregion
}
