/*
 * Generates code text for one field of an SDT variable shown as a form control or grid column, and
 * reports its control names, themes and type to the grid and form code. It finds the field by
 * looking up or walking the SDT structure with the dot-separated FieldSpecifier. It decides the
 * control kind from a ControlInfoNode child when there is one, and otherwise from the ControlType
 * property of the attribute or domain the SDT item is typed by. Column header and cell classes
 * come from responsive or plain HTML class lists, chosen by the owning web form's generator. These
 * classes are written out as string-concatenation expressions into StringBuilders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef and VariableDef declares a key with a name template holding an
    // {InternalName} placeholder; the keys, such as "Variable", "Label" and "TableContainer", are
    // what GetControlName receives throughout this class.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "SDTVar_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RightText", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "{InternalName}_GridSettingsContainer", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn
    {
        // Emits four or five lines in order: create a new ControlsListItem in the owning form's
        // item variable, attach it to this node's Variable control, optionally set Position, set
        // Html, then add the item to the form's list; the item must exist before its fields are
        // set. The owner must be a WebFormNode, because a failed cast leaves null and the next
        // call throws.
        private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
        {
            WebFormNode webFormNode = INDM.GetOwnerUDMNode(this) as WebFormNode;
            string udmNode = webFormNode.GetVariableName("ContextualHelpControlsListItem");
            sb.AppendLine(string.Concat("&", udmNode, " = new K2BControlsList.ControlsListItem()"));
            sb.AppendLine(string.Concat(new string[] { "&", udmNode, ".AttachedControl = ", this.GetControlName("Variable"), ".InternalName" }));
            // Dynamic controls and labels get Position "up"; for other controls no Position line
            // is emitted.
            if (IsDynamicControlInfo || IsControlInfo(LanviRaControlType_Enum.Label))
            {
                sb.AppendLine(string.Concat("&", udmNode, ".Position = \"up\""));
            }
            // ContextualHelpValue is concatenated unchanged, so it must already be a valid
            // expression in the generated code.
            sb.AppendLine(string.Concat("&", udmNode, ".Html = ", ContextualHelpValue));
            sb.AppendLine(string.Concat(new string[] { "&", webFormNode.GetVariableName("ContextualHelpControlsList"), ".Add(&", udmNode, ")" }));
        }


        // True for dynamic combo and list boxes, and for Edit controls only when the input type is
        // Descriptions. That input type is read from a ControlInfoNode child when there is one;
        // otherwise the InputType property of the object typing the SDT item must equal 1.
        internal bool IsDynamicControlInfo
        {
            get
            {
                if (IsControlInfo(LanviRaControlType_Enum.DynamicComboBox))
                {
                    return true;
                }
                else if (IsControlInfo(LanviRaControlType_Enum.DynamicListBox))
                {
                    return true;
                }
                else if (IsControlInfo(LanviRaControlType_Enum.Edit))
                {
                    ControlInfoNode controlInfoNode = base.GetChildByType<ControlInfoNode>();
                    if (controlInfoNode != null)
                    {
                        return controlInfoNode.InputType == Artech.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
                    }

                    else
                    {
                        SDTItem sdtItem = (SDTItem)GetSDTFromReference(SDT).ItemByNameOrAlias(FieldSpecifier);
                        return WebPanelObject.KnowledgeBase.GetObject(sdtItem.TypeDefinition.QualifiedName).GetPropertyValue<int>("InputType") == 1;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Indicates whether the control type of this node is the given one.
        /// </summary>
        /// <param name="controlType">LanviRaControlType_Enum</param>
        internal bool IsControlInfo(LanviRaControlType_Enum controlType)
        {
            // A ControlInfoNode child overrides the field's own definition.
            ControlInfoNode controlInfoNode = base.GetChildByType<ControlInfoNode>();
            if (controlInfoNode != null)
            {
                return controlInfoNode.ControlType == controlType;
            }
            // Fallback: compare the integer ControlType property of the attribute or domain that
            // types the SDT item with the enum's integer value.
            SDTItem sdtItem = (SDTItem)GetSDTFromReference(SDT).ItemByNameOrAlias(FieldSpecifier);
            if (sdtItem.TypeDefinition != null)
            {
                KBObject attOrDomainObj = WebPanelObject.KnowledgeBase.GetObject(sdtItem.TypeDefinition.QualifiedName);
                if (attOrDomainObj is Genexus.Common.Objects.Attribute)
                {
                    return (attOrDomainObj as Genexus.Common.Objects.Attribute).GetPropertyValue<int>("ControlType") == (int)controlType;
                }
                else if (attOrDomainObj is Domain)
                {
                    return (attOrDomainObj as Domain).GetPropertyValue<int>("ControlType") == (int)controlType;
                }
            }
            // Reached when the item has no type definition or it resolves to neither an attribute
            // nor a domain.
            return false;
        }

        // Walks the FieldSpecifier segments from the structure root and builds a path where each
        // segment under a collection level is prefixed with "Item(0).". For example,
        // "Lines.Amount", with a non-collection root and Lines a collection level, gives "Lines"
        // and then ".Item(0).Amount", so the result is "Lines.Item(0).Amount". It returns null
        // when the walk ends on a level, or when it reaches a leaf before the last segment.
        private string GetFieldSpecifier()
        {
            var sdt = GetSDTFromReference(SDT);
            SDTStructurePart structurePart = sdt.Parts.Get<SDTStructurePart>();
            string[] fields = FieldSpecifier.Split('.');
            var path = new StringBuilder();
            int lastIndex = 0;
            ISDTStructureItem currentItem = (ISDTStructureItem)structurePart.Root;
            for (int i = 0; i < fields.Length && currentItem is SDTLevel; i++)
            {
                var structuredLevel = currentItem as SDTLevel;
                string field = fields[i];
                if (i > 0)
                    path.Append(".");
                if(structuredLevel.IsCollection)
                {
                    path.Append("Item(0)." + field);
                }
                else 
                {
                    path.Append(field);
                }
                // Names are matched case-insensitively; if several items match, the first one is
                // taken.
                var items = structuredLevel.Items.Where(f => f.Name.Equals(field, StringComparison.OrdinalIgnoreCase));
                if (items.Count() <= 0)
                {
                    // Invalid | broken reference: cannot locate the field in the SDT
                    throw new WebPanelDesignerException(string.Format(Resources.CannotLocateSDTField_ErrMsg, field, sdt.Name));
                }
                currentItem = (ISDTStructureItem)items.First();
                // Records how far the walk got, so a leaf reached early is detected after the
                // loop.
                lastIndex = i;
            }
            if (currentItem is SDTLevel)
            {
                return null;
            }
            if (lastIndex == fields.Length - 1)
            {
                return path.ToString();
            }
            return null;
        }

        #region Grid handlers

        public bool IsSelectedKey()
        {
            return this.SelectedKey;
        }

        public string GetContextualHelpValue()
        {
            return ContextualHelpValue;
        }

        // Emits the ColumnHeaderClass assignment. Under generator One, the responsive classes
        // depend on whether this is the parent grid's first column and on the four ShowIn flags;
        // other generators use the plain HTML classes. The parent must be a GridNode.
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            string gridColumnVar = this.GetControlName("Variable");
            List<string> classes;
            if ((INDM.GetOwnerUDMNode(this) as WebFormNode).Generator == WebFormGenerators_Enum.One)
            {
                classes = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(base.GetParent<GridNode>().IsFirstColumn(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }
            else
            {
                classes = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(false);
            }
            // Each class becomes a quoted literal joined by + !" " +, so ["a","b"] yields "a" + !"
            // " + "b", a space-separated concatenation in the generated code.
            string classesString = string.Join(" + !\" \" + ", classes.Select(s => $"\"{s}\"").ToArray());

            sb.AppendLine(string.Concat(gridColumnVar, ".ColumnHeaderClass = ", classesString));
        }

        // Emits the ColumnClass assignment for each row. With conditional classes it writes a Do
        // Case block with one Case per condition; otherwise it writes a single assignment. In both
        // shapes rowClass is added only to the default branch, so it never appears together with a
        // conditional theme class.
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string col = this.GetControlName("Variable");
            List<string> classes;
            if ((INDM.GetOwnerUDMNode(this) as WebFormNode).Generator == WebFormGenerators_Enum.One)
            {
                classes = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(base.GetParent<GridNode>().IsFirstColumn(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }
            else
            {
                classes = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(false);
            }
            // A null ConditionalCellClasses, a null list or an empty list all take the else
            // branch.
            if (!(ConditionalCellClasses?.ConditionalClasses?.IsEmpty() ?? true))
            {
                // Built before rowClass is appended, so the Case branches carry only the base
                // classes plus the condition's ThemeClass.
                string classesString = string.Join(" + !\" \" + ", classes.Select(s => $"\"{s}\"").ToArray());
                sb.AppendLine("Do Case");
                foreach (ConditionalThemeClass condition in ConditionalCellClasses.ConditionalClasses)
                {
                    sb.AppendLine(string.Concat("Case ", condition.Condition));
                    sb.AppendLine(string.Concat(new string[] { col, ".ColumnClass = ", classesString, " + !\" \" + ThemeClass:", condition.ThemeClass }));
                }
                sb.AppendLine("Otherwise");
                if (!string.IsNullOrEmpty(rowClass))
                {
                    classes.Add(rowClass);
                }
                string classesStringDefault = string.Join(" + !\" \" + ", classes.Select(s => $"\"{s}\"").ToArray());
                sb.AppendLine(string.Concat(col, ".ColumnClass = ", classesStringDefault));
                sb.AppendLine("EndCase");
            }
            else
            {
                if (!string.IsNullOrEmpty(rowClass))
                {
                    classes.Add(rowClass);
                }
                string classesStringDefault = string.Join(" + !\" \" + ", classes.Select(s => $"\"{s}\"").ToArray());
                sb.AppendLine(string.Concat(col, ".ColumnClass = ", classesStringDefault));
            }
        }


        public bool ShouldBeIncludedInForm()
        {
            return true;
        }

        // Returns an empty string when no description theme is set.
        public string GetDescriptionTheme()
        {
            if (DescriptionTheme == null)
            {
                return String.Empty;
            }
            else
            {
                return DescriptionTheme.ToString();
            }
        }

        // True whenever the theme text differs from the default's text, which includes an unset
        // theme when the default's text is not empty.
        public bool ForceGenerateSeparateDescription
        {
            get
            {
                return GetDescriptionTheme() != GetDefaultDescriptionThemeValue().ToString();
            }
        }

        #endregion
        #region IGridItem Members

        // Always true: this node always renders through a variable control.
        public bool IsVariableControl
        {
            get { return true; }
        }

        public string GetTableContainerControlName()
        {
            return this.GetControlName("TableContainer");
        }

        public string GetLabelControlName()
        {
            return this.GetControlName("Label");
        }

        public string GetLeftTextControlName()
        {
            return this.GetControlName("LeftText");
        }

        public string GetRightTextControlName()
        {
            return this.GetControlName("RightText");
        }

        public string GetLeftTextTheme()
        {
            // Returns only the theme's name, not the theme object.
            return LeftTextTheme.Name;
        }

        public string GetRightTextTheme()
        {
            return RightTextTheme.Name;
        }

        public string GetContextualHelpImageControlName()
        {
            return this.GetControlName("ContextHelpImage");
        }

        #endregion


        #region SDT Members

        // Resolves the SDT reference again on each access; Item, DataType and TypeInfo all build
        // on it.
        public SDT SDTObject
        {
            get { return GetSDTFromReference(SDT); }
        }

        public SDTItem Item
        {
            // The lookup accepts either the item's name or its alias; a result that is not an
            // SDTItem makes the cast throw.
            get { return (SDTItem)SDTObject.ItemByNameOrAlias(FieldSpecifier); }
        }

        public eDBType DataType
        {
            get { return Item.Type; }
        }

        public ITypedObject TypeInfo
        {
            get { return Item; }
        }

        #endregion
    }
}
