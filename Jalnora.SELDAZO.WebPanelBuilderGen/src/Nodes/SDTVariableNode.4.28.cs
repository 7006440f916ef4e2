/*
 * Declares the form variables for an SDT variable node in the web panel designer, finds the SDT
 * and level it belongs to by climbing its parent nodes, and appends generated code lines to
 * StringBuilders. GetVariables picks what to declare from VariableTypeOption and the node's place
 * in the tree. AppendInitializationCode emits hiding and context help code.
 * AppendLoadEventInitializationCode emits the context help that
 * ContextHelpIsInitializedInLoadEvent leaves out of the initialization path. Both read the
 * generator kind from the root WebFormNode, so the root must be a WebFormNode.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Udm.Framework;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The keys "Variable", "ContextHelpImage", "TableContainer" and "ColumnsFilterSection"
    // declared here are the ones this file passes to GetControlName.
    [NodeDefinitionAttribute("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Generated, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Generated, ControlVisibilityType_Enum.Private, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Generated, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.Generated, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.Generated, ControlVisibilityType_Enum.Private, "SDTVar_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Generated, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Generated, ControlVisibilityType_Enum.Private, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RightText", ControlType_Enum.Generated, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Generated, ControlVisibilityType_Enum.Private, "{InternalName}_GridSettingsContainer", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Generated, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator,
        INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn
    {
        // The three special type options each yield exactly one variable and end the iteration.
        // Any other option may yield the SDT-typed variable and then the visibility flag variable,
        // in that order.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
            string name = Variable;
            switch (VariableTypeOption)
            {
                case SDTVariableTypeOption_Enum.SelectionVariable:
                    {
                        // The selection variable's type depends only on whether just whole-row
                        // selection is allowed.
                        bool onlyRows = this.OnlyAllowSelectAllRows;

                        string varType = SelectionVariableNode.GetVariableType(onlyRows);

                        yield return new FormVariable(name, varType, this);
                        // Without this yield break the selection case would fall through to the
                        // SDT declaration and visibility flag below.
                        yield break;
                    }

                case SDTVariableTypeOption_Enum.VisibilityVariable:
                    {
                        yield return new FormVariable(name, MyKBObjects.Boolean, this);
                        yield break;
                    }

                case SDTVariableTypeOption_Enum.GridKeyVariable:
                    {
                        yield return new FormVariable(name, MyKBAttributes.Character1, this);
                        yield break;
                    }
            }

            // A Core variable is declared only when it has at least one attribute filter, so Core
            // with zero filters declares nothing here. Any other option is declared unless the
            // node sits inside a grid columns node.
            bool declareSDTVariable = VariableTypeOption == SDTVariableTypeOption_Enum.Core
                ? GetAttributeFilterCount() > 0
                : !IsInsideGridColumnsNode();

            if (declareSDTVariable)
            {
                SDT outSDT = GetSDTFromReference(this.SDT);
                if (outSDT == null)
                {
                    // Ending the iterator here also skips the visibility flag variable below, so
                    // an unresolved SDT yields no variables at all.
                    yield break;
                }

                // When variables are forced to global location the SDT variable becomes
                // InputOutput; otherwise its direction is left as Any. Its type name comes from
                // the SDT's ProcessVariableTypeKey property.
                bool forceGlobal = varParts.VariablesLocation == VariablesPart.VariablesLocationInPatterns.ForceGlobalVariable;
                yield return new FormVariable(name, outSDT.GetPropertyValueString(MyKBObjects.ProcessVariableTypeKey), forceGlobal ? ParameterModelDirection.InputOutput : ParameterModelDirection.Any, this);
            }

            if (NeedsIsVisibleVariable())
            {
                // The flag's name is InternalName followed by IsVisibleSDTVariablePostFix.
                yield return new FormVariable(InternalName + IsVisibleSDTVariablePostFix, MyKBObjects.Boolean, this);
            }
        }

        // True only when the nearest GridNode ancestor both allows runtime column selection and
        // persists that selection; no GridNode ancestor means false.
        private bool NeedsIsVisibleVariable()
        {
            GridNode gridNode = this.GetParent<GridNode>();
            if (gridNode == null || !gridNode.AllowRuntimeColumnSelection)
            {
                return false;
            }

            return gridNode.PersistColumnSelection;
        }

        public string GetColumnFiltersSectionControlName()
        {
            string varReturn = (string)this.GetControlName("ColumnsFilterSection");
            return varReturn;
        }

        // A BaseGridNode ancestor is returned only if it lists this node among its
        // GridSDTVariables; a node placed under a grid but not registered there gets null.
        public BaseGridNode GetBaseGridNodeIfInsideGrid()
        {
            BaseGridNode gridNode = this.GetParent<BaseGridNode>();
            if (gridNode != null && gridNode.GridSDTVariables.Contains((IGridSDTVariableNode)this))
            {
                return gridNode;
            }

            return null;
        }

        // Returns null for a null reference, for a reference that does not resolve in the model,
        // or for an object that is not an SDT.
        public SDT GetSDTFromReference(KBObjectReference objref)
        {
            KBObject kbObject = null;
            if (objref != null && (kbObject = objref.GetKBObject(this.Instance.Model)) != null && kbObject is SDT)
            {
                return (SDT)kbObject;
            }

            return null;
        }

        public string GetVariableSDT()
        {
            BaseDesignerNode baseDesignerNode = (BaseDesignerNode)this.Parent;
            if (baseDesignerNode == null)
            {
                // A node without a parent cannot name its SDT, so this throws with the node's
                // Field in the message.
                throw new WebPanelDesignerException(string.Format(Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Properties.WebPanelBuilderMsg.MustSelectSDT, this.Field));
            }

            return GetVariableSDT(baseDesignerNode);
        }

        // Climbs parents recursively. An SDT grid returns its full level name, while a non-SDT
        // grid defers to its parent. An AttributesNode with a level returns the full level name,
        // and one without defers upward. A LayoutContentNode with an SDT returns the SDT name. Any
        // other node, including a null parent reached by climbing, yields an empty string.
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            if (baseDesignerNode is BaseGridNode)
            {
                BaseGridNode grid = baseDesignerNode as BaseGridNode;
                if (grid.IsSDTGrid)
                {
                    return grid.SDTLevelFullName;
                }

                return GetVariableSDT((BaseDesignerNode)grid.Parent);
            }

            if (baseDesignerNode is AttributesNode)
            {
                AttributesNode att = baseDesignerNode as AttributesNode;
                if (string.IsNullOrEmpty(att.SDTLevel))
                {
                    return GetVariableSDT((BaseDesignerNode)baseDesignerNode.Parent);
                }

                return att.SDTLevelFullName;
            }

            if (baseDesignerNode is LayoutContentNode)
            {
                LayoutContentNode layoutContentNode = baseDesignerNode as LayoutContentNode;
                if (layoutContentNode.SDT != null)
                {
                    return layoutContentNode.SDTName;
                }
            }

            return string.Empty;
        }

        // Returns the SDT reference and sets the level from the closest ancestor that supplies
        // one, recursing through nodes that do not. For example, a node under an AttributesNode
        // without an SDT, inside a FreeStyleSectionNode inside a grid, gets that grid's SDT and
        // level. A LayoutContentNode's own SDT comes back with an empty level.
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            if (node.Parent == null)
            {
                levelSDT = string.Empty;
                return null;
            }

            // Grid columns take both the SDT and the level from the grid one level above them.
            if (node.Parent is GridColumnsNode)
            {
                BaseGridNode grid = node.Parent.Parent as BaseGridNode;
                levelSDT = grid.SDTLevel;
                return grid.SDT;
            }

            if (!(node.Parent is AttributesNode))
            {
                return GetParentSDTAndLevel((BaseDesignerNode)node.Parent, out levelSDT);
            }

            AttributesNode attributesNode = node.Parent as AttributesNode;
            if (attributesNode.SDT != null)
            {
                levelSDT = attributesNode.SDTLevel;
                return attributesNode.SDT;
            }

            if (node.Parent.Parent is FreeStyleSectionNode)
            {
                BaseGridNode freeStyleGrid = node.Parent.Parent.Parent as BaseGridNode;
                levelSDT = freeStyleGrid.SDTLevel;
                return freeStyleGrid.SDT;
            }

            if (!(node.Parent.Parent is LayoutContentNode))
            {
                return GetParentSDTAndLevel((BaseDesignerNode)node.Parent, out levelSDT);
            }

            LayoutContentNode layoutContentNode = node.Parent.Parent as LayoutContentNode;
            // A layout content without its own SDT inherits from the grid that contains it.
            if (layoutContentNode.SDT == null)
            {
                BaseGridNode layoutGrid = node.Parent.Parent.Parent as BaseGridNode;
                levelSDT = layoutGrid.SDTLevel;
                return layoutGrid.SDT;
            }

            levelSDT = string.Empty;
            return layoutContentNode.SDT;
        }

        // Only the context help part runs in the load event path.
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            AppendContextualHelpLoadEventInitializationCode(sb);
        }

        // Emits code only when the node has context help text and the root form uses the
        // AbstractWebForm generator.
        private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
        {
            if (string.IsNullOrEmpty(this.ContextualHelpValue))
            {
                return;
            }

            if ((this.Instance.Root as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AbstractWebForm)
            {
                return;
            }

            AppendContextHelpUserControlLoadCode(sb);
        }

        internal void AppendInitializationCode(StringBuilder sb)
        {
            AppendVisibilityInitializationCode(sb);
            AppendContextualHelpInitializationCode(sb);
        }

        // Hides the control in generated code only when the node is not visible and is not a
        // direct child of a grid columns node. Under the WebForm generator a node nested deeper in
        // grid columns hides its variable control, and any other node hides its whole table
        // container. Other generators always hide the variable control.
        private void AppendVisibilityInitializationCode(StringBuilder sb)
        {
            if (this.Visible)
            {
                return;
            }

            if (this.Parent is GridColumnsNode)
            {
                return;
            }

            if ((this.Instance.Root as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebForm)
            {
                if (IsInsideGridColumnsNode())
                {
                    sb.AppendLine(this.GetControlName("Variable") + ".Visible = False");
                }
                else
                {
                    sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
                }
            }
            else
            {
                sb.AppendLine(this.GetControlName("Variable") + ".Visible = False");
            }
        }

        // Context help for nodes anywhere under grid columns or a free-style section is emitted by
        // the load event path, not by initialization.
        private bool ContextHelpIsInitializedInLoadEvent()
        {
            return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
        }

        // Nothing is emitted for empty help text or a hidden node. The WebForm branch returns
        // before the load event check, so WebForm nodes always get their help here.
        internal void AppendContextualHelpInitializationCode(StringBuilder sb)
        {
            if (string.IsNullOrEmpty(this.ContextualHelpValue))
            {
                return;
            }

            if (!this.Visible)
            {
                return;
            }

            WebFormGenerators_Enum wf_generator = (this.Instance.Root as WebFormNode).WebFormGenerator;
            if (wf_generator == WebFormGenerators_Enum.WebForm)
            {
                if (this.Parent is GridColumnsNode)
                {
                    // Title format 3 is set before the Title line, which builds HTML: the
                    // description floated left, then a help div whose title attribute holds the
                    // help text encoded at runtime.
                    sb.AppendLine(this.GetControlName("Variable") + ".TitleFormat = 3");
                    sb.AppendLine(this.GetControlName("Variable") + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + this.GetDescriptionValue() + "</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + this.ContextualHelpValue + ") + '\"/>'");
                }
                else
                {
                    // ContextualHelpValue is concatenated as a generated-code expression, not
                    // quoted as a literal.
                    sb.AppendLine(this.GetControlName("ContextHelpImage") + ".TooltipText = " + this.ContextualHelpValue);
                }

                return;
            }

            if (ContextHelpIsInitializedInLoadEvent())
            {
                return;
            }

            // Placements left to the load event were filtered out above, so only the remaining
            // AbstractWebForm nodes register their help here.
            if (wf_generator == WebFormGenerators_Enum.AbstractWebForm)
            {
                AppendContextHelpUserControlLoadCode(sb);
            }
        }

        // Creates a new item in the item variable whose name comes from the root form's
        // properties, attaches it to the variable control's internal name and sets its HTML. It
        // then adds the item to the form's help list. The steps must stay in this order because
        // the item is filled before it is added.
        private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
        {
            WebFormNode form = this.Instance.Root as WebFormNode;
            string contextHelpItemVar = (string)form.GetPropertyValue("ContextualHelpControlsListItem");
            sb.AppendLine("&" + contextHelpItemVar + " = new SELDAZOControlsList.ControlsListItem()");
            sb.AppendLine("&" + contextHelpItemVar + ".AttachedControl = " + this.GetControlName("Variable") + ".InternalName");
            // Dynamic controls and radio buttons get the help positioned "up".
            if (IsDynamicControlInfo || this.IsControlInfo(LanviRaControlType_Enum.RadioButton))
            {
                sb.AppendLine("&" + contextHelpItemVar + ".Position = \"up\"");
            }

            sb.AppendLine("&" + contextHelpItemVar + ".Html = " + this.ContextualHelpValue);
            sb.AppendLine("&" + (string)form.GetPropertyValue("ContextualHelpControlsList") + ".Add(&" + contextHelpItemVar + ")");
        }

        // True for dynamic combo boxes and suggest controls. For an Edit control it is true when
        // its input type is Descriptions: a child ControlInfoNode decides if one exists, otherwise
        // the SDT item's BasedOn object must have an InputType property equal to 1. All other
        // control types give false.
        internal bool IsDynamicControlInfo
        {
            get
            {
                if (this.IsControlInfo(LanviRaControlType_Enum.DynamicComboBox))
                {
                    return true;
                }

                if (this.IsControlInfo(LanviRaControlType_Enum.Suggest))
                {
                    return true;
                }

                if (!this.IsControlInfo(LanviRaControlType_Enum.Edit))
                {
                    return false;
                }

                ControlInfoNode info = this.GetChildByType<ControlInfoNode>();
                if (info != null)
                {
                    return info.InputType == InputType_Enum.Descriptions;
                }

                SDT sdt = this.GetSDTFromReference(this.SDT);
                // The item is looked up by FieldSpecifier; a missing SDT, item or BasedOn gives
                // false below.
                SDTItem baseAttribute = sdt == null ? null : (SDTItem)sdt.GetSDTItem(this.FieldSpecifier);
                if (baseAttribute == null || baseAttribute.BasedOn == null)
                {
                    return false;
                }

                PropertiesObject controlInfo = (PropertiesObject)KBObject.Get(this.Instance.Model, baseAttribute.BasedOn.Key);
                return controlInfo.GetPropertyValue<int>("InputType") == 1;
            }
        }
    }
}
