/*
 * Declares through its attributes the hidden controls, event methods and variables tied to a web
 * form node, and answers two property questions for it: the default value of a property, and
 * whether a property is shown. GetDefaultValue handles a fixed set of property names and works out
 * some values from the web panel's rules, the current knowledge base settings, or another value in
 * the same property bag. IsVisibleProperty reads the target model's generator, the wizard panel
 * and the activity log setting. Both methods go through a switch on the property name and throw
 * WebPanelDesignerException for any name without a case, so a property routed to either method
 * needs a matching case there.
 */
using System;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.UI;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common;
using Artech.Common.Properties;
using Artech.Common.Util;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Udm.Framework;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.Filter;
using Artech.Common.Framework.Comparison;
using Jalnora.SELDAZO.Common.Commands;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Structure.IO;
using Jalnora.SELDAZO.Common.Structure.IO;
using Jalnora.SELDAZO.ObjectDesigner.Model;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Drops;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop.UI;
using Jalnora.SELDAZO.ObjectDesigner.Interop.UI.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop.UI.Views;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.FilterBuilderUtils;
using IEnviroment = Jalnora.SELDAZO.ObjectDesigner.Environment.IEnviroment;
using Artech.Common.Helpers;
using LanviRa.Utils.CacheSystem;
using Jalnora.SELDAZO.Common.Helpers.CacheSystem;
using Jalnora.SELDAZO.Common.Framework.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper.CacheSystem;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.FilterBuilderUtils.Model;
using Jalnora.SELDAZO.ObjectDesigner.Model.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlNodes.Enums;
using LanviRa.Utils.IntelliSense;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.PlaceholderHandlers;
using LanviRa.Utils.Helpers;
using Artech.Common.Helpers.Domains;

