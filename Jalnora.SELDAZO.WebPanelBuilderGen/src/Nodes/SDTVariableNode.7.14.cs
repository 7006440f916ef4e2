/*
 * Describes one SDT variable as a node in a web panel designer. The class attributes register the
 * controls, variables and methods the node can produce, each under a string key with a name
 * template built around {InternalName}. GetChildNodeTypes limits which child nodes it accepts, and
 * GetFormVariables lazily yields the extra form variables that the node's flags and parent grid
 * call for. The remaining private members are thin readers over ControlInfoNode, settings and
 * conditional theme classes, plus forwarders that hand a caller's StringBuilder and arguments
 * unchanged to LanviRaExtendedControlsHelper.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Generator attributes

	// The keys "IsVisibleSDTVariable", "GridKeySDT", "RowSelectionVariable" and
	// "SelectionSummaryVariable" declared below are the same strings GetFormVariables passes to
	// FormVariable, so renaming a key on one side alone breaks that pairing; every definition here
	// passes true as its last argument.
	[ControlDef("Variable", ControlType_Enum.None, ControlVisibilityType_Enum.Internal, "SDTVar_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Internal, "{InternalName}_SourceDPItem", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Internal, "{InternalName}_DynamicComboCategoryValue", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.None, ControlVisibilityType_Enum.Internal, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Internal, "SelectionSummary_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.None, ControlVisibilityType_Enum.Internal, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.None, ControlVisibilityType_Enum.Internal, "{InternalName}_var_LeftText", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Internal,   "{InternalName}_DynamicComboValues", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.varCall, MethodVisibilityType_Enum.Internal, "&{InternalName}.CreateItem", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Internal, "GridKey_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'{InternalName}_SetValues'", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Internal, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Internal, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Internal, "S_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.None, ControlVisibilityType_Enum.Internal, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.None, ControlVisibilityType_Enum.Internal, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("RightText", ControlType_Enum.None, ControlVisibilityType_Enum.Internal, "{InternalName}_var_RightText", true)]
	[ControlDef("TableContainer", ControlType_Enum.None, ControlVisibilityType_Enum.Internal, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.None, ControlVisibilityType_Enum.Internal, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.None, ControlVisibilityType_Enum.Internal, "{InternalName}_ColumnsFilterSection", true)]
	#endregion
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons),
	InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
    {
		#region Child node types

		// Iterator, so Readonly is read when the sequence is enumerated, not when the method is
		// called; ControlInfoNode is yielded every time, giving one or two types.
		public IEnumerable<Type> GetChildNodeTypes()
		{
			yield return typeof(ControlInfoNode);
			// PopOverNode is offered as a child only while the node is read-only; an editable node
			// yields ControlInfoNode alone.
			if (this.Readonly)
				yield return typeof(PopOverNode);
		}
		#endregion

		#region Variables definitions

		// Yields zero to four variables in a fixed order (is-visible, grid key, row selection,
		// selection summary); each block is checked on its own, so any combination can appear, and
		// each builds a new Variable from varParts.
		public IEnumerable<FormVariable> GetFormVariables()
		{
			// Both conditions must hold; a hidden node gets no is-visible variable even if
			// NeedsIsVisibleVariable would return true, because && skips that call.
			if (this.Visible && this.NeedsIsVisibleVariable())
			{
				Jalnora.Genexus.Common.Variable isVisibleVariable = new Jalnora.Genexus.Common.Variable(varParts);
				// This is the only variable given an explicit type; the other three take their
				// definition from DefineVariableBasedOnSDTITem.
				isVisibleVariable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(isVisibleVariable, "IsVisibleSDTVariable");
			}

			// Needs both flags: with SelectedKey true but NeedShowGridKey false, no grid key
			// variable is produced.
			if (this.SelectedKey && this.NeedShowGridKey)
			{
				Jalnora.Genexus.Common.Variable gridKeyVariable = new Jalnora.Genexus.Common.Variable(varParts);
				// The grid key, row selection and selection summary variables are all defined by
				// this same call on the node, so they share one definition.
				this.DefineVariableBasedOnSDTITem(gridKeyVariable);
				yield return new FormVariable(gridKeyVariable, "GridKeySDT");
			}

			if (this.GenerateRowSelectionVariable)
			{
				Jalnora.Genexus.Common.Variable rowSelectionVariable = new Jalnora.Genexus.Common.Variable(varParts);
				this.DefineVariableBasedOnSDTITem(rowSelectionVariable);
				yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
			}

			// GetParent can return null when the node is not inside a BaseGridNode; the null check
			// stops HasSelectionSummary being called on it, and passing this lets the grid answer
			// for this particular column.
			BaseGridNode grid = this.GetParent<BaseGridNode>();
			if (grid != null && grid.HasSelectionSummary(this))
			{
				Jalnora.Genexus.Common.Variable selectionSummaryVariable = new Jalnora.Genexus.Common.Variable(varParts);
				this.DefineVariableBasedOnSDTITem(selectionSummaryVariable);
				yield return new FormVariable(selectionSummaryVariable, "SelectionSummaryVariable");
			}
		}
		#endregion

		#region Conditional theme classes

		// Returns the settings collection as it is, without copying or filtering; a null settings
		// argument throws NullReferenceException.
		private static IEnumerable<Type> GetAvailableConditionalClasses(WebPanelDesignerSettings settings)
			=> settings.AvailableConditionalClasses;

		// The condition comes back typed as object, so callers must cast it to whatever type they
		// expect.
		private static object GetConditionalClassCondition(Jalnora.SELDAZO.Common.Types.ConditionalThemeClass conditionalClass)
			=> conditionalClass.Condition;

		private static string GetConditionalClassName(Jalnora.SELDAZO.Common.Types.ConditionalThemeClass conditionalClass)
			=> conditionalClass.ClassName;

		// Left and right text classes are worked out by CommonHelpers from this whole node rather
		// than from a single property.
		private string GetLeftTextClasses()
			=> CommonHelpers.GetLeftTextClasses(this);

		private string GetRightTextClasses()
			=> CommonHelpers.GetRightTextClasses(this);
		#endregion

		#region SDT items

		// Static reader so it can be passed as a delegate where a name selector over SDT leaf
		// items is needed.
		private static string GetItemName(LeafItem<SDTItemEntity> item)
			=> item.Name;
		#endregion

		#region New Reference Node

		// Returns the value without checks; an unset property yields whatever ControlInfoNode
		// holds, possibly null.
		private static string GetNewItemComponent(ControlInfoNode cin)
			=> cin.NewItemComponent;

		private static string GetNewItemParameters(ControlInfoNode cin)
			=> cin.NewItemParameters;

		private static string GetParsedData(ParseableString parseableString)
			=> parseableString.Data;

		// Hands the caller's StringBuilder and all arguments, in the same order, to
		// LanviRaExtendedControlsHelper, so whatever it writes lands in the caller's buffer;
		// swapping parm1 and parm2 here would swap them there too.
		private static void GenerateCreateItemCode(StringBuilder code, string createItemMethod, string componentName,
												   string componentParameters, string parm1, KBObject sourceObject, string parm2)
		{
			LanviRaExtendedControlsHelper.AppendCreateItemCode(code, createItemMethod, componentName, componentParameters,
																parm1, sourceObject, parm2);
		}
		#endregion

		#region K2Tools Events

		// Static, so it reads the control name through whichever node is passed in, not
		// necessarily this one.
		private static string GetControlName(BaseDesignerNode node, string id)
			=> node.GetControlNameFromId(id);

		// The value passed on is named controlName but is given to GetEventNameFromId unchanged.
		private static string GetEventName(BaseDesignerNode node, string controlName)
			=> node.GetEventNameFromId(controlName);
		#endregion

		#region ConfirmPanel and CancelPanel events

		// Does not use instance state; it forwards the ten values unchanged to
		// AppendModalConfirmedCode, with sourceObject placed between the first and second control
		// parameter, matching the helper's order.
		private void GenerateModalConfirmedCode(StringBuilder code, LanviRaControlType_Enum lanviRaControlType, string seldazoControlName, 
												string seldazoControlType, string seldazoControlParm1, KBObject sourceObject, string seldazoControlParm2, string seldazoControlParm3,
												string seldazoParm1, string seldazoParm2, string seldazoParm3)
		{
			LanviRaExtendedControlsHelper.AppendModalConfirmedCode(code, lanviRaControlType, seldazoControlName, seldazoControlType, seldazoControlParm1, 
																	sourceObject, seldazoControlParm2, seldazoControlParm3, seldazoParm1, seldazoParm2, seldazoParm3);
		}

		// Unlike the confirmed variant it takes no LanviRa control type and no control parameters,
		// only the control name, type, source object and three plain parameters.
		private void GenerateModalCancelledCode(StringBuilder code, string seldazoControlName, 
												string seldazoControlType, KBObject sourceObject,
												string seldazoParm1, string seldazoParm2, string seldazoParm3)
		{
			LanviRaExtendedControlsHelper.AppendModalCancelledCode(code, seldazoControlName, seldazoControlType, sourceObject,
																	seldazoParm1, seldazoParm2, seldazoParm3);
		}
		#endregion

		#region Tag Helpers
		// Each of these four text readers returns the ControlInfoNode property directly, with no
		// fallback when the text is empty.
		private string GetEmptyItemText(ControlInfoNode cin)
			=> cin.EmptyItemText;

		private string GetNoResultsFoundText(ControlInfoNode cin)
			=> cin.NoResultsFoundText;

		private string GetAddItemCaption(ControlInfoNode cin)
			=> cin.AddItemCaption;

		private string GetSearchFieldInviteMessage(ControlInfoNode cin)
			=> cin.SearchFieldInviteMessage;

		// The StringBuilder is shared with the helper, so calling this more than once on the same
		// builder leaves one output after another in it.
		private void GenerateLanviRaExtendedControlInitialization(StringBuilder code, LanviRaControlType_Enum lanviRaControlType, string seldazoControlName,
															string seldazoControlType, string seldazoControlParm1, string seldazoControlParm2, 
															string seldazoControlParm3, string seldazoParm4)
		{
			LanviRaExtendedControlsHelper.AppendLanviRaExtendedControlInitialization(code, lanviRaControlType, seldazoControlName, seldazoControlType,
																						seldazoControlParm1, seldazoControlParm2, seldazoControlParm3, seldazoParm4);
		}
		#endregion

		#region Image regions and item images

		// Typed as object, so the item images value passes through uncast and its real type is
		// left to the consumer.
		private object GetDataProviderItemImages(ControlInfoNode cin)
			=> cin.DataProviderItemImages;

		private string GetImageRegionsDefinitionDataprovider(ControlInfoNode cin)
			=> cin.ImageRegionsDefinitionDataprovider;

		private string GetImageRegionsDefinitionDataproviderParameters(ControlInfoNode cin)
			=> cin.ImageRegionsDefinitionDataproviderParameters;

		// Passes the data provider and its parameter string through without checking either for
		// null.
		private void GenerateImageRegionSelectorInitialization(StringBuilder code, string seldazoControlName, Jalnora.Genexus.Common.Objects.DataProvider dataprovider, string parameters)
		{
			LanviRaExtendedControlsHelper.AppendImageRegionSelectorInitialization(code, seldazoControlName, dataprovider, parameters);
		}
		#endregion

		#region Dynamic Combo SetValues

		// Thirteen arguments are relayed positionally; the order, with dataProvider fourth and
		// model last, has to stay in step with the helper's signature.
		private static void GenerateSetValuesSubroutineForDatasourceDataProvider(StringBuilder code, string parm1, string parm2, string parm3,
																				 Jalnora.Genexus.Common.Objects.DataProvider dataProvider,
																				 string parm4, string parm5, string parm6, string parm7,
																				 string parm8, string parm9, string parm10, KBModel model)
		{
			LanviRaExtendedControlsHelper.GenerateSetValuesSubroutineForDatasourceDataProvider(code, parm1, parm2, parm3, dataProvider,
																								parm4, parm5, parm6, parm7, parm8, parm9, parm10, model);
		}

		// The domain-based variant uses four string parameters and a Domain in place of the data
		// provider's ten parameters.
		private static void GenerateSetValuesSubroutineForDatasourceDomain(StringBuilder code, string parm1, string parm2, string parm3,
																		   string parm4, Jalnora.Genexus.Common.Objects.Domain domain, KBModel model)
		{
			LanviRaExtendedControlsHelper.GenerateSetValuesSubroutineForDatasourceDomain(code, parm1, parm2, parm3, parm4, domain, model);
		}
		#endregion

		#region Helpers

		// Uses string inequality, which compares by value and case-sensitively:
		// AreDifferent("Abc", "abc") is true, two nulls count as equal, and null against "" counts
		// as different.
		private static bool AreDifferent(string first, string second)
			=> first != second;
		#endregion

		#region Overriden from IWebControlGenerator
		#region FilterOperator, AllowFieldsNamesAndAliases and CaseSensitive

		#region FilterOperator

		// The filter operator, case sensitivity and maximum suggestion count are read directly
		// from the ControlInfoNode passed in.
		private FilterOperator_Enum GetFilterOperatorFromNode(ControlInfoNode cin)
			=> cin.FilterOperator;
		#endregion

		#region AllowFieldsNamesAndAliases and CaseSensitive

		private bool GetCaseSensitiveFromNode(ControlInfoNode cin)
			=> cin.CaseSensitive;
		#endregion
		#endregion

		#region Suggestion Control Properties

		// Returns the configured int as is; nothing here enforces a positive value.
		private int GetSuggestMaxItemsFromNode(ControlInfoNode cin)
			=> cin.SuggestMaxItems;

		#endregion
		#endregion
	}
}
