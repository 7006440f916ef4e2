/*
 * Generates code text for a variable node backed by a Structured Data Type: the set-values
 * subroutine and add-item event of a dynamic combobox or toggle control, the code for a confirmed
 * or cancelled modal, control initialization, and column header and cell class assignments. Most
 * branches depend on the ControlType of the node's ControlInfoNode child, which is looked up again
 * on every call rather than cached. Each method writes into a caller-supplied StringBuilder or
 * returns a string, and returns null when the control type does not apply. The add-item event, the
 * modal-confirmed code and the control initialization all refer to the set-values subroutine by
 * its method name "LanviRaDynamicComboSetValues".
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

using Artech.Common.Helpers.Types;
using Artech.Common.Helpers;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.UIHelpers;
using Jalnora.SELDAZO.Common.Wizard.WebComponent;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.SDTUtils;
using Jalnora.SELDAZO.Common.FormatHelpers;
using Jalnora.SELDAZO.Common.Collections;
using Jalnora.SELDAZO.Common.ConditionalVisualForm;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using System.Linq;
using Jalnora.SELDAZO.Common.TemplateValues;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region SDTItem - Defines an item in a Structured Data Type
    /// <summary>
    /// Represents an item in a Structured Data Type.
    /// This kind of variable does not have a database associated.
    /// </summary>
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Visible, "SelectionSummary_{InternalName}")]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Visible, "S_{InternalName}")]
	[VariableDef("Iterator", VariableVisibilityType_Enum.Visible, "{InternalName}_Iterator")]
    [VariableDef("MatchCount", VariableVisibilityType_Enum.Visible, "{InternalName}_MatchCount")]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Visible, "{InternalName}_SourceDPItem")]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Visible, "{InternalName}_DynamicComboValue")]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Visible, "{InternalName}_DynamicComboValues")]
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Visible, "{InternalName}_DynamicComboCategoryValue")]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Visible, "GridKey_{InternalName}")]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Visible, "IsVisibleSDTVar_{InternalName}")]
    [ControlDef("Variable", ControlType_Enum.Simple, ControlVisibilityType_Enum.Visible, "SDTVar_{InternalName}")]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Simple, ControlVisibilityType_Enum.Visible, "{InternalName}_GridSettingsContainer")]
    [ControlDef("LeftText", ControlType_Enum.Simple, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText")]
    [ControlDef("RightText", ControlType_Enum.Simple, ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText")]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Simple, ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}")]
    [ControlDef("Label", ControlType_Enum.Simple, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}")]
    [ControlDef("ContextHelpImage", ControlType_Enum.Simple, ControlVisibilityType_Enum.Visible, "{InternalName}_var_ContextHelpImage")]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Simple, ControlVisibilityType_Enum.Visible, "RunTimeSelector_TextBlock_{InternalName}")]
    [ControlDef("TableContainer", ControlType_Enum.Simple, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}")]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Simple, ControlVisibilityType_Enum.Visible, "{InternalName}_ColumnsFilterSection")]
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'{InternalName}_SetValues'")]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "&{InternalName}.CreateItem")]
    [IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]
    [IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons))]
    [IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons))]
    [IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
    [IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons))]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
        #region GenerateLanviRaDynamicComboSetValuesSubroutine() Method
        // Implements the "LanviRaDynamicComboSetValues" MethodDef declared on the class; returns
        // null instead of code when the control is neither a Toggle nor a DynamicCombobox,
        // including when there is no ControlInfoNode child.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("LanviRaDynamicComboSetValues")]
        public string GenerateLanviRaDynamicComboSetValuesSubroutine()
        {
			if (HasToggleLanviRaControlType() || HasDynamicComboboxLanviRaControlType())
            {
				StringBuilder sb = new StringBuilder();
				// The control is known to exist here, because both type checks return false when
				// the child is missing.
				ControlInfoNode control = this.GetChildByType<ControlInfoNode>();
				// Each value is read by its property key and handed on unchanged; a missing
				// property comes through as null after the cast.
				string dynamicComboValues = (string)this.GetProperty("SELDAZODynamicComboValues");
				string dynamicComboCategory = (string)this.GetProperty("SELDAZODynamicComboCategoryValue");
				string dynamicComboSingleValue = (string)this.GetProperty("SELDAZODynamicComboValue");
				string dpType = (string)this.GetProperty("SELDAZODynamicComboSourceDPItem");
				string variableItemDomainType = (string)this.GetProperty("DomainElement");
				string matchCount = (string)this.GetProperty("MatchCount");
				string iterator = (string)this.GetProperty("Iterator");

				// All generation is delegated to the parser, which appends to sb; the null and
				// false arguments fill positional slots this node does not use, and ControlName
				// and TypeInfo identify the generated control and its type.
				ControlDataViewSubroutineParser.AppendSetValuesSDT(sb, Root, control, dynamicComboValues, dynamicComboCategory, dynamicComboSingleValue, null, dpType, ControlName, false, TypeInfo, variableItemDomainType, null, matchCount, iterator);
				return sb.ToString();
			}

			return null;
        }
        #endregion

        #region AppendColumnHeaderInitialization() Method
        // Emits one assignment that sets the column header class of the variable from the same
        // responsive or plain class list used for its cells, without row or conditional classes.
        [MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendColumnHeaderInitialization (StringBuilder sb)
		{
			string name = (string)this.GetProperty("Variable");
			List<string> classes;
			
			// Inside a grid, the classes come from the per-breakpoint visibility flags (ExtraSmall
			// to Large) of this node viewed as a grid SDT column; any other provider gets plain
			// HTML column classes.
			if (this.PropertyProvider is GridNode)
				classes = WebLayoutHelper.GetResponsiveColumnClasses((this.PropertyProvider as GridNode).ToGridSDTNode(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			else
				classes = WebLayoutHelper.GetHTMLColumnClasses(false);

			// Each class becomes a quoted literal joined by a space literal; for example ["a","b"]
			// gives !"a" + !" " + !"b", and an empty list gives an empty string.
			string classString = string.Join(" + !\" \" + ", classes.Select(c => "!\"" + c + "\"").ToArray());

			// For a variable name V this produces a line such as V.ColumnHeaderClass = !"a" + !" "
			// + !"b".
			sb.AppendLine(name + ".ColumnHeaderClass = " + classString); 
		}
        #endregion

        #region AppendConditionalCellClassCode() Method
        // Emits the ColumnClass assignment for the variable's cell, adding rowClass to the column
        // classes and, when conditional classes exist, choosing a style class per condition inside
        // a Do Case block.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string name = (string)this.GetProperty("Variable");

            List<string> classes;

            if (this.PropertyProvider is GridNode)
                classes = WebLayoutHelper.GetResponsiveColumnClasses((this.PropertyProvider as GridNode).ToGridSDTNode(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            else
                classes = WebLayoutHelper.GetHTMLColumnClasses(false);
            
            // rowClass is added to the end of the list before the default string is built, so it
            // appears both in the default assignment and in every conditional case.
            if (!String.IsNullOrEmpty(rowClass))
                classes.Add(rowClass);

            string defaultClassString = string.Join(" + !\" \" + ", classes.Select(c => "!\"" + c + "\"").ToArray());

            // With conditions c1 and c2 the output is Do Case, Case c1, assignment with c1's
            // class, Case c2, assignment with c2's class, Otherwise, default assignment, EndCase,
            // one item per line.
            if (ConditionalCellClasses != null && !ConditionalCellClasses.ConditionalClasses.IsEmpty())
            {
                sb.AppendLine("Do Case");

                foreach (ConditionalThemeClass c in ConditionalCellClasses.ConditionalClasses)
                {
                    // The condition text is written verbatim, so it must already be a valid
                    // expression in the generated language.
                    sb.AppendLine("Case " + c.Condition);

                    string customClass;
                    if (!String.IsNullOrEmpty(rowClass))
                        customClass = string.Join(" + !\" \" + ", classes.Select(cc => "!\"" + cc + "\"").ToArray());
                    else
                        customClass = defaultClassString;

                    // The conditional style class is concatenated after the default classes with a
                    // space separator, e.g. !"a" + !" " + StyleClass:Highlight.
                    sb.AppendLine(name + ".ColumnClass = " + customClass + " + !\" \" + StyleClass:" + c.Class);
                }

                sb.AppendLine("Otherwise");
                sb.AppendLine(name + ".ColumnClass = " + defaultClassString);
                sb.AppendLine("EndCase");
            }
            else
            {
                // With no conditional classes (null or empty) only the default assignment is
                // written, matching the Otherwise branch above.
                sb.AppendLine(name + ".ColumnClass = " + defaultClassString);
            }
        }
        #endregion

        #region GenerateLanviRaDynamicComboCreateItemEvent() Method
        // Implements the "LanviRaDynamicComboCreateItem" MethodDef; produces code only for a
        // DynamicCombobox whose control has EnableAddItem set, and otherwise returns null. It
        // reads the web form's modal settings directly, so the form must be a WebFormNode.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("LanviRaDynamicComboCreateItem")]
        public string GenerateLanviRaDynamicComboCreateItemEvent()
        {
			ControlInfoNode control;
            // The control is assigned inside the condition, and short-circuit evaluation means it
            // is fetched only after the combobox check passes; a null control stops the test
            // before EnableAddItem is read.
            if (HasDynamicComboboxLanviRaControlType() && (control = this.GetChildByType<ControlInfoNode>()) != null
                && control.EnableAddItem)
			{
				WebFormNode webForm = this.GetWebForm() as WebFormNode;

				StringBuilder sb = new StringBuilder();
				// After the modal returns, the dropdown is reloaded by calling the
				// LanviRaDynamicComboSetValues subroutine, so new items show up.
				sb.AppendLine(ControlDataViewSubroutineParser.GetModalOpenCallCode(
                    webForm.GetProperty("ModalWindowOrigin"),
                    PropertyProvider,
                    webForm.GetProperty("ModalWindow") as Genexus.Common.Objects.Object,
                    webForm.GetProperty("ModalWebComponent") as Genexus.Common.Objects.Object,
                    control.GetProperty("ModalAddItemProgram") as Genexus.Common.Objects.Object,
                    control.GetT<T4Program>(LanviRaControlFunction.AddItemModal),
                    "LanviRaDynamicComboSetValues", null, null, null, null, null, 0,
                    maxRows: MaximumRowsAmount));
				// The single generated modal-open call is returned with a trailing line break from
				// AppendLine.
				return sb.ToString();
			}
			return null;
		}
        #endregion

        #region AppendModalConfirmedCode() Method
        // Appends the code that handles values returned from the modal. It uses the form's modal
        // settings, the control type, the call to the set-values subroutine, and the variable's
        // value expression, name and domain, and it limits rows to MaximumRowsAmount; the
        // ControlInfoNode child and a WebFormNode form must both be present, because both are
        // dereferenced directly.
        [MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendModalConfirmedCode(StringBuilder sb)
		{
			WebFormNode webForm = this.GetWebForm() as WebFormNode;
			ControlInfoNode control = this.GetChildByType<ControlInfoNode>();
			
			sb.AppendLine(ControlDataViewSubroutineParser.ModalReturnValuesCode
				(control.ControlType,
				false,
				webForm.GetProperty("ModalEventProgramName") as string,
				webForm.GetProperty("ModalEventReturnValues") as string,
				webForm.GetProperty("ModalWindowOrigin"),
				control.GetProperty("ModalAddItemProgram") as Genexus.Common.Objects.Object,
				this.GetMethodCall("LanviRaDynamicComboSetValues"),
				webForm.GetProperty("ModalWindow") as Genexus.Common.Objects.Object,
				webForm.GetProperty("ModalWebComponent") as Genexus.Common.Objects.Object,
				(string)this.GetProperty("ValueExpression"),
                null,
                (string)this.GetProperty("Variable"),
                (string)this.GetProperty("DomainElement"),
                maxRows: MaximumRowsAmount));
		}
		#endregion 

        #region AppendModalCancelledCode() Method
        // Appends the code for a cancelled modal, built from the same modal settings as the
        // confirmed case plus this node's DomainElement; it requires the same ControlInfoNode
        // child and WebFormNode form.
        [MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendModalCancelledCode(StringBuilder sb)
		{
			WebFormNode webForm = this.GetWebForm() as WebFormNode;
			ControlInfoNode control = this.GetChildByType<ControlInfoNode>();
			
			sb.AppendLine(ControlDataViewSubroutineParser.ModalCancelCallCode
				(webForm.GetProperty("ModalWindow") as Genexus.Common.Objects.Object,
				webForm.GetProperty("ModalWebComponent") as Genexus.Common.Objects.Object,
                webForm.GetProperty("ModalEventProgramName") as string,
				webForm.GetProperty("ModalWindowOrigin"),
                control.GetProperty("ModalAddItemProgram") as Genexus.Common.Objects.Object,
				this.DomainElement));
		}
		#endregion 
		#region AppendControlInfoInitialization() Method
		// Appends the initialization of the variable's control, using a dedicated path for image
		// selectors and the general data-view initialization for every other case, including when
		// there is no ControlInfoNode child.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendControlInfoInitialization(StringBuilder sb)
		{
			// Values that are not filled in below stay null and are passed to the parser as null.
			string setValueCode = null, formattedSrt = null, lbsCSSClass = null, dataviewTransformOutSubroutines = null;

			if (HasToggleLanviRaControlType() || HasDynamicComboboxLanviRaControlType())
				setValueCode = (string)this.GetMethodCall("LanviRaDynamicComboSetValues");

			ControlInfoNode control = this.GetChildByType<ControlInfoNode>();
			// An ImageSelector control needs only the variable name and the control, so the
			// data-provider dependency and child settings are not computed for it.
			if (control != null && control.ControlType == LanviRaControlType_Enum.ImageSelector)
			{
				ControlDataViewSubroutineParser.AppendControlInfoInitializationForImageSelector(sb, (string)this.GetProperty("Variable"), control);
			}
			else
			{
                if (control != null)
                {
                    // The null-conditional lookups leave each value null when its child node is
                    // absent, so any subset of these three children can be missing.
                    dataviewTransformOutSubroutines = (string)control.GetChildByType<DataViewTransformationOutSubroutineCallInfoNode>()?.GetProperty("Call");
                    lbsCSSClass = (string)control.GetChildByType<LocationByStringInfoNode>()?.GetProperty("SelectorCSSClass");
                    formattedSrt = (string)control.GetChildByType<FormattedStateStringInfoNode>()?.GetProperty("Value");
                }
				// The data-provider dependency is derived from a clone of the node's variables and
				// its ControlDataDependency; the remaining null and 0 arguments fill unused
				// positional slots.
				ControlDataViewSubroutineParser.AppendControlInfoInitialization(sb, ControlName, ControlDataViewSubroutineParser.GetDataProviderDependency(CloneVariables(), ControlDataDependency), null, null,
                    dataviewTransformOutSubroutines, lbsCSSClass, lbsCSSClass, null, null, null, null, 0, maxRows: this.MaximumRowsAmount, formattedString: formattedSrt);
			}
        }
		#endregion

		#region HasDynamicComboboxLanviRaControlType() Method
		// Returns false when there is no ControlInfoNode child, so callers need no null check of
		// their own.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool HasDynamicComboboxLanviRaControlType()
		{
			ControlInfoNode control = this.GetChildByType<ControlInfoNode>();
			if (control == null)
				return false;
			return control.ControlType == LanviRaControlType_Enum.DynamicCombobox;
		}
		#endregion 

        #region HasToggleLanviRaControlType() Method
        // Same lookup as the combobox check, but it tests for the Toggle control type.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HasToggleLanviRaControlType()
        {
            ControlInfoNode control = this.GetChildByType<ControlInfoNode>();
            if (control == null)
                return false;
            return control.ControlType == LanviRaControlType_Enum.Toggle;
        }
        #endregion 
   
        #region HasSuggestLanviRaControlType() Method
        // Same lookup again, but it tests for the Suggest control type; it also returns false when
        // the child is missing.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HasSuggestLanviRaControlType()
        {
            ControlInfoNode control = this.GetChildByType<ControlInfoNode>();
            if (control == null)
                return false;
            return control.ControlType == LanviRaControlType_Enum.Suggest;
        }
        #endregion
        
		#region ShouldBeIncludedInForm() Method
		// This node is always included in the generated form, whatever its properties are.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldBeIncludedInForm() { return true; }
		#endregion //ShouldBeIncludedInForm Method
   }
   #endregion 
}
