/*
 * Validates a web form node before generation and reports problems to an OutputMessages list, with
 * positions that point at the node in the form designer and at a help page. InternalValidateData
 * checks four things in order: the layout object chosen for the current generator, the deprecated
 * multirow setting, the wizard configuration and, for a panel that runs inside a wizard, a parm
 * declaration. Layout and multirow problems are added as errors and the method keeps going. The
 * wizard checks decide the returned value, and they stop at the first failure.
 * ValidateParmRuleInsideSlot removes comments from the rules source of the instance's KB object
 * and then searches it for a parm declaration.
 */
using System.Runtime.CompilerServices;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using LanviRa.Utils.Constants;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Besides registering the node, the attributes list the events, controls and variables the
	// node declares. Three variable names contain an {InternalName} placeholder, and two
	// VariableDef entries pass only a name.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.System_Default, MethodVisibilityType_Enum.Internal, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("StartPage", MethodType_Enum.System_Default, MethodVisibilityType_Enum.Internal, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.System_Default, MethodVisibilityType_Enum.Internal, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.System_Default, MethodVisibilityType_Enum.Internal, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Table, ControlVisibilityType_Enum.Invisible, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.Invisible, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Invisible, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Invisible, "ContextHelpUserControl", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Invisible, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Table, ControlVisibilityType_Enum.Invisible, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Table, ControlVisibilityType_Enum.Invisible, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Table, ControlVisibilityType_Enum.Invisible, "PopOver_WC", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Table, ControlVisibilityType_Enum.Invisible, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Table, ControlVisibilityType_Enum.Invisible, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Table, ControlVisibilityType_Enum.Invisible, "Section_CondConf_Dialog", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Table, ControlVisibilityType_Enum.Invisible, "PopOver_UC", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Work_Variable, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Work_Variable, "GridStateKey", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Work_Variable, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Work_Variable, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Work_Variable, "Message", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Work_Variable_Generic, "GridState", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Work_Variable, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Work_Variable, "WizardStepCompleted", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Work_Variable, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Work_Variable, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Work_Variable, "ServerDateVariable", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Work_Variable, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Work_Variable_Generic, "ControlsList", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Work_Variable_Generic, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Work_Variable_Generic, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Work_Variable_Generic, "ActivityListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Work_Variable, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Work_Variable_Generic, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Work_Variable_Generic, "InCollection", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Work_Variable, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Work_Variable_Generic, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Work_Variable, "LineSeparatorControlsListItem", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Work_Variable, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Work_Variable, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Work_Variable, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Work_Variable, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Work_Variable, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Work_Variable, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Work_Variable, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Work_Variable, "ConfirmationRequired", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Work_Variable, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Work_Variable, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Work_Variable, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Work_Variable, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Work_Variable, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Work_Variable, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Work_Variable, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Work_Variable, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Work_Variable, "PopOverSelectedUrl", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
		IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty,
		IHTMLFormProcessor, ILanviRaPreview, IForm, IPopOverGenerator, IDynamicVariablesGenerator
	{
		// False comes only from the wizard checks. Errors recorded for the layout or the multirow
		// setting stay in output while the method continues, so the result alone does not show
		// them. Example: a non-responsive layout with no wizard main panel and the multirow option
		// off adds one error and still returns true.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool InternalValidateData(OutputMessages output)
		{
			// The GXNet2 generator reads the responsive layout reference, and any other generator
			// value falls back to LayoutObject. Changing the generator setting can therefore make
			// the node validate against a different layout.
			KBObjectReference form = (WebFormGenerator == WebFormGenerators_Enum.GXNet2) ? ResponsiveLayoutObject : LayoutObject;
			if (form != null)
			{
				// Resolve looks the reference up in the instance's model. A reference that
				// resolves to nothing skips both layout checks and adds no message.
				KBObject layoutObject = form.Resolve(Instance.Model);
				if (layoutObject != null)
				{
					// An object whose IsLayout property is false is reported by name as a
					// standard-form error, and the layout type check below is skipped for it.
					if (!layoutObject.GetPropertyValue<bool>(global::SELDAZO.Packages.SELDAZOCommonProperties.PropertiesConstants.IsLayout))
					{
						output.Add(new OutputError(string.Format(Messages.StandardFormLayout, layoutObject.Name), MessageLevel.Error, new IPosition[2]
						{
							new FormDesignerPosition((BaseDesignerNode)this),
							new UrlPosition("http://wiki.vendor.example/servlet/hwikibypageid?20802", Messages.WikiPageHelp)
						}));
					}
					else if (layoutObject.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") != LayoutType_Enum.Responsive)
					{
						// Reached only when IsLayout is true: any layout type other than
						// Responsive is reported as unsupported, naming the layout object.
						output.Add(new OutputError(string.Format(Messages.HTMLLayoutUnsupported, layoutObject.Name), MessageLevel.Error, new IPosition[2]
						{
							new FormDesignerPosition((BaseDesignerNode)this),
							new UrlPosition("http://wiki.vendor.example/servlet/hwikibypageid?20802", Messages.WikiPageHelp)
						}));
					}
				}
			}
			// Whenever the deprecated multirow option is on, an error with a link to guidance is
			// added, yet validation still goes on to the wizard checks.
			if (UseDeprecatedMultirowLogic)
			{
				output.Add(new OutputError(Messages.DeprecatedMultirowLogic, MessageLevel.Error, new IPosition[2]
				{
					new FormDesignerPosition((BaseDesignerNode)this),
					new UrlPosition("http://wiki.vendor.example/servlet/hwikibypageid?21032", "Follow the link to see how to do this")
				}));
			}
			// This is the first check that stops validation. For example, a count of 2 adds a
			// warning and returns false before any wizard panel is examined.
			if (GetWizardNodesQuantity() > 1)
			{
				output.Add(new OutputError(Messages.MoreThanOneWizardNode, MessageLevel.Warning));
				return false;
			}
			// Without a wizard main panel the remaining wizard rules do not apply, so validation
			// succeeds here.
			if (WizardMainPanel == null)
			{
				return true;
			}
			// A wizard main panel is accepted only when the instance's root node is itself a
			// WebFormNode. Otherwise a warning is added and false is returned.
			if (!(Instance.RootNode is WebFormNode))
			{
				output.Add(new OutputError(Messages.WizardMainPanelNotWebForm, MessageLevel.Warning));
				return false;
			}
			// ValidateWizardReferences reports into the same output, and its failure ends
			// validation before the parm check.
			if (!ValidateWizardReferences(output))
			{
				return false;
			}
			// The parm check runs only when IsInsideWizard reports true. A panel outside a wizard
			// passes here.
			if (!IsInsideWizard())
			{
				return true;
			}
			// From here the overall result equals the result of the parm check.
			return ValidateParmRuleInsideSlot(output);
		}

		// Returns true only when the web panel's rules hold no parm declaration. Otherwise it adds
		// a warning and returns false.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ValidateParmRuleInsideSlot(OutputMessages output)
		{
			string source = (Instance.KBObject as WebPanel).Rules.Source;
			// Comments are removed first, so a parm rule that is commented out does not trigger
			// the warning.
			source = Instance.Settings.CodeParser.RemoveComments(source);
			// FindBlock scans from offset 0 for a block that opens with "parm(" and ends with ";".
			// A null result means the rules declare no parm.
			if (new BasicParser(source).FindBlock(new string[1]
			{
				"parm("
			}, new string[1]
			{
				";"
			}, 0, true) == null)
			{
				return true;
			}
			// The warning names the object by its qualified name and carries only a help-page
			// position, unlike the layout errors, which also point at the node in the designer.
			output.Add(new OutputError(string.Format(Messages.DeclaredParmWarning, Instance.KBObject.QualifiedName.ToString()), MessageLevel.Warning, new IPosition[1]
			{
				new UrlPosition("http://wiki.vendor.example/servlet/wiki?21515", Messages.WikiPageHelp)
			}));
			// False marks the validation as failed even though the message level is Warning.
			return false;
		}
	}
}
