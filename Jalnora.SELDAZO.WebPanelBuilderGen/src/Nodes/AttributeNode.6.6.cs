/*
 * Describes an attribute placed in a web panel designer tree, declaring through its class
 * attributes the controls, variables and icons it owns, each named from a pattern built around its
 * internal name. FormVariables lazily yields the form variables the node needs, some only when the
 * node sits inside a grid, and tags each with a key declared by the VariableDef attributes.
 * GetCommands offers grid-only commands to add an order, filter or column filter, skipping any
 * that already exist. The conditional-class methods return style class names for left text, right
 * text and multipunch text, the last merging theme settings with fixed names.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Architecture.UIFramework.Controls;
using Jalnora.Genexus.Common.Objects.Properties;

using LanviRa.Resources;

using Jalnora.Genexus.Common.Objects;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Enums;
using Jalnora.SELDAZO.Common.Controls;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Controls.Base;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.Internal;
using Jalnora.SELDAZO.Common.Report;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef and VariableDef pairs a key with a name template holding an {InternalName}
    // placeholder, so for an internal name CustomerId the GridKey variable template reads
    // GridKey_CustomerId.
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
    //Controls
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "Table_Container_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "TextBlock_var_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "{InternalName}_var_RightText", true)]
    //Variables
    [VariableDef("GridKey", VariableVisibilityType_Enum.Internal, "GridKey_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Internal, "S_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.Internal, "Aggregation_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Internal, "IsVisible_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Internal, "SelectionSummary_{InternalName}", true)]
    //Icons definition
    [IconDefAttribute("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    [IconDefAttribute("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
    public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn
    {
        #region IWebFormGenerator interface 

        // Built with yield return, so the conditions are checked again and fresh Variable objects
        // are created on every enumeration; a caller that enumerates twice gets distinct
        // instances. The string passed with each variable is the key of one of the VariableDef
        // entries on the class.
        public IEnumerable<FormVariable> FormVariables
        {
            get
            {
                // A grid key variable is needed only when the attribute is the selected key and
                // the grid key must be shown; it takes its type from the attribute itself through
                // AttributeBasedOn.
                if (this.SelectedKey && this.NeedShowGridKey)
                {
                    Jalnora.Genexus.Common.Variable gridKeyVar = new Jalnora.Genexus.Common.Variable(varParts);
                    gridKeyVar.AttributeBasedOn = this.Attribute.GetObject(this.KBObject.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    yield return new FormVariable(gridKeyVar, "GridKey");
                }
                // The visibility flag is created only for visible nodes that need it, typed
                // Boolean and given an empty description.
                if (this.Visible && this.NeedsIsVisibleVariable())
                {
                    Jalnora.Genexus.Common.Variable isVisibleVar = new Jalnora.Genexus.Common.Variable(varParts);
                    isVisibleVar.Type = eDBType.Boolean;
                    isVisibleVar.Description = string.Empty;
                    yield return new FormVariable(isVisibleVar, "IsVisibleVariable");
                }
                // The row selection variable is also typed by the attribute, so it holds values of
                // the same kind as the column.
                if (this.GenerateRowSelectionVariable)
                {
                    Jalnora.Genexus.Common.Variable rowSelectionvar = new Jalnora.Genexus.Common.Variable(varParts);
                    rowSelectionvar.AttributeBasedOn = this.Attribute.GetObject(this.KBObject.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    yield return new FormVariable(rowSelectionvar, "RowSelectionVariable");
                }
                // Selection summary and aggregation apply only when some ancestor is a grid; a
                // null parent means the node is outside a grid and neither variable is yielded.
                BaseGridNode bgn = this.GetParent<BaseGridNode>();
                if (bgn != null)
                {
                    // The grid decides whether this attribute has a selection summary, so the
                    // check passes this node in.
                    if (bgn.HasSelectionSummary(this))
                    {
                        Jalnora.Genexus.Common.Variable selectionSummaryVariable = new Jalnora.Genexus.Common.Variable(varParts);
                        selectionSummaryVariable.AttributeBasedOn = this.Attribute.GetObject(this.KBObject.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                        yield return new FormVariable(selectionSummaryVariable, "SelectionSummaryVariable");
                    }
                    // Any aggregation setting other than No produces a numeric variable; the
                    // effective value is used rather than the raw property.
                    if (this.GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.No)
                    {
                        Jalnora.Genexus.Common.Objects.Attribute attNode = this.Attribute.GetObject(this.KBObject.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                        Jalnora.Genexus.Common.Variable aggregationVar = new Jalnora.Genexus.Common.Variable(varParts);
                        aggregationVar.Type = eDBType.NUMERIC;
                        aggregationVar.Decimals = attNode.Decimals;
                        aggregationVar.Signed = attNode.Signed;
                        // Picture comes from the domain when the attribute is based on one,
                        // otherwise from the attribute's own picture.
                        if (attNode.DomainBasedOn == null)
                            aggregationVar.Picture = attNode.Picture;
                        else
                            aggregationVar.Picture = attNode.DomainBasedOn.Picture;
                        // Length is set to the model's MAX_NUMERIC_LEN property instead of the
                        // attribute's length, while decimals and sign still follow the attribute.
                        aggregationVar.Length = ((PropertiesObject)this.KBObject.Model.Properties).GetPropertyValue<int>("MAX_NUMERIC_LEN");
                        yield return new FormVariable(aggregationVar, "AggregationVariable");
                    }
                }
            }
        }
        #endregion // IWebFormGenerator interface

        #region IGetCommands interface

        // Outside a grid the sequence is empty. Inside one, each command appears only while its
        // target does not exist yet, so an attribute already ordered on its column title gets no
        // add-order command, and one with a column filter gets no add-column-filter command.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (this.IsInsideParentType<BaseGridNode>())
            {
                if (!this.ShouldGenerateOrderOnColumnTitle())
                    yield return new AddOrderFromAttributeCommand();
                if (!this.DetailedSectionFilterExistsForAttribute())
                    yield return new AddFilterFromAttributeCommand();
                if (!this.ColumnFilterExistsForAttribute())
                    yield return new AddColumnFilterFromAttributeCommand();
            }
        }
        #endregion // IGetCommands interface

        #region Conditional columns

        // Classes are looked up for the attribute resolved through AttributeBasedOnRef, so the
        // offered left text classes depend on that attribute.
        public string[] GetAvailableConditionalColumnClasses()
        {
            return CommonHelpers.GetLeftTextClasses(Attribute.AttributeBasedOnRef.GetAttribute());

        }

        // Same lookup as the left text classes, but returning the right text classes for the
        // resolved attribute.
        public string[] GetAvailableConditionalRightTextClasses()
        {
            return CommonHelpers.GetRightTextClasses(Attribute.AttributeBasedOnRef.GetAttribute());

        }


        // Theme classes from the WebPanelDesignerSettings of the root's model context come first,
        // followed by the seven fixed names. Concat keeps both orders and does not remove a name
        // that appears in both lists; for example, two theme classes give a nine-element array.
        public string[] GetAvailableConditionalMultipunchTextClasses()
        {
            WebPanelDesigner webPanelRoot = this.Root as WebPanelDesigner;
            WebPanelDesignerSettings workWithSetting = Services.Settings.GetSettings<WebPanelDesignerSettings>(webPanelRoot.ModelContext);
            string[] classes = new string[7]{ 
        "PromptLeftImage", 
        "PromptRightImage", 
        "ImageLeftPrompt",
        "ImageRightPrompt",
        "LeftText",
        "RightText",
        "MultipunchText"};
            string[] themeClasses = workWithSetting.AvailableConditionalClasses.Select(mi => mi.ClassName).ToArray();
            return themeClasses.Concat(classes).ToArray();

        }
        #endregion
    }
}
