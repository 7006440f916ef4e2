/*
 * Turns a web form node into generated output: variable declarations, method definitions, control
 * code, markup replacements, previews and property defaults. Variables are produced twice, in
 * parallel. GenerateVariables fills a VariableCollectionHelper and marks sections with named
 * separators. GenerateVariablesDefinition sends nearly the same variables to a
 * VariablesDefinitionHelper with unnamed separators. GenerateMethods follows the same pattern for
 * methods. In all three, helper queries about grids, pop-overs, line separators, context help,
 * modal windows and activity logs decide which groups appear. ShouldGenerateHiddenVariables and
 * ShouldGenerateGlobalVariables then decide which part of each group is emitted, so the order of
 * the checks sets the order of the output.
 */
using System.Collections.Generic;
using System;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Collections.Specialized;

using Jalnora.Architecture.Common.Objects;

using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.LanviRa.TranslationUtilities;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Helpers;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.Collections;

using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

using Jalnora.Core.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using ListItem = Jalnora.SELDAZO.ObjectDesigner.Generator.ListItem; // Necessary because of DefaultValueProperty
using Enums = Jalnora.SELDAZO.Common.Enums;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// This node represents the WebPanelBuilder object (WebForm). This object
    /// is the base for generated forms in .NET inside SELDAZO.
    /// </summary>
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]

    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Protected, "ConfirmMessage", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Flow, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Flow, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Flow, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Flow, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Flow, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Flow, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Flow, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Flow, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Flow, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]

    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Protected, "ServerNowVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Protected, "WizardData", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Protected, "ServerDateVariable", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Protected, "GridStateFilterValue", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Protected, "WizardStepCompleted", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Protected, "SavedGridView", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Protected, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Protected, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Protected, "WizardItemInCollection", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Protected, "GridStateKey", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Protected, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Protected, "ControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Protected, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Protected, "TrnContextAtt", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Protected, "Message", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Protected, "Window", false)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Protected, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Protected, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Protected, "ModalWindowOrigin", true)]    
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Protected, "ModalEventProgramName", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Protected, "ModalEventReturnValues", true)]

    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Protected, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]

    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Protected, "ColumnTitle", true)]

    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Protected, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Protected, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Protected, "PopOverSelectedUrl", true)]

    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Protected, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Protected, "AttributeName", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Protected, "GridConfiguration", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Protected, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns", true)]

    [MethodDef("UserWizardConfirm", MethodType_Enum.Normal, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]

    [MethodDef("PopOverActivateComponent", MethodType_Enum.Script, MethodVisibilityType_Enum.Pinned, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Script, MethodVisibilityType_Enum.Pinned, "PopOver_UC.ClearComponent", true)]

    [MethodDef("ConfirmYes", MethodType_Enum.Script, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Script, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]

    [MethodDef("RefreshPage", MethodType_Enum.Normal, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]

    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Script, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]

    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Script, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Script, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]

    [MethodDef("OpenPage", MethodType_Enum.Normal, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Normal, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]

    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Script, MethodVisibilityType_Enum.Pinned, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Script, MethodVisibilityType_Enum.Pinned, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Script, MethodVisibilityType_Enum.Pinned, "GlobalEvents.K2BT_ModalCancelled", true)]

    [MethodDef("Start", MethodType_Enum.Script, MethodVisibilityType_Enum.Pinned, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Script, MethodVisibilityType_Enum.Pinned, "Refresh", false)]

    public partial class WebFormNode : BaseDesignerRootNode,
        IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator,
        Commands.IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty,
        ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        #region Definition of variables generator

        #region IVariablesGenerator Members

        /// <summary>
        /// Actual method which performs writing 
        /// </summary>
        /// <param name="generator">Generator to use</param>
        public void GenerateVariables(IGeneratorAddVariables generator)
        {
            // The generator and the designer part's context both go into the collection helper.
            // The definition helper is built on top of that same collection helper, and its
            // GetVariableDefinition methods produce the values that every later AddVariable call
            // stores.
            VariableCollectionHelper collectionHelper = new VariableCollectionHelper(generator, FormDesignerPart.Context);
            VariableDefinitionHelper definitionHelper = new VariableDefinitionHelper(collectionHelper);

            // The feature flags are computed once here and reused by the many conditions below.
            // Unlike the version in GenerateMethods, hasVariablesControls here does not exclude
            // forms that contain flow controls.
            bool hasVariablesControls = Helpers.Controls.Grid.ContainsVariablesGrid(this);
            bool hasABCGrids = Helpers.Controls.GridAttributeBased.ContainsAttributeBasedGrid(this);
            // hasPopOvers is the overall pop-over test, and its block below opens the pop-over
            // section. The one-letter suffixes follow the helper names: S for
            // ShouldGenerateSelector, M for Medium, P for Plain and C for Custom.
            bool hasPopOvers = this.ShouldGeneratePopOversControls();
            bool hasPopOverS = PopOverHelper.ShouldGenerateSelectorPopOversControls(this);
            bool hasPopOverM = PopOverHelper.ShouldGenerateMediumPopOversControls(this);
            bool hasPopOverP = PopOverHelper.ShouldGeneratePlainPopOversControls(this);
            bool hasPopOverC = PopOverHelper.ShouldGenerateCustomPopOversControls(this);
            bool hasLineSeparators = this.ShouldGenerateLineSeparatorsControls();
            bool hasContextHelps = this.ShouldGenerateContextHelpsControls();
            bool hasContextMenu = this.ShouldGenerateContextMenu();
            // This line always runs, so the object found through KBParentGuid must be a
            // Transaction. With the as cast, any other type yields null, and reading
            // IsDerivedTransaction then throws NullReferenceException.
            bool isBaseBC = (KBObject.Get(KBObject.Model, this.KBParentGuid) as Jalnora.Genexus.Common.Objects.Transaction).IsDerivedTransaction;
            // Modal-window support and medium pop-overs together decide whether HttpRequest and
            // the context-menu variables are emitted further down.
            bool containsModalWindow = Helpers.Controls.IsModalWindowProvider(this);

            // The "webform" separator opens the output. ConfirmMessage is added here without any
            // hidden or global check, whereas GenerateVariablesDefinition declares it only when
            // ShouldGenerateGlobalVariables is true.
            collectionHelper.AddSeparator("webform");
            collectionHelper.AddVariable("ConfirmMessage", definitionHelper.GetVariableDefinitionWebFormString());

            // Visible control variables come first. With hidden set to false, AddControlsVars may
            // also append the "controls" separator before the hidden section starts.
            AddControlsVars(collectionHelper, false);

            // Everything in this block goes under the "hiddenvars" separator, in the order of the
            // calls below. The global-only groups follow after the block closes.
            if (ShouldGenerateHiddenVariables())
            {
                collectionHelper.AddSeparator("hiddenvars");

                // The server time, wizard data and server date variables need a default business
                // component in the model. Without one, all three are skipped together.
                if (KBObject.Model.GetDefaultBusinessComponent() != null)
                {
                    collectionHelper.AddVariable("ServerNowVariable", definitionHelper.GetVariableDefinitionServerNowString());
                    collectionHelper.AddVariable("WizardData", definitionHelper.GetVariableDefinitionWizardDataString());
                    collectionHelper.AddVariable("ServerDateVariable", definitionHelper.GetVariableDefinitionServerDateString());
                }

                // Grid state and its filter value are tied only to variable-based grids.
                // GridStateKey, further down, also covers attribute-based grids.
                if (hasVariablesControls)
                {
                    collectionHelper.AddVariable("GridState", definitionHelper.GetVariableDefinitionGridStateString());
                    collectionHelper.AddVariable("GridStateFilterValue", definitionHelper.GetVariableDefinitionGridFilterString());
                }

                // A wizard host is tested twice. StepCompleted is emitted here, ahead of the
                // saved-view and activity-log variables, and the three wizard item variables come
                // later. Keeping the two checks in place keeps that output order.
                if (FormDesignerPart.Type == dsgwfPanelType_Enum.WizardHost)
                    collectionHelper.AddVariable("StepCompleted", definitionHelper.GetVariableDefinitionWizardStepCompleted());

                // The saved grid view identifier depends only on ShouldGenerateSavedGridView, not
                // on the grid flags computed above.
                if (ShouldGenerateSavedGridView())
                {
                    collectionHelper.AddVariable("SavedGridView", definitionHelper.GetVariableDefinitionSavedGridViewIdentifier());
                }

                // An activity-log variable needs both the control on the form and a tracking mode
                // other than None. Either one alone is not enough.
                if (this.IsActivityLogControlPresent() && this.GenerateActivityLog() != Enums.ActivityTracking.None)
                {
                    collectionHelper.AddVariable("ActivityLogProperties", definitionHelper.GetVariableDefinitionActivityLogProperties());
                }

                if (FormDesignerPart.Type == dsgwfPanelType_Enum.WizardHost)
                {
                    collectionHelper.AddVariable("WizardItemIndex", definitionHelper.GetVariableDefinitionWizardItemIndexString());
                    collectionHelper.AddVariable("WizardMainSDT", definitionHelper.GetVariableDefinitionWizardMainSDTString());
                    collectionHelper.AddVariable("WizardItemInCollection", definitionHelper.GetVariableDefinitionWizardItemInCollectionString());
                }

                // Any grid, variable-based or attribute-based, needs a key for its stored state.
                if (hasVariablesControls || hasABCGrids)
                {
                    collectionHelper.AddVariable("GridStateKey", definitionHelper.GetVariableDefinitionGridStateKeyString());
                }

                // This call receives the original generator, not collectionHelper, so whatever it
                // produces goes through the generator directly at this point in the sequence.
                AddIntegratedSecurity(generator);

                if (hasLineSeparators)
                {
                    collectionHelper.AddVariable("LineSeparatorControlsListItem", definitionHelper.GetVariableDefinitionLineSeparatorWebControlsListItemString());
                }

                // HttpRequest is needed by modal windows and by medium pop-overs. The same pair of
                // conditions guards the context-menu variables further down.
                if (containsModalWindow || hasPopOverM)
                { 
                    collectionHelper.AddVariable("HttpRequest", definitionHelper.GetVariableDefinitionHTTPRequest());
                }

                // Hidden control variables close the hidden block. With hidden set to true,
                // AddControlsVars never adds the "controls" separator.
                AddControlsVars(collectionHelper, true);
            }

            // The line separator list is a global variable. The matching list item was already
            // added among the hidden variables above.
            if (hasLineSeparators)
            {
                if (ShouldGenerateGlobalVariables())
                {
                    collectionHelper.AddSeparator("linesepvars");
                    collectionHelper.AddVariable("LineSeparatorControlsList", definitionHelper.GetVariableDefinitionLineSeparatorWebControlsListCollectionString());
                }
            }

            // For context help, the list is global and the item is hidden. When both modes are
            // active, both are emitted under the one "contexthelpvars" separator, which exists
            // only if the global check passed.
            if (hasContextHelps)
            {
                if (ShouldGenerateGlobalVariables())
                {
                    collectionHelper.AddSeparator("contexthelpvars");
                    collectionHelper.AddVariable("ContextualHelpControlsList", definitionHelper.GetVariableDefinitionContextHelpWebControlsListCollectionString());
                }

                if (ShouldGenerateHiddenVariables())
                {
                    collectionHelper.AddVariable("ContextualHelpControlsListItem", definitionHelper.GetVariableDefinitionContextualHelpControlsListItemString());
                }
            }

            // The current multi-row index is needed by either kind of grid, and only when global
            // variables are generated.
            if (hasVariablesControls || hasABCGrids)
            {
                if (ShouldGenerateGlobalVariables())
                {
                    collectionHelper.AddVariable("MultiRowCurrentIndex", definitionHelper.GetVariableDefinitionMultiRowCurrentIndexString());
                }
            }

            // Context-menu variables need three things at once: a context menu, hidden generation,
            // and either a modal window or a medium pop-over. The "contextmenu" separator appears
            // only when all three hold.
            if (hasContextMenu)
            {
                if (ShouldGenerateHiddenVariables())
                {
                    if (containsModalWindow || hasPopOverM)
                    { 
                        collectionHelper.AddSeparator("contextmenu");

                        collectionHelper.AddVariable("TrnContext", definitionHelper.GetVariableDefinitionTrnContextString());
                        collectionHelper.AddVariable("TrnContextAtt", definitionHelper.GetVariableDefinitionTrnContextAttributeString());
                        collectionHelper.AddVariable("Message", definitionHelper.GetVariableDefinitionMessageString());
                    }
                }
            }

            // InCollection uses the same grid and global conditions as MultiRowCurrentIndex, but
            // it is emitted later, after the context-menu section.
            if (hasVariablesControls || hasABCGrids)
            {
                if (ShouldGenerateGlobalVariables())
                {
                    collectionHelper.AddVariable("InCollection", definitionHelper.GetVariableDefinitionInCollectionString());
                }
            }

            // AddModal checks ShouldGenerateModal itself and splits the modal variables into a
            // hidden part and a global part.
            AddModal(collectionHelper, definitionHelper);

            // The activity-log condition is checked twice, once for the hidden variables and once
            // for the global ones, so the two separators appear in that order.
            if (this.IsActivityLogControlPresent() && this.GenerateActivityLog() != Enums.ActivityTracking.None)
            {
                if (ShouldGenerateHiddenVariables())
                {
                    collectionHelper.AddSeparator("activitylogvars");
                    // The keys passed here carry an "ActivityLogProperty_" or
                    // "ActivityLogProperties_" prefix, as with the "SelectedByDefault_" and
                    // "GridColumn_" keys in the grid section.
                    collectionHelper.AddVariable("ActivityLogProperty_ConfirmationRequired", definitionHelper.GetVariableDefinitionConfirmationRequiredString());
                    collectionHelper.AddVariable("ActivityLogProperty_ActivityListItem", definitionHelper.GetVariableDefinitionActivityListItemString());
                }
            }

            if (this.IsActivityLogControlPresent() && this.GenerateActivityLog() != Enums.ActivityTracking.None)
            {
                if (ShouldGenerateGlobalVariables())
                {
                    collectionHelper.AddSeparator("activitylogglobalvars");
                    collectionHelper.AddVariable("ActivityLogProperty_ConfirmationSubId", definitionHelper.GetVariableDefinitionConfirmationSubIdString());

                    // ActivityList is added only when ShouldGenerateActivityLogConditions holds,
                    // on top of the global and activity-log conditions.
                    if (ShouldGenerateActivityLogConditions())
                    {
                        collectionHelper.AddVariable("ActivityLogProperties_ActivityList", definitionHelper.GetVariableDefinitionActivityListString());
                    }
                }
            }

            // The grid column variables are hidden, and they go in their own "gridvars" section.
            if (hasVariablesControls || hasABCGrids)
            {
                if (ShouldGenerateHiddenVariables())
                {
                    collectionHelper.AddSeparator("gridvars");
                    collectionHelper.AddVariable("SelectedByDefault_GridColumnSelectedByDefault", definitionHelper.GetVariableDefinitionGridColumnSelectedByDefaultString());
                    collectionHelper.AddVariable("GridColumn_GridColumn", definitionHelper.GetVariableDefinitionGridColumnString());
                }
            }

            // A selector pop-over alone is enough to open "multirowvars", even on a form with no
            // grid. That is because it shares the filter-value variables added next.
            if (hasVariablesControls || hasABCGrids || hasPopOverS)
            {
                collectionHelper.AddSeparator("multirowvars");
            }

            // AddMultipleFilterVars repeats the variable-grid and selector checks itself before it
            // walks the form's variables.
            if (hasVariablesControls || hasPopOverS)
            {
                if (ShouldGenerateGlobalVariables())
                {
                    AddMultipleFilterVars(collectionHelper);
                    
                    // With no variables grid, the selector keeps both placeholders and the
                    // pop-over argument fills them: {0} becomes the argument and {1} becomes
                    // "_argument" when an attribute-based grid also exists, or "" when it does
                    // not.
                    string moreThan1Selector = "{0}{1}";
                    
                    if (hasVariablesControls)
                    {
                        // With a variables grid the name carries only {0}, and the leading space
                        // shows that the grid shares the filter-value variables with a selector
                        // pop-over or an attribute-based grid.
                        moreThan1Selector = ((hasPopOverS || hasABCGrids) ? " " : "") + "{0}";
                    }

                    // Example with a variables grid, a selector pop-over and argument "X": " {0}"
                    // becomes " X". Without a selector pop-over, the string keeps its placeholder:
                    // " {0}" when an attribute-based grid is also present, otherwise "{0}".
                    if (hasPopOverS)
                    {
                        string argument = PopOverHelper.GetUniqueSelectorArgument(this);
                        // Example: for argument "X" with no variables grid and an attribute-based
                        // grid present, "{0}{1}" becomes "X_X".
                        moreThan1Selector = string.Format(moreThan1Selector, argument, (hasVariablesControls || hasABCGrids) ? "_" + argument : "");
                    }

                    // The selector arrives already formatted or still holding "{0}";
                    // AddFilterValuesVars formats it again with an empty argument, so any leftover
                    // placeholder is dropped from the name.
                    AddFilterValuesVars(collectionHelper, moreThan1Selector);
                }
            }

            // ColumnTitle belongs only to attribute-based grids, and only when global variables
            // are generated.
            if (hasABCGrids)
            {
                if (ShouldGenerateGlobalVariables())
                {
                    AddColumnTitle(collectionHelper);
                }
            }

            // hasPopOvers opens the section. Its contents depend only on the selector and medium
            // flags, so plain or custom pop-overs alone produce a "popovervars" separator with no
            // variables after it.
            if (hasPopOvers)
            {
                if (ShouldGenerateHiddenVariables())
                {
                    collectionHelper.AddSeparator("popovervars");

                    if (hasPopOverS)
                    {
                        // The selector pop-over's controls collection and its item type are
                        // emitted as a pair.
                        collectionHelper.AddVariable("PopOverControlsSDT", definitionHelper.GetVariableDefinitionPopOverControlsSDTString());
                        collectionHelper.AddVariable("PopOverControlsSDTItem", definitionHelper.GetVariableDefinitionPopOverControlsSDTItemString());
                    }

                    // Selector and medium pop-overs share the selected URL, session, GUID and
                    // output file variables.
                    if (hasPopOverS || hasPopOverM)
                    {
                        collectionHelper.AddVariable("PopOverSelectedUrl", definitionHelper.GetVariableDefinitionPopOverSelectedUrl());
                        collectionHelper.AddVariable("Session", definitionHelper.GetVariableDefinitionSession());
                        collectionHelper.AddVariable("Guid", definitionHelper.GetVariableDefinitionGuid());
                        collectionHelper.AddVariable("OutFile", definitionHelper.GetVariableDefinitionOutFile());
                    }

					// This repeats the condition above, so CurrentColumn is always emitted right
					// after OutFile.
					if (hasPopOverS || hasPopOverM)
					{
						collectionHelper.AddVariable("CurrentColumn", definitionHelper.GetVariableDefinitionCurrentColumnString());
					}
                }
            }

            // The "abcvars" separator is added before the hidden and global checks, so it appears
            // even if neither of them adds a variable.
            if (hasABCGrids)
            {
                collectionHelper.AddSeparator("abcvars");

                if (ShouldGenerateGlobalVariables())
                {
                    collectionHelper.AddVariable("AttributeName", definitionHelper.GetVariableDefinitionAttributeName());
                }
                if (ShouldGenerateHiddenVariables())
                {
                    collectionHelper.AddVariable("GridConfiguration", definitionHelper.GetVariableDefinitionGridConfiguration());
                    collectionHelper.AddVariable("FoundColumn", definitionHelper.GetVariableDefinitionFoundColumn());
                    collectionHelper.AddVariable("GridColumns", definitionHelper.GetVariableDefinitionGridColumns());
                }
            }

            // Common variables always come last, whatever flags were set above.
            AddCommonVariables(collectionHelper);
        }

        /// <summary>
        /// Defines the code for the Modal considering in which level was defined.
        /// </summary>
        /// <param name="collectionHelper">VariableCollectionHelper container</param>
        /// <param name="definitionHelper">VariableDefinitionHelper Container</param>
        private void AddModal(VariableCollectionHelper collectionHelper, VariableDefinitionHelper definitionHelper)
        {
            // Without ShouldGenerateModal, neither modal part is produced. The caller still makes
            // the call unconditionally.
            if (this.ShouldGenerateModal())
            {
                // The "modal" separator exists only on the hidden path. When only global variables
                // are generated, the three modal variables follow the previous section with no
                // separator of their own.
                if (ShouldGenerateHiddenVariables())
                {
                    collectionHelper.AddSeparator("modal");
                    collectionHelper.AddVariable("Window", definitionHelper.GetVariableDefinitionWindow());
                }

                if (ShouldGenerateGlobalVariables())
                {
                    collectionHelper.AddVariable("ModalWindowOrigin", definitionHelper.GetVariableDefinitionModalWindow());
                    collectionHelper.AddVariable("ModalEventProgramName", definitionHelper.GetVariableDefinitionModalEventProgramName());
                    collectionHelper.AddVariable("ModalEventReturnValues", definitionHelper.GetVariableDefinitionModalEventReturnValues());
                }
            }
        }

        /// <summary>
        /// Generates the Multiple Filter< Filter and Value> Variables
        /// </summary>
        /// <param name="collectionHelper">VariableCollectionHelper container</param>
        private void AddMultipleFilterVars(VariableCollectionHelper collectionHelper)
        {
            // The two pop-over flags are computed again here rather than passed in, so this method
            // can be called without the caller's state.
            bool hasPopOverS = PopOverHelper.ShouldGenerateSelectorPopOversControls(this);
            bool hasPopOverM = PopOverHelper.ShouldGenerateMediumPopOversControls(this);
            if (Helpers.Controls.Grid.ContainsVariablesGrid(this) || hasPopOverS)
            {
                // The list of system variables is fetched once and reused for every node in the
                // loop.
                Node[] systemVariables = Helpers.Controls.Grid.GetSystemVariables();
                foreach (Node variableNode in this.FormDesignerPart.Variables)
                {
                    // SDTInstance is read without a null check, so every node in
                    // FormDesignerPart.Variables must be a NodeSDT. With the as cast, any other
                    // node gives null and throws on the next line.
                    NodeSDT variableNodeSDT = variableNode as NodeSDT;

                    // Add Multiple Filter if SDT is type collection, if it isn't an attribute (system variable) and is of Char or Numeric type
                    if (variableNodeSDT.SDTInstance.Collection && !Helpers.Controls.Grid.IsSystemVariable(systemVariables, variableNodeSDT.InternalName) && Helpers.Grid.IsValidFilterType(variableNodeSDT.SDTInstance.Type))
                    {
                        // Each qualifying variable gets its own named separator plus an unnamed
                        // one. With three collection variables, that makes six separators before
                        // the closing one.
                        collectionHelper.AddSeparator("multiplefilterdefinition");
                        collectionHelper.AddSeparator();
                        // The attribute on this class names MultipleFilterItem with the pattern
                        // "MultipleFilterItem_{InternalName}", and this call passes the SDT's
                        // internal name together with that definition.
                        FormVariable variable = collectionHelper.GetVariableForNode(ReplacePlaceholdersForVariableName(variableNodeSDT.InternalName, this.VariableDefinition_MultipleFilterItem), this.VariableDefinition_MultipleFilterItem, variableNodeSDT.SDTInstance.Collection, variableNodeSDT.NodeName ?? String.Empty); // Name is empty when the SDT is not shown in the node tree
                        collectionHelper.AddVariableDefinition(variable);
                    }
                }
                // The closing separator is added whenever the outer check passes, even if no
                // variable met the collection, system-variable and type conditions.
                collectionHelper.AddSeparator();
            }
        }

        /// <summary>
        /// Generates the Filter-Values SDT Variables
        /// </summary>
        /// <param name="collectionHelper">VariableCollectionHelper container</param>
        /// <param name="moreThan1Selector">Suffix to add to avoid names collision</param>
        private void AddFilterValuesVars(VariableCollectionHelper collectionHelper, string moreThan1Selector)
        {
            // The SDT variable and its item variable both come after the "filtervaluesdefinition"
            // separator, and both have an empty node name.
            collectionHelper.AddSeparator("filtervaluesdefinition");
            // The suffix is formatted with "" here, so any {0} left in moreThan1Selector disappears
            // and only the part fixed earlier stays in the name.
            FormVariable variableSDT = collectionHelper.GetVariableForNode(ReplacePlaceholdersForVariableName("SELDAZOFilterValuesSDT", this.Variable_SELDAZOFilterValuesSDT, String.Format(moreThan1Selector, "")), String.Empty);
            collectionHelper.AddVariableDefinition(variableSDT);

            // The item variable gets the same reformatted suffix as the SDT, so the two names
            // always share it.
            FormVariable variableSDTItem = collectionHelper.GetVariableForNode(ReplacePlaceholdersForVariableName("SELDAZOFilterValuesSDTItem", this.VariableDefinition_SELDAZOFilterValuesSDTItem, String.Format(moreThan1Selector, "")), String.Empty);
            collectionHelper.AddVariableDefinition(variableSDTItem);
        }

        /// <summary>
        /// Generates the Column title variable used in a Grid 
        /// </summary>
        /// <param name="collectionHelper">VariableCollectionHelper container</param>
        private void AddColumnTitle(VariableCollectionHelper collectionHelper)
        {
            // ColumnTitle is declared with an empty node name, after its own "columntitle"
            // separator.
            collectionHelper.AddSeparator("columntitle");
            FormVariable columnTitle = collectionHelper.GetVariableForNode(ReplacePlaceholdersForVariableName("ColumnTitle", this.Variable_ColumnTitle), String.Empty);
            collectionHelper.AddVariableDefinition(columnTitle);
        }

        /// <summary>
        /// Checks if the current environments have permission for the current WPB
        /// Note: the OnEnvironment event will not be generated unless at least one of the Control, Primary Key
        /// and Variables are set as Global or Protected level = ShouldGenerateGlobalVariables()
        /// </summary>
        /// <returns>True when at least one of the environments doesn't have the permissions</returns>
        private bool GenerateOnEnvironmentEvent()
        {
            // The loop returns on the first environment whose Enabled value reads as false. An
            // empty environment list, or one where every environment is enabled, returns false.
            foreach (NodeEnvironment variablesEnvironmentNode in Helpers.NodeEnvironment.GetVariablesEnvironment(FormDesignerPart.Environments))
            {
                if (variablesEnvironmentNode.Enabled.AsBoolean() == false)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the default collection for GXTV Variables in the current KB.
        /// </summary>
        private IEnumerable<FormVariable> DefaultCollection
        {
            // Each pass over this iterator creates four new VarChar(2048) variables. Nothing is
            // cached between passes.
            get
            {
                yield return new FormVariable("&Location", DataType.VarChar, 2048);
                yield return new FormVariable("&Path", DataType.VarChar, 2048);
                yield return new FormVariable("&PathInclude", DataType.VarChar, 2048);
                yield return new FormVariable("&Location_osPath", DataType.VarChar, 2048);
            }
        }

        #endregion IVariablesGenerator Members

        #region IVariablesDefinitionGenerator Members

        /// <summary>
        /// Method which defines all variables (even the hidden ones) with the parser
        /// </summary>
        /// <param name="variablesHelper"></param>
        public void GenerateVariablesDefinition(VariablesDefinitionHelper variablesHelper)
        {
            // A form of flow type gets no definitions at all, not even the opening separator.
            if (HasFlowType())
            {
                return;
            }

            variablesHelper.DefineSeparator();
            if (ShouldGenerateGlobalVariables())
            {
                // ConfirmMessage is declared in-out as VarChar(254), and only when global
                // variables are generated.
                variablesHelper.DefineInOutVariable(TypeAndSizeHelper.Instance.GetVariableDefinitionString("ConfirmMessage", new FormVariable("ConfirmMessage", DataType.VarChar, 254)));
            }

            AddControlsVars(variablesHelper, false);

            // In this path, the line separator list, both context-help variables,
            // MultiRowCurrentIndex, InCollection and the modal calls all sit inside the hidden
            // block. GenerateVariables puts several of these under ShouldGenerateGlobalVariables
            // instead.
            if (ShouldGenerateHiddenVariables())
            {
                variablesHelper.DefineSeparator();
                // When activity log properties apply, a second separator follows the one above,
                // and it takes the Standard tracking value as its argument.
                if (ShouldGenerateActivityLogProperties())
                    variablesHelper.DefineSeparator(Enums.ActivityTracking.Standard);

                if (KBObject.Model.GetDefaultBusinessComponent() != null)
                {
                    variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionServerNowString());
                    variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionWizardDataString());
                    variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionServerDateString());
                }
                // The grid queries are called directly each time rather than stored in flags. Each
                // condition below therefore runs its helper query again.
                if (Helpers.Controls.Grid.ContainsVariablesGrid(this))
                {
                    variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionGridStateString());
                    variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionGridFilterString());
                }

                if (FormDesignerPart.Type == dsgwfPanelType_Enum.WizardHost)
                    variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionWizardStepCompleted());

                if (ShouldGenerateSavedGridView())
                {
                    variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionSavedGridViewIdentifier());
                }

                if (IsActivityLogControlPresent() && GenerateActivityLog() != Enums.ActivityTracking.None)
                {
                    variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionActivityLogProperties());
                }

                if (FormDesignerPart.Type == dsgwfPanelType_Enum.WizardHost)
                {
                    variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionWizardItemIndexString());
                    variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionWizardMainSDTString());
                    variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionWizardItemInCollectionString());
                }

                if ((Helpers.Controls.Grid.ContainsVariablesGrid(this)) || (Helpers.Controls.GridAttributeBased.ContainsAttributeBasedGrid(this)))
                {
                    variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionGridStateKeyString());
                }

                // This is the same integrated-security step as in GenerateVariables, here handed
                // the definition helper.
                AddIntegratedSecurity(variablesHelper);

                if (ShouldGenerateLineSeparatorsControls())
                {
                    variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionLineSeparatorWebControlsListItemString());
                }

                // Modal windows and medium pop-overs both need HttpRequest, as in
                // GenerateVariables.
                if (Helpers.Controls.IsModalWindowProvider(this) || PopOverHelper.ShouldGenerateMediumPopOversControls(this))
                { 
                    variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionHTTPRequest());
                }

                AddControlsVars(variablesHelper, true);

                // The line separator collection is declared here among the hidden variables, right
                // after the hidden control variables.
                if (ShouldGenerateLineSeparatorsControls())
                {
                    variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionLineSeparatorWebControlsListCollectionString());
                }

                // Both context-help variables depend only on the context-help flag, because this
                // block already requires hidden generation.
                if (ShouldGenerateContextHelpsControls())
                {
                    variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionContextHelpWebControlsListCollectionString());
                    variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionContextualHelpControlsListItemString());
                }

                if ((Helpers.Controls.Grid.ContainsVariablesGrid(this)) || (Helpers.Controls.GridAttributeBased.ContainsAttributeBasedGrid(this)))
                {
                    variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionMultiRowCurrentIndexString());
                }

                // Context-menu definitions need the context menu plus a modal window or a medium
                // pop-over, as in GenerateVariables.
                if (ShouldGenerateContextMenu())
                {
                    if (Helpers.Controls.IsModalWindowProvider(this) || PopOverHelper.ShouldGenerateMediumPopOversControls(this))
                    {
                        variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionTrnContextString());
                        variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionTrnContextAttributeString());
                        variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionMessageString());
                    }
                }

                if ((Helpers.Controls.Grid.ContainsVariablesGrid(this)) || (Helpers.Controls.GridAttributeBased.ContainsAttributeBasedGrid(this)))
                {
                    variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionInCollectionString());
                }

                // AddModal runs inside the hidden block, so the three modal variables it adds
                // under ShouldGenerateGlobalVariables require both modes to be active here.
                AddModal(variablesHelper);
            }

            // The activity-log definitions repeat the hidden-then-global split from
            // GenerateVariables, with unnamed separators.
            if (IsActivityLogControlPresent() && GenerateActivityLog() != Enums.ActivityTracking.None)
            {
                if (ShouldGenerateHiddenVariables())
                {
                    variablesHelper.DefineSeparator();
                    variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionConfirmationRequiredString());
                    variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionActivityListItemString());
                }
            }

            if (IsActivityLogControlPresent() && GenerateActivityLog() != Enums.ActivityTracking.None)
            {
                if (ShouldGenerateGlobalVariables())
                {
                    variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionConfirmationSubIdString());

                    if (ShouldGenerateActivityLogConditions())
                    {
                        variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionActivityListString());
                    }
                }
            }

            if ((Helpers.Controls.Grid.ContainsVariablesGrid(this)) || (Helpers.Controls.GridAttributeBased.ContainsAttributeBasedGrid(this)))
            {
                if (ShouldGenerateHiddenVariables())
                {
                    variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionGridColumnSelectedByDefaultString());
                    variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionGridColumnString());
                }
            }

            // This path uses ContainsSelectiveFlow where GenerateVariables uses the selector
            // pop-over flag, both for this separator and for the filter block below.
            if (Helpers.Controls.Grid.ContainsVariablesGrid(this) || Helpers.Controls.GridAttributeBased.ContainsAttributeBasedGrid(this) || Helpers.Controls.Grid.ContainsSelectiveFlow(this))
            {
                variablesHelper.DefineSeparator();
            }

            if (Helpers.Controls.Grid.ContainsVariablesGrid(this) || Helpers.Controls.Grid.ContainsSelectiveFlow(this))
            {
                if (ShouldGenerateGlobalVariables())
                {
                    // These calls get only the definition helper, so no selector suffix is passed
                    // along with them.
                    AddMultipleFilterVars(variablesHelper);
                    AddFilterValuesVars(variablesHelper);
                }
            }

            if (Helpers.Controls.GridAttributeBased.ContainsAttributeBasedGrid(this))
            {
                if (ShouldGenerateGlobalVariables())
                {
                    AddColumnTitle(variablesHelper);
                }
            }

            // The outer check tests only selector and medium pop-overs, so plain or custom
            // pop-overs alone add nothing here.
            if (PopOverHelper.ShouldGenerateSelectorPopOversControls(this) || PopOverHelper.ShouldGenerateMediumPopOversControls(this))
            {
                if (ShouldGenerateHiddenVariables())
                {
                    variablesHelper.DefineSeparator();
                    if (PopOverHelper.ShouldGenerateSelectorPopOversControls(this))
                    {
                        variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionPopOverControlsSDTString());
                        variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionPopOverControlsSDTItemString());
                    }

                    if (PopOverHelper.ShouldGenerateMediumPopOversControls(this))
                    {
                        variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionPopOverSelectedUrl());
                        variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionSession());
                        variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionGuid());
                        variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionOutFile());
                    }

                    // CurrentColumn is declared whenever selector or medium pop-overs exist and
                    // hidden variables are generated.
                    variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionCurrentColumnString());
                }
            }

            // As in GenerateVariables, the separator comes before the global and hidden checks for
            // attribute-based grids.
            if (Helpers.Controls.GridAttributeBased.ContainsAttributeBasedGrid(this))
            {
                variablesHelper.DefineSeparator();

                if (ShouldGenerateGlobalVariables())
                {
                    variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionAttributeName());
                }
                if (ShouldGenerateHiddenVariables())
                {
                    variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionGridConfiguration());
                    variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionFoundColumn());
                    variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionGridColumns());
                }
            }
        }

        /// <summary>
        /// Defines the variables for the Modal
        /// </summary>
        /// <param name="variablesHelper"></param>
        private void AddModal(VariablesDefinitionHelper variablesHelper)
        {
            // This mirrors the collection-helper AddModal, with an unnamed separator on the hidden
            // path only.
            if (ShouldGenerateModal())
            {
                if (ShouldGenerateHiddenVariables())
                {
                    variablesHelper.DefineSeparator();
                    variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionWindow());
                }

                if (ShouldGenerateGlobalVariables())
                {
                    variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionModalWindow());
                    variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionModalEventProgramName());
                    variablesHelper.DefineVariable(variablesHelper.GetVariableDefinitionModalEventReturnValues());
                }
            }
        }
        #endregion IVariablesDefinitionGenerator Members

        #endregion Definition of variables generator

        #region Definition of methods generator

        /// <summary>
        /// Actual method which performs writing 
        /// </summary>
        /// <param name="methodHelper">Methods</param>
        public void GenerateMethods(MethodsHelper methodHelper)
        {
            // Forms of flow type get no methods at all, including the HTML meta and browser
            // detection methods that follow.
            if (HasFlowType())
            {
                return;
            }

            // The meta variables and the browser detection condition come from the environments
            // and the jQuery selector setting. They are added before any feature-specific method.
            Helpers.NodeEnvironment.AddHTMLMetaVariables(this.FormDesignerPart.Environments, this.Model.UseJQuerySelector(), methodHelper);
            Helpers.NodeEnvironment.AddWindowBrowserDetectionCondition(this.FormDesignerPart.Environments, this.Model.UseJQuerySelector(), methodHelper);

            // Here a variable grid counts only when the root has no flow controls. Later checks
            // that call ContainsVariablesGrid directly do not apply that exclusion.
            bool hasVariablesControls = Helpers.Controls.Grid.ContainsVariablesGrid(this) && !Helpers.KBModel.HasFlowControls(this.FormDesignerPart.Root);
            bool hasABCGrids = Helpers.Controls.GridAttributeBased.ContainsAttributeBasedGrid(this);
            bool hasPopOvers = this.ShouldGeneratePopOversControls();
            bool hasPopOverS = PopOverHelper.ShouldGenerateSelectorPopOversControls(this);
            bool hasPopOverM = PopOverHelper.ShouldGenerateMediumPopOversControls(this);
            bool hasPopOverP = PopOverHelper.ShouldGeneratePlainPopOversControls(this);
            bool hasPopOverC = PopOverHelper.ShouldGenerateCustomPopOversControls(this);
            bool hasWebComponents = Helpers.Controls.Control.GenerateWebComponentsCode(this.FormDesignerPart.Root);
            bool hasLineSeparators = this.ShouldGenerateLineSeparatorsControls();
            bool hasContextHelps = this.ShouldGenerateContextHelpsControls();
            bool hasContextMenu = ShouldGenerateContextMenu();
            // hasActivityLog tests only the tracking mode, not IsActivityLogControlPresent, which
            // the variable paths also require.
            bool hasActivityLog = GenerateActivityLog() != Enums.ActivityTracking.None;
            // As in GenerateVariables, the parent object must be a Transaction, or reading
            // IsDerivedTransaction throws. Here the flag also decides whether the global wizard
            // confirm event is added.
            bool isBaseBC = (KBObject.Get(KBObject.Model, this.KBParentGuid) as Jalnora.Genexus.Common.Objects.Transaction).IsDerivedTransaction;
            bool containsModalWindow = Helpers.Controls.IsModalWindowProvider(this);

            // Wizard confirm events need a wizard host and a generated wizard button. The global
            // event is added only when the parent transaction is derived.
            if (FormDesignerPart.Type == dsgwfPanelType_Enum.WizardHost && Helpers.Controls.Control.HasGeneratedWizardButton())
            {
                AddUserWizardConfirmEvent(methodHelper);

                if (isBaseBC)
                {
                    AddGlobalWizardConfirmEvent(methodHelper);
                }
            }

            // The cleanup method is needed by medium pop-overs and modal windows. AddCleanUp also
            // requires global generation before it defines OnAjaxAfterTransitionMethod.
            if (hasPopOverM || containsModalWindow)
            { 
				AddCleanUp(methodHelper);
            }

            // The page refresh, hidden and pop-over methods are requested every time. None of
            // these calls is wrapped in a feature check at this level.
            AddRefreshPage(methodHelper);

            AddHiddenMethods(methodHelper);
            AddPopOverMethods(methodHelper);

            // The environment check method is added only when the model's read-rule security
            // option is off and integrated security applies. The HasMethod check keeps it from
            // being defined twice.
            if (!KBObject.Model.IsSecurityAPI2_ApplyConditionsOfReadRuleAttributes)
            {
                if (ShouldGenerateIntegratedSecurity())
                {
                    if (!methodHelper.HasMethod(MetadataRecurrent.EnvironmentCheckMethod))
                        methodHelper.DefineMethod(MetadataRecurrent.EnvironmentCheckMethod);
                }
            }

            if (hasLineSeparators)
            {
                if (ShouldGenerateGlobalVariables())
                {
                    // Line separators bring the confirm HTML methods along with their own public
                    // methods. Both are added only under global generation.
                    AddConfirmHTMLMethods(methodHelper);
                    AddPublicLineSeparatorControlsMethods(methodHelper);
                }
            }

            if (hasContextHelps)
            {
                if (ShouldGenerateGlobalVariables())
                {
                    AddPublicContextHelpControlsMethods(methodHelper);
                }
            }

            // This check calls ContainsVariablesGrid directly, so forms with flow controls still
            // get the multi-row index methods even though hasVariablesControls is false for them.
            if ((Helpers.Controls.Grid.ContainsVariablesGrid(this)) || (Helpers.Controls.GridAttributeBased.ContainsAttributeBasedGrid(this)))
            {
                if (ShouldGenerateGlobalVariables())
                {
                    AddPublicMultiRowIndexMethods(methodHelper);
                }
            }

            if (hasContextMenu)
            {
                if (ShouldGenerateHiddenVariables())
                {
                    if (containsModalWindow || hasPopOverM)
                    { 
                        // Context-menu methods need the same three conditions as the context-menu
                        // variables: a context menu, hidden generation, and a modal window or
                        // medium pop-over.
                        AddHiddenContextMenuyMethods(methodHelper);
                    }
                }
            }

            if ((Helpers.Controls.Grid.ContainsVariablesGrid(this)) || (Helpers.Controls.GridAttributeBased.ContainsAttributeBasedGrid(this)))
            {
                if (ShouldGenerateGlobalVariables())
                {
                    AddPublicInCollectionMethods(methodHelper);
                }
            }

            // The three modal method groups are requested unconditionally. AddModalHTMLMethods is
            // called here directly, without the ShouldGenerateModal and global checks that
            // AddModal(MethodsHelper) wraps around it.
            AddModalEventCall(methodHelper);
            AddModalErrorsMethods(methodHelper);
            AddModalHTMLMethods(methodHelper);

            if (hasActivityLog)
            {
                if (ShouldGenerateHiddenVariables())
                {
                    AddHiddenActivityLogMethods(methodHelper);

                    // Standard tracking also adds code built from the name of the environment's
                    // activity log table.
                    if (GenerateActivityLog() == Enums.ActivityTracking.Standard)
                        methodHelper.DefineCode(Constants.ActivityLogGenerateStandardCode(KBObject.Model.Environment.ActivityLogTable.Name));
                }

                if (ShouldGenerateGlobalVariables())
                {
                    AddPublicActivityLogMethod(methodHelper);

                    if (ShouldGenerateActivityLogConditions())
                    {
                        AddSendActivityLog(methodHelper);
                    }
                }
            }

            // The grid selection and column methods use the flow-aware hasVariablesControls,
            // unlike the multi-row index and InCollection checks above.
            if ((hasVariablesControls) || (hasABCGrids))
            {
                if (ShouldGenerateHiddenVariables())
                {
                    AddHiddenGridSelectionByDefaultMethods(methodHelper);
                    AddHiddenGridColumnMethods(methodHelper);
                }
            }

            if ((hasVariablesControls) || (hasABCGrids) || hasPopOverS)
            {
                if (ShouldGenerateGlobalVariables())
                {
                    // The filter-values HTML block serves variable grids and selector pop-overs
                    // alike. The multiple-filter methods belong only to variable grids.
                    if (hasVariablesControls || hasPopOverS)
                    {
                        AddFilterValuesHTMLBlock(methodHelper);
                    }

                    if (hasVariablesControls)
                    {
                        AddPublicMultipleFilterMethods(methodHelper);
                    }
                }
            }

            // Attribute-based grids get public title and attribute-name methods under global
            // generation, and configuration, found-column and columns methods under hidden
            // generation.
            if ((hasABCGrids))
            {
                if (ShouldGenerateGlobalVariables())
                {
                    AddPublicColumnTitleMethods(methodHelper);
                    AddPublicAttributeNameMethods(methodHelper);
                }
                if (ShouldGenerateHiddenVariables())
                {
                    AddHiddenGridConfigurationMethods(methodHelper);
                    AddHiddenFoundColumnMethods(methodHelper);
                    AddHiddenGridColumnsMethods(methodHelper);
                }
            }
        }

        /// <summary>
        /// Defines all methods that the Environment needs to have 
        /// </summary>
        /// <returns>True when there is at least one method to be generated, False if there is no method to generate</returns>
        public bool HasEnvironmentCheckMethodsConnected()
        {
            // This check asks a separate helper about EnvironmentCheckMethod. It does not look at
            // any MethodsHelper that GenerateMethods is filling.
            return HasUserMethod(MetadataRecurrent.EnvironmentCheckMethod);
        }

        /// <summary>
        /// Checks if the UserMethod passed as a parameter, has been overwritten for the current WPB
        /// </summary>
        /// <param name="userMethod">User MEthod Name</param>
        /// <returns>True if the User-Method is overwritten</returns>
        private bool HasUserMethod(string userMethod)
        {
            // A new MethodsHelper is created for every check, so defining the method here does not
            // change the helper passed to GenerateMethods.
            MethodsHelper methodsHelper = new MethodsHelper(Helpers.Generation.Writers.GetMethodsWriterForHelpers());
            methodsHelper.DefineMethod(userMethod);
            return methodsHelper.HasUserMethod();
        }

        /// <summary>
        /// Returns the required methods to generate the JS Clean up
        /// </summary>
        /// <param name="methodsHelper">Method Name</param>
        private void AddCleanUp(MethodsHelper methodsHelper)
        {
            // The AJAX after-transition method is defined only under global generation, even
            // though the caller already checked for medium pop-overs or modal windows.
            if (ShouldGenerateGlobalVariables())
            {
                methodsHelper.DefineMethod(MetadataRecurrent.OnAjaxAfterTransitionMethod);
            }
        }

        /// <summary>
        /// Defines the methods for the Modal considering in which level ir was defined.
        /// </summary>
        /// <param name="methodHelper"></param>
        private void AddModal(MethodsHelper methodHelper)
        {
            // This overload adds only the modal HTML methods, and only when both
            // ShouldGenerateModal and global generation hold.
            if (ShouldGenerateModal())
            {
                if (ShouldGenerateGlobalVariables())
                {
                    AddModalHTMLMethods(methodHelper);
                }
            }
        }

        #endregion Definition of methods generator

        #region IWebFormNode Members

        #region GetHierarchy

        Node[] IWebFormGenerator.GetHierarchy()
        {
            // The root comes first and the layout second, so callers that walk the hierarchy see
            // controls before layout.
            Node[] nodes = { this.FormDesignerPart.Root, this.FormDesignerPart.Layout };
            return nodes;
        }

        #endregion GetHierarchy

        #region AllowsControlsDragAndDrop

        // Drag and drop of controls is always allowed on this form.
        bool IWebFormGenerator.AllowsControlsDragAndDrop()
        {
            return true;
        }

        #endregion AllowsControlsDragAndDrop

        #region GetCode

        public string GetCode(GetCodeType_Enum eGetCodeType, object context)
        {
            // Any context that is not a NameValueCollection, null included, leaves parameters
            // null.
            NameValueCollection parameters = null;
            if (context is NameValueCollection)
            {
                parameters = context as NameValueCollection;
            }
            // The header always comes before the body. DoGetCode builds the body from the controls
            // alone, so neither eGetCodeType nor the parameters change the output.
            return GetHeader() + DoGetCode(eGetCodeType, parameters);
        }

        #endregion GetCode

        #region GetAvailableControls

        public List<AvailableControlItem> GetAvailableControls()
        {
            // The list of available controls comes from the web form helper, computed for this
            // node.
            return Helpers.ControlWebFormHelper.GetAvailableControls(this);
        }

        #endregion GetAvailableControls

        #region Validate

        public List<AvailableControlItem> Validate()
        {
            // Validation always returns a new, empty list, so it never reports a problem.
            return new List<AvailableControlItem>();
        }

        #endregion Validate

        #endregion IWebFormNode Members

        #region ISelectWebFormGenerator Members

        /// <summary>
        /// Returns if this physical node (EvtG) can be changed
        /// to a Theme WebFormNode
        /// </summary>
        /// <param name="webFormName">Name of the WebForm type</param>
        /// <returns>True if can be changed, False if no</returns>
        public bool FormNodeCanBeChanged(string webFormName)
        {
            // Whether the form can be changed to the named web form type is decided by FormHelper
            // for this node.
            return Helpers.FormHelper.FormCanBeChanged(this, webFormName);
        }

        #endregion ISelectWebFormGenerator Members

        #region INodeIsVisibleProperty Members

        /// <summary>
        /// Returns al list of all properties with a custom visibility
        /// </summary>
        /// <returns>List of properties</returns>
        public Dictionary<string, bool[]> GetListIsVisibleProperty()
        {
            // The result is null, not an empty dictionary, so callers must allow for null.
            return null;
        }

        #endregion INodeIsVisibleProperty Members

        #region ILanviRaPreview Members

        /// <summary>
        /// Method that asks the node for the file name and generates
        /// the HTML file when a contextual menu selection is made
        /// </summary>
        /// <returns>Err=0 OK, Err>0 Some arror</returns>
        public int GenerateSELDAZOPreview()
        {
            //Get all Environments for the WebForm
            foreach (Node envNode in FormDesignerPart.Environments.Nodes)
            {
                // Each environment node is cast with as and passed on as is. The new progress bar
                // is replaced by the out argument of GenerateHTMLFile.
                NodeEnvironment nodeEnvironment = envNode as NodeEnvironment;
                SELDAZOProgressBar progressBar = new SELDAZOProgressBar();
                SELDAZOPreviewHelper.GenerateHTMLFile(nodeEnvironment, out progressBar);
            }

            // The result is 0 whatever happened for each environment. A failure can surface only
            // as an exception thrown from GenerateHTMLFile.
            return 0;
        }

        #endregion ILanviRaPreview Members

        #region IHTMLFormProcessor Members

        /// <summary>
        /// Conditions the node to generate Markup Code or XML Document
        /// </summary>
        /// <param name="markUpCode">Generate MarkUp (TRUE) or XML Document (FALSE)</param>
        public void PrecessFormForMarkUp(bool markUpCode)
        {
            // create and get the MasterPage List needed
            HTMLControlListHelper controlListHelper = new HTMLControlListHelper(this);

            // modal windows
            if (Helpers.Controls.IsModalWindowProvider(this) || this.ShouldGeneratePopOversControls())
            {
                // The window control is replaced for modal windows and also for any pop-over. The
                // markUpCode flag does not change which replacements are made.
                controlListHelper.ReplaceWebControlInList(VariableDefinition_Window, "SELDAZO_ModalWindow");
            }

            // The seven master page controls are replaced every time, one after another, each with
            // its own SELDAZO control name.
            controlListHelper.ReplaceWebControlInList(VariableDefinition_MasterPageBottom, "SELDAZO_MasterPageBottom");
            controlListHelper.ReplaceWebControlInList(VariableDefinition_MasterPageLeft, "SELDAZO_MasterPageLeft");
            controlListHelper.ReplaceWebControlInList(VariableDefinition_MasterPageRight, "SELDAZO_MasterPageRight");
            controlListHelper.ReplaceWebControlInList(VariableDefinition_MasterPageTitle, "SELDAZO_MasterPageTitle");
            controlListHelper.ReplaceWebControlInList(VariableDefinition_MasterPageUserTitle, "SELDAZO_MasterPageUserTitle");
            controlListHelper.ReplaceWebControlInList(VariableDefinition_MasterPageTop, "SELDAZO_MasterPageTop");
            controlListHelper.ReplaceWebControlInList(VariableDefinition_MasterPageContextHelp, "SELDAZO_MasterPageContextHelp");

            // The activity log control is replaced only when it is on the form. This check does
            // not consult the tracking mode.
            if (Helpers.Controls.IsActivityLogControlPresent(this))
            {
                controlListHelper.ReplaceWebControlInList(VariableDefinition_ActivityLogProperties, "LanviRa_Activity");
            }
        }

        #endregion IHTMLFormProcessor Members

        #region GetCommands

        public Commands.Command GetCommands()
        {
            // The command set is the root's default commands plus the toolbox commands.
            return FormDesignerPart.Root.GetDefaultPlusToolboxCommands();
        }

        #endregion GetCommands

        #region IDynamicVariablesGenerator Members

        /// <summary>
        /// Asks the node to populate all the different variables.
        /// </summary>
        /// <returns>IDynamicVariablesGenerator interface</returns>
        public IDynamicVariablesGenerator GenerateDynamicVariables()
        {
            // Controls loaded by other controls are added to DynamicVariables, and the node
            // returns itself as the generator.
            Helpers.DynamicVariablesHelper.AddControlsLoadedBy(DynamicVariables);
            return this;
        }

        #endregion IDynamicVariablesGenerator Members

        #region INodeGetDefaultValue Members

        /// <summary>
        /// Gets a default value for the property specified
        /// </summary>
        /// <param name="propertyDefinition">The property definition.</param>
        /// <returns>
        /// System.Object
        /// </returns>
        /// <exception cref="System.ArgumentNullException">The propretyDefinition cannot be null</exception>
        public object GetDefaultValue(PropertyDefinition propertyDefinition)
        {
            // A null definition throws before the switch runs.
            if (propertyDefinition == null)
            {
                throw new ArgumentNullException("The propretyDefinition cannot be null");
            }

            // Only the theme and master page properties have defaults here. Any other property
            // name, or a null name, falls through and returns null.
            switch (propertyDefinition.Name)
            {
                case ThemeProperty.PROPERTY_NAME:
                    return ThemeProperty.Instance.DefaultValue;
                case MasterPageObjectProperty.PROPERTY_NAME:
                    return MasterPageObjectProperty.Instance.DefaultValue;
            }

            return null;
        }

        #endregion INodeGetDefaultValue Members

        #region Common Methods

        // With hidden true, the variables come from GetVariablesForWebControls. With hidden false,
        // they come from GetControlVariablesForWebControls. The DOM variables are added with the
        // same flag in both cases.
        private void AddControlsVars(VariableCollectionHelper collectionHelper, bool hidden)
        {
            IEnumerable<FormVariable> vars;
            if (hidden)
            {
                vars = Helpers.Controls.Control.GetVariablesForWebControls(this, Variables);
            }
            else
            {
                vars = Helpers.Controls.Control.GetControlVariablesForWebControls(this, Variables);
            }

            // The hidden flag is passed on, so the helper can tell these variables apart from the
            // visible ones.
            collectionHelper.AddVariableCollection(vars, hidden);

            collectionHelper.AddVariableCollection(GetDOMVariablesForWebControls(hidden), hidden);

            // FormVariables.Count reads the helper's whole collection, not just the variables
            // added by this call. On the visible pass, any variable already collected before it
            // can bring in the "controls" separator.
            int visible_count = collectionHelper.FormVariables.Count;
            if (!hidden && visible_count > 0)
            {
                collectionHelper.AddSeparator("controls");
            }
        }

        private void AddControlsVars(VariablesDefinitionHelper variablesHelper, bool hidden)
        {
            IEnumerable<FormVariable> vars;

            if (hidden)
            {
                vars = Helpers.Controls.Control.GetVariablesForWebControls(this, Variables);
            }
            else
            {
                vars = Helpers.Controls.Control.GetControlVariablesForWebControls(this, Variables);
            }

            // As in the collection-helper overload, the control variables come first and the DOM
            // variables second, both for the same hidden flag.
            variablesHelper.DefineVariableCollection(vars);
            variablesHelper.DefineVariableCollection(GetDOMVariablesForWebControls(hidden));

            // Variables.Count covers everything the definition helper holds, including definitions
            // made before this call.
            int visible_count = variablesHelper.Variables.Count;
            if (!hidden && visible_count > 0)
            {
                variablesHelper.DefineSeparator();
            }
        }

        /// <summary>
        /// Returns the variable definition for Web controls or Web
        /// Components (EvtG)
        /// </summary>
        /// <param name="hiddenVars">True for generating hidden vars, false for
        /// generating open vars</param>
        /// <returns>String with the variable definitions with GX syntax</returns>
        private IEnumerable<FormVariable> GetDOMVariablesForWebControls(bool hiddenVars)
        {
            // The model is read with an as cast and then used without a null check, so
            // FormDesignerPart.Model must be a KBModel.
            KBModel model = this.FormDesignerPart.Model as KBModel;

            // Each item in the bootstrap UI system's domain named "DOM" with value "Classic" adds
            // the DSO collection variables. Two such items would add them twice.
            foreach (Jalnora.Genexus.Common.Objects.DomainItem item in Jalnora.Genexus.Common.Objects.Domain.Get(KBObject.Model, new QualifiedName(Helpers.WebPanel.UISystem.BootStrap.QualifiedName)).Items)
            {
                if (item.Name == "DOM" && item.Value == "Classic")
                {
                    // With the ImagineX framework, both load and save collections are declared as
                    // VarChar(1000000). Otherwise only the load collection is declared, with its
                    // type and bitmap picked from NEWLONGTYPES and its length set to the
                    // environment's VarCharMax.
                    if (model.UsesImagineXFramework())
                    {
                        yield return new FormVariable(Helpers.WebPanel.DOM.DSO_LoadXML_Collection, DataType.VarChar, 1000000) { Collection = true };
                        yield return new FormVariable(Helpers.WebPanel.DOM.DSO_SaveXML_Collection, DataType.VarChar, 1000000) { Collection = true };
                    }
                    else
                    {
                        yield return new FormVariable(Helpers.WebPanel.DOM.DSO_LoadXML_Collection, DataTypeHelper.Instance.GetVarCharType(model.NEWLONGTYPES), model.Environment.VarCharMax, DataTypeHelper.Instance.GetVarCharBitmap(model.NEWLONGTYPES)) { Collection = true };
                    }
                }
            }

            // This check comes after the DOM loop, so wizard hosts still receive the DSO variables
            // yielded above. Only the tag collection is skipped for them.
            if (this.FormDesignerPart.Type == dsgwfPanelType_Enum.WizardHost) // DO NOT ADD TO WIZARDS. Not Applicable to them
            {
                yield break;
            }

            // The tag value collection, VarChar(500), is needed when the form uses tags or the
            // model uses the jQuery selector.
            if (this.FormDesignerPart.UsesTags || this.Model.UseJQuerySelector())
            {
                yield return new FormVariable(Helpers.WebPanel.DOM.DMO_TagValue_Collection, DataType.VarChar, 500) { Collection = true };
            }

            yield break;
        }

        /// <summary>
        /// Returns the web panel builder code 
        /// </summary>
        /// <param name="eGetCodeType">Indicates the action to take GetFile, GetTemplatePart, GetTag</param>
        /// <param name="context">The context for the action</param>
        /// <returns>Web panel builder code</returns>
        private string DoGetCode(GetCodeType_Enum eGetCodeType, NameValueCollection context)
        {
            // The output contains only the controls code. The code type and context parameters are
            // not read.
            StringBuilder sb = new StringBuilder();
            AddControlsCode(sb);
            return sb.ToString();
        }

        private void AddControlsCode(StringBuilder sb)
        {
            // The control code writer is built over sb, so AddControlsCode writes straight into
            // the builder that DoGetCode returns.
            Controls.ControlCodeHelper codeGenHelper = new Controls.ControlCodeHelper(Helpers.Generation.Writers.GetControlHelperCodeWriter(sb));
            // Code generation starts from the designer part's root, leaving the layout node out.
            codeGenHelper.AddControlsCode(this.FormDesignerPart.Root);
        }

        #endregion Common Methods
    }
}
