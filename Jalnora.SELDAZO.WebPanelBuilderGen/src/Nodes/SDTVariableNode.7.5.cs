/*
 * Models one field of an SDT as a designer node and answers the questions that form, grid and
 * variable generators ask of it. The class attributes declare the icons, controls, methods and
 * variables the node owns, each under a string id. The members read those ids back through
 * GetPropertyValue, GetVariableNameFromId and GetMethodNameFromId to produce control names,
 * variable names and the value expression. AppendControlInfoInitialization reads the
 * ControlInfoNode child and writes control-specific initialization text into the caller's
 * StringBuilder. The type members first resolve the SDT reference and then the field within it, so
 * they need both to resolve.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each definition below pairs an id with a name template built around {InternalName}. The ids
	// "Label", "Variable", "TableContainer" and others are the same strings the members pass to
	// GetPropertyValue or GetVariableNameFromId. ImageProperties names the three properties the
	// node image depends on, alongside the SDTItem icon variants declared here.
	[IconDef("SDT", @"LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleSDTItem", @"LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemRequired", @"LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemSameRow", @"LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemSameRowRequired", @"LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = nameof(ElementRelativePosition) + ":" + nameof(Visible) + ":" + nameof(Required))]
	[ControlDef("Label", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText", true)]
	[ControlDef("Variable", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.Visible, "SDTVar_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.Visible, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("TableContainer", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.Visible, "{InternalName}_ColumnsFilterSection", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.EVENT_OR_WEB_METHOD, MethodVisibilityType_Enum.Visible, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.EVENT, MethodVisibilityType_Enum.Visible, "&{InternalName}.CreateItem", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Visible, "GridKey_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Visible, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Visible, "SelectionSummary_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Visible, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Visible, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Visible, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Visible, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Visible, "{InternalName}_SourceDPItem", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.Visible, "{InternalName}_MatchCount", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.Visible, "{InternalName}_Iterator", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.Visible, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.Visible, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{

		// Writes up to two blocks into sb: a shared control-info block, then one block specific to
		// the control type. Both read the same ControlInfoNode child, and nothing is written when
		// that child is absent.
		public void AppendControlInfoInitialization(StringBuilder sb)
		{
			ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();

			string eventToTriggerForDynamicCombobox = null;
			string eventToTriggerForAutocomplete = null;
			string autocompleteFunction = null;
			string autoCompleteDataProviderName = null;
			string autoCompleteDataProviderServerClickFunction = null;

			// Only DynamicCombobox and Toggle get the shared block; Suggest skips it.
			// controlInfoNode is not null inside this block, because both checks return false when
			// the child is missing.
			if (HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType())
			{
				// Resolves the method declared as "LanviRaDynamicComboSetValues" above, whose
				// template is "'{InternalName}_SetValues'", so the generated text can name the
				// event to trigger.
				eventToTriggerForDynamicCombobox = (string)GetMethodNameFromId("LanviRaDynamicComboSetValues");
				eventToTriggerForAutocomplete = controlInfoNode.EventToTriggerForAutocomplete;
				autocompleteFunction = controlInfoNode.AutocompleteFunction;
				autoCompleteDataProviderName = controlInfoNode.AutoCompleteDataProvider;
				autoCompleteDataProviderServerClickFunction = controlInfoNode.AutoCompleteDataProviderServerClickFunction;
				sb.AppendLanviRaControlInfoInitialization(controlInfoNode.ControlInfoType, eventToTriggerForDynamicCombobox, ControlName, eventToTriggerForAutocomplete, autocompleteFunction, autoCompleteDataProviderName, autoCompleteDataProviderServerClickFunction);
			}

			// The null-conditional makes controlType null when there is no child, so the switch is
			// skipped. When controlType has a value, the child exists, and the cases below can
			// dereference it directly.
			LanviRaControlType_Enum? controlType = controlInfoNode?.ControlType;
			if (controlType.HasValue)
			{
				switch (controlType.GetValueOrDefault())
				{
					case LanviRaControlType_Enum.DynamicCombobox:
						// The data provider and its parameters are optional; a missing reference,
						// or an object that is not a DataProvider, passes null instead of failing.
						sb.AppendDynamicComboboxControlInfoInitialization((string)this.GetPropertyValue("Variable"), controlInfoNode.DynamicComboboxDataProvider?.GetObject(Model) as DataProvider, controlInfoNode.DynamicComboboxParameters?.GetValue());
						break;
					case LanviRaControlType_Enum.Suggest:
						sb.AppendAutocompleteControlInfoInitialization((string)this.GetPropertyValue("Variable"), controlInfoNode.SuggestDataProvider?.GetObject(Model) as DataProvider, controlInfoNode.SuggestParameters?.GetValue());
						break;
					case LanviRaControlType_Enum.Toggle:
						// Toggle settings are passed straight from the child node, with no data
						// provider involved.
						sb.AppendToggleControlInfoInitialization((string)this.GetPropertyValue("Variable"), controlInfoNode.ToggleText, controlInfoNode.ToggleType, controlInfoNode.ToggleThreeStates, controlInfoNode.ToggleConsiderKeyboardInput, controlInfoNode.ToggleControlType);
						break;
				}
			}
		}

		// Each of these checks fetches the child again and returns false when it is missing,
		// instead of throwing.
		private bool HasDynamicComboboxLanviRaControlType()
		{
			ControlInfoNode controlInfo = this.GetChildByType<ControlInfoNode>();
			if (controlInfo == null)
			{
				return false;
			}

			return controlInfo.ControlType == LanviRaControlType_Enum.DynamicCombobox;
		}

		private bool HasToggleLanviRaControlType()
		{
			ControlInfoNode controlInfo = this.GetChildByType<ControlInfoNode>();
			if (controlInfo == null)
			{
				return false;
			}

			return controlInfo.ControlType == LanviRaControlType_Enum.Toggle;
		}

		private bool HasSuggestLanviRaControlType()
		{
			ControlInfoNode controlInfo = this.GetChildByType<ControlInfoNode>();
			if (controlInfo == null)
			{
				return false;
			}

			return controlInfo.ControlType == LanviRaControlType_Enum.Suggest;
		}

		public bool ShouldBeIncludedInForm() => true;

		// A null theme becomes string.Empty, so callers can compare the result as a string without
		// a null check.
		public string GetDescriptionTheme()
		{
			if (this.DescriptionTheme == null)
				return string.Empty;

			return this.DescriptionTheme.ToString();
		}

		// True only when the theme differs from the default, compared as strings. A missing
		// theme is read as an empty string, as GetDescriptionTheme returns it.
		public bool ForceGenerateSeparateDescription
		{
			get
			{
				return (this.GetDescriptionTheme() != this.GetDefaultDescriptionThemeValue().ToString());
			}
		}

		public bool IsVariableControl => true;

		public string GetTableContainerControlName()
		{
			return (string)this.GetPropertyValue("TableContainer");
		}

		#region Fields generator

		public string GetLabelControlName()
		{
			return (string)this.GetPropertyValue("Label");
		}

		public string GetLeftTextControlName()
		{
			return (string)this.GetPropertyValue("LeftText");
		}

		public string GetRightTextControlName()
		{
			return (string)this.GetPropertyValue("RightText");
		}

		public string GetLeftTextTheme()
		{
			return LeftTextTheme.GetAbsoluteThemeClass();
		}

		public string GetRightTextTheme()
		{
			return RightTextTheme.GetAbsoluteThemeClass();
		}

		public string GetContextualHelpImageControlName()
		{
			return (string)this.GetPropertyValue("ContextHelpImage");
		}

		public void SetLabelWidth(string width)
		{
			labelWidth = width;
		}

		#endregion

		// Resolves the SDT from the SDT property on every access; Item, DataType and TypeInfo
		// build on this chain, so each call repeats the lookup.
		public SDT SDTObject => this.GetSDTFromReference(SDT);

		// The cast means the field must resolve to an SDTItem. A result of another type throws
		// InvalidCastException, and a null result makes DataType and ValueExpression fail when
		// they read it.
		public SDTItem Item => (SDTItem)this.SDTObject.GetItem(FieldSpecifier);

		public eDBType DataType => this.Item.Type;

		public ITypedObject TypeInfo => this.Item;

		// Builds the expression that reads this field. Inside a grid it goes through the grid's
		// SDTVariable collection, so with a grid variable named Items and a field Name it gives
		// "&Items.CurrentItem.Name". Outside a grid it gives "&" followed by the result of
		// GetVariableSDT, then ".Name".
		public string ValueExpression
		{
			get
			{
				BaseGridNode grid = GetBaseGridNodeIfInsideGrid();
				if (grid != null)
				{
					return $"&{grid.GetVariableNameFromId("SDTVariable")}.CurrentItem.{this.Item.Name}";
				}

				return ($"&{this.GetVariableSDT()}.{this.Item.Name}");
			}
		}
		// Fixed answers for a grid column: there is no attribute name (an empty string, not null),
		// no aggregation variable (null), and aggregation stays Unselected.
		public string EffectiveVarAttName => string.Empty;
		public string AggregationVariableName => null;

		public IncludeAggregation_Enum GetEffectiveIncludeAggregation() => IncludeAggregation_Enum.Unselected;

		// Resolves the variable declared under "IsVisibleSDTVariable", whose template is
		// "IsVisibleSDTVar_{InternalName}".
		public string IsVisibleColumnVariableName => (string)GetVariableNameFromId("IsVisibleSDTVariable");

		public string GridSettingsAttributeContainerControlName => (string)GetPropertyValue("GridSettingsContainer");

		#region Help info

		public override int GetHelpPageId()
		{
			return -1;
		}

		#endregion Help info

		#region IGetAvailableConditionalColumnClasses Members
		// Splits the designer settings' WebPanelCss on commas without trimming, so "A, B" yields
		// "A" and " B". An empty setting yields one empty entry, because String.Split returns the
		// whole input when no separator is found.
		public string[] GetAvailableClasses()
		{
			return ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().WebPanelCss.Split(',').Select(Workaround).ToArray();
		}

		// Identity mapping; each class name passes through Select unchanged.
		private static string Workaround(string e) => e;

		#endregion

		#region IMethodsGenerator

		// These are explicit interface implementations, reachable only through IMethodsGenerator.
		// Each returns null or false for every method definition.
		string IMethodsGenerator.GetMethod(MethodDefAttribute method)
		{
			return null;
		}

		string IMethodsGenerator.GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		bool IMethodsGenerator.KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion

		#region ICustomizableColumn members

		// The column never comes from an attribute, which matches AttributeBasedOn returning null.
		public bool IsBasedOnAttribute()
		{
			return false;
		}

		public EntityKey AttributeBasedOn()
		{
			return null;
		}

		#endregion

		#region IStandardGridDataColumn

		public string GetName()
		{
			return this.InternalName;
		}

		// A fixed type tag, the same for every node of this class.
		public string GetColumnType()
		{
			return "sdtvar";
		}

		#endregion

		#region IGridItem
		// The explicit IGridItem member forwards to the node's own InternalName, so the grid sees
		// the same name that GetName returns.
		string IGridItem.InternalName => this.InternalName;
		#endregion
	}
}
