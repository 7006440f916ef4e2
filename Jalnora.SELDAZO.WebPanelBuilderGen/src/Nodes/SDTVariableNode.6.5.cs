/*
 * Generates the code text that an SDT variable node contributes to a web panel: the dynamic combo
 * set-values subroutine and create-item event, the modal confirmed and cancelled handlers, and the
 * grid column header and cell class assignments. Each generator reads named property values from
 * this node, from its child ControlInfoNode and from the first WebFormNode among its dependencies.
 * It passes them to helper methods that append text to a StringBuilder, or it builds the text
 * itself. The set-values subroutine is also regenerated inside the modal confirmed code. The
 * column class methods join a list of CSS class literals into one space-separated expression.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml.Serialization;

using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Core.UI;
using Jalnora.Common.Collections;
using Jalnora.Common.Framework.IO;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;

using Jalnora.Genexus.Common.Objects;

using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Exceptions;

using Jalnora.GXplorer.Common.Commands;

using Jalnora.Architecture.UI.Framework.Designer;
using Jalnora.Architecture.UI.Framework.Commands;
using Jalnora.Architecture.UI.Framework.Helpers;
using Jalnora.Architecture.UI.Framework.Packages;
using Jalnora.Architecture.UI.Framework.Services;

using Jalnora.Common.Properties;

using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Attributes;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.BuildHelpers;
using Jalnora.SELDAZO.Common.App;
using Jalnora.SELDAZO.Common.Helpers.DynamicControl;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;

using LanviRa.Utils;

using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every VariableDef, ControlDef and MethodDef name carries an {InternalName} placeholder. The
    // two MethodDef keys match the BaseDesignerNodeMethodImplementer keys on the two generator
    // methods below.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(Icons))]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons))]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons))]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons))]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(Icons))]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Generated, "SelectionSummary_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Generated, "S_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Generated, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Generated, "{InternalName}_SourceDPItem", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Generated, "GridKey_{InternalName}", true)]
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Generated, "{InternalName}_DynamicComboCategoryValue", true)]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Generated, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.Generated, "{InternalName}_MatchCount", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Generated, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("Iterator", VariableVisibilityType_Enum.Generated, "{InternalName}_Iterator", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Generated, ControlVisibilityType_Enum.Generated, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Generated, ControlVisibilityType_Enum.Generated, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("TableContainer", ControlType_Enum.Generated, ControlVisibilityType_Enum.Generated, "Table_Container_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Generated, ControlVisibilityType_Enum.Generated, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Generated, ControlVisibilityType_Enum.Generated, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Generated, ControlVisibilityType_Enum.Generated, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("Label", ControlType_Enum.Generated, ControlVisibilityType_Enum.Generated, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Generated, ControlVisibilityType_Enum.Generated, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Generated, ControlVisibilityType_Enum.Generated, "{InternalName}_var_RightText", true)]
	[ControlDef("Variable", ControlType_Enum.Generated, ControlVisibilityType_Enum.Generated, "SDTVar_{InternalName}", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Generated, "'{InternalName}_SetValues'", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "&{InternalName}.CreateItem", true)]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
    {
        /// <summary>
        /// Returns null unless the control type is a dynamic combobox or a toggle.
        /// AppendModalConfirmedCode forwards this result even when it is null.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("LanviRaDynamicComboSetValues")]
        public string GenerateLanviRaDynamicComboSetValuesSubroutine()
        {
            if (HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType())
            {
                // The child ControlInfoNode is required on this path, because its typed file name
                // is read without a check.
                ControlInfoNode node = GetChildByType<ControlInfoNode>();
                // These keys are the VariableDef names declared on the class, while DomainElement
                // is not one of them.
                string comboBoxValuesFromException = (string)GetPropertyValue("SELDAZODynamicComboValues");
                string addItemCondition = (string)GetPropertyValue("SELDAZODynamicComboCategoryValue");
                string valuesSource = (string)GetPropertyValue("SELDAZODynamicComboValue");
                string itemsSDT = (string)GetPropertyValue("SELDAZODynamicComboSourceDPItem");
                string expandedGridLevelAtt = (string)GetPropertyValue("DomainElement");
                string comboBoxIterator = (string)GetPropertyValue("Iterator");
                string matchCount = (string)GetPropertyValue("MatchCount");
                StringBuilder pattern = new StringBuilder();
                // All collected names go to the shared helper in a single call, which appends the
                // whole subroutine to pattern.
                DynamicComboHelpers.AppendSetValuesSubroutine(pattern, NameForCode, node.GetTypedFileName(), node,
                    comboBoxValuesFromException, addItemCondition, valuesSource, null, itemsSDT,
                    ControlName, false, TypeInfo, expandedGridLevelAtt, null, matchCount, comboBoxIterator);
                return pattern.ToString();
            }
            return null;
        }

        /// <summary>
        /// Only dynamic comboboxes get this event, not toggles, and only when the child control has
        /// a modal. Every other case returns null.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("LanviRaDynamicComboCreateItem")]
        public string GenerateLanviRaDynamicComboCreateItemEvent()
        {
            ControlInfoNode node = GetChildByType<ControlInfoNode>();
            if (HasDynamicComboboxLanviRaControlType() && node != null && node.HasModal())
            {
                // First() throws when no WebFormNode is reachable, so this path requires the node
                // to sit within a web form. The modal settings are read from that form.
                WebFormNode thisWebFormNode = this.GetNodesInDependencyWithin((n) => (n as WebFormNode) != null).First() as WebFormNode;
                StringBuilder rtn = new StringBuilder();
                DynamicComboHelpers.AppendCreateItemEvent(rtn,
                    thisWebFormNode.GetPropertyValue("ModalWindowOrigin"),
                    GetPropertyValue("Iterator"),
                    thisWebFormNode.GetPropertyValue("ModalWindow"),
                    thisWebFormNode.GetPropertyValue("ModalWebComponent"),
                    node.WebForm,
                    node.GetForm());
                return rtn.ToString();
            }
            return null;
        }

        /// <summary>
        /// Builds the handler for a confirmed modal from the enclosing form's modal settings, this
        /// node's value expression and its Variable and Iterator names. The set-values subroutine
        /// text is generated again and passed along, and it is null for control types other than
        /// dynamic combobox or toggle.
        /// </summary>
        internal void AppendModalConfirmedCode(StringBuilder sb)
        {
            // Like the create-item event, this requires a WebFormNode among the dependencies,
            // otherwise First() throws.
            WebFormNode webForm = this.GetNodesInDependencyWithin((n) => (n as WebFormNode) != null).First() as WebFormNode;
            ControlInfoNode node = this.GetChildByType<ControlInfoNode>();
            sb.Append(node.WebForm.CreateModalConfirmedCode(node, node.LanviRaControlType, false, 
                webForm.GetPropertyValue("ModalEventProgramName"), 
                webForm.GetPropertyValue("ModalEventReturnValues"), 
                webForm.GetPropertyValue("ModalWindowOrigin"), 
                node.WebForm,
                this.GenerateLanviRaDynamicComboSetValuesSubroutine(), 
                webForm.GetPropertyValue("ModalWindow"), 
                webForm.GetPropertyValue("ModalWebComponent"), 
                this.ValueExpression,
                null,
                this.GetPropertyValue("Variable"), 
                this.GetPropertyValue("Iterator")));
        }

        /// <summary>
        /// This is the cancelled counterpart, and it takes fewer inputs: no return values, no value
        /// expression and no set-values text.
        /// </summary>
        internal void AppendModalCancelledCode(StringBuilder sb)
        {
            WebFormNode webForm = this.GetNodesInDependencyWithin((n) => (n as WebFormNode) != null).First() as WebFormNode;
            ControlInfoNode node = GetChildByType<ControlInfoNode>();
            sb.Append(node.WebForm.CreateModalCancelledCode(node, webForm.GetPropertyValue("ModalEventProgramName"), 
                webForm.GetPropertyValue("ModalWindowOrigin"),
                node.WebForm,
                webForm.GetPropertyValue("ModalWindow"),
                webForm.GetPropertyValue("ModalWebComponent"),
                this.GetPropertyValue("Iterator")));
        }

        /// <summary>
        /// Emits exactly one line, which assigns the column header class of the generated variable
        /// from this column's size classes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            // This is the generated variable name declared by the VariableDef "Variable", and it
            // prefixes the emitted assignment.
            var variableName = (string)GetPropertyValue("Variable");
            List<string> outSizeClasses;
            // Warning: HTML grid implemented based on WWP spacings (as this is an HTML specific class_)
            if (WebFormGenerators_Enum.GeneXus == GetWebFormDir().GetWWPDir().GetWebFormGenerator())
            {
                // This branch ignores the ShowIn flags and the sibling columns.
                outSizeClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
            }
            else
            {
                // Responsive classes depend on all children of the parent GridNode and on the four
                // ShowIn flags. GetParent must find a GridNode here.
                outSizeClasses = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().Children, false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }
            // Each class is quoted, and the classes are joined with a space literal. For
            // ["c1","c2"] the result is "c1" + !" " + "c2".
            var responsiveClassCode = string.Join(" + !\" \" + ", outSizeClasses.Select(item => "\"" + item + "\"").ToArray());

            sb.AppendLine($"{variableName}.ColumnHeaderClass = {responsiveClassCode}");
        }

        /// <summary>
        /// Emits the cell class assignment for this column. Without conditional classes it emits
        /// one line. Otherwise it emits a Do Case block with one Case per condition and an
        /// Otherwise that falls back to the base classes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            var variableName = (string)GetPropertyValue("Variable");
            List<string> outColumnClasses;
            // Warning: HTML grid implemented based on WWP spacings (as this is an HTML specific class_)
            if (WebFormGenerators_Enum.GeneXus == GetWebFormDir().GetWWPDir().GetWebFormGenerator())
            {
                // This uses the same generator choice as the header method, so header and cells
                // get matching size classes.
                outColumnClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
            }
            else
            {
                outColumnClasses = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().Children, false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }

            // A null ConditionalCellClasses and an empty condition list are treated alike and take
            // the single-assignment path.
            if (ConditionalCellClasses is null || ConditionalCellClasses.ConditionalClasses.IsEmpty())
            {
                // A blank or whitespace rowClass is skipped, so no empty class literal is
                // appended.
                if (!string.IsNullOrWhiteSpace(rowClass))
                {
                    outColumnClasses.Add(rowClass);
                }
                // Example: with classes ["c1"] and rowClass "r", this emits V.ColumnClass = "c1" +
                // !" " + "r".
                var responsiveClassCode = string.Join(" + !\" \" + ", outColumnClasses.Select(item => "\"" + item + "\"").ToArray());
                sb.AppendLine($"{variableName}.ColumnClass = {responsiveClassCode}");
                return;
            }

            // The base expression is built before rowClass is added, so the Case branches never
            // include rowClass.
            var conditionalClass = string.Join(" + !\" \" + ", outColumnClasses.Select(item => "\"" + item + "\"").ToArray());

            sb.AppendLine("Do Case");
            foreach (var condition in ConditionalCellClasses.ConditionalClasses)
            {
                // The condition object is written through its string form. Its ConditionalClass
                // then follows the StyleClass: prefix on the next line.
                sb.AppendLine($"Case {condition}");
                // Example: with classes ["c1"] and a condition whose class is Hi, the branch emits
                // V.ColumnClass = "c1" + !" " + StyleClass:Hi.
                sb.AppendLine($"{variableName}.ColumnClass = {conditionalClass} + !\" \" + StyleClass:{condition.ConditionalClass}");
            }
            // Only the Otherwise branch adds rowClass, so a matching condition replaces the row
            // class rather than adding to it.
            sb.AppendLine("Otherwise");
            if (!string.IsNullOrWhiteSpace(rowClass))
            {
                // This mutates outColumnClasses, which is why the expression is rebuilt on the
                // next line rather than reusing conditionalClass.
                outColumnClasses.Add(rowClass);
            }
            conditionalClass = string.Join(" + !\" \" + ", outColumnClasses.Select(item => "\"" + item + "\"").ToArray());
            sb.AppendLine($"{variableName}.ColumnClass = {conditionalClass}");
            // Closes the case block opened before the loop, and the block holds one Case per
            // condition in list order.
            sb.AppendLine("EndCase");
        }
    }
}
