/*
 * Represents an SDT variable inside a web panel designer tree and writes generated event code for
 * it into a StringBuilder. The SDT that the variable belongs to is found by walking up the parent
 * chain through grid, attributes, free style and layout nodes. Initialization output hides the
 * variable when it is not visible and attaches contextual help, with different code for the
 * Abstract and Razor web form generators. Control-type questions are answered by a ControlInfo
 * child node when one exists, otherwise by the ControlType and InputType properties of the domain
 * or attribute behind the SDT field.
 */
using System;
using System.Text;

using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Architecture.UI.Framework.CrossSearch;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.UI.Framework.Designer;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Architecture.UI.Framework.Resources;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Nodes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SubTypes.WebMobile;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Types;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Wiki.IndiceBuilder;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;

using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The names passed to GetControlName below, such as Variable and ContextHelpImage, match the
    // names declared in these ControlDef attributes, and each name template embeds the node's
    // {InternalName}.
    [ControlDef("LeftText", ControlType_Enum.TextBox, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText")]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}")]
    [ControlDef("Variable", ControlType_Enum.TextBox, ControlVisibilityType_Enum.Private, "SDTVar_{InternalName}")]
    [ControlDef("Label", ControlType_Enum.TextBox, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}")]
    [ControlDef("RightText", ControlType_Enum.TextBox, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText")]
    [ControlDef("TableContainer", ControlType_Enum.TextBox, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}")]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextBox, ControlVisibilityType_Enum.Private, "RunTimeSelector_TextBlock_{InternalName}")]
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [ControlDef("ContextHelpImage", ControlType_Enum.TextBox, ControlVisibilityType_Enum.Private, "{InternalName}_var_ContextHelpImage")]
    [ControlDef("RequiredTextBlock", ControlType_Enum.TextBox, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}")]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}")]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}")]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}")]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
    {
        // Walks up from the given node until a node can name the SDT. A grid used as a record
        // variable answers with GridRecordSDT. An attributes node with an empty LevelSDT answers
        // with its own SDT. A layout content node with an SDT reference answers with its SDT. Any
        // other case yields an empty string. Example: an attributes node with LevelSDT set, placed
        // under a record-variable grid, resolves to that grid's GridRecordSDT.
        [MethodImpl(MethodImplOptions.NoInlining)] public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            if (baseDesignerNode is BaseGridNode)
            {
                BaseGridNode baseGridNode = baseDesignerNode as BaseGridNode;
                if (baseGridNode.IsGridRecordVariable)
                {
                    return baseGridNode.GridRecordSDT;
                }
                // A grid that is not a record variable defers to its parent. A null parent fails
                // every type test and ends in an empty string.
                return this.GetVariableSDT((BaseDesignerNode)baseGridNode.Parent);
            }
            else if (baseDesignerNode is AttributesNode)
            {
                AttributesNode attributesNode = baseDesignerNode as AttributesNode;
                if (string.IsNullOrEmpty(attributesNode.LevelSDT))
                {
                    return attributesNode.SDT;
                }
                return this.GetVariableSDT((BaseDesignerNode)baseDesignerNode.Parent);
            }
            else if (baseDesignerNode is LayoutContentNode)
            {
                // A layout content node without an SDT reference does not recurse, so the search
                // stops here with an empty string.
                LayoutContentNode layoutContentNode = baseDesignerNode as LayoutContentNode;
                if (layoutContentNode.SDTRef != null)
                {
                    return layoutContentNode.SDT;
                }
            }
            return string.Empty;
        }

        #region Private IVariablesGenerator Methods

        // Returns the SDT reference that owns the node, and reports through levelSDT which level
        // of that SDT applies. It climbs recursively until a grid, attributes or layout ancestor
        // supplies both. Reaching the root gives null with an empty level.
        [MethodImpl(MethodImplOptions.NoInlining)] internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            if (node.Parent == null)
            {
                levelSDT = string.Empty;
                return null;
            }
            else if (node.Parent is GridColumnsNode)
            {
                // Columns hang from a grid-columns node, so the grid that holds the SDT and its
                // level is two levels up.
                BaseGridNode gridNode = node.Parent.Parent as BaseGridNode;
                levelSDT = gridNode.SDT;
                return gridNode.SDTRef;
            }
            else if (node.Parent is AttributesNode)
            {
                AttributesNode currentNode = node.Parent as AttributesNode;
                // An attributes node bound to its own SDT wins over any enclosing grid, and its
                // LevelSDT becomes the level.
                if (currentNode.SDTRef != null)
                {
                    levelSDT = currentNode.LevelSDT;
                    return currentNode.SDTRef;
                }
                else if (node.Parent.Parent is FreeStyleSectionNode)
                {
                    // Attributes inside a free style section take the SDT from the grid above that
                    // section, three levels up.
                    BaseGridNode gridNode = node.Parent.Parent.Parent as BaseGridNode;
                    levelSDT = gridNode.SDT;
                    return gridNode.SDTRef;
                }
                else if (node.Parent.Parent is LayoutContentNode)
                {
                    LayoutContentNode layoutContentNode = node.Parent.Parent as LayoutContentNode;
                    if (layoutContentNode.SDTRef != null)
                    {
                        levelSDT = string.Empty;
                        return layoutContentNode.SDTRef;
                    }
                    BaseGridNode gridNode = node.Parent.Parent.Parent as BaseGridNode;
                    levelSDT = gridNode.SDT;
                    return gridNode.SDTRef;
                }
                else
                {
                    // Attributes nodes with no SDT binding and no recognised grandparent are
                    // transparent, and the search continues from the attributes node itself.
                    return this.GetParentSDTAndLevel((BaseDesignerNode)node.Parent, out levelSDT);
                }
            }
            else
            {
                return this.GetParentSDTAndLevel((BaseDesignerNode)node.Parent, out levelSDT);
            }
        }

        #endregion
        #region IGridSDTVariableNode Members

        // For grids only contextual help is initialized in the load event, so grid_type and
        // gridNode are not used here.
        [MethodImpl(MethodImplOptions.NoInlining)] public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            this.AppendContextualHelpLoadEventInitializationCode(sb);
        }

        #endregion
        [MethodImpl(MethodImplOptions.NoInlining)] private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
        {
            // Output is written only when help text is present and the form uses the Razor
            // generator. For Abstract forms nothing is added at load time.
            if (base.ContextualHelpValue != null && base.ContextualHelpValue != string.Empty)
            {
                if ((this.RootNode.WebForm as WebFormNode).Generator == WebFormGenerators_Enum.Razor)
                {
                    this.AppendContextHelpUserControlLoadCode(sb);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)] internal void AppendInitializationCode(StringBuilder sb)
        {
            // Visibility lines are emitted before help lines. Help is only written for visible
            // nodes anyway.
            this.AppendVisibilityInitializationCode(sb);
            this.AppendContextualHelpInitializationCode(sb);
        }

        /// <summary>
        /// Hides the variable, or its table container, when the node is not visible and is not a grid column.
        /// </summary>
        /// <param name="sb"></param>
        [MethodImpl(MethodImplOptions.NoInlining)] private void AppendVisibilityInitializationCode(StringBuilder sb)
        {
            // Visible nodes and grid columns produce no visibility code at all.
            if (Visible || this.ParentNode is GridColumnsNode)
            {
                return;
            }

            // Every generator other than Abstract hides the variable control itself.
            if ((this.RootNode.WebForm as WebFormNode).Generator != WebFormGenerators_Enum.Abstract)
            {
                sb.AppendLine(this.GetControlName("Variable") + ".Visible = False");
                return;
            }

            // Under Abstract, a node that is a control hides its variable. Otherwise the whole
            // table container holding label and variable is hidden.
            if (IsControl)
            {
                sb.AppendLine(this.GetControlName("Variable") + ".Visible = False");
            }
            else
            {
                sb.AppendLine(this.GetTableContainerControlName() + ".Visible = False");
            }
        }

        // True when the node sits within a grid-columns node or a free style section, the two
        // ancestor kinds checked here.
        [MethodImpl(MethodImplOptions.NoInlining)] private bool ContextHelpIsInitializedInLoadEvent()
        {
            bool gridColumnContextualHelpIsInitializedInLoadEvent = this.IsInsideParentType<GridColumnsNode>();
            bool freeStyleContextualHelpIsInitializedInLoadEvent = this.IsInsideParentType<FreeStyleSectionNode>();

            return gridColumnContextualHelpIsInitializedInLoadEvent || freeStyleContextualHelpIsInitializedInLoadEvent;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] internal void AppendContextualHelpInitializationCode(StringBuilder sb)
        {
            // Help is written only for visible nodes with non-empty help text.
            if (this.Visible && (ContextualHelpValue != null && ContextualHelpValue != string.Empty))
            {
                WebFormGenerators_Enum webFormType = (this.RootNode.WebForm as WebFormNode).Generator;
                if (webFormType == WebFormGenerators_Enum.Abstract)
                {
                    // For a grid column the help is merged into the column title as HTML, with the
                    // description floated left and a help element whose title attribute carries
                    // the encoded help.
                    if (this.ParentNode is GridColumnsNode)
                    {
                        sb.AppendLine(this.GetControlName("Variable") + ".TitleFormat = 3");
                        // ContextualHelpValue is concatenated unquoted, so it is emitted as an
                        // expression evaluated at run time and passed to the encoding procedure.
                        sb.AppendLine(this.GetControlName("Variable") + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + Description + "</div>" + "<div class=\"K2BContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + ContextualHelpValue + ") + '\"/>'");
                    }
                    else
                    {
                        // Outside grids the help becomes the tooltip of the separate context help
                        // image control.
                        sb.AppendLine(this.GetControlName("ContextHelpImage") + ".TooltipText = " + ContextualHelpValue);
                    }
                    return;
                }
                // Nodes inside grid columns or free style sections are left to
                // AppendContextualHelpLoadEventInitializationCode, which emits the same Razor code
                // from the load event.
                if (this.ContextHelpIsInitializedInLoadEvent())
                {
                    return;
                }

                if (webFormType == WebFormGenerators_Enum.Razor)
                {
                    this.AppendContextHelpUserControlLoadCode(sb);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)] private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
        {
            WebFormNode webForm = this.RootNode.WebForm as WebFormNode;
            // The list item and list variable names come from the web form, so every node shares
            // them and reuses the one item variable for each entry it adds.
            string contextualHelpControlsListChildName = (string)webForm.GetVariableName("ContextualHelpControlsListItem");

            // Emits a create, configure, add sequence. A fresh item is created, bound to the
            // variable control's InternalName, given the help HTML, then appended to the shared
            // list.
            sb.AppendLine("&" + contextualHelpControlsListChildName + " = new K2BControlsList.ControlsListItem()");

            sb.AppendLine("&" + contextualHelpControlsListChildName + ".AttachedControl = " + (this.GetControlName("Variable") as string) + ".InternalName");

            // Dynamic lists, description-type edits and multiline controls get their help
            // positioned up.
            if (this.IsDynamicControlInfo || this.IsControlInfo(LanviRaControlType_Enum.MultipleLines))
            {
                sb.AppendLine("&" + contextualHelpControlsListChildName + ".Position = \"up\"");
            }

            sb.AppendLine("&" + contextualHelpControlsListChildName + ".Html = " + ContextualHelpValue);

            sb.AppendLine("&" + (string)webForm.GetVariableName("ContextualHelpControlsList") + ".Add(&" + contextualHelpControlsListChildName + ")");
        }

        // True for dynamic combo boxes and list boxes, and for edit controls whose input type is
        // Descriptions.
        internal bool IsDynamicControlInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get
            {
                if (this.IsControlInfo(LanviRaControlType_Enum.DynamicComboBox) || this.IsControlInfo(LanviRaControlType_Enum.DynamicListBox))
                {
                    return true;
                }

                if (!this.IsControlInfo(LanviRaControlType_Enum.Edit))
                {
                    return false;
                }

                // A ControlInfo child, when present, decides the input type just as it decides the
                // control type in IsControlInfo.
                ControlInfoNode controlInfo = this.GetChildByType<ControlInfoNode>();

                if (controlInfo != null)
                {
                    return controlInfo.InputType == ATT.InputType_Enum.Descriptions;
                }

                // Without a ControlInfo child, the field is looked up in the referenced SDT, and
                // its fully qualified name locates the knowledge base object whose InputType
                // property is compared.
                Jalnora.Genexus.Common.Parts.SDT.SDTItem sdt = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)this.GetSDTFromReference(this.SDT).GetItem(this.FieldSpecifier);
                KBObject att = (KBObject)this.RootNode.KnowledgeBase.GetObject(sdt.FullyQualifiedName.ToKBObjectName());

                return att.GetPropertyValue<int>("InputType") == (int)ATT.InputType_Enum.Descriptions;
            }
        }

        // Compares the given control type against the ControlInfo child when there is one.
        // Otherwise it reads the ControlType property of the domain or attribute the SDT field is
        // based on.
        [MethodImpl(MethodImplOptions.NoInlining)] internal bool IsControlInfo(LanviRaControlType_Enum controlType)
        {
            ControlInfoNode controlInfo = this.GetChildByType<ControlInfoNode>();

            if (controlInfo != null)
            {
                return controlInfo.ControlType == controlType;
            }

            Jalnora.Genexus.Common.Parts.SDT.SDTItem sdt = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)this.GetSDTFromReference(this.SDT).GetItem(this.FieldSpecifier);
            // Fields without a fully qualified name have no backing domain or attribute, so no
            // control type can match.
            if (sdt.FullyQualifiedName == null)
            {
                return false;
            }

            KBObject att = (KBObject)this.RootNode.KnowledgeBase.GetObject(sdt.FullyQualifiedName.ToKBObjectName());

            if (att == null)
            {
                return false;
            }

            // Domains and attributes are read the same way. Any other kind of object found in the
            // knowledge base yields false.
            if (att is Domain)
            {
                Domain domain = att as Domain;
                return domain.GetPropertyValue<int>("ControlType") == (int)controlType;
            }
            else if (att is Jalnora.Genexus.Common.Objects.Attribute)
            {
                Jalnora.Genexus.Common.Objects.Attribute attribute = att as Jalnora.Genexus.Common.Objects.Attribute;
                return attribute.GetPropertyValue<int>("ControlType") == (int)controlType;
            }

            return false;
        }
    }
}
