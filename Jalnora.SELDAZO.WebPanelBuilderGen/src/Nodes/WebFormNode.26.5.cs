/*
 * WebFormNode is the designer root node for a web form. Its class attributes declare the
 * variables, controls and event methods the generator may emit for the form, and its members
 * answer generator queries. GenerateVariables adds a layout id variable for PHP headerless HTML
 * layouts and then the pop-over variables. GenerateVariables_General picks server date and time
 * variables by target and appends shared rule variables. The remaining members expose the node's
 * control and component lists, build unique rule parameter names, resolve locator defaults and
 * return fixed answers for preview, visibility and grid display criteria.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.UDM;  
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using UDC = Jalnora.SELDAZO.Common;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Model;
using Artech.Udm.Framework;
using System.Windows.Forms;
using ODG_Helpers = Jalnora.SELDAZO.ObjectDesigner.Generator.Helpers;
using LanviRa.Layouts;
using Jalnora.SELDAZO.Common;
using SOBlocks = Artech.Genexus.Common.Objects.SmartObjects;
using K2B_CG;
using K2B_LAY;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers;
using LanviRa;
using K2B_UDM = Jalnora.SELDAZO.ObjectDesigner.UDM;
using UMB = Jalnora.SELDAZO.Common.ModelBlocks;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using UIF = Artech.Architecture.UI.Framework;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using AnyWebStandalone.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.ActionNodes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Menu;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Utils;
using FormUDC = Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef, ControlDef and MethodDef pairs a key with a visibility and a generated
	// name, such as "K2BT_ModalWindow" or "GlobalEvents.K2B_WizardConfirm". A few variable names
	// (MultipleFilterItem and the K2BFilterValuesSDT pair) contain an {InternalName} token. The
	// class also implements many generator interfaces, so changing a declared name here changes
	// what every interface consumer sees.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons),
             InternalNameVisible=false,
             CaptionProperties="Title")]
	[VariableDef ("ActivityLogProperty")]
	[VariableDef ("ServerDateVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef ("ServerNowVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef ("ConfirmationRequired", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef ("ConfirmationSubId", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "ConfirmationSubId", true)]
	[VariableDef ("SavedGridView", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef ("MultiRowCurrentIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "MultiRowCurrentIndex", true)]
	[VariableDef ("ModalEventReturnValues", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
	[VariableDef ("ActivityLogProperties")]
	[VariableDef ("Session")]
	[VariableDef ("Guid")]
	[VariableDef ("OutFile")]
	[VariableDef ("InCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "InCollection", true)]
	[VariableDef ("ActivityList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "ActivityList", true)]
	[VariableDef ("ActivityListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "ActivityListItem", true)]
	[VariableDef ("LineSeparatorControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "LineSeparatorControlsList", true)]
		[VariableDef ("WizardItemIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
		[VariableDef ("WizardMainSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
		[VariableDef ("WizardItemInCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
		[VariableDef ("GridStateKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridStateKey", true)]
		[VariableDef ("MultipleFilterItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
		[VariableDef ("K2BFilterValuesSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
		[VariableDef ("K2BFilterValuesSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
		[VariableDef ("GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridColumn", true)]
		[VariableDef ("SelectedByDefault", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
		[VariableDef ("Window", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "Window", false)]
		[VariableDef ("Message", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "Message", false)]
		[VariableDef ("TrnContext", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "TrnContext", false)]
		[VariableDef ("TrnContextAtt", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
		[VariableDef ("ModalWindowOrigin", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
		[VariableDef ("ColumnTitle", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
		[VariableDef ("ContextualHelpControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "LineSeparatorUserControl", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "K2BT_ConfirmDialog", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "ContextHelpUserControl", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "K2BT_ModalWindowComponent", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "PopOver_UC", true)]

    [VariableDef("ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("ModalEventProgramName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
    [VariableDef("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "WizardData", true)]
		[VariableDef ("LineSeparatorControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
		[VariableDef ("CurrentColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
		[VariableDef ("AttributeName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "AttributeName", true)]
		[VariableDef ("GridConfiguration", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
		[VariableDef ("FoundColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "FoundColumn", true)]
		[VariableDef ("GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridColumns", true)]
		[VariableDef ("GridState", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "GridState", true)]
		[VariableDef ("GridStateFilterValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
		[VariableDef ("HttpRequest", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "HttpRequest", false)]
		[VariableDef ("StepCompleted", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
		[VariableDef ("PopOverSelectedUrl", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
		[VariableDef ("PopOverControlsSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "PopOverControls", true)]
		[VariableDef ("PopOverControlsSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[MethodDef("Start", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.PublicFromRoot, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.PublicFromRoot, "Refresh", false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.PrivateFromEventMethod, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Predefined, MethodVisibilityType_Enum.PublicFromEventMethod, "'U_WizardConfirm'", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.PublicFromRoot, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.PublicFromRoot, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.PublicFromRoot, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.PublicFromRoot, "PopOver_UC.ClearComponent", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.PrivateFromEventMethod, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.PrivateFromEventMethod, "'ConfirmNo'", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.PrivateFromEventMethod, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.PrivateFromEventMethod, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Predefined, MethodVisibilityType_Enum.PublicFromEventMethod, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Predefined, MethodVisibilityType_Enum.PublicFromEventMethod, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Predefined, MethodVisibilityType_Enum.PublicFromEventMethod, "'U_StartPage'", false)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.PublicFromRoot, "K2BT_ModalWindow.OnClose", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator,IWebFormGenerator,
    IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue,  
    IAbstractWebFormGenerator,ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		
		// The {0} and {1} slots are composite-format placeholders, so the template must go through
		// String.Format and any literal brace added to it would need doubling. As traced, the text
		// copies Step, K2BConfirmResult and Direction from GXWizardNumber_{0}. A step of -1 sets
		// WizardItemIndex to -1. Any other step reads the index from SDT{1}Item. A step of 999 is
		// rewritten to 1 only when msgGetCount() returns 0.
		private const string wizardConfirmCodeTemplate = @"
		NordKeyPress = GXWizardNumber_{0}.Step;
		WizardNumberResult = GXWizardNumber_{0}.K2BConfirmResult;
		WizardDirection = GXWizardNumber_{0}.Direction;
		If NordKeyPress = -1;
            WizardItemIndex = -1;
      Else;
			WizardItemIndex = SDT{1}Item.GxTpr_Itemindex;
			If (NordKeyPress == 999) && (msgGetCount() == 0);
				NordKeyPress = 1;
			EndIf
		EndIf";

		#region IVariablesGenerator Members

		// Fills the caller's list in place. A layoutID entry is added first, but only for PHP;
		// pop-over variables then follow for every target.
		public void GenerateVariables(List<GeneratedVariable> variables, GenerationTarget target)
		{
      if(target is PHPTarget)
      {
        // All three conditions must hold: headers are off, the WebForms_Compare flag is enabled
        // for the current context target, and the layout is an HTMLLayoutNode. The &&
        // short-circuits, so the flag is only looked up when WithoutHeaders is true.
        if (WithoutHeaders && K2BFlagsConf.IsFlagEnabled("WebForms_Compare", GenexusMetadata.Instance.Context.Target) && Layout is HTMLLayoutNode)
        {
          // Unlike the attribute-declared variables, this one is built from just a visibility and
          // a name that already carries the leading ampersand, with no attribute type.
          GeneratedVariable layoutID = new GeneratedVariable(VariableVisibilityType_Enum.Private, @"&layoutID");
          variables.Add(layoutID);
        }
      }
      // Runs after the PHP branch, so on PHP any layoutID entry comes before the pop-over
      // variables in the list.
      GeneratePopOverVariables(variables, target);
    }

    #endregion

		// The two target checks are independent, so one target can match both. Java gets only
		// ServerNowVariable plus shared variables. C# gets ServerDateVariable, ServerNowVariable
		// and the shared variables. Any other non-Java target, for example PHP, gets only
		// ServerDateVariable.
		private void GenerateVariables_General(List<GeneratedVariable> variables, GenerationTarget target)
	{
      // Both server variables are typed from the model's date attribute, so they change together
      // if that setting changes.
      string serverDateVarType = Model.GenexusModel.DateAttribute;

      //We need the variable for CSharp and Perl but we do not want it for Java
      if (!Util.GeneratingJava(target))
      {
        // The composite attribute carries only the type name, and its other five arguments are
        // null. The description is replaced on the next line.
        GeneratedVariable var = new GeneratedVariable(UDC.VariableVisibilityType_Enum.Private, "ServerDateVariable", new Model.CompositeAttribute(serverDateVarType, null, null, null, null, null), true, true);
			var.OverrideAttributeDescription(ServerDateVariableString);
			variables.Add(var);
		}

      // We need this variable for CSharp and Java
      if (target is CSharpTarget || target is JavaTarget)
      {
        GeneratedVariable var = new GeneratedVariable(UDC.VariableVisibilityType_Enum.Private, "ServerNowVariable", new Model.CompositeAttribute(serverDateVarType, null, null, null, null, null), true, true);
        var.OverrideAttributeDescription(ServerNowVariableString);
        variables.Add(var);

        // Shared variables are only generated and instanced for CSharp and Java
        List<GeneratedVariable> sharedParms = new List<GeneratedVariable>();
        // The shared variables collected here go into a local list that is then added to variables.
        JsonUtil.GetSharedVariablesFromRuleParmList(CustomRuleList, sharedParms);
        // The shared variables are collected from CustomRuleList into a fresh local list and
        // appended last, after ServerNowVariable. The list passed in is therefore only extended,
        // never reordered.
        variables.AddRange(sharedParms);
      }
    }
    #region IWebForm Members

    // This is an explicit interface implementation, so it is reached only through an
    // IWebFormGenerator reference and forwards to the node's own UserControls member.
    List<LayoutControlInfo> IWebFormGenerator.UserControls
    {
      get
      {
        return this.UserControls;
      }
    }
    // Explicit implementation that forwards to the node's WebComponents member for callers holding
    // an IWebFormGenerator.
    List<WebComponentInfoNode> IWebFormGenerator.WebComponents
    {
      get
      {
        return this.WebComponents;
      }
    }
    // Explicit implementation that forwards to the node's ConditionalControls member.
    List<LayoutControlInfo> IWebFormGenerator.ConditionalControls
    {
      get
      {
        return ConditionalControls;
      }
    }
    #endregion

    #region RulesGenerator static methods
		/// <summary>
		/// Generate Unique Parm Name to be used in reference.
		/// Shared variables that wraps a RulesNode, needs a unique name to reference the generated variables for a specific rule.
    /// It must be composed by RulesNode own InternalName, the RulesNode index in the Rules collection, 
    /// and the variable position in it's parent.
		/// </summary>
		/// <param name="parmNode"></param>
		/// <returns></returns>
		public static string GetUniqueRuleParmName(RuleParmNode parmNode)
		{
			// The as-cast yields null when the parameter's parent is not a RulesSDTNode, which
			// includes a parameter with no parent.
			RulesSDTNode rulesSdtNode = parmNode.Parent as RulesSDTNode; //Names are generated only for non repeated Shared Variables

			// Returns an empty string instead of throwing, so callers that build names from it
			// must tolerate "".
			if(rulesSdtNode == null)
				return String.Empty; //Should never go here.

			RuleParmNode ownerVarNode = rulesSdtNode.OwnerRuleParm;

			// The name joins the owning parameter's InternalName and Index with the parameter's
			// own Index. For example, an owner named Parm at index 2 with a child at index 0 gives
			// "Parm_2_0". Uniqueness therefore depends on those two indexes staying distinct among
			// siblings.
			string uniqueParmName = String.Format("{0}_{1}_{2}", ownerVarNode.InternalName, ownerVarNode.Index, parmNode.Index);

			return uniqueParmName;
		
		}
		#endregion

		#region IGetCommands Members

		// Returns null rather than an empty list, so callers must check for null before iterating.
		public List<System.Windows.Forms.Control> GetCommands()
		{
			return null;
		}

		#endregion

		#region INodeGetDefaultValue Members

		// loadPropertyDataValues runs before any read of LocatorArguments. Both out values are set
		// to 0 before the branches, so every return path leaves length and decimals at zero. A
		// null object_attribute would throw at the StartsWith call.
		public string GetDefaultValue(string object_attribute, Type attType, out int length, out int decimals)
		{
			loadPropertyDataValues();
			length = decimals = 0;

			// Names without the ValidPrefix return an empty string at once. For example,
			// ValidPrefix followed by "Id" passes this check.
			if (!object_attribute.StartsWith(ValidPrefix))
				return string.Empty;
			else
			{
				// Strips the prefix so the rest becomes the dictionary key; in the example above,
				// the key looked up is "Id".
				object_attribute = object_attribute.Substring(ValidPrefix.Length);
				
				// A key with no entry yields an empty string, the same result as a name without
				// the prefix, so callers cannot tell the two cases apart.
				if(LocatorArguments.ContainsKey(object_attribute))
					return LocatorArguments[object_attribute];
				else
					return string.Empty;
			}
		}

		#endregion

        #region IWebFormGenerator Members
        // Returns the CodeGen_SDT setting as is.
        public bool SDTTransactionIsServiceTransaction()
        {
            return CodeGen_SDT;
        }
        #endregion

        #region IWebFormGenerator Members

        // Delegates to Util, passing this node, so the package name comes from the transaction
        // namespace helper.
        public string GetJavaPackageName()
        {
            return Util.GetJavaPackageNameFromTransactionNamespace(this);
        }

        #endregion

        #region INodeIsVisibleProperty Members

        // Returns false for every property name passed in.
        public bool IsPropertyVisible(string propertyName)
        {
            return  false;
        }

        #endregion

        #region ILanviRaPreview Members

        // The body is empty; CanPreview below returns false, so preview is reported as unavailable
        // for this node.
        public void ExecutePreview()
        {

        }

        public bool CanPreview()
        {
            return false;
        }

        #endregion

        #region Generator helpers
        // Returns false on every call.
        public bool HasGridDisplayCriteria()
        {
            return false;
        }
        #endregion
    }
}
