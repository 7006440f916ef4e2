/*
 * Generates the code fragments that an SDT variable node adds to a web form. These are the class
 * assignments for grid column headers and body cells, the setup of special control types, and the
 * subroutine, event and modal-window handlers of a dynamic combo box. Each method reads settings
 * from the node's ControlInfoNode child and from its WebFormNode or GridNode ancestors. It then
 * hands them to ControlsMethodsGenerator or writes lines into a StringBuilder the caller supplies.
 * The two methods tagged BaseDesignerNodeMethodImplementer return a whole body, or null when their
 * conditions fail, while the Append methods only add to the builder they receive.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Layout;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Constants;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Resources;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The class-level attributes declare reserved variables, icons, controls and two methods, each
    // named by a template built on the node's InternalName; the two MethodDef keys are the same
    // strings the method implementers below use in their attributes.
    [VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.HiddenReserved, "{InternalName}_SourceDPItem", true)]
    [VariableDef("MatchCount", VariableVisibilityType_Enum.HiddenReserved, "{InternalName}_MatchCount", true)]
    [VariableDef("Iterator", VariableVisibilityType_Enum.HiddenReserved, "{InternalName}_Iterator", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.HiddenReserved, "S_{InternalName}", true)]
    [IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons))]
    [IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons))]
    [IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
    [IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons))]
    [IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.HiddenReserved, "GridKey_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.HiddenReserved, "SelectionSummary_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.HiddenReserved, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.HiddenReserved, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.HiddenReserved, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.HiddenReserved, "{InternalName}_DynamicComboCategoryValue", true)]
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name",
        CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
    [ControlDef("Label", ControlType_Enum.HiddenReserved, ControlVisibilityType_Enum.HiddenReserved, "TextBlock_var_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.HiddenReserved, ControlVisibilityType_Enum.HiddenReserved, "SDTVar_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.HiddenReserved, ControlVisibilityType_Enum.HiddenReserved, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.HiddenReserved, ControlVisibilityType_Enum.HiddenReserved, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.HiddenReserved, ControlVisibilityType_Enum.HiddenReserved, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.HiddenReserved, ControlVisibilityType_Enum.HiddenReserved, "{InternalName}_var_RightText", true)]
    [ControlDef("TableContainer", ControlType_Enum.HiddenReserved, ControlVisibilityType_Enum.HiddenReserved, "Table_Container_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.HiddenReserved, ControlVisibilityType_Enum.HiddenReserved, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.HiddenReserved, ControlVisibilityType_Enum.HiddenReserved, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.HiddenReserved, ControlVisibilityType_Enum.HiddenReserved, "{InternalName}_ColumnsFilterSection", true)]
    [CodeParseHelper.MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.NeverVisible, "'{InternalName}_SetValues'", true)]
    [CodeParseHelper.MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.NeverVisible, "&{InternalName}.CreateItem", true)]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IVariablesGenerator, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn {

        // Matched by key to the LanviRaDynamicComboSetValues MethodDef above, so its result
        // becomes the body of that generated subroutine.
        [BaseDesignerNodeMethodImplementer("LanviRaDynamicComboSetValues")]
        [MethodImpl(MethodImplOptions.NoInlining)] 
        public string GenerateLanviRaDynamicComboSetValuesSubroutine()
        {
            // HasDynamicComboboxLanviRaControlType returns false when there is no ControlInfoNode
            // child, so inside this branch controlNode is never null.
            if (HasDynamicComboboxLanviRaControlType())
            {
                ControlInfoNode controlNode = this.GetChildByType<ControlInfoNode>();
                // These property keys match the VariableDef names declared on the class, plus
                // DomainElement for the SDT name.
                string scope = (string)this.GetProperty("K2BDynamicComboValues");
                string itemValue = (string)this.GetProperty("K2BDynamicComboValue");
                string itemCategoryValue = (string)this.GetProperty("K2BDynamicComboCategoryValue");
                string sourceItem = (string)this.GetProperty("K2BDynamicComboSourceDPItem");
                string iteratorName = (string)this.GetProperty("Iterator");
                string sdtName = (string)this.GetProperty("DomainElement");
                string matchCount = (string)this.GetProperty("MatchCount");

                StringBuilder sb = new StringBuilder();
                // The several positional nulls and the false flag are passed as they stand; the
                // fragment is keyed by the node id taken from base.Node.
                ControlsMethodsGenerator.AppendCodeFragment(sb, base.Node.GetId(), controlNode, scope, itemValue, this.ControlName, itemCategoryValue, null, sourceItem, false, this.TypeInfo, sdtName, null, matchCount, iteratorName);

                return sb.ToString();
            }

            // Any other control type yields null rather than an empty body.
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            string columnVariable = (string)this.GetProperty("Variable");
            List<string> columnClasses;

            // Grids of the GridOfTheAC kind get responsive classes computed from the grid's
            // ResponsiveMode and the four per-size Show flags; any other grid type gets the fixed
            // HTML column classes.
            if (this.GetParent<WebFormNode>().GridDataDefinitionType == WebFormGenerators_Enum.GridOfTheAC)
            {
                columnClasses = new List<string>(WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().ResponsiveMode, false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge));
            }
            else
            {
                columnClasses = new List<string>(WebLayoutHelper.GetHTMLColumnClasses(false));
            }

            // Each class is quoted and joined with a separator that concatenates a space literal
            // in the generated code; for example classes c1 and c2 become "c1" + !" " + "c2".
            string columnClass = string.Join(" + !\" \" + ", columnClasses.Select(u => "\"" + u + "\"").ToArray());

            // The header line uses only the base column classes, never a row class or a
            // conditional class.
            sb.AppendLine(columnVariable + ".ColumnHeaderClass = " + columnClass);
        }

        // Writes the ColumnClass assignment for body cells, branching on conditions when
        // conditional cell classes exist.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string columnVariable = (string)this.GetProperty("Variable");
            List<string> columnClasses;

            if (this.GetParent<WebFormNode>().GridDataDefinitionType == WebFormGenerators_Enum.GridOfTheAC)
            {
                columnClasses = new List<string>(WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().ResponsiveMode, false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge));
            }
            else
            {
                columnClasses = new List<string>(WebLayoutHelper.GetHTMLColumnClasses(false));
            }

            // A null ConditionalCellClasses or an empty list falls through to the single plain
            // assignment in the else branch.
            if (ConditionalCellClasses != null && !ConditionalCellClasses.ConditionalClasses.IsEmpty())
            {
                // This string is built before rowClass is appended below, so the Case branches
                // never carry the row class.
                string columnClass = string.Join(" + !\" \" + ", columnClasses.Select(u => "\"" + u + "\"").ToArray());

                sb.AppendLine("Do Case");
                // Each conditional class becomes one Case, written in list order, whose
                // ColumnClass is the base classes followed by a space and StyleClass: plus that
                // entry's style.
                foreach (ConditionalThemeClass conditionalClass in ConditionalCellClasses.ConditionalClasses)
                {
                    sb.AppendLine("Case " + conditionalClass.Condition);
                    sb.AppendLine(columnVariable + ".ColumnClass = " + columnClass + " + !\" \" + StyleClass:" + conditionalClass.Style);
                }
                sb.AppendLine("Otherwise");

                // The row class is added only to the Otherwise branch; with base classes c1, c2
                // and row class r, that branch assigns "c1" + !" " + "c2" + !" " + "r".
                if (!string.IsNullOrEmpty(rowClass))
                {
                    columnClasses.Add(rowClass);
                }

                string defaultClass = string.Join(" + !\" \" + ", columnClasses.Select(u => "\"" + u + "\"").ToArray());

                sb.AppendLine(columnVariable + ".ColumnClass = " + defaultClass);
                sb.AppendLine("EndCase");
            }
            else
            {
                // Without conditional classes, an empty or null rowClass leaves only the base
                // classes in the assignment.
                if (!string.IsNullOrEmpty(rowClass))
                {
                    columnClasses.Add(rowClass);
                }

                string bodyCellClass = string.Join(" + !\" \" + ", columnClasses.Select(u => "\"" + u + "\"").ToArray());

                sb.AppendLine(columnVariable + ".ColumnClass = " + bodyCellClass);
            }
        }

        // Matched by key to the LanviRaDynamicComboCreateItem MethodDef, so its result becomes the
        // body of the generated CreateItem event.
        [BaseDesignerNodeMethodImplementer("LanviRaDynamicComboCreateItem")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GenerateLanviRaDynamicComboCreateItemEvent()
        {
            ControlInfoNode controlNode;

            // The assignment sits inside the condition, so controlNode is fetched only for a
            // dynamic combo box. The event is generated only when that child exists and
            // EnableAddItem is true, and otherwise null is returned.
            if (HasDynamicComboboxLanviRaControlType() &&
                (controlNode = this.GetChildByType<ControlInfoNode>()) != null &&
                controlNode.EnableAddItem == true)
            {
                StringBuilder sb = new StringBuilder();

                WebFormNode webformNode = this.GetParent<WebFormNode>() as WebFormNode;
                // The modal window settings come from the enclosing web form. A missing Service
                // passes null instead of a name.
                ControlsMethodsGenerator.AppendCodeFragment(
                    sb,
                    webformNode.GetProperty("ModalWindowOrigin"),
                    this.Node.GetId(),
                    webformNode.GetProperty("ModalWindow"),
                    webformNode.GetProperty("ModalWebComponent"),
                    controlNode.Service != null ? controlNode.Service.GetName() : null,
                    K2BDynamicComboBoxHelpers.GetIsVisibleProperty(controlNode.LanviRaControlTypeEditableComboBox));

                return sb.ToString();
            }

            return null;
        }

        // Writes the handler run when the modal window is confirmed. It requires a WebFormNode
        // parent and a ControlInfoNode child, since both are dereferenced without checks.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendModalConfirmedCode(StringBuilder sb)
        {
            WebFormNode webformNode = this.GetParent<WebFormNode>() as WebFormNode;
            ControlInfoNode controlNode = this.GetChildByType<ControlInfoNode>();

            // The SetValues method name is passed so that the confirmed code can refer to the
            // subroutine this node generates, together with the node's value expression and
            // Variable property.
            ControlsMethodsGenerator.AppendModalConfirmedFragment(
                sb,
                controlNode.LanviRaControlTypeEditableComboBox,
                false,
                webformNode.GetProperty("ModalEventProgramName"),
                webformNode.GetProperty("ModalEventReturnValues"),
                webformNode.GetProperty("ModalWindowOrigin"),
                controlNode.Service != null ? controlNode.Service.GetName() : null,
                this.GetMethodName("LanviRaDynamicComboSetValues"),
                webformNode.GetProperty("ModalWindow"),
                webformNode.GetProperty("ModalWebComponent"),
                this.ValueExpression,
                null,
                this.GetProperty("Variable"),
                this.Node.GetId());
        }

        // Counterpart of AppendModalConfirmedCode for cancellation. It uses the same modal
        // settings but passes no return values, value expression or SetValues method name.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendModalCancelledCode(StringBuilder sb)
        {
            WebFormNode webformNode = this.GetParent<WebFormNode>() as WebFormNode;
            ControlInfoNode controlNode = this.GetChildByType<ControlInfoNode>();

            ControlsMethodsGenerator.AppendModalCancelledFragment(
                sb,
                webformNode.GetProperty("ModalEventProgramName"),
                webformNode.GetProperty("ModalWindowOrigin"),
                controlNode.Service != null ? controlNode.Service.GetName() : null,
                webformNode.GetProperty("ModalWindow"),
                webformNode.GetProperty("ModalWebComponent"),
                this.Node.GetId());
        }

        // Appends the initialization for special control types. The combo or toggle block and the
        // date blocks are tested independently, so more than one fragment can be written.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendControlInfoInitialization(StringBuilder sb)
        {
            if (this.HasDynamicComboboxLanviRaControlType() || this.HasToggleLanviRaControlType())
            {
                ControlInfoNode comboControlNode = this.GetChildByType<ControlInfoNode>();
                // Resolves the name registered for the SetValues method definition, so the
                // initialization refers to the same subroutine
                // GenerateLanviRaDynamicComboSetValuesSubroutine produces.
                string setValuesMethod = (string)this.GetMethodName("LanviRaDynamicComboSetValues");

                ControlsMethodsGenerator.AppendCodeFragment(
                    sb,
                    comboControlNode.LanviRaControlTypeEditableComboBox,
                    setValuesMethod,
                    this.ControlName,
                    (string)comboControlNode.ItemValue,
                    (string)comboControlNode.ItemDescription,
                    (string)comboControlNode.CategoryValue,
                    (string)comboControlNode.CategoryDescription);
            }

            // The child is fetched again and null-checked here, because the date blocks run even
            // when the combo/toggle block did not.
            ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();

            // Only one of the two date branches can run, since each compares the same single
            // ControlType value.
            if (controlInfoNode != null && controlInfoNode.ControlType == ControlType_Enum.LanviRaDate)
            {
                // The data provider reference is resolved against the model. A missing reference,
                // or an object that is not a DataProvider, reaches the generator as null through
                // the as cast.
                KBObject dataProviderObject = controlInfoNode.DataProvider != null ? controlInfoNode.DataProvider.GetObject(this.Model) : null;
                string themeName = controlInfoNode.Theme != null ? controlInfoNode.Theme.GetName() : null;

                ControlsMethodsGenerator.AppendCodeFragment(
                    sb,
                    this.GetProperty("Variable"),
                    dataProviderObject as DataProvider,
                    themeName);
            }

            if (controlInfoNode != null && controlInfoNode.ControlType == ControlType_Enum.LanviRaDateTime)
            {
                // Date-time controls pass their format, minimum and maximum dates, the
                // show-seconds setting and the first day of the week straight to the generator.
                ControlsMethodsGenerator.AppendCodeFragment(
                    sb,
                    this.GetProperty("Variable"),
                    controlInfoNode.Format,
                    controlInfoNode.MinDate,
                    controlInfoNode.MaxDate,
                    controlInfoNode.ShowSeconds,
                    controlInfoNode.FirstDayOfWeek);
            }
        }

        // Reports whether the ControlInfoNode child is set to the dynamic combo box type. Callers
        // rely on the false result for a missing child, which lets them skip their own null check.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HasDynamicComboboxLanviRaControlType()
        {
            ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
            if (controlInfoNode == null)
            {
                return false;
            }

            return controlInfoNode.ControlType == ControlType_Enum.LanviRaDynamicComboBox;
        }
    }
}
