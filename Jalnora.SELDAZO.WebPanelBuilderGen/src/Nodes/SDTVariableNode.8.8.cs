/*
 * Generates web panel code for a node bound to an SDT variable, whose attributes declare the
 * private variables, controls and methods it owns, each named from a template filled with the
 * node's internal name. The private helpers append client-side script for control initialization,
 * modal confirm and cancel handlers, message JSON and dynamic combo setup to a caller-supplied
 * StringBuilder, handing the markup work to LanviRaExtendedControlsHelper. The interface members
 * answer generator queries: which form variables to declare, the default display value, the
 * visibility assignment, the conditional column classes and the initialization parameters. Form
 * and language values come from the shared FormModel.Instance and
 * Model.GeneratorForModel.ReleasingLanguage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers.Types;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Extensions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.HTML;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Releasing;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Model.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Extensions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Managers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.DataViews.ListViews;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Importers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Inheritance;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ModelIntegration;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Models.Types;
using LanviRa.Resources;
using LanviRa.Utils;
using static Jalnora.SELDAZO.Common.CommonGenerationHelpers.HTMLGeneratorExtensions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each template replaces {InternalName} with the node's internal name, so a node named Orders
	// gets the control SDTVar_Orders and the variable IsVisibleSDTVar_Orders; other members of
	// this class build the same names by hand and must stay in step with these patterns.
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Private, "{InternalName}_SourceDPItem", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Html, ControlVisibilityType_Enum.Private, "SDTVar_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Html, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Html, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Html, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Html, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true)]
	[ControlDef("TableContainer", ControlType_Enum.Html, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Html, ControlVisibilityType_Enum.Private, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Html, ControlVisibilityType_Enum.Private, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Html, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Html, ControlVisibilityType_Enum.Private, "{InternalName}_GridSettingsContainer", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.AssignEventHandler, MethodVisibilityType_Enum.Private, "&{InternalName}.CreateItem", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Simple, MethodVisibilityType_Enum.Private, "'{InternalName}_SetValues'", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty,
		INodeGetDefaultValue,IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses,
		ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator
	{
		#region Methods

		// Collects the form name, the URL and both context help messages for the node, then hands
		// them to the shared LanviRa initialization helper, which writes the result into sb.
		private void AppendInitializationParameters(StringBuilder sb, LanviRaControlType_Enum controlType)
		{
			string fieldName = GetURL();
			string formName = FormModel.Instance.Name;

			string labelsContextMessage = CommonHelpers.GetContextMessage(this, LabelsContextHelpVisibility,
				Description, LabelsContextHelpContent);
			string hintsContextMessage = CommonHelpers.GetContextMessage(this, InputsContextHelpVisibility,
				Description, InputsContextHelpContent);
			
			
			// A popover receives the right-text classes in this slot, and every other control type
			// receives the left-text classes.
			string animationTimeOption = controlType == LanviRaControlType_Enum.SELDAZOPopOver ?
				CommonHelpers.GetRightTextClasses(this) :
				CommonHelpers.GetLeftTextClasses(this);

			// The custom id and container class are passed as empty strings, so the helper works
			// without an explicit id or container class.
			string customId = string.Empty;
			string containerClass = string.Empty;

			LanviRaExtendedControlsHelper.AppendLanviRaControlInitialization(sb, this,
				controlType, fieldName, formName, labelsContextMessage, hintsContextMessage, animationTimeOption, containerClass, customId);
		}
		
		// Writes the Confirmed and Cancelled handlers for the control's modal, with the event name
		// taken from ControlInfoManager.
		private void AppendModalCancelledEvent(StringBuilder sb)
		{
			
			//Los ids del botón de Cancelar y Aceptar tienen el InternalName, para evitar que se rompa
			if (RenderingControlType == LanviRaControlType_Enum.SELDAZOPopOver)
			{
				// The popover branch passes the text block name and a grid id fragment built from
				// InternalName, for example Grid_noconfigurado" + '_' + "Orders, whose quotes
				// close and reopen a string literal inside the generated code.
				LanviRaExtendedControlsHelper.AppendModalConfirmedCode(sb, DataItem.Name, ControlInfoManager.GetShowOnSelectionEventName(),
					GXGeneratorHelpers.GetTextBlockName(this, true, releasingLanguage: Model.GeneratorForModel.ReleasingLanguage), FormModel.Instance.Instance,
					Model.GeneratorForModel.ReleasingLanguage, ".Confirmed", InternalName, InternalName, $"Grid_noconfigurado\" + '_' + \"{this.InternalName}");
				LanviRaExtendedControlsHelper.AppendModalCancelledCode(sb, DataItem.Name, ControlInfoManager.GetShowOnSelectionEventName(), FormModel.Instance.Instance,
					Model.GeneratorForModel.ReleasingLanguage, ".Cancelled", InternalName, InternalName);
			}
			else
			{
				// Every other control type passes the component name and leaves out the grid id
				// fragment.
				LanviRaExtendedControlsHelper.AppendModalConfirmedCode(sb, DataItem.Name, ControlInfoManager.GetShowOnSelectionEventName(),
					GXGeneratorHelpers.GetComponentName(this, null, releasingLanguage: Model.GeneratorForModel.ReleasingLanguage), FormModel.Instance.Instance,
					Model.GeneratorForModel.ReleasingLanguage, ".Confirmed", InternalName, InternalName);
				LanviRaExtendedControlsHelper.AppendModalCancelledCode(sb, DataItem.Name, ControlInfoManager.GetShowOnSelectionEventName(), FormModel.Instance.Instance,
					Model.GeneratorForModel.ReleasingLanguage, ".Cancelled", InternalName, InternalName);
			}
		}

		// Emits one setJson call per configured message, so a message that is not configured adds
		// no line to sb.
		private void AppendMessagesJson(StringBuilder sb)
		{
			// The null-coalescing step lets the Replace calls below run on messages that were
			// never set.
			string emptyItemText = ControlInfoManager.EmptyItemText ?? string.Empty;
			string searchFieldInviteMessage = ControlInfoManager.SearchFieldInviteMessage ?? string.Empty;
			string addItemCaption = ControlInfoManager.AddItemCaption ?? string.Empty;
			string noResultsFoundText = ControlInfoManager.NoResultsFoundText ?? string.Empty;

			// Double quotes are escaped so each text can sit inside the generated JSON string: Add
			// "new" becomes Add \"new\".
			emptyItemText = emptyItemText.Replace("\"", "\\\"");
			searchFieldInviteMessage = searchFieldInviteMessage.Replace("\"", "\\\"");
			addItemCaption = addItemCaption.Replace("\"", "\\\"");
			noResultsFoundText = noResultsFoundText.Replace("\"", "\\\"");
			
			// The calls are written in a fixed order: empty item text, no-results text, add-item
			// caption, then search invite message.
			if (!emptyItemText.IsOneOf(string.Empty, null))
				sb.AppendLine($"		$(\"#{InternalName}\").LanviRaExtended(\"setJson\", {{\"emptyItemText\":\"{emptyItemText}\"}});");
			if (!noResultsFoundText.IsOneOf(string.Empty, null))
				sb.AppendLine($"		$(\"#{InternalName}\").LanviRaExtended(\"setJson\", {{\"noResultsFoundText\":\"{noResultsFoundText}\"}});");
			if (!addItemCaption.IsOneOf(string.Empty, null))
				sb.AppendLine($"		$(\"#{InternalName}\").LanviRaExtended(\"setJson\", {{\"addItemCaption\":\"{addItemCaption}\"}});");
			if (!searchFieldInviteMessage.IsOneOf(string.Empty, null))
				sb.AppendLine($"		$(\"#{InternalName}\").LanviRaExtended(\"setJson\", {{\"searchFieldInviteMessage\":\"{searchFieldInviteMessage}\"}});");
			

		}
		
		// Writes the dynamic combo setup for the current rendering control type and passes the
		// same grid id fragment that the popover branch of AppendModalCancelledEvent uses.
		private void AppendRequiredCode(StringBuilder sb)
		{
			LanviRaExtendedControlsHelper.AppendLanviRaDynamicComboInitialization(sb, RenderingControlType, DataItem.Name,
				ControlInfoManager.GetShowOnSelectionEventName(), InternalName, FormModel.Instance.Instance,
				Model.GeneratorForModel.ReleasingLanguage, InternalName, $"Grid_noconfigurado\" + '_' + \"{this.InternalName}");
		}

        #endregion

        #region INoSkip Members

        // Tells the generator to keep going when this node raises an error.
        bool INoSkip.ContinueGenerationOnError => true;

        #endregion

        #region IWebFormGenerator Members

        bool IWebFormGenerator.NeedToGenerateControl => true;

        #endregion

        #region INodeIsVisibleProperty Members

        bool INodeIsVisibleProperty.HasEvaluableVisibleProperty => true;

        #endregion

        #region INodeGetDefaultValue Members

        // Resolves the display value in three steps: the node's own value if it is set, then the
        // value of the nearest WebPanelViewNode ancestor, then true when the node has no such
        // ancestor.
        bool? INodeGetDefaultValue.GetDefaultDisplayValue()
        {
			if (DefaultDisplayValue != null)
				return DefaultDisplayValue;

			var wpViewNode = this.GetParent<WebPanelViewNode>();
			if (wpViewNode != null)
				return wpViewNode.GetDefaultDisplayValue();

			return true;
        }

        #endregion

        #region IVariablesGenerator Members

        // This is an iterator, so variables are built only while the caller enumerates, and it
        // yields zero to four variables, each tagged with the VariableDef key that gives its final
        // name.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
        {
	        if (Visible && NeedsIsVisibleVariable())
	        {
		        // The visibility flag is a plain boolean, created only for a visible node that
		        // needs it, which matches the guard in GetVisibilityFunction.
		        Variable isVisibleVariable = new Variable(varParts);

		        isVisibleVariable.Type = eDBType.BOOLEAN;

		        yield return new FormVariable(isVisibleVariable, "IsVisibleSDTVariable");
            }

            //GridKeys
            if (SelectedKey && NeedShowGridKey)
	        {
                // The grid key, row selection and summary variables all take their type from the
                // bound SDT item through DefineVariableBasedOnSDTITem.
                Variable gridParentOriginalKeysVariable = new Variable(varParts);

                DefineVariableBasedOnSDTITem(gridParentOriginalKeysVariable);

                yield return new FormVariable(gridParentOriginalKeysVariable, "GridKeySDT");
            }

	        //RowSelection
	        if (GenerateRowSelectionVariable)
	        {
		        Variable rowSelectionVariable = new Variable(varParts);

		        DefineVariableBasedOnSDTITem(rowSelectionVariable);

		        yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
            }

	        //SelectionSummary
	        var parentGrid = this.GetParent<BaseGridNode>();

	        // The summary variable is declared only when a parent grid exists and lists this node
	        // in its selection summary.
	        if (parentGrid != null && parentGrid.ContainsGridItemInSummary(this))
	        {
		        Variable auxStruct = new Variable(varParts);

		        DefineVariableBasedOnSDTITem(auxStruct);
		        
		        yield return new FormVariable(auxStruct, "SelectionSummaryVariable");
            }
        }

        #endregion

        #region IGetAvailableConditionalColumnClasses

        // A new list is built on every call, so callers can change it without altering the shared
        // settings; a read-only node gets an empty list and offers no conditional classes.
        List<Type> IGetAvailableConditionalColumnClasses.GetAvailableConditionalColumnClasses()
        {
	        List<Type> retList = new List<Type>();

	        if (!this.Readonly)
		        retList.AddRange(this.GetSettings<WebPanelDesignerSettings>().AvailableConditionalClasses);

	        return retList;
        }

        #endregion

        // Returns the generated code line that sets the visibility flag, or an empty string when
        // the node is hidden or needs no flag, so that no assignment refers to a variable that was
        // never declared.
        string IGridItem.GetVisibilityFunction()
        {
			// Si no es visible ni siquiera la declaro
			if (!GetEvaluatedVisibility() || Visible == false || !this.NeedsIsVisibleVariable())
				return string.Empty;

			// For InternalName Orders this returns IsVisibleSDTVar_Orders = .t., which matches the
			// name that the IsVisibleSDTVariable template produces.
			return $@"IsVisibleSDTVar_{InternalName} = .t.";
        }

        // The grid never forces this control to be hidden or shown.
        bool IGridItem.ForceHideShowControl => false;

        bool IGridItem.NeedToGenerateControl => true;

        // Must match the Variable control template in the ControlDef attribute.
        string IGridItem.ControlVisibilityGenVarName => $"SDTVar_{InternalName}";

        //Usado también en la búsqueda de GX
        public string ParametersWithControlTypeForInitialization
        {
	        get
	        {
		        // Unlike AppendInitializationParameters, this passes both the left and the right
		        // text classes, and it resolves the two help messages to names in the releasing
		        // language instead of building context messages.
		        return LanviRaExtendedControlsHelper.GetInitializationParamsForLanviRaControl(this,RenderingControlType, GetURL(), FormModel.Instance.Name, StructureHelper.GetName(InternationalMsgResolver.PreResolveMessage(this.LabelsContextHelpContent), Model.GeneratorForModel.ReleasingLanguage),
			StructureHelper.GetName(InternationalMsgResolver.PreResolveMessage(this.InputsContextHelpContent), Model.GeneratorForModel.ReleasingLanguage), CommonHelpers.GetLeftTextClasses(this), CommonHelpers.GetRightTextClasses(this),"");
	        }
        }
    }
}
