/*
 * Lazily builds the extra form variables that an attribute node in the designer needs, each one
 * tagged with the name of one of the VariableDef entries declared on the class. Variables tied to
 * the node alone (grid key, visibility flag, row selection) are checked first. The selection
 * summary and aggregation variables need a parent grid, so enumeration stops early when the node
 * has none. Each call to MoveNext resumes after the last yield, and every pass over the sequence
 * creates new Variable objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop.UI;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Locations;
using Artech.Architecture.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Collections;
using Artech.Architecture.Common.Events;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Parts.WebForm;
using LanviRa.Utils.BitMap;
using Artech.Architecture.Common.Objects.UI;
using KBIcons = LanviRa.Resources.Icons;
using Artech.Common.Framework.UI;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ControlDef and VariableDef attributes declare named controls and variables with name
    // templates that hold an {InternalName} placeholder; the second argument passed to
    // FormVariable below must match one of these VariableDef names.
    [ControlDef("Label", ControlType_Enum.DataRelative, ControlVisibilityType_Enum.ProgrammaticallyVisible, "TextBlock_var_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.DataRelative, ControlVisibilityType_Enum.ProgrammaticallyVisible, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.DataRelative, ControlVisibilityType_Enum.ProgrammaticallyVisible, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.DataRelative, ControlVisibilityType_Enum.ProgrammaticallyVisible, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.DataRelative, ControlVisibilityType_Enum.ProgrammaticallyVisible, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.DataRelative, ControlVisibilityType_Enum.ProgrammaticallyVisible, "{InternalName}_var_RightText", true)]
    [ControlDef("LeftText", ControlType_Enum.DataRelative, ControlVisibilityType_Enum.ProgrammaticallyVisible, "{InternalName}_var_LeftText", true)]
    [ControlDef("TableContainer", ControlType_Enum.DataRelative, ControlVisibilityType_Enum.ProgrammaticallyVisible, "Table_Container_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.DataRelative, ControlVisibilityType_Enum.ProgrammaticallyVisible, "TextBlock_var_Required_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.ProgrammaticallyVisible, "Aggregation_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.ProgrammaticallyVisible, "S_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.ProgrammaticallyVisible, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.ProgrammaticallyVisible, "IsVisible_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.ProgrammaticallyVisible, "SelectionSummary_{InternalName}", true)]
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(KBIcons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(KBIcons))]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(KBIcons))]
    public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
    {
        // This is an explicit interface implementation, so it can only be called through an
        // IVariablesGenerator reference; as an iterator, none of its body runs until the result is
        // enumerated.
        IEnumerable<FormVariable> IVariablesGenerator.GetFormVariables(VariablesPart varPart)
        {
            // One local is reused for every variable, but each branch assigns a new instance
            // before yielding, so variables already handed to the caller are never changed by
            // later steps.
            Jalnora.Genexus.Common.Variable variable;
            {
                AttributeNode attNode = this;

                // A grid key variable is only produced when both SelectedKey and NeedShowGridKey
                // are set; it takes its type from the node's attribute, looked up in the designer
                // part's model.
                if (attNode.SelectedKey && attNode.NeedShowGridKey)
                {
                    variable = new Jalnora.Genexus.Common.Variable(varPart);
                    variable.AttributeBasedOn = attNode.Attribute.GetKBObject(attNode.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    yield return new FormVariable(variable, "GridKey");
                }

                // Hidden nodes never get a visibility variable, even when NeedsIsVisibleVariable
                // would ask for one; the flag is a Boolean with an empty description.
                if (attNode.Visible && attNode.NeedsIsVisibleVariable())
                {
                    variable = new Jalnora.Genexus.Common.Variable(varPart);
                    variable.Type = eDBType.BOOLEAN;
                    variable.Description = string.Empty;
                    yield return new FormVariable(variable, "IsVisibleVariable");
                }

                // The row selection variable is based on the same attribute as the grid key, so it
                // carries the attribute's type.
                if (attNode.GenerateRowSelectionVariable)
                {
                    variable = new Jalnora.Genexus.Common.Variable(varPart);
                    variable.AttributeBasedOn = attNode.Attribute.GetKBObject(attNode.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    yield return new FormVariable(variable, "RowSelectionVariable");
                }

                // Stopping here skips only the two grid-dependent variables below; anything
                // yielded above has already reached the caller.
                BaseGridNode gridNode = attNode.GetParent<BaseGridNode>();
                if (gridNode == null)
                    yield break;

                // Added only when the parent grid lists this node among its summary items.
                if (gridNode.ContainsGridItemInSummary(attNode))
                {
                    variable = new Jalnora.Genexus.Common.Variable(varPart);
                    variable.AttributeBasedOn = attNode.Attribute.GetKBObject(attNode.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    yield return new FormVariable(variable, "SelectionSummaryVariable");
                }

                // Any aggregation setting other than None produces a numeric variable that copies
                // decimals and sign from the attribute rather than basing itself on it.
                if (attNode.GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.None)
                {
                    Jalnora.Genexus.Common.Objects.Attribute attribute = attNode.Attribute.GetKBObject(attNode.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    variable = new Jalnora.Genexus.Common.Variable(varPart);
                    variable.Type = eDBType.NUMERIC;
                    variable.Decimals = attribute.Decimals;
                    variable.Signed = attribute.Signed;

                    IPropertyBag bag;
                    // When the attribute is based on a domain, the formatting settings are read
                    // from the domain instead of the attribute.
                    if (attribute.DomainBasedOn != null)
                        bag = attribute.DomainBasedOn;
                    else
                        bag = attribute;

                    ATT.SetThousandSeparator(variable, ATT.GetThousandSeparator(bag));
                    ATT.SetLeftFill(variable, ATT.GetLeftFill(bag));
                    // The prefix is copied only when one is set, so an empty prefix leaves the new
                    // variable's default in place.
                    if (!string.IsNullOrEmpty(ATT.GetPrefix(bag)))
                    {
                        ATT.SetPrefix(variable, ATT.GetPrefix(bag));
                    }
                    // The length comes from the knowledge base's MAX_NUMERIC_LEN property rather
                    // than from the attribute, while decimals and sign keep the attribute's
                    // values.
                    variable.Length = attNode.Model.KB.Properties.GetPropertyValue<int>("MAX_NUMERIC_LEN");
                    yield return new FormVariable(variable, "AggregationVariable");
                }
                yield break;
            }
        }

    }
}
