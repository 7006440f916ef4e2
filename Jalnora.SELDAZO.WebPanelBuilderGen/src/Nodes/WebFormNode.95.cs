/*
 * Validates a web panel's root form node and writes access-check source text for the generated
 * panel. InternalValidateData runs its checks in a fixed order: layout-object warnings, a
 * deprecated-multirow warning, the wizard-node count, then the wizard-step checks handled by
 * ValidateWizardReferences and ValidateParmRuleInsideSlot. Errors stop validation at once and
 * return false. Warnings are added to the same OutputMessages and validation goes on.
 * AppendMainObjectSecurityCode is separate from validation and only adds lines to a caller's
 * StringBuilder.
 */
#pragma warning disable

using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Collections.Generic;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Path;
using Jalnora.Common.Location;
using Jalnora.Common.Properties;
using Jalnora.Common.Xml.Schema;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Services.MSBuild;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using SELDAZO.Packages.SELDAZOCommonProperties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, MethodDef and VariableDefAttribute pairs an internal name with type and
    // visibility enum values and a name string. Some name strings, such as
    // "SELDAZOFilterValuesSDT_{InternalName}", hold a placeholder in braces, while quoted ones
    // such as "'U_StartPage'" keep their single quotes as part of the string.
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Section_CondConf_Dialog",ControlType_Enum.Dinamic, ControlVisibilityType_Enum.Invisible, "Section_CondConf_Dialog", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Section_CondConf_DialogInner",ControlType_Enum.Dinamic, ControlVisibilityType_Enum.Invisible, "Section_CondConf_Dialog_Inner", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ButtonConfirmYes",ControlType_Enum.Dinamic, ControlVisibilityType_Enum.Invisible, "I_ButtonConfirmYes", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ButtonConfirmNo",ControlType_Enum.Dinamic, ControlVisibilityType_Enum.Invisible, "I_ButtonConfirmNo", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Confirm_Hidden_ActionsTable",ControlType_Enum.Dinamic, ControlVisibilityType_Enum.Invisible, "Confirm_Hidden_ActionsTable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("ConfirmNo",MethodType_Enum.User, MethodVisibilityType_Enum.Invisible, "'ConfirmNo'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("ConfirmYes",MethodType_Enum.User, MethodVisibilityType_Enum.Invisible, "'ConfirmYes'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("StartPage",MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'U_StartPage'", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("RefreshPage",MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'U_RefreshPage'", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("TableConditionalConfirm",ControlType_Enum.Dinamic, ControlVisibilityType_Enum.Invisible, "TableConditionalConfirm", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Table_LineSeparator_ContextHelp_Container",ControlType_Enum.Dinamic, ControlVisibilityType_Enum.Invisible, "Table_LineSeparator_ContextHelp_Container", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("LineSeparatorUserControl",ControlType_Enum.Dinamic, ControlVisibilityType_Enum.Invisible, "LineSeparatorUserControl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ContextHelpUserControl",ControlType_Enum.Dinamic, ControlVisibilityType_Enum.Invisible, "ContextHelpUserControl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("GlobalWizardConfirm",MethodType_Enum.User, MethodVisibilityType_Enum.Invisible, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("UserWizardConfirm",MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'U_WizardConfirm'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Window",VariableVisibilityType_Enum.InputOutput, "Window", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Message",VariableVisibilityType_Enum.InputOutput, "Message", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("MultiRowCurrentIndex",VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("InCollection",VariableVisibilityType_Enum.Public, "InCollection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("TrnContext",VariableVisibilityType_Enum.InputOutput, "TrnContext", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridState",VariableVisibilityType_Enum.Public, "GridState", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridStateFilterValue",VariableVisibilityType_Enum.InputOutput, "GridStateFilterValue", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("TrnContextAtt",VariableVisibilityType_Enum.InputOutput, "TrnContextAtt", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridStateKey",VariableVisibilityType_Enum.InputOutput, "GridStateKey", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("HttpRequest",VariableVisibilityType_Enum.InputOutput, "HttpRequest", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ConfirmationRequired",VariableVisibilityType_Enum.InputOutput, "ConfirmationRequired", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityListItem",VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ConfirmMessage",VariableVisibilityType_Enum.InputOutput, "ConfirmMessage", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ConfirmationSubId",VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityList",VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("LineSeparatorControlsList",VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("LineSeparatorControlsListItem",VariableVisibilityType_Enum.InputOutput, "LineSeparatorControlsListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ContextualHelpControlsList",VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ContextualHelpControlsListItem",VariableVisibilityType_Enum.InputOutput, "ControlsListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ServerDateVariable",VariableVisibilityType_Enum.InputOutput, "ServerDateVariable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridColumn",VariableVisibilityType_Enum.InputOutput, "GridColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SELDAZOFilterValuesSDT",VariableVisibilityType_Enum.InputOutput, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ColumnTitle",VariableVisibilityType_Enum.InputOutput, "ColumnTitle", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectedByDefault",VariableVisibilityType_Enum.InputOutput, "GridColumnSelectedByDefault", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SELDAZOFilterValuesSDTItem",VariableVisibilityType_Enum.InputOutput, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("Refresh",MethodType_Enum.User, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("OpenPage",MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'U_OpenPage'", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("MultipleFilterItem",VariableVisibilityType_Enum.InputOutput, "MultipleFilterItem_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("Start",MethodType_Enum.User, MethodVisibilityType_Enum.Private, "Start", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("AttributeName",VariableVisibilityType_Enum.InputOutput, "AttributeName", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("StepCompleted",VariableVisibilityType_Enum.InputOutput, "WizardStepCompleted", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardMainSDT",VariableVisibilityType_Enum.InputOutput, "WizardMainSDT", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ServerNowVariable",VariableVisibilityType_Enum.InputOutput, "ServerNowVariable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardData",VariableVisibilityType_Enum.InputOutput, "WizardData", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardItemInCollection",VariableVisibilityType_Enum.InputOutput, "WizardItemInCollection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridColumns",VariableVisibilityType_Enum.InputOutput, "GridColumns", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("CurrentColumn",VariableVisibilityType_Enum.InputOutput, "CurrentColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardItemIndex",VariableVisibilityType_Enum.InputOutput, "WizardItemIndex", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("FoundColumn",VariableVisibilityType_Enum.InputOutput, "FoundColumn", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
    {
		/// <summary>
		/// <para>Validate the data of the panel</para>
		/// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool InternalValidateData(OutputMessages output)
        {
            // Only the Responsive generator uses ResponsiveLayoutObject; any other
            // WebFormGenerator value checks LayoutObject.
            KBObjectReference layoutReference = WebFormGenerator == WebFormGenerators_Enum.Responsive ? ResponsiveLayoutObject : LayoutObject;
            // A null reference skips all layout checks and adds no message.
            if (layoutReference != null)
            {
                // The reference is resolved against the part's KB. A result that is not a KBObject
                // becomes null and is skipped silently, with no warning.
                KBObject layoutObject = layoutReference.Resolve(Part.KB) as KBObject;
                if (layoutObject != null)
                {
                    // The two layout warnings exclude each other. A non-layout object gets only
                    // the first one, and LanviRa_LayoutType is read only once the object is known
                    // to be a layout. Neither warning changes the return value.
                    if (!layoutObject.GetPropertyValue<bool>(PropertiesConstants.IsLayout))
                    {
                        output.Add(new OutputError(string.Format(Messages.ObjectIsNotLayout, layoutObject.Name), MessageLevel.Warning, new FormDesignerPosition(this), new UrlPosition("http://wiki.example/docs/servlet/hwikibypageid?20802", Messages.FollowLinkForDetails)));
                    }
                    else if (layoutObject.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") != LayoutType_Enum.Standard)
                    {
                        output.Add(new OutputError(string.Format(Messages.LayoutTypeNotSupported, layoutObject.Name), MessageLevel.Warning, new FormDesignerPosition(this), new UrlPosition("http://wiki.example/docs/servlet/hwikibypageid?20802", Messages.FollowLinkForDetails)));
                    }
                }
            }

            // This is a warning only, so validation continues to the wizard checks.
            if (UseDeprecatedMultirowLogic)
            {
                output.Add(new OutputError(Messages.DeprecatedMultirowLogic, MessageLevel.Warning, new FormDesignerPosition(this), new UrlPosition("http://wiki.example/docs/servlet/hwikibypageid?21032", "Follow the link to see how to do this")));
            }

            // More than one wizard node is an error and ends validation before any
            // wizard-reference checks run. Zero or one node passes.
            if (GetWizardNodesQuantity() > 1)
            {
                output.Add(new OutputError(Messages.MultipleWizardNodes, MessageLevel.Error));
                return false;
            }

            // With no WizardMainPanel reference, the panel is not treated as a wizard step, so
            // validation succeeds with whatever warnings were added above.
            if (WizardMainPanel == null)
                return true;

            // The step check runs on the part's root node cast to WebFormNode, not necessarily on
            // this instance.
            if (!(Part.RootNode as WebFormNode).IsWizardStep())
            {
                output.Add(new OutputError(Messages.InvalidWizardStep, MessageLevel.Error));
                return false;
            }

            // ValidateWizardReferences returns false only on its error paths. Its warning path
            // returns true, so control reaches the inside-wizard check.
            if (!ValidateWizardReferences(output))
                return false;

            // The parm-rule check applies only when IsInsideWizard holds. Otherwise a valid wizard
            // step passes here.
            if (!IsInsideWizard())
                return true;

            // The parm-rule result becomes the overall result, so a parm rule found here is the
            // last way validation can fail.
            return ValidateParmRuleInsideSlot(output);
        }

		// Builds one text from the part's generated rules followed by the web panel's own rule
		// source, then looks for a block starting with "parm(" and ending with ";". For example,
		// if the source holds "parm(in:&X);", a block is found, an error is added and false is
		// returned. With no such block, it returns true and adds nothing.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ValidateParmRuleInsideSlot(OutputMessages output)
		{
			// Part.KBObject is cast to WebPanel before its Rules source is read.
			var parmRule = (Part.KBObject as WebPanel).Rules.Source;
			// The generated rules are prepended with no separator, so both texts are searched
			// together as one string.
			parmRule = Part.Data.GetRules() + parmRule;

			// A null result from GetBlock means no matching block was found starting from position
			// 0.
			var parser = new BasicParser(parmRule);
			if (parser.GetBlock(new string[] { "parm(" }, new string[] { ";" }, 0, true) == null)
				return true;

			// The error names the object by its qualified name and is added without a designer
			// position.
			output.Add(new OutputError(string.Format(Messages.ParmRuleInsideSlot, Part.KBObject.QualifiedName.ToString()), MessageLevel.Error, new UrlPosition("http://wiki.example/docs/servlet/wiki?21515", Messages.FollowLinkForDetails)));
			return false;
		}


		// Resolves WizardMainPanel and follows it to its form part, that part's root WebFormNode
		// and its wizard main node. It then checks whether the wizard lists this panel. A missing
		// panel, missing form data or missing wizard main node returns false with errors. A panel
		// the wizard does not list gets only warnings and returns true.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ValidateWizardReferences(OutputMessages output)
		{
			// If the referenced object is missing or is of another type, myPanel is null and an
			// error is reported.
			WebPanel myPanel = WizardMainPanel.Resolve(Part.KB) as WebPanel;
			if (myPanel == null)
			{
				output.Add(new OutputError(string.Format("'{0}' is not valid because a reference to {1} was not found or is invalid", "WizardMainPanel", Part.KBObject.QualifiedName.ToString()), MessageLevel.Error, new FormDesignerPosition(this, "WizardMainPanel")));
				return false;
			}
			// The form part is looked up on the resolved panel, not on the part being validated.
			FormDesignerPart wizardMainPart = myPanel.Parts.Get<FormDesignerPart>();
			// The message is built once and reused in the form-data error path, the no-wizard-node
			// error path and the final warning path.
			string invalidReferenceMessage = string.Format("{0} '{1}' is not valid because a reference to {2} was not found or is invalid", myPanel.QualifiedName.ToString(), "WizardMainPanel", Part.KBObject.QualifiedName.ToString());

			// A missing part and a part with null Data are handled alike: two errors are added,
			// one positioned at the WizardMainPanel property and one general.
			if (wizardMainPart == null || wizardMainPart.Data == null)
			{
				output.Add(new OutputError(string.Format(Messages.WizardMainPanelWithoutForm, Part.KBObject.QualifiedName.ToString(), myPanel.QualifiedName.ToString()), MessageLevel.Error, new FormDesignerPosition(this, "WizardMainPanel")));
				output.Add(new OutputError(invalidReferenceMessage, MessageLevel.Error));
				return false;
			}

			// If the main panel's root node is not a WebFormNode, no further wizard checks apply
			// and the reference is accepted.
			WebFormNode webFormNode = wizardMainPart.RootNode as WebFormNode;
			if (webFormNode == null)
				return true;

			// A null wizard main node means the referenced panel does not define a wizard, so the
			// reference is rejected with two errors.
			if (webFormNode.GetWizardMainNode() == null)
			{
				output.Add(new OutputError(string.Format(Messages.PanelNotInWizard, Part.KBObject.QualifiedName.ToString(), myPanel.QualifiedName.ToString()), MessageLevel.Error, new FormDesignerPosition(this, "WizardMainPanel")));
				output.Add(new OutputError(invalidReferenceMessage, MessageLevel.Error));
				return false;
			}

			// The wizard main node is cast to WizardMainNode, and its related panels are searched
			// for this part's object cast to WebPanel.
			if (((WizardMainNode)webFormNode.GetWizardMainNode()).GetWizardRelatedPanels().Contains(Part.KBObject as WebPanel))
				return true;

			// A panel the wizard does not list is reported at Warning level and returns true, so
			// InternalValidateData goes on to the inside-wizard and parm-rule checks.
			output.Add(new OutputError(string.Format(Messages.PanelNotInWizard, Part.KBObject.QualifiedName.ToString(), myPanel.QualifiedName.ToString()), MessageLevel.Warning, new FormDesignerPosition(this, "WizardMainPanel")));
			output.Add(new OutputError(invalidReferenceMessage, MessageLevel.Warning));
			return true;
		}

		/// <summary>
		/// <para>Returns true when the deprecated multirow logic must be generated</para>
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldGenerateDeprecatedMultirowLogic()
		{
			// The flag wins when set. When UseDeprecatedMultirowLogic is false, the result is true
			// only if HasSmoothUX returns false. For example, flag false with smooth UX gives
			// false, and flag false without it gives true.
			return UseDeprecatedMultirowLogic || !HasSmoothUX();
		}

		/// <summary>
		/// <para>Append the generated access validation code to the given sb</para>
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void AppendMainObjectSecurityCode(StringBuilder sb)
		{
			// Nothing is appended only when all three names are null or empty. If any one is set,
			// the full block is written, and the empty names appear as empty literals.
			if (string.IsNullOrEmpty(ActivityName) && string.IsNullOrEmpty(TransactionName) && string.IsNullOrEmpty(EntityName))
				return;

			// The generated text is a block of source in the target language: it calls
			// SELDAZOIsAuthorizedActivityName.Udp with entity, transaction, activity type and
			// activity name, and if that returns False, calls SELDAZONotAuthorized. The names are
			// inserted unescaped between !" and ", so a name that contains a double quote ends the
			// literal early.
			sb.AppendLine(string.Concat(new string[] { "If (SELDAZOIsAuthorizedActivityName.Udp(!\"", EntityName, "\",!\"", TransactionName, "\", SELDAZOStandardActivityType.", StandardActivityType, ", !\"", ActivityName, "\" , &PgmName) = False)" }));
			// The generated call runs only when the authorization check yields False. It gets the
			// entity, transaction, activity type and activity name in the same order, plus
			// &PgmName.
			sb.AppendLine(string.Concat(new string[] { "SELDAZONotAuthorized.Call(!\"", EntityName, "\", !\"", TransactionName, "\", SELDAZOStandardActivityType.", StandardActivityType, ", \"", ActivityName, "\", &PgmName)" }));
			// EndIf closes the generated If, so every non-empty call appends exactly three lines,
			// each ended by AppendLine's line terminator.
			sb.AppendLine("EndIf");
		}
    }
}
#pragma warning restore
