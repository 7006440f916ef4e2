/*
 * Checks that a wizard step panel and its main panel point at each other, and writes the
 * authorization wrapper that surrounds a generated object's start code. ValidateWizardReferences
 * loads the panel named by WizardMainPanel and inspects the root node of its form designer. It
 * adds errors or warnings to the supplied OutputMessages and returns false only in the two
 * blocking cases. AppendStartObjectSecurityCode and AppendEndObjectSecurityCode form a pair over
 * one StringBuilder: the first opens an If ... Else block and the second closes it with EndIf,
 * both guarded by HasSecurity, so text appended between the two calls falls after the Else.
 * ShouldGenerateDeprecatedMultirowLogic combines a user flag with the smooth UX check.
 */
using System;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Wizards;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Errors;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Types;
using Artech.Common.Framework.Selection;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.CodeAnalysis;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Udm.Framework;
using Genexus.Common;
using Artech.Common.Helpers.Strings;
using LanviRa.CodeGeneration;
using LanviRa.Utils;
using LanviRa.FileUtilities;
using LanviRa.Resources;
using LanviRa.UpdateContext;
using LanviRa.Naming;
using LanviRa.GridHelpers;
using LanviRa.Web;
using LanviRa.Numbering;
using LanviRa.Helpers;
using LanviRa.Helpers.Errors;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Base;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.BusinessComponent;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.AbstractWebForm;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.LayoutParsers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.LineSeparatorBuilderGen;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Naming.MultiRow;
using LanviRa.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Packages.Editors.UI;
using Jalnora.SELDAZO.Common.Helpers.MobileUtckHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Declares the node under the name "WebForm" with the Title property as its caption, plus the
	// named variables, methods and controls it defines. The third argument of each VariableDef,
	// MethodDef and ControlDef is a name string; three of the variable names (MultipleFilterItem,
	// K2BFilterValuesSDTItem, K2BFilterValuesSDT) embed the {InternalName} placeholder. The
	// trailing boolean is false for some entries, such as Start, Refresh, OpenPage, StartPage,
	// RefreshPage, Window, Message, TrnContext, TrnContextAtt and HttpRequest.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof( Icons ), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("StepCompleted", VariableVisibilityType.Reference, "WizardStepCompleted", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType.Reference, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType.Reference, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType.Reference, "PopOverControlsItem", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType.Reference, "ModalWindowOrigin", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType.Reference, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType.Reference, "GridColumns", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType.Event, MethodVisibilityType.Replace, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType.Event, MethodVisibilityType.Replace, "GlobalEvents.K2BT_ModalCancelled", true)]
	[ControlDef("ModalWebComponent", ControlType.WebPanelComponent, ControlVisibilityType.Public, "K2BT_ModalWindowComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType.Event, MethodVisibilityType.Replace, "PopOver_UC.ClearComponent", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType.Persistent, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.Reference, "ControlsListItem", true)]
	[VariableDef("ActivityLogProperties")]
	[MethodDef("UserWizardConfirm", MethodType.Subroutine, MethodVisibilityType.Private, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType.Event, MethodVisibilityType.Replace, "PopOver_UC.ActivateComponent", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType.Reference, "ConfirmMessage", true)]
	[MethodDef("OpenPage", MethodType.Subroutine, MethodVisibilityType.Private, "'U_OpenPage'", false)]
	[ControlDef("ConditionalConfirmDialog", ControlType.WebPanelComponent, ControlVisibilityType.Public, "K2BT_ConfirmDialog", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType.Reference, "CurrentColumn", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType.Event, MethodVisibilityType.Replace, "K2BT_ModalWindow.OnClose", true)]
	[VariableDef("AttributeName", VariableVisibilityType.Reference, "AttributeName", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType.Persistent, "ConfirmationSubId", true)]
	[MethodDef("GlobalWizardConfirm", MethodType.Event, MethodVisibilityType.Public, "GlobalEvents.K2B_WizardConfirm", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType.Persistent, "ActivityListItem", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType.Reference, "WizardItemInCollection", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType.Reference, "ConfirmationRequired", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType.Reference, "WizardItemIndex", true)]
	[VariableDef("SavedGridView", VariableVisibilityType.Reference, "SavedGridView", true)]
	[VariableDef("Session")]
	[ControlDef("PopOverWebComponent", ControlType.WebPanelComponent, ControlVisibilityType.Public, "PopOver_WC", true)]
	[MethodDef("Refresh", MethodType.Event, MethodVisibilityType.Replace, "Refresh", false)]
	[ControlDef("PopOverUserControlName", ControlType.WebPanelComponent, ControlVisibilityType.Public, "PopOver_UC", true)]
	[VariableDef("ActivityList", VariableVisibilityType.Persistent, "ActivityList", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType.Reference, "ColumnTitle", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("GridState", VariableVisibilityType.Persistent, "GridState", true)]
	[ControlDef("PopOverSection", ControlType.WebPanelComponent, ControlVisibilityType.Public, "PopOver_Section", true)]
	[MethodDef("StartPage", MethodType.Subroutine, MethodVisibilityType.Private, "'U_StartPage'", false)]
	[MethodDef("ConfirmNo", MethodType.Event, MethodVisibilityType.Public, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType.Event, MethodVisibilityType.Public, "'ConfirmYes'", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType.Reference, "ModalEventProgramName", true)]
	[VariableDef("Guid")]
	[MethodDef("ConfirmDialogCancel", MethodType.Event, MethodVisibilityType.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[VariableDef("WizardData", VariableVisibilityType.Reference, "WizardData", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType.Reference, "ModalEventReturnValues", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType.Reference, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType.Reference, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType.Reference, "ServerDateVariable", true)]
	[VariableDef("GridStateKey", VariableVisibilityType.Reference, "GridStateKey", true)]
	[MethodDef("RefreshPage", MethodType.Subroutine, MethodVisibilityType.Private, "'U_RefreshPage'", false)]
	[VariableDef("OutFile")]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType.Persistent, "LineSeparatorControlsList", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType.Reference, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("Start", MethodType.Event, MethodVisibilityType.Replace, "Start", false)]
	[MethodDef("ConfirmDialogOK", MethodType.Event, MethodVisibilityType.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType.Reference, "WizardMainSDT", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType.Reference, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType.Reference, "GridConfiguration", true)]
	[ControlDef("ModalWindow", ControlType.WebPanelComponent, ControlVisibilityType.Public, "K2BT_ModalWindow", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType.Reference, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType.Reference, "GridColumn", true)]
	[VariableDef("InCollection", VariableVisibilityType.Persistent, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType.Reference, "Window", false)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType.Reference, "PopOverControls", true)]
	[ControlDef("LineSeparatorUserControl", ControlType.WebPanelComponent, ControlVisibilityType.Public, "LineSeparatorUserControl", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.Reference, "LineSeparatorControlsListItem", true)]
	[VariableDef("Message", VariableVisibilityType.Reference, "Message", false)]
	[ControlDef("ContextHelpUserControl", ControlType.WebPanelComponent, ControlVisibilityType.Public, "ContextHelpUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.WebPanelComponent, ControlVisibilityType.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType.Persistent, "MultiRowCurrentIndex", true)]
	[VariableDef("TrnContext", VariableVisibilityType.Reference, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType.Reference, "TrnContextAtt", false)]
	[VariableDef("HttpRequest", VariableVisibilityType.Reference, "HttpRequest", false)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands,
		INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region HTMLPanelBuilder
		/// <summary>
		/// Verification of the references with the main panel if the wizard.
		/// Only when this panel is a wizard.
		/// </summary>
		private bool ValidateWizardReferences(OutputMessages output)
		{
			// Resolves the WizardMainPanel property in this part's model and casts the result to
			// WebPanel; its FormDesignerPart decides which of the checks below apply.
			WebPanel wpBase = KBObjectHelper.GetObject(this.WizardMainPanel, this.Part.Model) as WebPanel;
			FormDesignerPart part = wpBase.Parts.Get<FormDesignerPart>();
			WebFormNode wpNode;

			// A main panel with no designer part, or a part with no document, cannot be checked:
			// one error is reported at this panel's WizardMainPanel property and validation fails.
			if (part == null || part.Document == null)
			{
				output.Add(
				new OutputError(string.Format(Constants.ERR_WizardMainPanelWithoutDesigner, this.Part.KBObject.QualifiedName.ToString(), wpBase.QualifiedName.ToString()),
				MessageLevel.Error,
				new FormDesignerPosition(this, "WizardMainPanel")
			));
				return false;
			}

			// If the main panel's designer root is some other node type, no further check is
			// possible, so the reference is accepted without any message.
			if (!(part.RootNode is WebFormNode))
				return true;

			wpNode = part.RootNode as WebFormNode;

			// A main panel whose WizardNode is null is not set up as a wizard. Two errors are
			// added: the first points at this panel's WizardMainPanel property, and the second has
			// no designer position and names the main panel and the property. Validation then
			// fails.
			if (wpNode.WizardNode == null)
			{
				output.Add(
				new OutputError(string.Format(Constants.ERR_EmbeddedPanelNotReference, this.Part.KBObject.QualifiedName.ToString(), wpBase.QualifiedName.ToString()),
				MessageLevel.Error,
				new FormDesignerPosition(this, "WizardMainPanel")
			));
				output.Add(
				new OutputError(string.Format(Constants.ERR_WizardMainPanelProperty, wpBase.QualifiedName.ToString(), "WizardMainPanel", this.Part.KBObject.QualifiedName.ToString()),
				MessageLevel.Error
			));
				return false;
			}

			// The main panel is a wizard, but its related panels do not include this panel. The
			// same two messages are reported at warning level, and the method still returns true,
			// so generation continues.
			if (!((WizardMainNode)wpNode.WizardNode).GetWizardRelatedPanels().Contains(this.Part.KBObject as WebPanel))
			{
				output.Add(
				new OutputError(string.Format(Constants.ERR_EmbeddedPanelNotReference, this.Part.KBObject.QualifiedName.ToString(), wpBase.QualifiedName.ToString()),
				MessageLevel.Warning,
				new FormDesignerPosition(this, "WizardMainPanel")
			));
				output.Add(
				new OutputError(string.Format(Constants.ERR_WizardMainPanelProperty, wpBase.QualifiedName.ToString(), "WizardMainPanel", this.Part.KBObject.QualifiedName.ToString()),
				MessageLevel.Warning
			));
			}
			// Reached when the main panel is a wizard (whether or not it lists this panel) or when
			// its root is not a WebFormNode.
			return true;
		}
		#endregion

		#region LayoutParser
		/// <summary>
		/// Indicates if deprecated multirow logic must be generated.
		/// This is done if:
		/// -The user has enabled it manually, or
		/// -Is not smooth UX.
		/// </summary>
		public bool ShouldGenerateDeprecatedMultirowLogic()
		{
			// For example, with UseDeprecatedMultirowLogic false and HasSmoothUX true the result
			// is false; if either the flag is set or smooth UX is off, the result is true.
			return this.UseDeprecatedMultirowLogic || !this.HasSmoothUX();
		}

		protected bool HasSecurity()
		{
			// Any one non-empty value among ActivityName, TransactionName and EntityName is
			// enough. For example, with EntityName "Orders" and the other two null or empty, the
			// result is true; only when all three are null or empty does it return false.
			return !String.IsNullOrEmpty(this.ActivityName) || !String.IsNullOrEmpty(this.TransactionName) || !String.IsNullOrEmpty(this.EntityName);
		}

		// Must be paired with AppendEndObjectSecurityCode on the same builder, with the security
		// properties unchanged between the two calls. Both check HasSecurity, so either both
		// fragments are written or neither is, and the If ... Else opened here matches the EndIf
		// written there.
		protected void AppendStartObjectSecurityCode( StringBuilder sb )
		{
			if ( this.HasSecurity() )
			{
				// Writes the opening condition. It tests the authorization procedure with the
				// entity, transaction, standard activity type and activity name, all as literal
				// strings, plus &PgmName. For example, with EntityName "Orders" and the other
				// names empty, the text begins If (K2BIsAuthorizedActivityName.Udp(!"Orders",!"",
				// and continues with the activity type and !"" , &PgmName) = False).
				sb.Append("If (K2BIsAuthorizedActivityName.Udp(!\"" + this.EntityName + "\",!\"" + this.TransactionName + "\", K2BStandardActivityType." + this.StandardActivityType + ", !\"" + this.ActivityName + "\" , &PgmName) = False)");
				string logAddStartObj = "K2BNotAuthorized.Call";
				// Passes the activity log class, value, default items, items and metadata flag to
				// ActivityHelper.AddStartObjectCode, together with sb and the not-authorized call
				// text built with the same four arguments. This happens after the condition and
				// before the direct call below.
				ActivityHelper.AddStartObjectCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, IsMetadataActivityLogEnabled, logAddStartObj + "( !\"" + this.EntityName + "\", !\"" + this.TransactionName + "\", K2BStandardActivityType." + this.StandardActivityType + ", !\"" + this.ActivityName + "\", &PgmName)", sb);
				// Appends the not-authorized call with the same arguments as the condition, so
				// this text belongs to the branch taken when authorization returns False.
				sb.Append("K2BNotAuthorized.Call(!\"" + this.EntityName + "\", !\"" + this.TransactionName + "\", K2BStandardActivityType." + this.StandardActivityType + ", !\"" + this.ActivityName + "\", &PgmName)");
				// Ends the opening fragment. The code the caller appends next becomes the
				// authorized branch, up to the EndIf from AppendEndObjectSecurityCode.
				sb.Append("Else" );
			}
		}

		protected void AppendEndObjectSecurityCode(StringBuilder sb )
		{
			if ( this.HasSecurity() )
			{
				// Closes the block opened by AppendStartObjectSecurityCode. It is guarded by the
				// same HasSecurity check so that an EndIf is never written without a matching If.
				sb.Append("EndIf" );
			}
		}
		#endregion
	}
}
