/*
 * Defines the web form root node of the designer, whose class attributes register the placeholder
 * controls, variables and methods the form contributes to generated code. Its members answer
 * generator questions by walking the node's own subtree with ".//" element paths: whether
 * grid-backed layout content exists, whether a grid is a print block, which grid is the main one
 * and which transaction context name applies. It also supplies the sort rule text, default text
 * for the RULE and MAIN properties, and property visibility. This part of the class keeps no state
 * of its own, so each answer is recomputed from the current tree on every call.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Common.Properties;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef pairs a key with the control name placed in the form, and several names
	// differ from their keys, for example PopOverSection maps to PopOver_Section and
	// ButtonConfirmYes to I_ButtonConfirmYes.
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]

    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]

    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]

    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.PrimitiveCode, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.PrimitiveCode, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]

    [MethodDef("Start", MethodType_Enum.PrimitiveCode, MethodVisibilityType_Enum.Internal, "Start", false)]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.PrimitiveCode, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
    [MethodDef("Refresh", MethodType_Enum.PrimitiveCode, MethodVisibilityType_Enum.Internal, "Refresh", false)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.PrimitiveCode, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.PrimitiveCode, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    public partial class WebFormNode : BaseDesignerRootNode,
                               IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
                               IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator,
                               ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor,
                               IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region Public methods

		// A lazy iterator: nothing is searched until it is enumerated, and each enumeration
		// repeats the search. The foreach casts every LayoutContent descendant to
		// LayoutContentNode and yields only those for which ImplementsGrid() is true.
		private IEnumerable<LayoutContentNode> LayoutContentNodes
        {
            get
            {
                foreach (LayoutContentNode lcn in this.SelectElements(".//LayoutContent"))
                {
                    if (lcn.ImplementsGrid())
                        yield return lcn;
                }
            }
        }

        // Returns true as soon as the iterator yields its first element. Because
        // LayoutContentNodes is lazy, the search stops at the first grid-backed LayoutContent
        // instead of scanning the whole tree. An empty or grid-free form gives false.
        public bool WithStandaloneGrids()
        {
            foreach (LayoutContentNode lcn in LayoutContentNodes)
            {
                return true;
            }
            return false;
        }

        // Scans every grid descendant in document order and stops at the first whose IsPrintBlock
        // value is true. A form with no grids, or with no print-block grids, returns false.
        public bool IsPrintBlock()
        {
            foreach (GridNode gridNodes in this.SelectElements(".//" + GridNode.s_TYPE))
            {
                if (gridNodes.IsPrintBlock.Value)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region IAbstractWebFormGenerator Members

        // The result depends on the pattern. A pattern whose InternalName is exactly "BC" always
        // gets null. Any other pattern that is not a PatternInstance_BC_WorkWithDevices gets
        // "TrnContext", so a pattern named "WW" of another type yields "TrnContext". A
        // BC_WorkWithDevices pattern gets "TrnContext" only through the SqlCmd check below, and
        // otherwise null. The accessToTransactionBC argument does not affect the result.
        string IAbstractWebFormGenerator.GetTrnContextName(PatternInstance pattern, bool accessToTransactionBC)
        {
            if (pattern.InternalName != "BC")
            {
                if (!(pattern is PatternInstance_BC_WorkWithDevices))
                {
                    return "TrnContext";
                }
                // The form's Type property is read as a string and compared exactly with "704", so
                // any other value skips the SqlCmd search and falls through to null.
                if (pattern.Form.GetProperty("Type").GetPropertyValue<string>() == "704")
                {
                    // Searches the SqlCmd nodes under the pattern's first part of that element
                    // type. The first one whose transaction matches the model's
                    // "ConfigurationDevice" transaction ends the search with "TrnContext".
                    foreach (SqlCmdNode sqlCmdNode in pattern.Parts.GetFirstByType(SqlCmdNode.ELEMENT_TYPE).SelectElements(".//" + SqlCmdNode.ELEMENT_TYPE))
                    {
                        if (Utils.TransactionNamesMatchs(sqlCmdNode.Transaction, pattern.Model.Transactions.Item("ConfigurationDevice")))
                        {
                            return "TrnContext";
                        }
                    }
                    // No SqlCmd node referenced the ConfigurationDevice transaction, so there is
                    // no transaction context name.
                    return null;
                }
            }
            return null;
        }

        // Takes only the first grid-type descendant in document order. If there are several grids,
        // the later ones are never considered the main grid.
        GridNode IAbstractWebFormGenerator.GetMainGrid()
        {
            BaseDesignerNode first = base.SelectElements(".//" + GridNode.ELEMENT_TYPE).GetFirst();
            GridNode result;
            // The type test also covers a null result, so a form without grids, or a first match
            // that is not a GridNode, returns null instead of throwing.
            if (first is GridNode)
            {
                result = (GridNode)first;
            }
            else
            {
                result = null;
            }
            return result;
        }

        #endregion

        #region IRulesGenerator Members

        // Relies on GetSortedSortingConfiguration, which is defined in another part of this class.
        // When there is no sorting configuration the rule text is an empty string, never null.
        // Otherwise it is the metadata name of that configuration.
        public string GetRuleSortedBy()
        {
            SortedSortingConfiguration sortedSortingConfiguration = this.GetSortedSortingConfiguration();
            if (sortedSortingConfiguration == null)
            {
                return string.Empty;
            }
            return sortedSortingConfiguration.GetMetadataName();
        }
        #endregion

        #region INodeGetDefaultValue
        // Property names are matched with ordinal, case-sensitive string equality. "RULE" and
        // "MAIN" get their resource text, and any other name, including "rule" or null, gets null.
        public string GetNodeDefaultValue(string propName)
        {
            if (propName == "RULE")
            {
                return Resources.WebFormDefaultValueRULE;
            }
            if (!(propName == "MAIN"))
            {
                return null;
            }
            return Resources.WebFormDefaultValueMAIN;
        }
        #endregion

        #region Migrated from UICompiler
        #region INodeIsVisibleProperty Members

        // A visibility provider from the first pattern, when one is found, decides every property,
        // including MasterPage and _BodyInProgress_. Only without such a provider are those two
        // hidden here, and every other name is left to the base node.
        public bool? IsPropertyVisible(string propertyName)
        {
            INodeIsVisibleProperty isVisiblePropertyFromFirstPattern = ObjectDesignerHelper.Build(this.GetModel()).GetIsVisiblePropertyFromFirstPattern(this);
            if (isVisiblePropertyFromFirstPattern != null)
            {
                return isVisiblePropertyFromFirstPattern.IsPropertyVisible(propertyName);
            }
            if (propertyName == "MasterPage")
            {
                // A non-null false means the property is explicitly hidden. Null return values are
                // left to the caller to interpret.
                return new bool?(false);
            }
            if (propertyName == "_BodyInProgress_")
            {
                return new bool?(false);
            }
            return base.IsPropertyVisible(propertyName);
        }

        #endregion
        #endregion

        #region IWebFormGenerator Members

        // The parent node is cast directly. A parent of any other type throws
        // InvalidCastException, while a null parent is returned as null.
        WebPattern IWebFormGenerator.GetPattern()
        {
            return (WebPattern)base.Parent;
        }

        #endregion
    }
}
