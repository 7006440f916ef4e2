/*
 * Produces generated source text for an SDT variable node placed on a web form: the value-loading
 * subroutine and create-item event for a dynamic combo, the handlers run when a modal confirms or
 * cancels, and the header and cell class assignments used when the node is a grid column. The
 * class attributes register the icons, variables, controls and methods the node contributes, with
 * names built from templates that carry an {InternalName} placeholder. Each generator reads the
 * node's own properties, its first ControlInfoNode child and, where needed, its web form or parent
 * GridNode, then returns or appends the text. The modal-confirmed handler reuses the subroutine
 * generator, so both emit the same value-loading code.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Language.Parser;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Descriptors;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.KBHelpers;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.WriterHelper;
using Jalnora.SELDAZO.GenerationSDK.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Image;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Artech.Udm.Framework.BaseTypes;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The two MethodDef entries near the end carry the keys "LanviRaDynamicComboSetValues" and
    // "LanviRaDynamicComboCreateItem". These same keys appear in the
    // BaseDesignerNodeMethodImplementerAttribute on the generator methods below, so a key must
    // change in both places together.
    [IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(Icons))]
    [IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons))]
    [IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(Icons))]
    [IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons))]
    [IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons))]
    [VariableDef("GridKeySDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.WebPanelWebFormPrivateVariableDeclaration, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.WebPanelWebFormPrivateVariableDeclaration, "IsVisibleSDTVar_{InternalName}", true)]
    [ControlDef("ContextHelpImage", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebFormControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.WebFormOnlineWidgetControlsDefinition, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RequiredTextBlock", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebFormControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.WebFormOnlineWidgetControlsDefinition, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("TableContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebFormControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.WebFormOnlineWidgetControlsDefinition, "Table_Container_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebFormControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.WebFormOnlineWidgetControlsDefinition, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ColumnsFilterSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebFormControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.WebFormOnlineWidgetControlsDefinition, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("RunTimeSelectorTextBlock", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebFormControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.WebFormOnlineWidgetControlsDefinition, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [VariableDef("K2BDynamicComboValues", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.WebPanelWebFormPrivateVariableDeclaration, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("K2BDynamicComboCategoryValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.WebPanelWebFormPrivateVariableDeclaration, "{InternalName}_DynamicComboCategoryValue", true)]
    [VariableDef("K2BDynamicComboValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.WebPanelWebFormPrivateVariableDeclaration, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("RowSelectionVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.WebPanelWebFormPrivateVariableDeclaration, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.WebPanelWebFormPrivateVariableDeclaration, "SelectionSummary_{InternalName}", true)]
    [VariableDef("K2BDynamicComboSourceDPItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.WebPanelWebFormPrivateVariableDeclaration, "{InternalName}_SourceDPItem", true)]
    [VariableDef("Iterator", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.WebPanelWebFormPrivateVariableDeclaration, "{InternalName}_Iterator", true)]
    [VariableDef("MatchCount", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.WebPanelWebFormPrivateVariableDeclaration, "{InternalName}_MatchCount", true)]
    [ControlDef("LeftText", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebFormControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.WebFormOnlineWidgetControlsDefinition, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebFormControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.WebFormOnlineWidgetControlsDefinition, "{InternalName}_var_RightText", true)]
    [ControlDef("Label", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebFormControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.WebFormOnlineWidgetControlsDefinition, "TextBlock_var_{InternalName}", true)]
    [ControlDef("Variable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebFormControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.WebFormOnlineWidgetControlsDefinition, "SDTVar_{InternalName}", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("LanviRaDynamicComboSetValues", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.WebPanelWebFormMethodDeclaration, "'{InternalName}_SetValues'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("LanviRaDynamicComboCreateItem", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.WebPanelWebFormMethodDeclaration, "&{InternalName}.CreateItem", true)]
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn

    {
        #region WebPanel 

        #region Subroutines

        // Returns the body of the subroutine registered under this key, or null when the node's
        // control type is not a dynamic combobox.
        [BaseDesignerNodeMethodImplementerAttribute("LanviRaDynamicComboSetValues")]
        public string GenerateLanviRaDynamicComboSetValuesSubroutine()
        {
            if (HasDynamicComboboxLanviRaControlType())
            {
                // The parent control is the node's first ControlInfoNode child, and GetCommand
                // derives the procedure command passed to the builder from it.
                ControlInfoNode parentControl = base.GetChildByType<ControlInfoNode>();
                // These are the names of the variables registered through the VariableDef
                // templates, read back from the node's properties. They are handed to the builder
                // so the generated code refers to the same variables the node declares.
                string dynamicValuesVariable = (string)this.GetPropertyValue(SDTVariableNodePropertyNames.DynamicValuesVariable);
                string dynamicCategoryValueVariable = (string)this.GetPropertyValue(SDTVariableNodePropertyNames.DynamicCategoryValueVariable);
                string dynamicValueVariable = (string)this.GetPropertyValue(SDTVariableNodePropertyNames.DynamicValueVariable);
                string sourcedpitem = (string)this.GetPropertyValue(SDTVariableNodePropertyNames.SourceDPItem);
                string domainElement = (string)this.GetPropertyValue("DomainElement");
                // A toggle control type takes its own builder and returns at once, so the combo
                // builder below and the match count and iterator lookups never run for toggles.
                if (this.HasToggleLanviRaControlType())
                {
                    return GenerateLanviRaToggleSetValuesSubroutine(this);
                }

                // The match count and iterator variable names are read only on the combo path,
                // because only the combo builder takes them.
                string matchCount = (string)this.GetPropertyValue(SDTVariableNodePropertyNames.MatchCount);
                string iterator = (string)this.GetPropertyValue(SDTVariableNodePropertyNames.Iterator);
                // The indent comes from Globals.WebPanel.ProcedureCommandIndent.
                // Helper.Member?.Name passes null when there is no member, and one argument is
                // fixed to null and one flag to false on this path.
                StringBuilder sb = BuildLanviRaDynamicComboSetValuesSubroutine(GetName(), Globals.WebPanel.ProcedureCommandIndent, GetCommand(parentControl), dynamicValuesVariable, dynamicCategoryValueVariable, dynamicValueVariable, null, sourcedpitem, ControlName, false, TypeInfo, domainElement, Helper.Member?.Name, matchCount, iterator);
                return sb.ToString();
            }
            // A null result means this node contributes no subroutine body.
            return null;
        }
        #endregion

        #region Events

        // Returns the body of the CreateItem event registered under this key. Code is produced
        // only for a dynamic combobox whose ControlInfoNode child exists and is a modal provider;
        // every other case returns null.
        [BaseDesignerNodeMethodImplementerAttribute("LanviRaDynamicComboCreateItem")]
        public string GenerateLanviRaDynamicComboCreateItemEvent()
        {
            if (this.HasDynamicComboboxLanviRaControlType())
            {
                WebFormNode webFormNode = this.GetWebForm() as WebFormNode;
                ControlInfoNode parentControl = base.GetChildByType<ControlInfoNode>();
                if (parentControl != null && parentControl.ModalProvider)
                {
                    StringBuilder sb = new StringBuilder();

                    // Emits a single client call whose arguments are single-quoted, in this order:
                    // the web form's modal window origin, the node name, the modal window, the
                    // modal web component, the procedure command for ControlName, the control's
                    // REST service, the fixed 'Sdts/Sdt', an empty string and the 'create' mode.
                    // The values are inserted as they stand.
                    sb.AppendLine($"DynamicComponent.wwds_commands.child_ComponentCreateModal('{webFormNode.ModalWindowOrigin}','{this.GetName()}','{webFormNode.ModalWindow}','{webFormNode.ModalWebComponent}','{parentControl.GetProcedureCommand(this.ControlName)}','{parentControl.LanviRaControlTypeRESTService}','Sdts/Sdt','','create');");
                    return sb.ToString();
                }
            }
            return null;
        }

        #endregion

        #endregion

        #region LanviRa Events

        // Appends the handler for a confirmed modal. It passes the full output of
        // GenerateLanviRaDynamicComboSetValuesSubroutine as one argument, so confirming reloads
        // the combo values with the same code. That argument is null when the control type is not
        // a dynamic combobox. Here the procedure command is built from GetName(), not ControlName.
        internal void AppendModalConfirmedCode(StringBuilder sb)
        {
            WebFormNode webFormNode = this.GetWebForm() as WebFormNode;
            ControlInfoNode control = this.GetChildByType<ControlInfoNode>();
            sb.AppendLine(BuildLanviRaOnModalConfirmedCode(control.LanviRaControlType, false, webFormNode.ModalEventProgramName, webFormNode.ModalEventReturnValues, webFormNode.ModalWindowOrigin, control.GetProcedureCommand(this.GetName()), this.GenerateLanviRaDynamicComboSetValuesSubroutine(), webFormNode.ModalWindow, webFormNode.ModalWebComponent, this.ValueExpression, null, this.GetPropertyValueString("Variable"), this.GetName()));
        }

        // Appends the handler for a cancelled modal. It uses the same modal settings as the
        // confirmed handler but passes no value-loading code, control type or value expression.
        internal void AppendModalCancelledCode(StringBuilder sb)
        {
            WebFormNode webFormNode = this.GetWebForm() as WebFormNode;
            ControlInfoNode control = this.GetChildByType<ControlInfoNode>();
            sb.AppendLine(BuildLanviRaOnModalCancelledCode(webFormNode.ModalEventProgramName, webFormNode.ModalWindowOrigin, control.GetProcedureCommand(this.GetName()), webFormNode.ModalWindow, webFormNode.ModalWebComponent, this.GetName())); ;
        }

        #endregion

        #region WFBC

        // Appends one line that assigns the grid column's header class from the node's Variable
        // property.
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            List<string> classes;
            // Responsive classes that honour the ShowIn size flags are used only when the grid has
            // a WebPanelGrid with UseTheme on, the parent is laid out as Grid, and the form is a
            // WebPanelNode. The cast to SDTGridNode is reached only after the first two tests
            // pass, and it then needs the parent GridNode to be an SDTGridNode. Otherwise plain
            // HTML column classes are used.
            if ((base.GetParent<GridNode>().WebPanelGrid != null && base.GetParent<GridNode>().WebPanelGrid.UseTheme && ((SDTGridNode)base.GetParent<GridNode>()).LayoutType == EmbeddedLayoutType.Grid && this.GetWebForm() is WebPanelNode))
            {
                classes = WebLayoutHelper.GetResponsiveColumnClasses(base.GetParent<GridNode>().WebPanelGrid, this, false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            }
            else
            {
                classes = WebLayoutHelper.GetHTMLColumnClasses(false);
            }
            string variable = (string)this.GetPropertyValue(SDTVariableNodePropertyNames.Variable);
            // Each class is wrapped in double quotes, and the quoted classes are joined with + !"
            // " +. For example, classes A and B become "A" + !" " + "B".
            string columnClass = classes.Select(element => @"""" + element + @"""").Join(@" + !"" "" + ", true);
            sb.AppendLine(variable + ".ColumnHeaderClass = " + columnClass);
        }

        // Appends the column's cell class assignment, adding rowClass to the same base classes the
        // header uses and any conditional classes the node defines.
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string variable = (string)this.GetPropertyValue(SDTVariableNodePropertyNames.Variable);
            List<string> classes;

            if (base.GetParent<GridNode>().WebPanelGrid != null && base.GetParent<GridNode>().WebPanelGrid.UseTheme && ((SDTGridNode)base.GetParent<GridNode>()).LayoutType == EmbeddedLayoutType.Grid && this.GetWebForm() is WebPanelNode)
            {
                classes = WebLayoutHelper.GetResponsiveColumnClasses(base.GetParent<GridNode>().WebPanelGrid, this, false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            }
            else
            {
                classes = WebLayoutHelper.GetHTMLColumnClasses(false);
            }

            // There are three outcomes. With a ConditionalCellClasses object but no conditions, a
            // single assignment is emitted. With conditions, a Do Case block is emitted. With no
            // such object, an assignment is emitted only when rowClass is non-empty. In the first
            // two cases rowClass is added to the list before it is checked.
            if (this.ConditionalCellClasses != null)
            {
                classes.Add(rowClass);
                string classesString = classes.Select(element => @"""" + element + @"""").Join(@" + !"" "" + ", true);
                if (this.ConditionalCellClasses.ConditionalClasses.IsEmpty())
                {
                    // With no conditions and an empty rowClass nothing is written, because the
                    // base classes alone need no cell assignment.
                    if (rowClass.IsNullOrEmpty())
                    {
                        return;
                    }
                    sb.AppendLine(variable + ".ColumnClass = " + classesString);
                }
                else
                {
                    // Each condition gets its own Case branch, which extends the base expression
                    // with that case's style class. For example, condition &x > 0 with class Red
                    // gives Case &x > 0 followed by an assignment ending in + !" " +
                    // StyleClass:Red. The cases appear in the order of the ConditionalClasses
                    // collection.
                    sb.AppendLine("Do Case");
                    foreach (var @case in this.ConditionalCellClasses.ConditionalClasses)
                    {
                        sb.AppendLine("Case " + @case.Condition);
                        sb.AppendLine(variable + ".ColumnClass = " + classesString + @" + !"" "" + StyleClass:" + @case.ClassName);
                    }
                    // The Otherwise branch assigns the base classes, so rows that match no
                    // condition still get the column and row classes.
                    sb.AppendLine("Otherwise");
                    sb.AppendLine(variable + ".ColumnClass = " + classesString);
                    sb.AppendLine("EndCase");
                }
            }
            else
            {
                // Without conditional classes, a missing rowClass leaves the default column class
                // untouched, so no line is written.
                if (rowClass.IsNullOrEmpty())
                {
                    return;
                }
                classes.Add(rowClass);
                string columnClass = classes.Select(element => @"""" + element + @"""").Join(@" + !"" "" + ", true);
                sb.AppendLine(variable + ".ColumnClass = " + columnClass);
            }
        }

        #endregion
    }
}
