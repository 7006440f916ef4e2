/*
 * Builds the text of a web form's Refresh event as one string by running a fixed series of
 * code-emitting helpers against a single StringBuilder and returning its contents. Variable setup,
 * security checks, attribute setup and stand-alone action code come first. A call to the page
 * refresh method follows when pop-overs are enabled and present, and combo initialization comes
 * after that. Each grid then adds a section chosen by its type and by whether it has paging
 * controls. A form that owns a wizard and has pop-overs also splices its layout's Refresh code
 * into the text already built, and wizard footers, attribute routines, conditional confirmation
 * variables and dynamic layout code close the event.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Spi;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Assertions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.GridHandling;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.PanelBuilderExtensions;
using Jalnora.SELDAZO.WebPanelBuilderGen.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.ExtendedControls;
using LanviRa.Resources;
using System;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Jalnora.Udm.Impl;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.Common.Objects.Helpers;
using Jalnora.SELDAZO.Common.Objects.Helpers.WWP;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Environment;
using Jalnora.SELDAZO.ObjectDesigner.ObjectInformation;
using Jalnora.SELDAZO.ObjectDesigner.UI.Controls;
using Jalnora.SELDAZO.ObjectDesigner.UI.Controls.Actions;
using Jalnora.SELDAZO.ObjectDesigner.UI.Controls.Destinations;
using Jalnora.SELDAZO.ObjectDesigner.UI.Controls.Layout;
using Jalnora.SELDAZO.ObjectDesigner.UI.Controls.Parameters;
using Jalnora.SELDAZO.ObjectDesigner.UI.Controls.Parameters.GridVariables;
using Jalnora.SELDAZO.ObjectDesigner.UI.Controls.StructuredData;
using Jalnora.SELDAZO.ObjectDesigner.UI.Controls.Widgets;
using Jalnora.SELDAZO.ObjectDesigner.UI.Data;
using Jalnora.SELDAZO.ObjectDesigner.UI.Data.Events;
using Jalnora.SELDAZO.ObjectDesigner.UI.Data.States;
using Jalnora.SELDAZO.ObjectDesigner.UI.Interaction;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Objects.Helpers.Api;
using Jalnora.SELDAZO.Common.Objects.Helpers.Api.Extensions.Grids;
using LanviRa.Utils.Serialization;
using Jalnora.SELDAZO.Common.Objects.Helpers.Api.Extensions.NodeHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Exceptions;
using Jalnora.SELDAZO.Common.Objects.Helpers.Dependencies;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common.Validations;
using Jalnora.SELDAZO.Common.Validations.Validators;
using Control = Jalnora.SELDAZO.ObjectDesigner.Generator.Control;
using Jalnora.SELDAZO.WebPanelBuilderGen.WizardFooter;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes declare what this node can generate: the WebForm node definition, then
	// variables, methods and controls, each as a key paired with a generated name. Several
	// variable names, such as SELDAZOFilterValuesSDT_{InternalName}, carry an {InternalName}
	// placeholder in their name text. Method entries pair a native event or user method with its
	// visibility, and the Refresh entry's key matches the attribute on GenerateRefreshEvent.
	[NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false,
		CaptionProperties = "Title")]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.InProtected, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.InProtected, "GridStateKey", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.InProtected, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.InProtected, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.InProtected, "Message", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.InPrivate, "GridState", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.InProtected, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.InProtected, "WizardStepCompleted", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.InProtected, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.InProtected, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.InProtected, "ServerDateVariable", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.InProtected, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.InPrivate, "ControlsList", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.InPrivate, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.InPrivate, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.InPrivate, "ActivityListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.InProtected, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.InPrivate, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.InPrivate, "InCollection", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.InProtected, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.InPrivate, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.InProtected, "LineSeparatorControlsListItem", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.InProtected, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.InProtected, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.InProtected, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.InProtected, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.InProtected, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.InProtected, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.InProtected, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.InProtected, "ConfirmationRequired", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.InProtected, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.InProtected, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.InProtected, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.InProtected, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.InProtected, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.InProtected, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.InProtected, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.InProtected, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.InProtected, "PopOverSelectedUrl", true)]
	[MethodDef("Refresh", MethodType_Enum.NativeEvent, MethodVisibilityType_Enum.InPrivate, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.InPublic, "'U_OpenPage'", false)]
	[MethodDef("ConfirmYes", MethodType_Enum.NativeEvent, MethodVisibilityType_Enum.InProtected, "'ConfirmYes'", true)]
	[MethodDef("StartPage", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.InPublic, "'U_StartPage'", false)]
	[MethodDef("Start", MethodType_Enum.NativeEvent, MethodVisibilityType_Enum.InPrivate, "Start", false)]
	[MethodDef("RefreshPage", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.InPublic, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.NativeEvent, MethodVisibilityType_Enum.InProtected, "'ConfirmNo'", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.InPublic, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.NativeEvent, MethodVisibilityType_Enum.InProtected, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.NativeEvent, MethodVisibilityType_Enum.InPrivate, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.NativeEvent, MethodVisibilityType_Enum.InPrivate, "PopOver_UC.ActivateComponent", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.InPublic, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.InPublic, "ContextHelpUserControl", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.InPublic, "PopOver_UC", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.UserControl, ControlVisibilityType_Enum.InPublic, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.UserControl, ControlVisibilityType_Enum.InPublic, "TableConditionalConfirm", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.UserControl, ControlVisibilityType_Enum.InPublic, "I_ButtonConfirmNo", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.UserControl, ControlVisibilityType_Enum.InPublic, "I_ButtonConfirmYes", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.UserControl, ControlVisibilityType_Enum.InPublic, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.InPublic, "PopOver_WC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.InPublic, "PopOver_Section", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.UserControl, ControlVisibilityType_Enum.InPublic, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.UserControl, ControlVisibilityType_Enum.InPublic, "Section_CondConf_Dialog_Inner", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator,
		IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, 
		INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Returns the Refresh event body as one string. Each helper appends to the same builder,
		// so the order of calls below is the order of sections in the generated event. Later steps
		// also search and insert into text that earlier steps wrote.
		[BaseDesignerNodeMethodImplementerAttribute("Refresh")]
		public string GenerateRefreshEvent()
		{
			StringBuilder sRefresh = new StringBuilder();
			CodeVariablesInitialization(sRefresh);
			// Both branches emit the full security check. The start-object security code is
			// written ahead of it only when CodeNeedCheckSecurity returns true.
			if (CodeNeedCheckSecurity())
			{
				AppendStartObjectSecurityCode(sRefresh);
				CodeCheckAllSecurity(sRefresh);
			}
			else
			{
				CodeCheckAllSecurity(sRefresh);
			}
			CodeAttributesInitialization(sRefresh);
			CodeInitializeStandAloneActionsRefresh(sRefresh);
			// Si hay Pop Overs se debe llamar a la refreshPage antes de que se inicialicen los combos...
			if (IsPopOverEnabled() && HasPopOverControls(SelectPopOverControls()))
				AppendStringFormat(sRefresh, "\r\nDo {0}", GetValidMethodName("RefreshPage"));
			CodeInitializeComboActions(sRefresh);

			bool popoverExistsInWizard = false;
			bool popoverExistsInMainForm = false;
			// The ?? guard makes a null selection count as an empty collection, so a form without
			// pop-overs simply leaves the flag false.
			if (HasPopOverControls(SelectPopOverControls() ?? new Collection<Node> { }))
				popoverExistsInMainForm = true;

			// The wizard's main node is searched through the static overload, so pop-overs inside
			// the wizard count as well. The combined flag below is true when either the wizard or
			// the main form has one.
			if (HasPopOverControls(WebFormNode.SelectPopOverControls(GetWizardMainNode()) ?? new Collection<Node> { }))
				popoverExistsInWizard = true;

			bool popoverExists = (popoverExistsInWizard || popoverExistsInMainForm);

			foreach (BaseGridNode grid in SelectGrids())
			{
				StringBuilder sbFilter = new StringBuilder();
				// True when GetWizardMainNode returns a node, meaning this form owns a wizard. The
				// value is the same for every grid.
				bool isMainFormAndHasWizard = GetWizardMainNode() != null;
				// Compares the grid's parent pattern instance with the wizard's pattern instance
				// node. A parent that is not a WebFormNode becomes null through the as-cast before
				// the comparison.
				bool gridSearchInWizard = (FindParentPatternInstance((NodeIdentifier)grid) as WebFormNode) == WebPanelGeneratorForm.WizardPatternInstanceNode;

				// Only grids outside the wizard, on a form that has a wizard and at least one
				// pop-over, get the form's layout Refresh code. The splice runs once for each such
				// grid.
				if (isMainFormAndHasWizard && popoverExists && !gridSearchInWizard)
				{
					StringBuilder formInitializationCode = new StringBuilder();
					AppendEventCodeFromLayout(formInitializationCode, "Refresh");
					// Searches everything built so far, including text added by earlier grids, for
					// the last occurrence of the marker. A result of -1 means the marker is
					// absent.
					int initializationCodeIndex = sRefresh.LastIndexOf("Goto LayoutOptions");
					// Without the marker, the layout code is appended at the end and followed by
					// the attribute SDT routines. The continue then skips the grid-type and paging
					// handling for this grid.
					if (initializationCodeIndex == -1)
					{
						//Appendeo lo de arriba al string de refresh
						sRefresh.Append(formInitializationCode.ToString());
						CodeUpdateAttributesSDTRoutines(sRefresh);
						continue;
					}

					//Appendeo los cambios en el medio
					int index = sRefresh.IndexOf("\n", initializationCodeIndex);
					// The code is inserted at the first line break after the marker, so it lands
					// right after the marker text. For "A\nGoto LayoutOptions\nB", the marker is
					// found at 2 and the next "\n" at 20, so the code is inserted at 20, ahead of
					// "\nB".
					sRefresh.Insert(index, formInitializationCode);
				}
				// Multiple, multiple-selection and group grids emit only the multiple-selection
				// initialization code and skip the paging steps below. Other grid types fall
				// through.
				switch (grid.GridType)
				{
					case GridType_Enum.Multiple:
					case GridType_Enum.MultipleSelection:
					case GridType_Enum.Group:
						AppendMultipleSelectionInitializationCode(sRefresh);
						continue;
				}
				// Grids without paging controls add nothing further.
				if (!(grid is IGridWithPagingControls))
					continue;
				// Paging grids get their SDT update routines. The attribute SDT routines are added
				// too, unless the grid is stand-alone or a ReportNode.
				CodeUpdateSDTRoutines(sRefresh, grid);
				if (!IsStandAloneGrid(grid) && !(grid is ReportNode))
				{
					CodeUpdateAttributesSDTRoutines(sRefresh);
				}
			}

			// Each pattern instance returned for the wizard-footer filters writes its own refresh
			// code into the same builder, so footer code follows every grid section.
			foreach (var item in GetPatternInstances(s => s is IExtendedControlWizardFooter, p => p is WizardFooterNode))
			{ 
				(item as IExtendedControlWizardFooter).CodeRefresh(sRefresh);
			}

			// Runs after the loop whether or not there are grids. Because grids above may already
			// have called it, this routine can run more than once while building one event.
			CodeUpdateAttributesSDTRoutines(sRefresh);

			// Conditional confirmation variables are emitted after the grid, footer and attribute
			// sections.
			CodeUpdateConditionalConfirmVariables(sRefresh);

			// The dynamic layout code for the Refresh event is appended last, so it follows every
			// other section.
			AppendDynamicLayoutStandardCode(sRefresh, "Refresh");
			return sRefresh.ToString();
		}
	}
}
