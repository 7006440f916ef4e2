/*
 * Defines the designer node for a variable of structured data type placed on a web panel, and
 * declares through attributes its node kind, icons, and the name templates of the controls,
 * events, methods and variables it may emit, each template keyed by a short name and built around
 * {InternalName}. Form generation is handed to the static SDTVariableNodeGenerator. The node
 * answers a few computed property values and defaults itself and defers the rest to the base node
 * or the property definitions. When the node sits in a grid, it yields extra per-row variables
 * under the same keys used in the VariableDef attributes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common;

using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Entities.SDT;
using Artech.Genexus.Common.Parts.SDT;
using Resx = Jalnora.SELDAZO.WebPanelBuilderGen.Properties.Resources;

using SELDAZO.Packages.Editors.Controls.V1.ControlDesigner.Descriptors;

using Jalnora.SELDAZO.Common.CodeParseHelpers;
using Jalnora.SELDAZO.UI.Controls;
using LanviRa.Resources;
using Jalnora.SELDAZO.UI;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The keys declared here, such as "IsVisibleSDTVariable" or "RowSelectionVariable", are the
    // same strings passed to FormVariable below, so renaming one side without the other breaks the
    // link between a generated variable and its name template.
    [NodeDefinition("SDTVariable",
        false,
        "LanviRa.Resources.Icons, SDT", typeof(Icons),
        CaptionProperties = "SDT:Field",
        ImageProperties = "ElementRelativePosition:Visible:Required",
        InternalNameDescription = "Name",
        InternalNameVisible = false)]

    [ControlDef("ContextHelpImage", ControlType_Enum.HTML, ControlVisibilityType_Enum.SourceCode, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.HTML, ControlVisibilityType_Enum.SourceCode, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.HTML, ControlVisibilityType_Enum.SourceCode, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.HTML, ControlVisibilityType_Enum.SourceCode, "{InternalName}_var_RightText", true)]
    [ControlDef("TableContainer", ControlType_Enum.HTML, ControlVisibilityType_Enum.SourceCode, "Table_Container_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.HTML, ControlVisibilityType_Enum.SourceCode, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.HTML, ControlVisibilityType_Enum.SourceCode, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.HTML, ControlVisibilityType_Enum.SourceCode, "{InternalName}_ColumnsFilterSection", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.GxEvent, MethodVisibilityType_Enum.SourceCode, "'{InternalName}_SetValues'", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.SDTMethod, MethodVisibilityType_Enum.SourceCode, "&{InternalName}.CreateItem", true)]
    [ControlDef("Label", ControlType_Enum.HTML, ControlVisibilityType_Enum.SourceCode, "TextBlock_var_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.HTML, ControlVisibilityType_Enum.SourceCode, "SDTVar_{InternalName}", true)]

    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.SourceCode, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.SourceCode, "GridKey_{InternalName}", true)]
    [VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.SourceCode, "{InternalName}_DynamicComboCategoryValue", true)]
    [VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.SourceCode, "{InternalName}_SourceDPItem", true)]
    [VariableDef("MatchCount", VariableVisibilityType_Enum.SourceCode, "{InternalName}_MatchCount", true)]
    [VariableDef("Iterator", VariableVisibilityType_Enum.SourceCode, "{InternalName}_Iterator", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.SourceCode, "S_{InternalName}", true)]
    [VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.SourceCode, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.SourceCode, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.SourceCode, "SelectionSummary_{InternalName}", true)]

    [IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(Icons))]
    [IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(Icons))]
    [IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons))]
    [IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons))]
    [IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons))]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator,
        IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator,
        IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator,
        IStandardGridDataColumn, IStandardGridColumn
    {
        #region Implementation of IWebFormGenerator
        // All generation work happens in SDTVariableNodeGenerator, which receives this node as its
        // only input.
        protected override void OnWebFormGenerate()
        {
            SDTVariableNodeGenerator.DoGenerate(this);
        }
        #endregion

        #region Implementation of IAbstractWebFormGenerator
        // Runs at the end of the abstract form pass and always uses the vertical layout routine of
        // the generator, whatever the surrounding layout.
        public void OnAbstractWebFormEnd()
        {
            SDTVariableNodeGenerator.DoAbstractWebFormGenerate_VerticalLayout(this);
        }
        #endregion

        #region Overrides of BaseDesignerNode
        // Only CustomizedGridColumnClass is computed here, and any other name goes to the base
        // implementation.
        public override object GetValue(string propertyName)
        {
            switch (propertyName)
            {
                case "CustomizedGridColumnClass":
                    // Checks only the direct parent: a node directly under a GridPropertiesNode
                    // yields "2", while a node nested one level deeper yields "1".
                    return (this.Parent is GridPropertiesNode) ? "2" : "1";
            }            
            return base.GetValue(propertyName);
        }
        #endregion

        #region Implementation of INodeGetDefaultValue

        // Supplies defaults when a property has no explicit value, and the two caption class
        // properties are computed from this node's context instead of the property definition.
        public object GetDefaultValue(string propertyName)
        {
            switch (propertyName)
            {
                case "CustomizedLabelCaptionClass":
                    return CommonHelpers.GetLeftTextClasses(this);
                case "CustomizedDataItemCaptionClass":
                    return CommonHelpers.GetRightTextClasses(this);
                default:
                    // The definition default is evaluated against WorkingDefinition, and a
                    // non-string result becomes null through the as cast.
                    string defaultValue = Property.Find(propertyName).GetDefaultValue(WorkingDefinition) as string;
                    // Surrounding whitespace is removed, so a stored default of " Title " is
                    // returned as "Title".
                    return defaultValue != null ? defaultValue.Trim() : null;
            }
        }

        #endregion

        #region Implementation of IVariablesGenerator

        // Lazy iterator that yields from zero to four variables, in a fixed order. The four
        // conditions are checked independently of each other. Each variable starts from varPart
        // and is tagged with a key that must match a VariableDef attribute on this class.
        public IEnumerable<FormVariable> GetGridVariables(string varPart)
        {
            var sdt = this;

            // Both flags must hold, so a hidden node never gets the visibility variable even if
            // NeedsIsVisibleVariable is true.
            if (sdt.Visible && sdt.NeedsIsVisibleVariable())
            {
                var isVisibleBool = new Variable(varPart);
                isVisibleBool.Type = eDBType.Boolean;
                yield return new FormVariable(isVisibleBool, "IsVisibleSDTVariable");
            }

            // Requires the node to be the selected key and the grid key to be shown.
            if (sdt.SelectedKey && sdt.NeedShowGridKey)
            {
                var gridKeySDT = new Variable(varPart);
                // Prepared through the same DefineVariableBasedOnSDTITem call as the row selection
                // and summary variables, so all three share one setup.
                DefineVariableBasedOnSDTITem(gridKeySDT);
                yield return new FormVariable(gridKeySDT, "GridKeySDT");
            }

            if (sdt.GenerateRowSelectionVariable)
            {
                var rowSelectionVariable = new Variable(varPart);
                DefineVariableBasedOnSDTITem(rowSelectionVariable);
                yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
            }

            // If no BaseGridNode is found, parentGrid is null and the summary check is skipped, so
            // no summary variable is yielded.
            var parentGrid = sdt.GetParent<BaseGridNode>();
            if (parentGrid != null && parentGrid.ContainsGridItemInSummary(sdt))
            {
                var selectionSummaryVariable = new Variable(varPart);
                DefineVariableBasedOnSDTITem(selectionSummaryVariable);
                yield return new FormVariable(selectionSummaryVariable, "SelectionSummaryVariable");
            }
        }

        #endregion

        #region IGetAvailableConditionalColumnClasses Members

        // Returns the list stored in the settings unchanged, so every node given the same settings
        // offers the same classes.
        public System.Collections.IList GetAvailableConditionalColumnClasses(Settings.WebPanelDesignerSettings setting)
        {
            return setting.AvailableConditionalClasses;
        }

        #endregion

        #region ICustomizableColumn Members

        // All three column-related properties return the same string, which names the
        // CustomizedGridColumnClass property whose value GetValue computes.
        public string StyleClassProperty
        {
            get
            {
                return "StyleClass:" + "CustomizedGridColumnClass";
            }
        }

        public string GridColCntClass
        {
            get
            {
                return "StyleClass:" + "CustomizedGridColumnClass";
            }
        }

        public string GridItemClass
        {
            get
            {
                return "StyleClass:" + "CustomizedGridColumnClass";
            }
        }

        // Row styling points at CustomizedGridRowClass, which is separate from the column class
        // used by the three properties above.
        public string GridRowClass
        {
            get
            {
                return "StyleClass:" + "CustomizedGridRowClass";
            }
        }
        #endregion

        #region IVariablesDefinition Members

        // Always yields ControlInfoNode. PopOverNode is added only when the node is read-only, so
        // the set of definition types follows the Readonly flag at the moment the iterator is
        // enumerated.
        public IEnumerable<Type> GetVariablesDefinition()
        {
            yield return typeof(ControlInfoNode);
            if (Readonly)
                yield return typeof(PopOverNode);
        }
        #endregion

    }
}
