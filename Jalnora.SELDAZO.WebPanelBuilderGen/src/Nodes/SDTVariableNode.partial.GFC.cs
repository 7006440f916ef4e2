/*
 * Represents one field of a structured data type (SDT) shown as a variable on a generated web
 * form, and gives the form and grid generators the names, expressions and setup code they need.
 * The class attributes declare controls, variables, methods and icons, each with a name template
 * built around {InternalName}; members here read those names back through the matching definition
 * fields or GetVariableNameFromId. Control setup code depends on the control type stored in the
 * node's ControlInfoNode child. Properties such as Item and DataType resolve the referenced SDT
 * and look up the field again on every read. Many grid-column and method-generator members return
 * fixed values.
 */
using System;
using System.Text;
using System.Xml.Serialization;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Artech.Udm;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using System.Linq;
using LanviRa.Utils;
using LanviRa.Resources;
using LanviRa.Utils.UI;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each attribute pairs an id with a name template;
	// GetVariableNameFromId("IsVisibleSDTVariable") below looks up the VariableDef with that id,
	// so renaming an id here breaks those lookups.
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons))]
	[ControlDef("ContextHelpImage", ControlType_Enum.Text, ControlVisibilityType_Enum.Private, "{InternalName}_var_ContextHelpImage", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.BusinessRule, MethodVisibilityType_Enum.Private, "&{InternalName}.CreateItem", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Text, ControlVisibilityType_Enum.Private, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.Private, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Text, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]
	[IconDef("InvisibleSDTItem","LanviRa.Resources.Icons, InvisibleSDTItem",typeof(Icons))]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons))]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Text, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons))]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("RowSelectionVariable",VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable",VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Private, "{InternalName}_SourceDPItem", true)]
	[ControlDef("Label", ControlType_Enum.Text, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Text, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
	[ControlDef("Variable", ControlType_Enum.Text, ControlVisibilityType_Enum.Private, "SDTVar_{InternalName}", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.Private, "{InternalName}_Iterator", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.Private, "{InternalName}_MatchCount", true)]
	[ControlDef("RightText", ControlType_Enum.Text, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true)]
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(Icons))]	
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		#region Web Generation Methods
		
		// Appends control setup code to sb based on the ControlInfoNode's control type. Dynamic
		// combo and toggle are handled only by the first block, and radio button, slider and
		// checkbox list only by the switch, so at most one of them writes anything. Any other
		// type, or no ControlInfoNode at all, appends nothing.
		public void AppendControlInfoInitialization(StringBuilder sb)
		{
			// Both helpers return true only when a ControlInfoNode exists, so dynamicControlInfo
			// below is never null.
			if(HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType())
			{
				// The dynamic control is given the name of the private SetValues event declared by
				// the LanviRaDynamicComboSetValues MethodDef.
				string dynamicComboValues = LanviRaDynamicComboSetValuesMethodDef.GetName(this);
				ControlInfoNode dynamicControlInfo = GetChildByType<ControlInfoNode>();
				LanviRaControlsGenerator.AppendDynamicControlInitialization(sb, dynamicControlInfo.ControlType, dynamicComboValues, ControlName
					, dynamicControlInfo.ValuesSource
					, dynamicControlInfo.ValuesCondition
					, dynamicControlInfo.ValuesOrder
					, dynamicControlInfo.EmptyItemText
					);
			}

			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
			DataProvider dataProvider;

		// A missing ControlInfoNode maps to NONE, which matches no case, so the child is only
		// dereferenced inside a case.
		switch (controlInfo == null ? LanviRaControlType_Enum.NONE : controlInfo.ControlType)
		{
			case LanviRaControlType_Enum.RADIO_BUTTON:
				// The data provider reference is optional. Null is passed when it is unset, or
				// when the resolved object is not a DataProvider, because the "as" cast yields
				// null.
				dataProvider = controlInfo.ValuesDataProvider == null ? null : controlInfo.ValuesDataProvider.GetKBObject(Model) as DataProvider;
				LanviRaControlsGenerator.AppendRadioButtonInitialization(sb
					, VariableControlDef.GetName(this)
					, dataProvider
					, controlInfo.ValuesDataProviderItem == null ? null : controlInfo.ValuesDataProviderItem.Name
					);
				break;
			case LanviRaControlType_Enum.SLIDER:
				LanviRaControlsGenerator.AppendSliderInitialization(sb
					, VariableControlDef.GetName(this)
					, controlInfo.MinValue
					, controlInfo.MaxValue
					, controlInfo.Step
					, controlInfo.ShowValue
					, controlInfo.SliderTheme
					);
				break;
			case LanviRaControlType_Enum.CHECKBOX_LIST:
				// Same pattern as the radio button case, but it reads the List* properties instead
				// of the Values* ones.
				dataProvider = controlInfo.ListDataProvider == null ? null : controlInfo.ListDataProvider.GetKBObject(Model) as DataProvider;
				LanviRaControlsGenerator.AppendCheckboxListInitialization(sb
					, VariableControlDef.GetName(this)
					, dataProvider
					, controlInfo.ListDataProviderItem == null ? null : controlInfo.ListDataProviderItem.Name
					);
				break;
			}
		}
		
		// The three type checks each fetch the child again and treat a missing child as NONE, so
		// they return false when there is no ControlInfoNode.
		bool HasDynamicComboboxLanviRaControlType()
		{
			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
			return (controlInfo == null ? LanviRaControlType_Enum.NONE : controlInfo.ControlType) == LanviRaControlType_Enum.DYNAMIC_COMBO;
		}
		bool HasToggleLanviRaControlType()
		{
			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
			return (controlInfo == null ? LanviRaControlType_Enum.NONE : controlInfo.ControlType) == LanviRaControlType_Enum.TOGGLE_SWITCH;
		}
		bool HasSuggestLanviRaControlType()
		{
			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
			return (controlInfo == null ? LanviRaControlType_Enum.NONE : controlInfo.ControlType) == LanviRaControlType_Enum.SUGGEST_BOX;
		}

			#endregion
        #region Web Form Generation Methods
				public bool ShouldBeIncludedInForm()
		{

			// Return true to indicate that this node should be part of the form
			// generation is creating.
			return true;

		}
		
		// A null theme becomes an empty string, so callers such as
		// ForceGenerateSeparateDescription can compare without a null check.
		public string GetDescriptionTheme()
		{
			if (DescriptionTheme==null)
			{
				return string.Empty;
			}
			return DescriptionTheme.ToString();
		}
		public bool ForceGenerateSeparateDescription {
			// This is true when the theme equals the default theme value. A null
			// DescriptionTheme reads as an empty string, as in GetDescriptionTheme.
			get { return GetDescriptionTheme().Equals(GetDefaultDescriptionThemeValue().ToString()); }
		}
		
		public bool IsVariableControl 
		{
			get {
				return true;
			}
		}
		
		public string GetTableContainerControlName()
		{
			return TableContainerControlDef.GetName(this);
		}
		
		public string GetLabelControlName()
		{
			return LabelControlDef.GetName(this);
		}
		
		public string GetLeftTextControlName()
		{
			return LeftTextControlDef.GetName(this);
		}
		
		public string GetRightTextControlName()
		{
			return RightTextControlDef.GetName(this);
		}
		
		public string GetLeftTextTheme()
		{
			return GetThemeClass(LeftTextTheme);
		}
		
		public string GetRightTextTheme()
		{
			return GetThemeClass(RightTextTheme);
		}
		
		public string GetContextualHelpImageControlName()
		{
			return ContextualHelpImageControlDef.GetName(this);
		}
		
		// Only stores the value. It is not checked here, and any later read of labelWidth sees
		// whatever string was passed.
		public void SetLabelWidth(string width)
		{
			labelWidth = width;
		}

		#endregion
  		#region Public properties

		// The SDT is resolved from its reference on every access and is not cached.
		public SDT SDTObject { get { return GetSDTFromReference(SDT); } }
		// FieldSpecifier indexes the SDT's GxTypes. The explicit cast throws InvalidCastException
		// if that entry is not an SDTItem.
		public SDTItem Item { get { return (SDTItem)SDTObject.GxTypes[FieldSpecifier]; } }
		public eDBType DataType { get { return ((SDTItem)Item).ValueType; } }
		public ITypedObject TypeInfo { get { return (ITypedObject)Item; } }
		// Builds the expression that reads this field at runtime. Inside a grid it goes through
		// the grid's SDTVariable current item. For example, a grid variable Rows and a field Name
		// give "&Rows.CurrentItem.Name". Outside a grid, with GetVariableSDT returning Customer,
		// it gives "&Customer.Name".
		public string ValueExpression 
		{
			get 
			{	
				// Does the same lookup as the Item property, so the same cast rule applies.
				SDTItem field = (SDTItem)GetSDTFromReference(SDT).GxTypes[FieldSpecifier];
				BaseGridNode gridNode = null;
				gridNode = GetBaseGridNodeIfInsideGrid();
				if(gridNode != null)
					return ("&" + gridNode.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + field.InternalName);
				return "&" + GetVariableSDT() + "." + field.InternalName;
			}
		}
		
		// Returns an empty string, while AggregationVariableName below returns null. Callers that
		// test for one of these will not match the other.
		public string EffectiveVarAttName 
		{
			get
			{
				return string.Empty;
			}
		}
		public string AggregationVariableName 
		{ 
			get
			{
				return null;
			} 
		}
		// An SDT variable column never adds an aggregation.
		public Jalnora.SELDAZO.Common.IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			return Jalnora.SELDAZO.Common.IncludeAggregation_Enum.NONE;
		}
		// The name comes from the IsVisibleSDTVariable VariableDef, so it follows the template
		// "IsVisibleSDTVar_{InternalName}".
		public string IsVisibleColumnVariableName { get { return GetVariableNameFromId("IsVisibleSDTVariable"); } }
		public string GridSettingsAttributeContainerControlName { get { return GridSettingsContainerControlDef.GetName(this); } }

		#endregion
		// -1 is returned instead of a real help page id.
		public override int GetHelpPageId()
		{
			return -1;
		}

	    public string[] GetAvailableClasses()
	    {
	        // Splits the CSSClassesToUse designer setting on commas and trims each entry. For
	        // example, "Red, Bold" gives ["Red","Bold"]. An empty setting or two commas in a row
	        // produce empty entries, because the empty pieces are not filtered out.
	        return ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<Settings.WebPanelDesignerSettings>().CSSClassesToUse.Split(',').Select(s => s.Trim()).ToArray();
		}
		#region IMethodsGenerator begin

				// These explicit interface members can only be reached through IMethodsGenerator.
				// Returning null and false gives no method body or parameters and does not keep
				// user parameters.
				string Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator.GetMethod(MethodDefAttribute method)
		{
			return null;
		}
		
		string Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator.GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}
		
		bool Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator.KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion
		
		// The node is not tied to an attribute, so AttributeBasedOn returns null to match.
		public bool IsBasedOnAttribute()
		{
		return false;
		}
		public Artech.Udm.Framework.EntityKey AttributeBasedOn()
		{
			return null;
		}

		#region Standard Grid Column methods
		
		// As a grid column, the node is identified by its InternalName.
		public string GetName()
		{
			return InternalName;
		}
		
		public string GetColumnType()
		{
			// A fixed column type key that sets SDT variable columns apart from other grid column
			// kinds.
			return "sdtvar";
		}
		
		// This explicit implementation satisfies IGridItem by passing through to the node's own
		// InternalName.
		string IGridItem.InternalName { get { return this.InternalName; } }
		#endregion
	}
}
