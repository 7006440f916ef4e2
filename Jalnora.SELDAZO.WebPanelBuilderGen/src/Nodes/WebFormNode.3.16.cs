/*
 * Generates the text of a web panel's Start event from this designer node. The class attributes
 * declare the node together with the controls, variables and methods it can refer to by name.
 * GenerateStartEvent fills one StringBuilder in a fixed order and returns it as a string. It
 * always begins with the layout's own Start code and ends with the dynamic layout standard code.
 * In between it takes one of two branches, depending on whether the root web form is a designer
 * web form. AppendGridSettingsInitializationCode is one step of the designer branch and only adds
 * grid settings lines when the generator is AngularV3.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Text;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.CommandsDef;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.DataModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.UI;

using Jalnora.Architecture.Common.Categories;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Management;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Types;
using Jalnora.Udm.Framework;

using WebSpecialProperties = Jalnora.Genexus.Common.Objects.WebSpecialProperties;
using Jalnora.SELDAZO.WebPanelBuilderGen.AttributesSections;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Model;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.UserControlDevices;
using Jalnora.SELDAZO.ObjectDesigner.Persistance.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Variables, Methods & Controls definitions

	// The names given to GetControlName, GetVariableName and GetMethodName in the code below match
	// names declared in these attributes, for example "ConditionalConfirmDialog", "ModalWindow",
	// "HttpRequest", "OpenPage" and "StartPage". Renaming an entry here without also changing
	// those string literals breaks the match.
	[NodeDefinition("WebForm", false, "WebPanel", typeof (Icons), InternalNameVisible = false, CaptionProperties = "Title")]	

	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.AssignPropertiesAndShow, InternalNameConstant = "3619E04D", IsAbstract = true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.AssignPropertiesAndShow, InternalNameConstant = "931EB595", ControlObjectName = "K2BT_ConfirmDialog", IsAbstract = true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.AssignPropertiesAndShow, InternalNameConstant = "3619E04D", ControlObjectName = "LineSeparatorUserControl", IsAbstract = true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.AssignPropertiesAndShow, InternalNameConstant = "685D37CF", ControlObjectName = "ContextHelpUserControl", IsAbstract = true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.AssignPropertiesAndShow, "U", InternalNameConstant = "B64E1848", ControlObjectName = "PopOver_UC", IsAbstract = true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.AssignPropertiesAndShow, InternalNameConstant = "2F29420C", ControlObjectName = "PopOver_WC", IsAbstract = true)]
	[ControlDef("PopOverSection", ControlType_Enum.AssignPropertiesAndShow, InternalNameConstant = "6C523AAD", ControlObjectName = "PopOver_Section", IsAbstract = true)]
	[ControlDef("ModalWindow", ControlType_Enum.AssignPropertiesAndShow, InternalNameConstant = "E53D89BB", ControlObjectName = "K2BT_ModalWindow", IsAbstract = true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.AssignPropertiesAndShow, InternalNameConstant = "249D7DE9", ControlObjectName = "K2BT_ModalWindowComponent", IsAbstract = true)]


	[VariableDef("GridState", VariableVisibilityType_Enum.Create, Constant = "GridState", InternalNameConstant = "0DEC24E8")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Hidden, Constant = "PopOverControls", InternalNameConstant = "E9334159")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Hidden, Constant = "PopOverControlsItem", InternalNameConstant = "B5F5BABB")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Create, Constant = "MultiRowCurrentIndex", InternalNameConstant = "9239E46F")]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Hidden, Constant = "GridStateKey", InternalNameConstant = "F2FAFE6F")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Create, Constant = "InCollection", InternalNameConstant = "BF90AFAD")]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Create, Constant = "LineSeparatorControlsList", InternalNameConstant = "A85B46CE")]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Hidden, Constant = "LineSeparatorControlsListItem", InternalNameConstant = "EA870A64")]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Create, Constant = "ControlsList")]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Hidden, Constant = "ControlsListItem")]

	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Hidden, Constant = "ServerDateVariable", InternalNameConstant = "2b6e24e4-036d-41ef-9b37-f82b98f8a146")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Hidden, Constant = "ServerNowVariable", InternalNameConstant = "daa1d5c2-4130-43a9-b26f-b9e7607dd53c")]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Hidden, Constant = "MultipleFilterItem_{InternalName}", InternalNameConstant = "75494645-df4e-4e5b-b651-6cd17a1c5c95")]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Hidden, Constant = "SELDAZOFilterValuesSDT_{InternalName}", InternalNameConstant = "21f885c3-d2b3-44c8-a4f1-5ddbf8ddbb9c")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Hidden, Constant = "SELDAZOFilterValuesSDTItem_{InternalName}", InternalNameConstant = "a35fd28f-d5e8-4da1-8f8f-df3b42ad8550")]

	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Hidden, Constant = "GridStateFilterValue", InternalNameConstant = "9391f9d2-c2d4-4b09-b327-6657f0ff4028")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Hidden, Constant = "ConfirmMessage", InternalNameConstant = "0e08c040-6bac-44d1-96a7-3fa309dec9b7")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Hidden, Constant = "ColumnTitle", InternalNameConstant = "38621aac-46bf-422b-9c6a-4f1af33fbf3a")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Hidden, Constant = "AttributeName", InternalNameConstant = "8069EF59")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Hidden, Constant = "WizardStepCompleted", InternalNameConstant = "ff9c70e0-5ae5-4d05-98e0-ab8928821dd7")]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Hidden, Constant = "GridConfiguration", InternalNameConstant = "9903ab43-9792-4ffb-99ec-b821e9a7d3d8")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Hidden, Constant = "FoundColumn", InternalNameConstant = "1a15e2be-3293-478f-ad51-fcad53f9e8b6")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Hidden, Constant = "GridColumns", InternalNameConstant = "fbe56f81-1c5f-4ab4-91cf-5b3f24bddd6f")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Hidden, Constant = "CurrentColumn", InternalNameConstant = "0a80bcec-5f35-4ba2-a4f2-bc1a5a47692f")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Hidden, Constant = "PopOverSelectedUrl", InternalNameConstant = "d95596ec-2352-409c-8280-2ec6b2a12cd8")]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Hidden, Constant = "ModalWindowOrigin", InternalNameConstant = "8e8de17d-08ce-4dcd-84cf-32a1c10f8ca3")]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Hidden, Constant = "ModalEventReturnValues", InternalNameConstant = "663c41f0-a28d-471a-bf71-8391f62f1403")]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Hidden, HasGetValueWithDefault = false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Hidden, HasGetValueWithDefault = false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Hidden, HasGetValueWithDefault = false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Hidden, HasGetValueWithDefault = false)]
    [VariableDef("Session")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Hidden, HasGetValueWithDefault = false)]
	[VariableDef("Guid")]
    [VariableDef("OutFile")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Hidden, Constant = "ModalEventProgramName", InternalNameConstant = "903ff9d9-15d8-44eb-bdb4-a56b36eaa0ca")]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Hidden, Constant = "GridColumnSelectedByDefault", InternalNameConstant = "d9ac9232-79d6-4d82-b19a-3ded24174c52")]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Hidden, GenerateValueProperty = false, Constant = "GridColumn", InternalNameConstant = "72bff192-8099-4fc9-ab3e-fc5d9ce7cf43")]

	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Create, Constant = "ConfirmationSubId", InternalNameConstant = "c1e014a0-3dc5-49ea-b41e-5d822c4e3cf9")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Hidden, Constant = "ConfirmationRequired", InternalNameConstant = "fb6dbada-1895-4c1a-903e-3651af0346d8")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Create, Constant = "ActivityList", InternalNameConstant = "0241eea2-cd72-4f73-80e2-9145e16f6b58")]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Create, Constant = "ActivityListItem", InternalNameConstant = "fa25bbad-f6f4-479b-8b3b-68c3f90306be")]

	[VariableDef("WizardData", VariableVisibilityType_Enum.Hidden, Constant = "WizardData", InternalNameConstant = "54fbaa07-1a23-424a-aa48-935d841b4abc")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Hidden, Constant = "WizardMainSDT", InternalNameConstant = "eb25f0de-850e-44e5-b142-b4744876e9df")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Hidden, Constant = "WizardItemIndex", InternalNameConstant = "59d010c3-a95a-42c8-8fa3-1d15e39a111a")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Hidden, Constant = "WizardItemInCollection", InternalNameConstant = "f198ec68-d7c1-4116-9df9-979c7b9f3568")]

	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Hidden, Constant = "SavedGridView", InternalNameConstant = "daa1d5c2-4130-43a9-b26f-b9e7607dd56a")]

	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Client, MethodVisibilityType_Enum.External, "K2BT_ModalWindow.OnClose", InternalNameConstant = "82470791", IgnoreIfExists = true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Client, MethodVisibilityType_Enum.Public,"K2BT_ConfirmDialog.OnOKClicked", InternalNameConstant = "bacfaf82-62e5-48e9-be9c-515a39eb290e", IgnoreIfExists = true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Client, MethodVisibilityType_Enum.Public,"K2BT_ConfirmDialog.OnCancelClicked", InternalNameConstant = "8f350b18-241a-4563-9d42-71c9db1b22d1", IgnoreIfExists = true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Private, Constant = "'U_WizardConfirm'", InternalNameConstant = "9a7e085c-e6d2-4f8d-8e18-746f2a929ccb", IgnoreIfExists = true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Client, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", InternalNameConstant = "94a37511-3e74-431d-9644-6fe529c377f8", IgnoreIfExists = true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Client, MethodVisibilityType_Enum.External, "PopOver_UC.ActivateComponent", InternalNameConstant = "0f090368-8597-4766-9d37-bbea2f5ed5a3", IgnoreIfExists = true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Client, MethodVisibilityType_Enum.External, "PopOver_UC.ClearComponent", InternalNameConstant = "0ec234b3-e73e-4e7e-9e23-5deae03d0537", IgnoreIfExists = true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Client, MethodVisibilityType_Enum.External, "GlobalEvents.K2BT_ModalConfirmed", InternalNameConstant = "3ef1dfd2-1c48-4953-a1f4-ad577b2716fe", IgnoreIfExists = true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Client, MethodVisibilityType_Enum.External, "GlobalEvents.K2BT_ModalCancelled", InternalNameConstant = "31619ad8-7b70-4026-a52c-d34ecfb2a175", IgnoreIfExists = true)]

	//Web Method
	[MethodDef("ConfirmYes", MethodType_Enum.Client, MethodVisibilityType_Enum.Public, Constant = "'ConfirmYes'", InternalNameConstant = "3b537f88-6998-4e39-8132-530fda4cb615", IgnoreIfExists = true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Client, MethodVisibilityType_Enum.Public, Constant = "'ConfirmNo'", InternalNameConstant = "54c7a8fe-75c3-4d12-8b60-0b037c7df1c7", IgnoreIfExists = true)]

	[MethodDef("Start", MethodType_Enum.Client, MethodVisibilityType_Enum.External, Constant = "Start", InternalNameConstant = "d476aa54-aacd-4e9f-b159-295e8ce6b743")]
	[MethodDef("Refresh", MethodType_Enum.Client, MethodVisibilityType_Enum.External, Constant = "Refresh", InternalNameConstant = "c153f410-254e-4dcb-9910-1dd53d57a4fb")]

	[MethodDef("RefreshPage", MethodType_Enum.UserMethod , Constant = "'U_RefreshPage'")]
	[MethodDef("OpenPage", MethodType_Enum.UserMethod , Constant = "'U_OpenPage'")]
	[MethodDef("StartPage", MethodType_Enum.UserMethod , Constant = "'U_StartPage'")]
	#endregion
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
		IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty,
       ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Common.IForm
    {

		#region Code generation
		// NoInlining stops the JIT from inlining this method. The implementer attribute carries
		// the same "Start" name as the Start MethodDef declared on the class.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Start")]
        public string GenerateStartEvent()
		{
			// The as cast passes null when the root node is not a WebFormNode. The result is
			// computed once and decides which of the two generation branches below runs.
			bool isDesignerWebForm = IsDesignerWebForm(WebForm.RootNode as WebFormNode);

			// Every Append helper and every wtl call writes into this one builder, so the order of
			// the calls is the order of the lines in the generated event.
			StringBuilder sb = new StringBuilder();

			// Runs in both branches and before everything else, so code written in the layout's
			// Start event comes ahead of any generated initialization.
			AppendEventCodeFromLayout(sb, "Start");

			// Designer branch: almost everything from here to AppendEndObjectSecurityCode is
			// appended between the start and end security code. Grid settings and modal window
			// setup follow after it.
			if (isDesignerWebForm)
			{
				//Seguridad
				AppendStartObjectSecurityCode(sb);

				// Master page initialization is emitted only when the helper decides it is
				// required for this KB object's current Theme and MasterPage property values.
				if (IsMasterPageInitializationRequired(WebForm.KBObject, WebFormProperties.Theme.GetValue(WebForm.Properties), WebFormProperties.MasterPage.GetValue(WebForm.Properties)))
					AppendMasterPageInitializationCode(sb, WebForm.KBObject);

				// Rows per page, the wizard main code and then the wizard step code are all
				// emitted before OpenPage is called, so the page logic runs after this state is
				// set up.
				AppendInitializeGridRowsPerPageCode(sb);
				AppendWizardMainStartCode(sb);
				AppendWizardStepStartCode(sb);

				// The wizard SDT is loaded only when this form sits inside a wizard.
				if (IsInsideWizard())
					AppendWizardSDTLoad(sb);

				// In this branch the OpenPage call is emitted with no condition. In the other
				// branch it is wrapped in an HTTP GET check.
				sb.wtl("Do " + GetMethodName("OpenPage"));

				// Grid and standalone action initialization follow OpenPage. The blank line only
				// separates blocks in the generated text.
				AppendStartEventGridInitializationCode(sb);
				AppendStandaloneActionStartEventInitializationCode(sb);
				sb.AppendLine();

				// The conditional confirm dialog is hidden at start only when the form has a
				// conditional confirm. When it has none, no line is emitted for it.
				if (HasConditionalConfirm())
					sb.wtl(GetControlName("ConditionalConfirmDialog") + ".Visible=False");

				// Line separator and attributes sections setup come before the pop over setup,
				// which is emitted only when the form has pop over controls.
				AppendLineSeparatorUserControlStartCode(sb);
				AppendAttributesSectionsInitializationCode(sb);

				if (HasPopOverControls())
					AppendPopOverControlsCode(sb);

				// Activity log setup is the last step inside the security block. It receives the
				// form's activity log class, value, default items and items along with the
				// WebForm.
				AppendActivityLogInitializationCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, WebForm, sb);

				// Pairs with AppendStartObjectSecurityCode above. Whatever is appended between the
				// two calls lands between their outputs in the generated text.
				AppendEndObjectSecurityCode(sb);

				// Comes after the end security code, so the grid settings lines sit outside the
				// security block. It adds nothing unless the generator is AngularV3.
				AppendGridSettingsInitializationCode(sb);

				// The modal window and its web component are initialized only when some control
				// supports adding items. Their resolved control names are passed in.
				if (ContainsSELDAZOControlWithAddItem())
					AppendModalWindowInitializationCode(sb, GetControlName("ModalWindow"), GetControlName("ModalWebComponent"));
			}
			else
			{
				// Non-designer branch: conditional confirm, grids, attributes, multiple selection,
				// variables and standalone actions are initialized first. None of this depends on
				// the request method.
				InitializeConditionalConfirm(sb);

				CodeGridsInitialization(sb);
				CodeAttributesInitialization(sb);
				AppendMultipleSelectionInitializationCode(sb);
				CodeVariablesInitialization(sb);
				AppendStandaloneActionStartEventInitializationCode(sb);

				// The emitted If tests the request's method against SELDAZOHttpMethod.Get.
				// Security, OpenPage and all activity logging sit inside it, so requests using any
				// other method skip them. The extra C# indentation mirrors the generated block.
				sb.wtl("If &" + GetVariableName("HttpRequest") + ".Method = SELDAZOHttpMethod.Get");  //no guardamos en log para el manejo vía http
					AppendStartObjectSecurityCode(sb);
					sb.wtl("Do " + GetMethodName("OpenPage"));
					// Each grid writes its own activity log code before the form-level activity
					// log setup.
					foreach (BaseGridNode grid in SelectGrids())
						grid.CodeActivityLog(sb);
					AppendActivityLogInitializationCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, WebForm, sb);
					AppendEndObjectSecurityCode(sb);
				// Closes the generated If opened above. The start and end security code both stay
				// inside it.
				sb.wtl("EndIf");

				// StartPage is called for every request, whether or not it was a GET, because it
				// comes after EndIf.
				sb.wtl("Do " + GetMethodName("StartPage"));
			}

			// Appended last in both branches, after all generated initialization.
			AppendDynamicLayoutStandardCode(sb, "Start");

			return sb.ToString();
		}

        // Emits per-grid styling and grid settings label lines for AngularV3 forms. For any other
        // generator it leaves the builder unchanged.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendGridSettingsInitializationCode(StringBuilder sb)
        {
            if (WebFormGenerator == WebFormGenerators_Enum.AngularV3)
            {
                // The explicit cast throws InvalidCastException if WebForm is not a
                // FormDesignerPart. The settings are read once and shared by all grids.
                WebPanelDesignerSettings settings = ((FormDesignerPart)WebForm).GetSettingsProperties<WebPanelDesignerSettings>();

                // For each grid a blank line is written, followed by its BackColorStyle
                // assignment. For a grid control named GridA the line reads GridA.BackColorStyle =
                // 3.
                foreach (var grid in SelectGrids())
                {
                    sb.AppendLine();
                    sb.wtl(string.Format("{0}.BackColorStyle = {1}", grid.GetControlName("Grid"), 3));
                    // Only grids with IsOrganizationResponsible set get their settings outer table
                    // hidden and, possibly, a label caption. Other grids get just the
                    // BackColorStyle line.
                    if (grid.IsOrganizationResponsible)
                    {
                        sb.wtl(grid.GetControlName("GridSettingsContentOuterTable") + ".Visible = False");
                        // The caption line is emitted only when the colon formula rule is
                        // non-empty and the grid shows its settings label. With label text Columns
                        // and rule R it emits Label.Caption = "Columns" + !" R", where Label is
                        // the resolved label control name.
                        if (!string.IsNullOrEmpty(settings.GridSettingsLabelColonFormulaRule) && grid.ShowGridSettingsLabel)
                            sb.wtl(
                                grid.GetControlName("GridSettingsLabel") + ".Caption = \"" + settings.GridSettingsLabelText + "\" + !\" " +
                                    settings.GridSettingsLabelColonFormulaRule + "\"");
                    }
                }
            }
        }
		#endregion
	}
}
