/*
 * Generates the code and HTML for a web panel form from its designer node tree, through a set of
 * generator interfaces that are each called for one phase. IWebFormGenerator.Generate configures
 * variables, controls and extension hooks in a fixed order and ends with base.Generate, while the
 * abstract Generate writes the layout HTML and then the pop-over, line separator, context help,
 * modal window and confirm dialog containers. GenerateMethods and GenerateRuleList emit methods
 * and rules; for sub-level forms they also build an element-less copy with an after-commit method,
 * and GenerateRuleList adds GoTo statements for callers of Start. Most steps dispatch named
 * GeneratorEvents through the shared m_extendedGenerator, and the static
 * RegularWebMouseMoveEventBuildChangeEvents flag is overwritten by each form at the start of its
 * generation.
 */
using System;

using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.Reflection;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Exceptions;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CodeParseHelper.K2BParseClasses;
using Jalnora.SELDAZO.ObjectDesigner.Primitives;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Extender;
using Jalnora.SELDAZO.GX.Common;
using Jalnora.SELDAZO.Common.Grids;
using Jalnora.SELDAZO.Common.WorkWithEvents;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Genexus;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Wrappers;
using Artech.Common.Framework.Commands;
using Artech.Common;
using Artech.Common.Helpers;
using System.ComponentModel.Design;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The MethodDef attributes are also read by reflection in GenerateMethods and
	// GenerateRuleList, which take the first element returned, so the name of the first attribute
	// listed feeds into generated method names.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false,
		CaptionProperties = "Title")]
	[ControlDef("ConditionalConfirmDialog", ControlType.Div, ControlVisibilityType.Public, "K2BT_ConfirmDialog", true)]
	[ControlDef("LineSeparatorUserControl", ControlType.Div, ControlVisibilityType.Public, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType.Div, ControlVisibilityType.Public, "ContextHelpUserControl", true)]
	[ControlDef("ModalWindow", ControlType.Div, ControlVisibilityType.Public, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType.Div, ControlVisibilityType.Public, "K2BT_ModalWindowComponent", true)]
	[ControlDef("PopOverSection", ControlType.Div, ControlVisibilityType.Public, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType.Div, ControlVisibilityType.Public, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType.Div, ControlVisibilityType.Public, "PopOver_WC", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.Div, ControlVisibilityType.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[VariableDef("GridState", VariableVisibilityType.Public, "GridState", true)]
	[VariableDef("StepCompleted", VariableVisibilityType.Private, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType.Private, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("WizardItemIndex", VariableVisibilityType.Private, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType.Private, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType.Private, "WizardItemInCollection", true)]
	[VariableDef("GridStateKey", VariableVisibilityType.Private, "GridStateKey", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType.Private, "GridStateFilterValue", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType.Public, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.Private, "ControlsListItem", true)]
	[VariableDef("Window", VariableVisibilityType.Private, "Window", false)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType.Private, "ModalWindowOrigin", true)]
	[VariableDef("TrnContext", VariableVisibilityType.Private, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType.Private, "TrnContextAtt", false)]
	[VariableDef("InCollection", VariableVisibilityType.Public, "InCollection", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType.Private, "ConfirmationRequired", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType.Private, "ModalEventProgramName", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType.Private, "ModalEventReturnValues", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType.Public, "ActivityListItem", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType.Private, "ColumnTitle", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType.Public, "ConfirmationSubId", true)]
	[VariableDef("Message", VariableVisibilityType.Private, "Message", false)]
	[VariableDef("SelectedByDefault", VariableVisibilityType.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType.Private, "GridColumn", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType.Private, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("ActivityList", VariableVisibilityType.Public, "ActivityList", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType.Private, "ConfirmMessage", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType.Private, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType.Private, "WizardData", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType.Private, "ServerDateVariable", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType.Private, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType.Private, "PopOverControlsItem", true)]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType.Private, "PopOverSelectedUrl", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType.Private, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType.Private, "AttributeName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType.Private, "GridConfiguration", true)]
	[VariableDef("FoundColumn", VariableVisibilityType.Private, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType.Private, "GridColumns", true)]
	[VariableDef("HttpRequest", VariableVisibilityType.Private, "HttpRequest", false)]
	[MethodDef("GlobalWizardConfirm", MethodType.Procedure, MethodVisibilityType.Private, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType.Event, MethodVisibilityType.Protected, "'U_WizardConfirm'", true)]
	[MethodDef("ConfirmYes", MethodType.Procedure, MethodVisibilityType.Private, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType.Procedure, MethodVisibilityType.Private, "'ConfirmNo'", true)]
	[MethodDef("Start", MethodType.Procedure, MethodVisibilityType.Public, "Start", false)]
	[MethodDef("Refresh", MethodType.Procedure, MethodVisibilityType.Public, "Refresh", false)]
	[MethodDef("RefreshPage", MethodType.Event, MethodVisibilityType.Protected, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType.Event, MethodVisibilityType.Protected, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType.Event, MethodVisibilityType.Protected, "'U_StartPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType.Procedure, MethodVisibilityType.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType.Procedure, MethodVisibilityType.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType.Procedure, MethodVisibilityType.Public, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType.Procedure, MethodVisibilityType.Public, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType.Procedure, MethodVisibilityType.Public, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("PopOverClearComponent", MethodType.Procedure, MethodVisibilityType.Public, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType.Procedure, MethodVisibilityType.Public, "PopOver_UC.ActivateComponent", true)]

	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator,
		IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands,
		INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview,
		IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Static, so it is shared by every instance: it holds the ShowHTMLChangeEvents value of
		// whichever form ran IWebFormGenerator.Generate most recently, not a per-form value.
		public static bool RegularWebMouseMoveEventBuildChangeEvents = true;
		void IWebFormGenerator.Generate()
		{
			#region Filters initialization
			// Set before any other step so that code run later in this method, which may read the
			// static flag, sees this form's setting rather than the previous form's.
			WebFormNode.RegularWebMouseMoveEventBuildChangeEvents = ShowHTMLChangeEvents;
			// Emits the external object retrieval call from this node's ExternalObject and whether
			// it has declarative attributes, typed as boolean and scoped with the private task
			// variable name.
			WorkWithGeneratorHelper.GenerateGetExternalObjectCall(WorkWithGeneratorHelper.ExternalObjectsGenerator, this.ExternalObject, this.HasDeclarativeAttributes(), this, true, Texts.SPECIAL_VARIABLENAME_PRIVATE_TASK, TypeConstants.BOOLEAN, false);
			#endregion
			
			// A WorkWith target gets an exit procedure for its related work-with nodes here, and a
			// second one for this node itself after base.Generate near the end of the method.
			if (this.Target.TransactionType == TransactionType.WorkWith)
				WorkWithGeneratorHelper.CreateExitProcedure(m_extendedGenerator, RelatedWorkWithNodes);

			// The HTTP request variable is added before the session extension code is generated,
			// so GenerateCode runs on a form that already holds it.
			WebSessionExtensionNode.AddHttpRequestVariable(Variables.LegacyHttpRequest, this);
			WebSessionExtensionNode.GenerateCode(this);
			#region Clean Up of declarative web panel based webForm
			// Check if this object is the old one
			if (this.IsDeclarative() && this.Definition.Version == "2.7" && this.Target.FirstParent is DataViewNode)
			{
				// Check if this object is not based
				bool? hasCombosOrGrids;
				NodeCollection layoutContentNodes;
				LayoutNode layoutNode;
				bool isBasedOnNewWorkWith;

				// CheckObjectVersion fills all four outputs; in this block isBasedOnNewWorkWith
				// selects which generator event receives layoutContentNodes.
				CheckObjectVersion(out hasCombosOrGrids, out layoutContentNodes, out layoutNode, out isBasedOnNewWorkWith);

				// Both branches pass the same layout content nodes; only the generator event that
				// processes them differs.
				if (isBasedOnNewWorkWith)
				{
					// Special configuration call with the "Filter.Gen.cs" to filter the controls that won't be rendered in html form.
					m_extendedGenerator.CallGenerator(this, GeneratorEvents.SetWebFormControlsVariables, layoutContentNodes);
				}
				else
				{
					// Special configuration call with the "Filter.Gen.cs" to filter the controls that won't be rendered in html form.
					m_extendedGenerator.CallGenerator(this, GeneratorEvents.SetWebFormControlsMetaDataVariables, layoutContentNodes);
				}
			}
			#endregion

			// The ladder and the layout HTML control SDT variables are set up before the HTTP
			// request and wizard configuration and before FixupWebForm runs.
			WorkWithGeneratorHelper.CreateLadder(this);
			LayoutSDTDefiner.SetLayoutHTMLControlsSdtsVariables(this);

			ConfigureHttpRequestBuidInWebPanel();
			ConfigureWebPanelWizard();

			// FixupWebForm runs before the MVP generator, and the layout control variables are set
			// only after it, as the inline note requires.
			FixupWebForm();
			CallWebFormMVPGenerator();
			LayoutSDTDefiner.SetLayoutControlsVariables(this); //Variables need to come after CallWebFormMVPGenerator for correct extender transparency

			// These Configure calls run for every form, in this order, with no condition, after
			// the MVP generation step.
			ConfigureGridState();
			ConfigureStepCompleted();
			ConfigureSavedGridView();
			ConfigureActivityLogProperties();
			ConfigureWizardVariables();
			ConfigureMultipleSelectionGridState();
			ConfigureLineSeparatorControlList();
			ConfigureContextualHelpControlList();
			ConfigureActivityList();
			
			ConfigureModalWindowControl();

			// A modal panel or a responsive panel gets the modal event stack; only a responsive
			// one also gets the responsive configuration. For example a modal, non-responsive
			// panel gets the stack alone, while a responsive, non-modal panel gets both.
			if (IsVisibleProperty.GetParameters(this).IsModal || WebPanelIsResponsive)
				ConfigureModalEventStack();

			if (WebPanelIsResponsive)
				ConfigureWebPanelIsResponsive();

			// Only partitioned sub-level web forms get the default cell renderer for foreign keys.
			if (DataPartitionGenerationHelpers.IsPartitionedSubLevelWebFormNode(this))
				ConfigureDefaultCellRendererForForeignKeys();

			ConfigureCustomPopOverWebPanel();

			// Declarative forms configure the confirm message; those that also have at least one
			// event ask the extension generator for the refresh procedure call text and pass that
			// string to ConfigureChangeView.
			if (this.IsDeclarative())
				ConfigureConfirmMessage();
			if (this.IsDeclarative() && this.Events.Count > 0)
			{
				string refreshProcedureCall = m_extendedGenerator.CallGenerator(this,
					GeneratorEvents.DeclarativeGetRefreshProcedureCall, this);
				SdtPaginatorGeneratorDefiner.ConfigureChangeView(this, refreshProcedureCall);
			}
			// EndGenerate is dispatched before base.Generate, so everything after it runs once
			// base generation has finished.
			m_extendedGenerator.CallGenerator(this, GeneratorEvents.EndGenerate);
			base.Generate();
			// Declarative forms reset parent metadata for work-with events only after base
			// generation, followed by this node's exit procedure and the confirm dialog
			// configuration.
			if (this.IsDeclarative())
				ResetParentMetaDataForWWEvents();
			WorkWithGeneratorHelper.CreateExitProcedure(m_extendedGenerator, this);
			ConfigureConfirmDialog();
		}


		// Writes the form's HTML in a fixed order: grouping rule, main div with the layout, then
		// one table each for pop-over, line separator, context help and modal window, then the
		// generic modal HTML and the confirm dialog, and finally the output scope. Each table
		// object is created, filled and closed before the next is opened.
		void IAbstractWebFormGenerator.Generate(Jalnora.Genexus.Common.Collections.VariableCollection variables, OutputEventsBuffer events, IOutputGeneratorAssociation output, IPatternRule customPattern)
		{
			#region Layout grouping into multiple columns rows and cells
			// Grouping is applied to the node tree before the layout is generated, so the layout
			// pass sees the grouped multi-column rows and cells.
			WebFormLayoutGroupingRule.Instance.Apply(this);
			#endregion

			// The layout is wrapped in the main div; CloseDiv must name the same MainDiv tag type
			// that was opened.
			ControlHelper.CreateMainDiv(output, this);
			#region webPanel layout
			Layout.GenerateWebPanelLayout(this, output, events, variables, customPattern);
			#endregion
			ControlHelper.CloseDiv(output, TagTypes.MainDiv);

			#region PopOverSection
			// The pop-over section table name is Variables.PopOverSection followed by
			// InternalName, giving each form its own section name; the helper fills cell 0 of this
			// table and the table is closed here.
			TableOutputGeneratorNodes popOverSectionTable = new TableOutputGeneratorNodes(this, output, Variables.PopOverSection + InternalName, false);
			CreateMainDivPopOver(popOverSectionTable, output);
			popOverSectionTable.Close();
			#endregion

			#region LineSeparatorSection
			TableOutputGeneratorNodes lineSeparatorTable = new TableOutputGeneratorNodes(this, output, Variables.LineSeparatorContainer, false);
			CreateMainLineSeparators(lineSeparatorTable, output);
			lineSeparatorTable.Close();
			#endregion

			#region ContextHelpSection
			TableOutputGeneratorNodes contextHelpTable = new TableOutputGeneratorNodes(this, output, Variables.ContextHelpContainer, false);
			CreateMainContextHelp(contextHelpTable, output);
			contextHelpTable.Close();
			#endregion

			#region Directive ConfirmDialog
			// The confirm dialog directive is fetched here but used only in the confirm section
			// below; customPattern must be an IPattern for the cast to succeed, and a null result
			// is treated as no directive.
			IDirective confirmDialogDirective = ((IPattern)customPattern).Directives[GXDirectives.DIRECTIVE_CONFIRM_DIALOG];
			#endregion

			#region Modal Window
			TableOutputGeneratorNodes modalWindowTable = new TableOutputGeneratorNodes(this, output, Variables.ModalWindow, false);
			CreateMainModalWindow(modalWindowTable, output);
			modalWindowTable.Close();
			#endregion

            #region GenericModalHTML
            // The generic modal HTML is written when the form has a pop-up, except when that
            // pop-up uses a modal window and the panel is responsive; in that case nothing is
            // written here.
            if (PopUpHelper.HasPopUp(this) && !(WebPanelPopUpHelper.PopUpModalWindow(this) && WebPanelIsResponsive))
                PopUpHelper.GenerateGenericModalHTML(this, output);
            #endregion

            #region Generate confirm code
            // The confirm container is written when either the directive exists or a confirm
            // message is set, so a confirm message alone is enough to produce it.
            if (confirmDialogDirective != null || this.ConfirmMessage != "")
			{
				TableOutputGeneratorNodes containerTable = new TableOutputGeneratorNodes(this, output, Variables.ConditionalConfirmDialogContainer, false);

				// Builds four slots from the directive's first four parameters, with null for any
				// parameter that is missing; for example a directive with two parameters gives
				// {p0, p1, null, null}. With no directive the whole array is null.
				object[] confirmDialogAttributes = confirmDialogDirective != null ? new object[] { 
					confirmDialogDirective.Parameters.Length >= 1 ? confirmDialogDirective.Parameters[0] : null,
					confirmDialogDirective.Parameters.Length >= 2 ? confirmDialogDirective.Parameters[1] : null,
					confirmDialogDirective.Parameters.Length >= 3 ? confirmDialogDirective.Parameters[2] : null,
					confirmDialogDirective.Parameters.Length >= 4 ? confirmDialogDirective.Parameters[3] : null
				} : null;

				// The container table is generated first; its cell 0 then holds the conditional
				// table, whose first row gets an OK button in cell 0 and a Cancel button in cell
				// 1, identified as Confirm1 and Confirm2.
				containerTable.Generate(Variables.ConditionalConfirmDialogTable, false, false, false, false, WebSessionExtensionNode.GetRefreshInFormType(this), confirmDialogAttributes);
                containerTable.Tables[0].Rows[0].Cells[0].Generate(Variables.ContidionalTable);
                containerTable.Tables[0].Rows[0].Cells[0].Tables[0].Rows[0].Cells[0].Generate(Variables.LinkActionButton, new string[2] { "Confirm1", "OK" });
                containerTable.Tables[0].Rows[0].Cells[0].Tables[0].Rows[0].Cells[1].Generate(Variables.LinkActionButton, new string[2] { "Confirm2", "Cancel" });

				// The statement is prefixed with ", " only when it is non-empty, so the written
				// script has no stray comma; for a statement "s" the suffix is ", s", and for ""
				// it is nothing.
				string statementString = "";
				if (containerTable.Statement != "")
				{
					statementString = ", " + containerTable.Statement;
				}
				// Writes script that assigns the confirm message joined with the control's string
				// form of the output buffer, runs the table's statement if any, and returns the
				// result.
				output.WriteHTML(VariableNames.RetunVariableName + " = " + VariableNames.ConfirmMessage + " + gx.object.generateToStringFromControl(" + VariableNames.OutputBufferName + ")" + statementString + "; return " + VariableNames.RetunVariableName + ";");

				containerTable.Close();
			}
			#endregion

			// The output scope is set only after every container has been written.
			output.SetOutputScope(this);
		}


		void INodeGetDefaultValue.GenerateDefaultValue(NodeDefaultValueGenerationContext context)
		{
			// The node's default value is its external object.
			context.GenerateValue(this.ExternalObject);
		}

		// SDT variables are generated in every case with the empty public name, regardless of
		// State. Other variables are generated only when their State is Generate: form scope uses
		// the plain overload, block scope uses the private task name, and any other scope calls
		// Generate(false).
		void IVariablesGenerator.GenerateVariables()
		{
			foreach (Variable v in this.Variables)
			{
				if (v is Variable_SDT)
				{
					v.Generate(false, false, false, false, Texts.SPECIAL_VARIABLENAME_PUBLIC_EMPTY);
				}
				else if (v.State == VariableState.Generate)
				{
					if (v.Scope == VariableScope.Form)
						v.Generate();
					else if (v.Scope == VariableScope.Block)
						v.Generate(false, false, false, false, Jalnora.Architecture.Common.Texts.SPECIAL_VARIABLENAME_PRIVATE_TASK);
					else
						v.Generate(false); //without ApplyRules 
				}
			}
		}
		#region IL11
		// Builds the method list in order: virtual list cleanup, copy info parse, a welcome
		// procedure when there are no related first nodes, the modified variables method, the
		// GenerateMethodsBegin hook, the after-commit copy for sub-levels and the
		// CompleteK2BMethods hook. Only then are the methods generated.
		void IMethodsGenerator.GenerateMethods()
		{
			// Avoid sending virtual list events to unrelated virtual lists, which leads to unwanted refreshes.
			this.RemoveVirtualListDuplicates();

			ParseInfoResult copyParseInfoResult;
			// The copy info file is parsed once here; the resulting engine supplies the
			// GenerateModifiedMultirowAttributesCount constant read below.
			ParseInfoEngine copyParseInfo = ParseInfoEngine.ParseSeveral(Properties.VariableNames.CopyInfoFileName, "Copy", out copyParseInfoResult);
			// A form without related first nodes gets an extra private procedure bound to
			// WelcomeWebPanelCall.PreProcess.DoExecute, named after the attribute read on the next
			// lines.
			if (this.RelatedFirstNodes.Count == 0)
			{
				// All attributes of this type are read and the first one is used, because this
				// class declares many MethodDef attributes.
				MethodDefAttribute method = (MethodDefAttribute)(Attribute.GetCustomAttributes(this.GetType(), typeof(MethodDefAttribute))[0]); //WelcomeWebFormNode
				this.CreateMethod(method.Name, MethodType.Procedure, MethodVisibilityType.Private, WelcomeWebPanelCall.PreProcess.DoExecute);
			}

			// Requires at least one element. The constant is cast to bool, so it must come back as
			// a boolean value; the modified variables method is created only when the first
			// element's first child is a CopyStuffNode and the constant is true.
			if ((this.Elements[0].FirstChild is CopyStuffNode)
				&& (bool)WorkWithGeneratorHelper.GetConstantFromCopyInfoFile("GenerateModifiedMultirowAttributesCount", copyParseInfo))
			{
				this.CreateModifiedVariablesMethod();
			}
            //call specific methods with required position
            this.m_extendedGenerator.CallGenerator(this, GeneratorEvents.GenerateMethodsBegin);

            // Only a sub-level form with VirtualListPart4 enabled and commit scope not disabled
            // for its target gets an element-less copy carrying the after-commit application
            // method.
            if (this.IsSubLevel && Kernel.VirtualListPart4 && !DataPartitionNode.IsCommitScopeDisabled(this.Target))
            {
                // The copy excludes elements, yet the SDTLevelItems changes below are made on
                // grids found through this node's ancestors, not on the copy.
                BaseDesignerRootNode copy = (BaseDesignerRootNode)this.Copy(this, CopyHelper.CopyOptions.DontCopyElements);
                copy.CreateMethod(Properties.VariableNames.LastStatementAfterCommitWW, MethodType.Procedure, MethodVisibilityType.ApplicationMethod);
                // flag becomes true when a standalone GridNode is found and false again when a
                // VirtualParmNode column is met; when it ends false, the copy's rules are
                // analyzed. For example, with no standalone grid the rules are analyzed, and with
                // a virtual parm column the copy's Load event is emptied first and the rules are
                // then analyzed.
                bool flag = false;
                if (this.FirstParent is DataViewNode && !PopOverHelper.HasPopOvers(this))
                {
                    // Grids are searched from three levels up, so sibling grids of the surrounding
                    // structure are included, not only those under this form.
                    foreach (IGrid selectElement in this.FirstParent.FirstParent.FirstParent.SelectElements(Jalnora.SELDAZO.ObjectDesigner.Constants.XPATTERN_GRID))
                    {
                        if (selectElement.HasStandaloneAccess && selectElement is GridNode)
                        {
                            GridNode gridNode = (GridNode)selectElement;
                            flag = true;
                            // A standalone grid with null SDTLevelItems leaves flag true but gets
                            // no items and no GUID.
                            if (gridNode.SDTLevelItems != null)
                            {
                                Guid guid = Guid.NewGuid();
                                foreach (IGridItem gridItem in gridNode.GridColumns)
                                {
                                    // On the first virtual parm column the copy's Load event
                                    // source is replaced by a comment and the column scan stops;
                                    // the grid still receives its new GUID after the loop.
                                    if (gridItem is VirtualParmNode)
                                    {
                                        (copy.FindRule(Events.Load) as Event).Source = "//nothing";
                                        flag = false;
                                        break;
                                    }
                                    else if (gridItem is AttributeNode && !gridNode.SDTLevelItems.Contains(gridItem.Name))
                                    {
                                        if (gridItem.Name != "PKAttributesSeparatedByComma")
                                            gridNode.SDTLevelItems.Add(gridItem.Name);
                                    }
                                }
                                gridNode.SDTLevelItemsGUID = guid;
                            }
                        }
                    }
                }
                if (!flag)
                    copy.AnalyzeRules(RulesAnalyzer.GenerationMode.All);
            }
            // CompleteK2BMethods is dispatched before the loop, so the loop iterates over the
            // method list as it stands after the hook.
            this.m_extendedGenerator.CallGenerator(this, "CompleteK2BMethods");
            foreach (Method method in this.Methods)
			{
				// Only methods in Generate state are written: block scope uses the private task
				// name, external scope writes an implementation, and any other scope uses the
				// plain Generate.
				if (method.State == MethodState.Generate)
				{
					if (method.Scope == MethodScope.Block)
						method.GenerateForm(false, Texts.SPECIAL_VARIABLENAME_PRIVATE_TASK);
					else if (method.Scope == MethodScope.External)
						method.GenerateImplementation();
					else
						method.Generate();

					// For the Refresh method of a dynamic sub-level form with VirtualListPart4, a
					// warning may be logged and the pending actions manager call is always
					// appended to that method's output.
					if (method.Name == "Refresh" && this.IsDynamicSubLevelWebFormNode() && Kernel.VirtualListPart4)
					{
						// The warning is skipped in upgrade mode; otherwise it is logged when the
						// pending actions object named by the copy info CopyName constant exists
						// and has the matching internal name.
						if (!GenexusResourceBundle.Instance.IsUpgradeMode)
						{
							ParseInfoResult parseInfoResult;
							string copyName = ParseInfoEngine.SolveConstant(Properties.VariableNames.CopyInfoFileName, "CopyName", out parseInfoResult);
							KBObject customActions = this.KBModel.GetObject(copyName, eObjectType.SDCU_PendingActionsId);
							if (customActions != null && customActions.InternalName == "XPendingActionsProcesor")
							{
								GenexusResourceBundle bundle = new GenexusResourceBundle(Jalnora.Packages.Genexus.GxlTypesHelper.GetResource());
								// The warning text comes from the resource bundle, with the UDM
								// parent's name filling its first placeholder.
								MessageLogger.Current.Warning(string.Format(bundle.GetMessageString("WrnPartitionedLLWW_1"), this.UDMParent.Name));
							}
						}
						OutputGeneratorNode declarativeMethods = new OutputGeneratorNode(this, method);
						declarativeMethods.Generate("GXPendingActionsManager.call(this);");
					}
				}
			}
		}
		#endregion

		// Generates the rule list in order: load event fixup and clone flag, optional change-event
		// guards, initialize rules, grid hiding for copied grids, replication rules from an
		// imported base panel, WorkWith-only rules, the sub-level after-commit copy, the
		// CompleteK2BRules hook, Refresh GoTo statements and, last, pending action buffers.
		void IRulesGenerator.GenerateRuleList()
		{
			#region IL11
			FixHiddenNodeRulesNode.FixLoadEvent(this);
			// CloneEnabled is set on the InitializeRulesNode type rather than on an instance, so
			// it holds the value from the last form processed.
			InitializeRulesNode.CloneEnabled = DataViewNode.CloneEnabled(this);
			// When both settings are on, each event except OnMouseMove, OnMouseOver and
			// OnMouseLeave in initialize entries and in the two grid event entries gets a guard
			// that returns early when change events must not be generated. Grid entries test
			// through the cell; all others call the instance check.
			if (Kernel.UI15Improvements && ShowHTMLChangeEvents) //Performance optimization. Disabling unnecessary MouseMove events.
			{
				foreach (RuleEntryNode entry in SelectElements(Constants.XPATTERN_RULE_ENTRY))
				{
					if (entry.ParentNode is InitializeRulesNode || entry.InternalName == "GXfGridEvents" || entry.InternalName == "GXfGridSaveEvents")
					{
						foreach (EventNode evt in entry.SelectElements("Event[not(@name='OnMouseMove' or @name='OnMouseOver' or @name='OnMouseLeave')]"))
						{
							OutputEventsBuffer output = OutputEventsSingleton.Instance.GetEvent(this, evt);
							if (entry.InternalName == "GXfGridEvents" || entry.InternalName == "GXfGridSaveEvents")
								output.Write("var fCanGenerateHTMLChangedEvents = GXfCanGenerateHTMLChangedEvents( gxCell );if(!fCanGenerateHTMLChangedEvents){return;}");
							else
								output.Write("var fCanGenerateHTMLChangedEvents = this.CanGenerateHTMLChangedEvents();if(!fCanGenerateHTMLChangedEvents){return;}");
						}
					}
				}
			}
			#endregion

			#region Rules generated in Initialize method ------------------
            //call specific rule generation with required position
            this.m_extendedGenerator.CallGenerator(this, "GenerateRuleListBegin");
            // Pre-initialize rules are generated before the initialize rules, and the
            // enable/disable events rule follows only when HTML change events are shown.
            this.GenerateRule(GeneratorEvents.InitRulesLPreInitialize);
			this.GenerateRule(GeneratorEvents.InitRules);

			if (this.ShowHTMLChangeEvents)
			{
				this.GenerateRule("Enable_Disable_Events");
			}
            #region Code to remove ProTopFormSize and Filtered columns properties from copied grids
            // For each grid of a dynamic sub-level form that is not a copy parent, every
            // LayoutLine or tab ancestor up to the Workpanel gets hide statements prepended to its
            // Load event, ahead of any code already there. For grid G1 in a Cell container the
            // prefix hides G1 and tableprotopfilter-G1; otherwise it hides G1 and its cell. A grid
            // inside two layout lines gets the prefix in both.
            if (this.IsDynamicSubLevelWebFormNode() && this.Kernel.UI15Improvements)
            {
                foreach (LayoutGrid layoutGrid in this.SelectElements(Constants.XPATTERN_GRID))
                {
                  if (!layoutGrid.IsCopyParent)
                    {
                        for (UDMNode parent = ((UDMNode)layoutGrid).Parent; parent != null && !(parent is Workpanel); parent = parent.Parent)
                        {
                            if (parent is LayoutLine || parent is LayoutTabsNode || parent is LayoutTabNode)
                            {
                                OutputEventsBuffer outputEventsBuffer = this.Kernel.EventsProvider.GetEvent(parent,
                                    (RuleWithEventsNode)parent.FindRule(Events.Load));
                                outputEventsBuffer.PreGenerated = "gx.fn.setControlHidden('" + layoutGrid.Name + "', true);" +
                                    (ControlHelper.ControlsContainerType == ControlContainerType.Cell ?
                                        "gx.fn.setControlHidden('tableprotopfilter-" + layoutGrid.Name + "', true);" : "gx.fn.setControlHidden('" +
                                        ControlHelper.GetCellName(layoutGrid.Name) + "', true);") + outputEventsBuffer.PreGenerated;
                            }
                        }
                    }
                }
            }
            #endregion

            // For an imported base panel its replication rules are added; for a WorkWith base
            // panel, those of each InitializeRulesNode and DataBlockNode inside it are added as
            // well.
            if (this.m_basePanel.IsImported)
			{
				BaseDesignerRootNode basePanel = (BaseDesignerRootNode)this.m_basePanel.FindKBObject(this.Version.Model);
				ReferencePartsAnalyzer.AddForReplicationRules(basePanel.AnalyzeRules(RulesAnalyzer.GenerationMode.ReplicationOnly));
				if (basePanel.TransactionType == TransactionType.WorkWith)
				{
					foreach (UDMNode node in basePanel.AllNodes)
					{
						if ((node is InitializeRulesNode) || (node is DataBlockNode))
							ReferencePartsAnalyzer.AddForReplicationRules(node.AnalyzeRules(RulesAnalyzer.GenerationMode.ReplicationOnly));
					}
				}
			}

			// Only WorkWith transactions get the post-initialize rules and the per-entry Load
			// events generated below.
			if (this.TransactionType == TransactionType.WorkWith)
			{
				this.GenerateRule(GeneratorEvents.InitRulesLPostInitialize);
				this.GenerateRule(GeneratorEvents.InitRulesL);

				#region For some reason these rules are generated here and not with the other Initialize rules above.
				#region Generate Load Event of Model
				// Model event needs to be generated on the initialize method
				this.GenerateRuleFromEntry(GeneratorEvents.InitRules, Event.EVENT_MODEL_ID);
				#endregion

				#region Generate Load Event of Model Extension
				// Model Extension event needs to be generated on the initialize method
				this.GenerateRuleFromEntry(GeneratorEvents.InitRules, Event.EVENT_MODELEXTENSION_ID);
				#endregion

				#region Generate Load Event of local part
				// local part local event needs to be generated on the initialize method
				this.GenerateRuleFromEntry(GeneratorEvents.InitRulesLPostInitialize, Event.EVENT_LOCAL_ID);
				#endregion

				#region Generate Load Event of Exten
				// Exten event needs to be generated on the initialize method
				this.GenerateRuleFromEntry(GeneratorEvents.InitRules, Event.EVENT_EXTERN_ID);
				#endregion
				#endregion
			}
			#endregion
            #region IL11 Insert calls to WW PartitionCommit method
            // The after-commit method is named from the first MethodDef attribute plus
            // "_AfterCommit", or just "_AfterCommit" when the type has no such attribute.
            if (this.IsSubLevel && this.Kernel.VirtualListPart4 && !DataPartitionNode.IsCommitScopeDisabled(this.Target))
            {
                BaseDesignerRootNode designerRootNode = (BaseDesignerRootNode)this.Copy(this, CopyHelper.CopyOptions.DontCopyElements);
                System.Attribute[] methodDefAttributes = System.Attribute.GetCustomAttributes(this.GetType(),
                    typeof(MethodDefAttribute));
                MethodDefAttribute attribute = methodDefAttributes.Length > 0 ? (MethodDefAttribute)methodDefAttributes[0] : null;
                designerRootNode.CreateMethod((attribute != null ? attribute.Name : "") + "_AfterCommit", MethodType.Procedure, MethodVisibilityType.ApplicationMethod);
                bool flag = false;
                if (this.FirstParent is DataViewNode && !this.HasPopOvers())
                {
                    // The grids are first gathered into a list, so the node tree is not being
                    // enumerated while SDTLevelItems are changed.
                    List<IGrid> nodes = new List<IGrid>();
                    foreach (object element in this.FirstParent.FirstParent.FirstParent.SelectElements(Constants.XPATTERN_GRID))
                        nodes.Add(element as IGrid);
                    bool virtualParmFound = false;
                    foreach (IGrid grid in nodes)
                    {
                        if (grid.HasStandaloneAccess && grid is GridNode gridNode1 && gridNode1.SDTLevelItems != null)
                        {
                            Guid g = Guid.NewGuid();
                            foreach (IGridItem item in gridNode1.GridColumns)
                            {
                                if (item is VirtualParmNode)
                                {
                                    // The copy's Start rule is emptied only when it is an Event;
                                    // any other rule is left as is.
                                    if (designerRootNode.FindRule("Start") is Event s)
                                        s.Source = "//nothing";
                                    flag = false;
                                    virtualParmFound = true;
                                    break;
                                }
                                else if (item is AttributeNode &&
                                    !gridNode1.SDTLevelItems.Contains(item.Name))
                                {
                                    if (item.Name != "PKAttributesSeparatedByComma")
                                        gridNode1.SDTLevelItems.Add(item.Name);
                                }
                            }
                            // Once a virtual parm column is found, the remaining grids are not
                            // scanned and the current grid gets no new GUID.
                            if (virtualParmFound)
                                break;
                            gridNode1.SDTLevelItemsGUID = g;
                        }
                    }
                }
                if (!flag)
                    designerRootNode.AnalyzeRules(RulesAnalyzer.GenerationMode.All);
                // The after-commit evaluation runs on the copy, while CompleteK2BRules below is
                // dispatched on this node.
                this.m_extendedGenerator.CallGenerator(designerRootNode, "EvaluateCXAfterCommit");
            }
            this.m_extendedGenerator.CallGenerator(this, "CompleteK2BRules");
            #endregion
            #region Generate GoTo statements on callers nodes of refresh node.
            //Support multi-model objects
            List<string> goToStmts = new List<string>();
			OutputGeneratorNode declarativeEventCalls = new OutputGeneratorNode(this, this.FindMethod("Refresh"));

			// Creates the Refresh method's custom buffer with a marker comment among the utility
			// method calls, ahead of the GoTo scan below.
			OutputEventsBuffer.CreateCustomOutputEventsBufferForEventNode(base.m_utilityMethodsCalls, this.FindMethod("Refresh"), "/* GoTo for refresh*/");
			foreach (Rule rule in base.AllNodes)
			{
				if (rule is MethodCallCollection)
				{
					foreach (MethodCall methodCall in (MethodCallCollection)rule)
					{
						if (methodCall is MethodCall)
						{
							Method callMethod = methodCall.FindMethod();
							// Only calls to a MethodNode with internal name Start are handled.
							if (callMethod is MethodNode && (callMethod.InternalName == "Start"))
							{
								// Because callMethod is already non-null here, hasCondition is
								// true exactly when the Start method's rule source is non-empty;
								// an empty or null source skips the caller.
								bool hasCondition = !((callMethod != null) && (string.IsNullOrEmpty(callMethod.Rule.Source)));
								if (hasCondition)
								{
									OutputEventsBuffer parentEvent;
									// An Event caller writes into its event buffer; any other rule
									// collection uses its rule method buffer.
									if (rule is Event)
										parentEvent = this.Kernel.EventsProvider.GetEvent((UDMNode)rule, (RuleWithEventsNode)rule);
									else
										parentEvent = this.Kernel.EventsProvider.GetRuleMethod((UDMNode)rule);
									// A caller from another model version registers this form
									// under its own model version so the buffer can reference it.
									if (((UDMNode)rule).ModelVersion != ((UDMNode)this).ModelVersion)
										parentEvent.ReferencedObjects[((UDMNode)this).ModelVersion] = this;

									string methodImpFullName = methodCall.GetMethodImplementationFullName();
									// goToStmts holds only the statement of the current caller.
									goToStmts = new List<string>();
									// The statement calls Start, returns and closes a block,
									// followed by a comment naming the caller's implementation;
									// for an implementation name X.Y the comment ends with "on:
									// X.Y".
									goToStmts.Add("Start(); return; }//goto for the refresh call on: " + methodImpFullName);

									if (goToStmts != null && goToStmts.Count > 0)
									{
										// The position is keyed by the Event name, so only an
										// Event caller receives the statement.
										if (rule is Event)
											parentEvent.WriteArrayWithPosition("GOTO_" + ((Event)rule).Name + "_SOLVED", goToStmts);
										// Leaving the inner loop means each rule collection
										// handles at most its first qualifying Start call.
										break; //Break because it's already solved.
									}
								}
							}
						}
					}
				}
			}
			#endregion
			#region Generate GoTo statements for declarative nodes.
			// The same CopyName lookup as in GenerateMethods decides this step; when it matches,
			// every event of every node with events gets an empty custom buffer.
			ParseInfoResult parseInfoResult;
			string copyName = ParseInfoEngine.SolveConstant(Properties.VariableNames.CopyInfoFileName, "CopyName", out parseInfoResult);
			KBObject customActions = this.KBModel.GetObject(copyName, eObjectType.SDCU_PendingActionsId);
			if (customActions != null && customActions.InternalName == "XPendingActionsProcesor")
			{
				foreach (BaseDesignerNode node in this.AllNodes)
				{
					if (node is NodeWithEvent && ((NodeWithEvent)node).Events.Count > 0)
					{
						foreach (EventNode e in ((NodeWithEvent)node).Events)
						{
							OutputEventsBuffer.CreateCustomOutputEventsBufferForEventNode(base.m_utilityMethodsCalls, e, "");
						}
					}
				}
			}
			#endregion
		}


		void IVariablesDefinitionGenerator.GenerateVariablesDefinition()
		{
			//si las variables estan definidas en otro modelo se van a generar dos declaraciones del data member 
			//por eso se generan en la variable Variables en lugar de usar SourceVariablesToGenerate 

			OutputGeneratorNode variablesDefinitionGenerator = new OutputGeneratorNode(this);

			// Every variable writes its definition into the one shared output generator, in the
			// order of this.Variables.
			foreach (VariableNode variable in this.Variables)
			{
				variable.GenerateDefinition(variablesDefinitionGenerator);
			}
		}

		// Returns the base commands minus Generate, Generate All and Create Object; Remove does
		// nothing when a command is absent and removes only its first occurrence.
		public IDesignerNodeCommand[] GetCommands()
		{
			ArrayList commands = new ArrayList();

			commands.AddRange(base.GetCommands());

			// No supported commands
			commands.Remove(Jalnora.Genexus.Common.CommandsIds.CmdGenerate);
			commands.Remove(Jalnora.Genexus.Common.CommandsIds.CmdGenerateAll);
			commands.Remove(Jalnora.Genexus.Common.CommandsIds.CmdCreateObject);

			// ToArray with the element type throws an InvalidCastException if any base command is
			// not an IDesignerNodeCommand.
			return (IDesignerNodeCommand[])commands.ToArray(typeof(IDesignerNodeCommand));
		}
		void INodeIsVisibleProperty.SetIsVisibleValue(IVisibleProperty newValueGetter)
		{
			// The explicit interface member forwards to the class's own SetIsVisibleValue.
			SetIsVisibleValue(newValueGetter);
		}
		
		// A mobile namespace gets the web session replacement node. Otherwise GetSession is passed
		// when HttpRequest or CurrentRequest is set and the model has no abstraction layer
		// version, and an empty string in every other case.
		public void GenerateGetWebSessionCall(string webSessionVarName, IOutputGeneratorAssociation output)
		{
			if (this.MobilePanelAnalyzer.IsMobileNamespace)
				output.WriteElement(typeof(WebSessionCallToReplaceNode), webSessionVarName);
			else if ((this.HttpRequest || this.CurrentRequest) && KBModel.UsingAbstractionLayerVersion == null)
				output.WriteElement(typeof(GXSessionCallToReplaceNode), webSessionVarName, "GetSession");
			else
				output.WriteElement(typeof(GXSessionCallToReplaceNode), webSessionVarName, "");
		}

		// Unlike the get call, SetSession does not check the abstraction layer version; for
		// example with HttpRequest set and an abstraction layer present, the get call passes ""
		// while the save call passes SetSession.
		public void GenerateSaveWebSessionCall(string webSessionVarName, IOutputGeneratorAssociation output)
		{
			if (this.MobilePanelAnalyzer.IsMobileNamespace)
				output.WriteElement(typeof(SaveWebSessionCallToReplaceNode), webSessionVarName);
			else if (this.HttpRequest || this.CurrentRequest)
				output.WriteElement(typeof(GXSessionCallToReplaceNode), webSessionVarName, "SetSession");
			else
				output.WriteElement(typeof(GXSessionCallToReplaceNode), webSessionVarName, "");
		}

		public BaseDesignerNode GetWebForm()
		{
			return this;
		}
        #region IL11
        // Reads ReferencedSDT entries from the first Variables child only and returns as soon as
        // it is processed; with no Variables child the list is empty. Entries without ImpKey are
        // skipped and each structure appears at most once.
        public List<ReferencedSDT> GetReferencedSDTs(bool checkDataView)
		{
			List<ReferencedSDT> sdts = new List<ReferencedSDT>();
			foreach (UDMNode child in this.Elements)
			{
				if (child is Variables)
				{
					XmlNodeList referencedSDTElements = child.Metadata.XmlNode.SelectNodes("ReferencedSDT");

					foreach (XmlElement element in referencedSDTElements)
					{
						if (element.Attributes["ImpKey"] != null)
						{
							string structureGuid = element.Attributes["ImpKey"].Value;
							Structure sdt = (Structure)KBDataProvider.GetObject(structureGuid, eObjectType.StructureId);
							XmlAttribute nameAttr;
							XmlAttribute makeDynamicAttr;
							string name = "";
							bool makeDynamic = false;

							// Name and MakeDynamic are read only when the entry has a Name
							// attribute; otherwise name stays "" and makeDynamic false.
							if (element.HasAttribute("Name"))
							{
								nameAttr = (XmlAttribute)element.Attributes.GetNamedItem("Name");
								name = nameAttr.Value;

								makeDynamicAttr = (XmlAttribute)element.Attributes.GetNamedItem("MakeDynamic");
								// Only the value "1" means true; a missing attribute or any other
								// value gives false.
								makeDynamic = (makeDynamicAttr == null) ? false : (makeDynamicAttr.Value == "1");
							}
                            // The duplicate check compares structures, so a later entry for the
                            // same structure is ignored even if its name or MakeDynamic flag
                            // differs.
                            if (sdts.Find((ReferencedSDT referencedSDT) => referencedSDT.SDT == sdt) == null)
							{
								ReferencedSDT referencedSDT = null;
								referencedSDT = new ReferencedSDT(name, sdt, makeDynamic, child, checkDataView);

								// For a collection SDT, MakeDynamic becomes true if any child node
								// matched by the XPath below, which embeds structureGuid in
								// braces, has MakeDynamic set to "1".
								if (referencedSDT.SdtType == SdtType.Collection)
								{
									foreach (UDMNode node in child.SelectElements(".该referencedSDT[@ImpKey='{" + structureGuid + "}']"))
									{
										if (node.Attributes["MakeDynamic"] != null && node.Attributes["MakeDynamic"].Value == "1")
										{
											referencedSDT.MakeDynamic = true;
											break;
										}
									}
								}

								sdts.Add(referencedSDT);

							}
						}
					}
					return sdts;

				}
			}

			return sdts;
		}
        #endregion

        #region IL11 generate MVP artifacts
        void CallWebFormMVPGenerator()
		{
			this.CallMVPGenerator();
		}

		// Maps identifiers to the variables that declare them, then registers each control of the
		// web form and each mapped identifier with the MVP form returned by the extension
		// generator.
		internal void CallMVPGenerator()
		{
			if (IsDeclarative())
				return; // orphans are not supported

			//Allow transparency on Declarative WebPanel
			UDMNode transparency = (UDMNode)m_extendedGenerator.CallGenerator(this, GeneratorEvents.BindXPathHandler, new UDMXPathEvaluationContext(this));

			//Map w/p variables on 
			SortedDictionary<string, UDMNode> variables = new SortedDictionary<string, UDMNode>();
			// variableNames maps each variable name to itself; it supplies the name passed when
			// variables and symbols are registered at the end.
			NameValueCollection variableNames = new NameValueCollection();
			foreach (VariableNode variable in this.Variables)
			{
				//store variable name in dictionary
				variableNames[variable.Name] = variable.Name;

				//signal to avoid starting Sdt transactions for non-web components
				if (variable.Attributes[Properties.VariableNames.IsAServiceParameterAttribute] == "1" &&
					variable.Attributes[Properties.VariableNames.IsSdt] == "1")
				{
					// A variable flagged both as a service parameter and as an SDT has its data
					// contract member flag set to "0".
					variable.Attributes[Properties.VariableNames.IsADataContractMemberAttribute] = "0";
				}

				if (!string.IsNullOrEmpty(variable.Attributes[Properties.VariableNames.VariableMappedToAttribute]))
				{
					//split 
					string mappedNode = variable.Attributes[Properties.VariableNames.VariableMappedToAttribute];
					// Components are separated by ';' and brace-wrapped GUIDs are skipped; for
					// "{g};Customer;Order" only Customer and Order are mapped. The first variable
					// to claim an identifier keeps it, since existing keys are never overwritten.
					string[] components = mappedNode.Split(new char[] { ';' });
					for (int i = 0; i < components.Length; i++)
					{
						//GUID is not required, must skip it
						if (components[i].StartsWith("{") && components[i].EndsWith("}"))
							continue;

						if (!variables.ContainsKey(components[i]))
							variables[components[i]] = variable;

						// The XPath is the component followed by [@impKey], evaluated on the
						// variable's XML; the local names of the structures found are mapped to
						// the same variable.
						XmlNodeList structures = (XmlNodeList)m_ruleEvaluator.EvaluateXPath(components[i] + "[@impKey]", variable.Metadata.XmlNode, null, KBXPathTypeEvaluation.NodeList);
						//add structures referenced as types, these need to be renamed too
						foreach (XmlNode structure in structures)
						{
							if (!variables.ContainsKey(structure.LocalName))
								variables[structure.LocalName] = variable;
						}
					}
				}
				else
				{
					//data has been mapped to otherVariable, data must be renamed
					XmlNodeList mappedToVariables = variable.XmlNode.SelectNodes(Constants.XPATTERN_VARIABLE_MAPPED_TO_XML);
					foreach (XmlElement mapped in mappedToVariables)
					{
						// Mapped elements with an empty or missing impKey are skipped; otherwise
						// the key and the local names of its impKey children are mapped to this
						// variable.
						string identifier = mapped.GetAttribute(Properties.VariableNames.ImpKeyAttribute);
						if (!string.IsNullOrEmpty(identifier))
						{
							if (!variables.ContainsKey(identifier))
								variables[identifier] = variable;

							XmlNodeList structures = (XmlNodeList)(m_ruleEvaluator.EvaluateXPath("*[@impKey]", mapped, null, KBXPathTypeEvaluation.NodeList));
							foreach (XmlNode structure in structures)
							{
								if (!variables.ContainsKey(structure.LocalName))
									variables[structure.LocalName] = variable;
							}
						}
					}
				}
			}

			//Allow transparency on Declarative WebPanel
			UDMNode webPanelNode = (UDMNode)m_extendedGenerator.CallGenerator(this, GeneratorEvents.GetWebForm, this);

			//Generate WebFormMVP only if Web Flow architecture is enabled
			//recover MVP generator from extensibility logic
			//for each variable register text box
			WebFormMVPGenerator.WebFormMVPGeneratorForm webForm = (WebFormMVPGenerator.WebFormMVPGeneratorForm)m_extendedGenerator.CallGenerator(this, GeneratorEvents.GetWebFormMVP, this);
			// Selects id-bearing elements under the web panel node, excluding LayoutContent
			// elements and any element that has a preceding sibling whose id equals DefaultButton,
			// so controls placed after the default button among their siblings are left out.
			IEnumerable controls = m_transformedRenderer.SelectElements(@".//:*[@id and not(preceding-sibling::*[@id='" + this.DefaultButton + "']) and not(self::LayoutContent)]", ((DesignerNode)webPanelNode).XmlNode);
			foreach (XmlNode control in controls)
			{
				//not always it will be a LayoutContent, lookup for visible controls
				IEnumerator controlEnumerator = m_transformedRenderer.SelectElements(@".//:*[@id]", control).GetEnumerator();
				controlEnumerator.MoveNext();
				string id = (string)controlEnumerator.Current;
				
				// The designer node found for the id is added as a web control; if it has an
				// AttributeName property set, the MapAttribute event is dispatched for it with
				// that control.
				BaseDesignerNode objectNode = (BaseDesignerNode)KBDataProvider.GetObject(id, eObjectType.DesignerNodeType);
				WebFormMVPGenerator.WebControl webControl = webForm.AddControl(objectNode, control);
				if (!string.IsNullOrEmpty(objectNode.GetProperty(Properties.LayoutControl.AttributeName)))
					m_extendedGenerator.CallGenerator(objectNode, Events.MapAttribute, webControl);
			}

			//recover variables and register on mvp
			foreach (var v in variables.Keys)
			{
				string identifier = v; //sdt or variable id
				UDMNode variable = variables[v];

				if (Utils.IsGUID(identifier))
				{
					webForm.AddVariable(variable, (string)variableNames[variable.Name]);
				}
				else
				{
					webForm.AddSymbol(variable, identifier, (string)variableNames[variable.Name]);
				}
			}
		}
        #endregion

        // The preview support returns no events, no query viewer metadata and empty control and
        // filter lists.
        string[] ILanviRaPreview.GetEventsForPreview()
		{
			return new string[] { };
		}

		QueryViewerLayoutMetadata ILanviRaPreview.GetQueryViewerLayoutMetadata()
		{
			return null;
		}

		ControlList ILanviRaPreview.GetControlList()
		{
			return new ControlList();
		}

		ReferencedFilters ILanviRaPreview.GetReferencedFilters()
		{
			return new ReferencedFilters();
		}

		// True as soon as one combo or grid element matches; the enumerator is advanced only once.
		bool ISelectWebFormGenerator.HasCombosOrGrids()
		{
			return (this.SelectElements(Constants.XPATTERN_COMBO_OR_GRID).GetEnumerator().MoveNext());
		}

		bool IWebFormGenerator.HasCombos()
		{
			return (this.SelectElements(Constants.XPATTERN_COMBO_ALL).GetEnumerator().MoveNext());
		}

		// Generates the container table, then puts the pop-over control section, named with
		// InternalName, in cell 0 of the section table, and the user control and web component
		// panel in cells 0 and 1 of the container. Only the container is closed here; the caller
		// closes the section table.
		private void CreateMainDivPopOver(TableOutputGeneratorNodes popOverSectionTable, IOutputGeneratorAssociation output)
		{
			TableOutputGeneratorNodes tablePopOverContainer = new TableOutputGeneratorNodes(this, output, Variables.PopOverControlPanel, false);
			tablePopOverContainer.Generate(Variables.PopOverDivTable, false, false, false, false, WebSessionExtensionNode.GetRefreshInFormType(this));
			popOverSectionTable.Tables[0].Rows[0].Cells[0].Generate(Variables.PopOverControlSection + InternalName);
			tablePopOverContainer.Tables[0].Rows[0].Cells[0].Generate(Variables.PopOverUserControl);
			tablePopOverContainer.Tables[0].Rows[0].Cells[1].Generate(Variables.PopOverWebComponentPanel);

			tablePopOverContainer.Close();
		}
		// With UI15Improvements the user control goes in cell 1 of the line separator table,
		// otherwise in cell 0.
		private void CreateMainLineSeparators(TableOutputGeneratorNodes lineSeparatorTable, IOutputGeneratorAssociation output)
		{
			{
				TableOutputGeneratorNodes tableContainer = new TableOutputGeneratorNodes(this, output, Variables.TableLineSeparatorContextHelpContainer, false);
				if (this.Kernel.UI15Improvements)
					lineSeparatorTable.Tables[0].Rows[0].Cells[1].Generate(Variables.LineSeparatorUserControl);
				else
					lineSeparatorTable.Tables[0].Rows[0].Cells[0].Generate(Variables.LineSeparatorUserControl);
				tableContainer.Close();
			}
		}
		// The context help user control always goes in cell 0 of the caller's table, and the inner
		// container is closed before returning.
		private void CreateMainContextHelp(TableOutputGeneratorNodes contextHelpTable, IOutputGeneratorAssociation output)
		{
			{
				TableOutputGeneratorNodes tableContainer = new TableOutputGeneratorNodes(this, output, Variables.TableContextHelpContainer, false);
				contextHelpTable.Tables[0].Rows[0].Cells[0].Generate(Variables.ContextHelpUserControl);
				tableContainer.Close();
			}
		}
		// The modal window user control goes in cell 0 and the modal window component in cell 1 of
		// the caller's table, which the caller closes.
		private void CreateMainModalWindow(TableOutputGeneratorNodes modalWindowTable, IOutputGeneratorAssociation output)
		{
			{
				TableOutputGeneratorNodes tableContainer = new TableOutputGeneratorNodes(this, output, Variables.TableModalWindowContainer, false);
				modalWindowTable.Tables[0].Rows[0].Cells[0].Generate(Variables.ModalWindowUserControl);
				modalWindowTable.Tables[0].Rows[0].Cells[1].Generate(Variables.K2BT_ModalWindowComponent);
				tableContainer.Close();
			}
		}
	}
}
