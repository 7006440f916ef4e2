/*
 * Builds the text of a web form's generated Start event, collecting generated-language statements
 * in one StringBuilder that is passed to every helper. GenerateStartEvent picks one of two paths,
 * depending on whether the part's root node uses a design layout. Both paths put layout event code
 * first and dynamic layout code last. In between, each path places object security start and end
 * code around most of its body. The private helpers append grid settings, pop-over controls and
 * attribute-section code into the same builder. The names later passed to GetControlName,
 * GetVariableName and GetMethodName match the first argument of the VariableDef, ControlDef and
 * MethodDef attributes on the class.
 */
using System;
using System.Text;
using Microsoft.Win32;
using Jalnora.Common.Helpers.Errors;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Common;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Udm.Framework;
using Jalnora.Elderen.Common;
using Jalnora.Elderen.Common.Objects;
using Jalnora.Elderen.Common.CustomTypes;
using Jalnora.Elderen.Common.Parts;
using Jalnora.Elderen.Common.Parts.Attribute;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.ReleaseNotes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
		// Each VariableDef, ControlDef and MethodDef entry pairs a logical name, used by the
		// generator code, with a visibility and a generated name; a few generated names embed the
		// {InternalName} placeholder, and MethodDef entries also carry a method kind such as SUB
		// or REPLACED.
		[NodeDefinition("WebForm", false,
			   "LanviRa.Resources.Icons, WebPanel", typeof(Icons),
			   InternalNameVisible = false,
			   CaptionProperties = "Title"
		)]
		[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Protected, "ConfirmMessage", true)]
		[ControlDef("PopOverSection", ControlType_Enum.NODE, ControlVisibilityType_Enum.Protected, "PopOver_Section", true)]
		[ControlDef("PopOverUserControlName", ControlType_Enum.NODE, ControlVisibilityType_Enum.Protected, "PopOver_UC", true)]
		[ControlDef("PopOverWebComponent", ControlType_Enum.NODE, ControlVisibilityType_Enum.Protected, "PopOver_WC", true)]
		[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.NODE, ControlVisibilityType_Enum.Protected, "Table_LineSeparator_ContextHelp_Container", true)]
		[ControlDef("ConditionalConfirmDialog", ControlType_Enum.NODE, ControlVisibilityType_Enum.Protected, "K2BT_ConfirmDialog", true)]
		[ControlDef("LineSeparatorUserControl", ControlType_Enum.NODE, ControlVisibilityType_Enum.Protected, "LineSeparatorUserControl", true)]
		[ControlDef("ContextHelpUserControl", ControlType_Enum.NODE, ControlVisibilityType_Enum.Protected, "ContextHelpUserControl", true)]
		[ControlDef("ModalWindow", ControlType_Enum.NODE, ControlVisibilityType_Enum.Protected, "K2BT_ModalWindow", true)]
		[ControlDef("ModalWebComponent", ControlType_Enum.NODE, ControlVisibilityType_Enum.Protected, "K2BT_ModalWindowComponent", true)]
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
		[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Protected, "ModalEventReturnValues", true)]
		[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Protected, "MultipleFilterItem_{InternalName}", true)]
		[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDT_{InternalName}", true)]
		[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
		[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Protected, "ColumnTitle", true)]
		[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Protected, "PopOverControls", true)]
		[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Protected, "PopOverControlsItem", true)]
		[VariableDef("Session")]
		[VariableDef("Guid")]
		[VariableDef("OutFile")]
		[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Protected, "PopOverSelectedUrl", true)]
		[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Protected, "CurrentColumn", true)]
		[VariableDef("AttributeName", VariableVisibilityType_Enum.Protected, "AttributeName", true)]
		[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Protected, "GridConfiguration", true)]
		[VariableDef("FoundColumn", VariableVisibilityType_Enum.Protected, "FoundColumn", true)]
		[VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns", true)]
		[MethodDef("GlobalWizardConfirm", MethodType_Enum.SUB, MethodVisibilityType_Enum.PartOfACondition, "GlobalEvents.SELDAZO_WizardConfirm", true)]
		[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.SUB, MethodVisibilityType_Enum.EventHandler, "GlobalEvents.K2BT_ModalCancelled", true)]
		[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.SUB, MethodVisibilityType_Enum.EventHandler, "GlobalEvents.K2BT_ModalConfirmed", true)]
		[MethodDef("PopOverActivateComponent", MethodType_Enum.SUB, MethodVisibilityType_Enum.EventHandler, "PopOver_UC.ActivateComponent", true)]
		[MethodDef("UserWizardConfirm", MethodType_Enum.REPLACED, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
		[MethodDef("PopOverClearComponent", MethodType_Enum.SUB, MethodVisibilityType_Enum.EventHandler, "PopOver_UC.ClearComponent", true)]
		[MethodDef("ConfirmYes", MethodType_Enum.SUB, MethodVisibilityType_Enum.PartOfACondition, "'ConfirmYes'", true)]
		[MethodDef("RefreshPage", MethodType_Enum.REPLACED, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
		[MethodDef("ConfirmDialogOK", MethodType_Enum.SUB, MethodVisibilityType_Enum.PartOfACondition, "K2BT_ConfirmDialog.OnOKClicked", true)]
		[MethodDef("OpenPage", MethodType_Enum.REPLACED, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
		[MethodDef("StartPage", MethodType_Enum.REPLACED, MethodVisibilityType_Enum.Public, "'U_StartPage'" , false)]
		[MethodDef("ConfirmDialogCancel", MethodType_Enum.SUB, MethodVisibilityType_Enum.PartOfACondition, "K2BT_ConfirmDialog.OnCancelClicked", true)]
		[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Protected, "ModalEventProgramName", true)]
		[MethodDef("Refresh", MethodType_Enum.SUB, MethodVisibilityType_Enum.EventHandler, "Refresh", false)]
		[MethodDef("ConfirmNo", MethodType_Enum.SUB, MethodVisibilityType_Enum.PartOfACondition, "'ConfirmNo'", true)]
		[MethodDef("Start", MethodType_Enum.SUB, MethodVisibilityType_Enum.EventHandler, "Start", false)]
		[MethodDef("ModalWindowCloseEvent", MethodType_Enum.SUB, MethodVisibilityType_Enum.EventHandler, "K2BT_ModalWindow.OnClose", true)]
		public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, Common.Helpers.PopOver.IPopOverGenerator, Common.IForm
		{

			// The "Start" key matches the MethodDef entry named "Start" in the class attributes,
			// which ties this method to that event.
			[BaseDesignerNodeMethodImplementer("Start")]
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public string GenerateStartEvent()
			{
				// The choice is made from the part's root node, not from this instance, so every
				// node of the part follows the same path.
				bool usesDesignLayout = UsesDesignLayout(Part.RootNode as WebFormNode);
				StringBuilder sb = new StringBuilder();
				// Event code from the layout is appended before anything else, so it comes ahead
				// of both generated paths.
				this.AppendEventCodeFromLayout(sb, "Start");
				if (usesDesignLayout)
				{
					this.AppendStartObjectSecurityCode(sb);
					// Referenced-object start code is emitted only when IsObjectReferenced, given
					// the KB object and the ObjectReference and WebPanelReference property values
					// of the part, returns true.
					if (IsObjectReferenced(Part.KBObject, ObjectReferenceProperty.GetValue(Part.Properties), WebPanelReferenceProperty.GetValue(Part.Properties)))
					{
						AppendReferencedObjectStartCode(sb, Part.KBObject);
					}
					this.AppendInitializeGridRowsPerPageCode(sb);
					this.AppendWizardMainStartCode(sb);
					this.AppendWizardStepStartCode(sb);
					// The wizard data load is emitted only inside a wizard, and only after the
					// wizard main and step start code has been appended.
					if (IsInsideWizard())
					{
						this.AppendWizardSDTLoad(sb);
					}
					// Emits a Do call to the generated name registered for the logical method
					// "OpenPage" in the class attributes.
					sb.AppendLine("Do " + GetMethodName("OpenPage"));
					AppendStartEventGridInitializationCode(sb);
					this.AppendStandaloneActionStartEventInitializationCode(sb);
					sb.AppendLine();
					// The conditional confirm dialog is hidden at start only when the form has a
					// conditional confirm; otherwise no statement for that control is written.
					if (HasConditionalConfirm())
					{
						sb.AppendLine(GetControlName("ConditionalConfirmDialog") + ".Visible=False");
					}
					this.AppendLineSeparatorUserControlStartCode(sb);
					AppendAttributesSectionsInitializationCode(sb);
					if (ContainsPopOverControls())
					{
						AppendPopOverControlsCode(sb);
					}
					// The activity log settings of this node and the generator read through the
					// IWebFormGenerator interface decide what this call appends.
					AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, ((IWebFormGenerator)this).LanviRaGenerator, sb);
					AppendEndObjectSecurityCode(sb);
					// On this path, grid settings code comes after the end of the security code,
					// so it is outside the security block.
					AppendGridSettingsInitializationCode(sb);
					// Modal window start code is appended only when the form holds a control with
					// an add-item feature, and the control names resolved for "ModalWindow" and
					// "ModalWebComponent" are passed in.
					if (this.ContainsSELDAZOControlWithAddItem())
					{
						AppendModalWindowStartCode(sb, GetControlName("ModalWindow"), GetControlName("ModalWebComponent"));
					}
				}
				else
				{
					// On the path without a design layout, this initialization is appended before
					// the request-method check, so in the generated code it is not limited to one
					// request method.
					InitializeConditionalConfirm(sb);
					CodeGridsInitialization(sb);
					CodeAttributesInitialization(sb);
					AppendMultipleSelectionInitializationCode(sb);
					CodeVariablesInitialization(sb);
					this.AppendStandaloneActionStartEventInitializationCode(sb);
					sb.AppendLine("If &" + GetVariableName("HttpRequest") + ".Method = SELDAZOHttpMethod.Get");
					this.AppendStartObjectSecurityCode(sb);
					sb.AppendLine("Do " + GetMethodName("OpenPage"));
					// Each grid writes its own start code, in the order SelectGrids returns them.
					foreach (BaseGridNode grid in SelectGrids())
					{
						grid.AppendStartEventCode(sb);
					}
					AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, ((IWebFormGenerator)this).LanviRaGenerator, sb);
					AppendEndObjectSecurityCode(sb);
					sb.AppendLine("EndIf");
					// The StartPage call comes after EndIf, so the generated code calls it
					// whatever the request method is.
					sb.AppendLine("Do " + GetMethodName("StartPage"));
				}
				// Dynamic layout code for "Start" is appended last on both paths, after everything
				// else.
				AppendDynamicLayoutStandardCode(sb, "Start");
				return sb.ToString();
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			private void AppendGridSettingsInitializationCode(StringBuilder sb)
			{
				// The cast is direct, so a part that is not a FormDesignerPart throws
				// InvalidCastException here before any grid is visited.
				WebPanelDesignerSettings wpSettings = ((ObjectDesigner.FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
				foreach (BaseGridNode grid in SelectGrids())
				{
					// This check does not depend on the grid, so when the generator is anything
					// but OLD, every grid is skipped and the method appends nothing.
					if (WebFormGenerator != WebFormGenerators_Enum.OLD)
					{
						continue;
					}
					sb.AppendLine();
					// Under the OLD generator, every grid gets a BackColorStyle assignment with
					// the fixed value 3 before its grid settings are checked.
					sb.AppendLine(string.Format("{0}.BackColorStyle = {1}", grid.GetControlName("Grid"), 3));
					// The checks stop at the first one that fails: the content table is hidden
					// only for grids with settings, and the label caption is written only if the
					// suffix is also non-empty and the label is shown.
					if (!grid.HasGridSettings)
					{
						continue;
					}
					sb.AppendLine(grid.GetControlName("GridSettingsContentOuterTable") + ".Visible = False");
					if (string.IsNullOrEmpty(wpSettings.GridSettingsCaptionSuffix))
					{
						continue;
					}
					if (!grid.ShowGridSettingsLabel)
					{
						continue;
					}
					// With caption Settings and suffix Grid, this emits GridSettingsLabel.Caption
					// = "Settings" + !" Grid" (label name as resolved for the grid); only the
					// suffix is checked for emptiness, not the caption.
					sb.AppendLine(grid.GetControlName("GridSettingsLabel") + ".Caption = \"" + wpSettings.GridSettingsCaption + "\" + !\" " + wpSettings.GridSettingsCaptionSuffix + "\"");
				}
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			private void AppendPopOverControlsCode(StringBuilder sb)
			{
				// All pop-over work is delegated to PopOverGeneratorHelper, with this node as the
				// source and false as its third argument; the caller only reaches here when
				// ContainsPopOverControls is true.
				PopOverGeneratorHelper.AppendControlsCode(sb, this, false);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
			{
				// foreach casts each selected element to AttributesNode, so an element of another
				// type would throw InvalidCastException; sections are appended in the order
				// SelectElements returns them.
				foreach (AttributesNode attributesSection in base.SelectElements("//Attributes"))
				{
					AppendCodeAddAttributesToSection(attributesSection, sb);
				}
			}
		}
}