using Jalnora.SELDAZO.Common.Helpers.ManagerHelpers;
using Jalnora.SELDAZO.ObjectDesigner.CacheSystem;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Parts.Reorg;
using Jalnora.SELDAZO.Common.CodeParseHelper.CacheSystem.DataTypes;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, MethodDef and VariableDef attribute pairs a name used in code with a kind
    // or visibility enum, a target name string and a trailing boolean; a few targets carry an
    // {InternalName} placeholder in braces, and the ActivityLogProperties and ActivityLogProperty
    // variables pass only their name.
    [ControlDef("Section_CondConf_DialogInner", default(ControlType_Enum), ControlVisibilityType_Enum.Hidden, "Section_CondConf_Dialog_Inner", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("TableConditionalConfirm", default(ControlType_Enum), ControlVisibilityType_Enum.Hidden, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.Hidden, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.Hidden, "ContextHelpUserControl", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.BlockRaise, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.BlockRaise, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.BlockUser, MethodVisibilityType_Enum.UserAndServer, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.BlockRaise, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", default(ControlType_Enum), ControlVisibilityType_Enum.Hidden, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", default(ControlType_Enum), ControlVisibilityType_Enum.Hidden, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", default(ControlType_Enum), ControlVisibilityType_Enum.Hidden, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", default(ControlType_Enum), ControlVisibilityType_Enum.Hidden, "PopOver_WC", true)]
	[ControlDef("ButtonConfirmYes", default(ControlType_Enum), ControlVisibilityType_Enum.Hidden, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", default(ControlType_Enum), ControlVisibilityType_Enum.Hidden, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", default(ControlType_Enum), ControlVisibilityType_Enum.Hidden, "Section_CondConf_Dialog", true)]
	[ControlDef("PopOverUserControlName", default(ControlType_Enum), ControlVisibilityType_Enum.Hidden, "PopOver_UC", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.BlockRaise, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[MethodDef("StartPage", MethodType_Enum.BlockUser, MethodVisibilityType_Enum.UserAndServer, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.BlockUser, MethodVisibilityType_Enum.UserAndServer, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.BlockRaise, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.ServerOnlyReadOnly, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.ServerOnlyReadOnly, "GridStateKey", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.ServerOnlyReadOnly, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.ServerOnlyReadOnly, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.ServerOnlyReadOnly, "Message", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Original, "GridState", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.ServerOnlyReadOnly, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.ServerOnlyReadOnly, "WizardStepCompleted", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.ServerOnlyReadOnly, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.ServerOnlyReadOnly, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.ServerOnlyReadOnly, "ServerDateVariable", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.ServerOnlyReadOnly, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Original, "ControlsList", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Original, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Original, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Original, "ActivityListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.ServerOnlyReadOnly, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Original, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Original, "InCollection", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.ServerOnlyReadOnly, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Original, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.ServerOnlyReadOnly, "LineSeparatorControlsListItem", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.ServerOnlyReadOnly, "GridColumn", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.ServerOnlyReadOnly, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.ServerOnlyReadOnly, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.ServerOnlyReadOnly, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.ServerOnlyReadOnly, "ColumnTitle", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.ServerOnlyReadOnly, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("Refresh", MethodType_Enum.BlockRaise, MethodVisibilityType_Enum.Public, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.BlockUser, MethodVisibilityType_Enum.UserAndServer, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.BlockRaise, MethodVisibilityType_Enum.Public, "Start", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.ServerOnlyReadOnly, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.ServerOnlyReadOnly, "ConfirmationRequired", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.ServerOnlyReadOnly, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.ServerOnlyReadOnly, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.ServerOnlyReadOnly, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.ServerOnlyReadOnly, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.ServerOnlyReadOnly, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.ServerOnlyReadOnly, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.ServerOnlyReadOnly, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.ServerOnlyReadOnly, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.ServerOnlyReadOnly, "PopOverSelectedUrl", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Gives the default for one property: every recognised name sets the out value and returns
		// true, and no path returns false, so a caller never sees a handled name left unset.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			
			// Names are matched exactly and case-sensitively, so a misspelled or differently cased
			// name skips every case and reaches the exception below.
			switch (propertyName)
			{
				case "LayoutObject":
					// The four layout and activity log defaults are returned as they stand from
					// this class's matching *_Default members, with no lookup in the property bag.
					value = LayoutObject_Default;
					return true;
				case "ResponsiveLayoutObject":
					value = ResponsiveLayoutObject_Default;
					return true;
				case "ActivityLogValue":
					value = ActivityLogValue_Default;
					return true;
				case "ActivityLogDefaultItems":
					value = ActivityLogDefaultItems_Default;
					return true;
				case "IncludeInMenu":
					// The as cast gives null when the part's object is not a WebPanel, and that
					// case counts as having no signatures.
					WebPanel webPanel = this.Part.KBObject as WebPanel;
					// True when the panel has no rule signatures; the || chain stops at the first
					// null, so Rules and Signatures are only read after the checks before them
					// pass. Example: a web panel whose rules hold one signature gives Count 1 and
					// so false, while a panel with an empty Signatures collection gives true.
					value = (webPanel == null || webPanel.Rules == null || webPanel.Rules.Signatures == null || webPanel.Rules.Signatures.Count == 0);
					return true;
				case "WebFormGenerator":
					{
						// Read from the knowledge base open in the UI services at call time, not
						// from this node, so the same node can get a different default once that
						// setting changes.
						bool isWebFormsEnabled = UIServices.KB.CurrentKB.Settings.IsWebFormsEnabled;
						// Web forms enabled picks the K2B generator, otherwise Legacy;
						// IsVisibleProperty compares against this same K2B value to choose which
						// layout property to show.
						value = (isWebFormsEnabled ? Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.K2B : Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Legacy);
						return true;
					}
				case "TransactionName":
					// Copies the EntityName value from the same property bag, so the default
					// follows whatever EntityName holds when it is asked for.
					value = properties.GetPropertyValue<string>("EntityName");
					return true;
				default:
					break;
			}
			// Reached only from the default case; the message names both the property and this
			// node's Name so the failing lookup can be identified.
			throw new WebPanelDesignerException(string.Format(StringResources.PropertyNotDefined, propertyName, base.Name));
		}
		// Tells the property grid whether a property is shown; it holds no state, so every call
		// works from the values present at that moment.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			
			// Like GetDefaultValue, any name without a case here falls through to the exception at
			// the end.
			switch (propertyName)
			{
				case "LayoutObject":
					// Looks at the design model environment's target model, not at this node, and
					// needs that target to be a WebFormNode; the layout object is shown for any
					// generator other than K2B.
					return (base.CKB.DesignModel.Environment.TargetModel as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.K2B;
				case "ResponsiveLayoutObject":
					// The exact opposite test of the case above, so for a given target exactly one
					// of LayoutObject and ResponsiveLayoutObject is shown.
					return (base.CKB.DesignModel.Environment.TargetModel as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.K2B;
				case "WizardMainPanel":
					// The wizard main panel is shown only once it has a value, so an unset panel
					// stays hidden.
					return this.WizardMainPanel != null;
				case "ActivityLogValue":
					// Shown only when ActivityLogItems is available in the bag, so the on/off
					// switch appears only where there are items it could govern.
					return base.IsPropertyAvailable(propertyBag, "ActivityLogItems");
				case "ActivityLogDefaultItems":
				// ActivityLogDefaultItems shares the ActivityLogItems case, and both depend on the
				// same flag.
				case "ActivityLogItems":
					// Reads this node's ActivityLogValue rather than the value in the bag; with
					// the flag false both item properties are hidden, with it true both are shown.
					return this.ActivityLogValue;
				default:
					break;
			}
			// Same failure as in GetDefaultValue, so an unknown name fails loudly instead of being
			// quietly hidden.
			throw new WebPanelDesignerException(string.Format(StringResources.PropertyNotDefined, propertyName, base.Name));
		}
	}
}
