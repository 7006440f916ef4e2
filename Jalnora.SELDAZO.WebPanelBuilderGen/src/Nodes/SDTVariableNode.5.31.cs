/*
 * Lets a designer node bind one field of an SDT object to a web form and emit generator code for
 * it. The class attributes declare the controls and variables the node owns. Methods append lines
 * of generated code to a StringBuilder: contextual help list items, grid column header classes and
 * conditional cell classes. Control-type questions are answered by a child ControlInfoNode when
 * one exists, and otherwise by the Attribute or Domain that the SDT item's type descriptor points
 * to. GetFieldSpecifier walks the dotted FieldSpecifier through the SDT structure to build an
 * access path, and the remaining getters expose control names, themes and the resolved item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.UI.PropertiesGrid;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.PropertyDescriptors;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDescriptors.PropertyOption;
using Jalnora.SELDAZO.Common.Helpers.Grids;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using LanviRa;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDefAttribute and VariableDefAttribute declares a named control or variable whose
    // name pattern embeds the node's {InternalName}, so two nodes with different internal names
    // get distinct names.
    [NodeDefinitionAttribute("SDTVariable",false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [ControlDefAttribute("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.OmitWhenRender, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDefAttribute("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.OmitWhenRender, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDefAttribute("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.OmitWhenRender, "Table_Container_{InternalName}", true)]
    [ControlDefAttribute("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.OmitWhenRender, "TextBlock_var_{InternalName}", true)]
    [ControlDefAttribute("Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.OmitWhenRender, "SDTVar_{InternalName}", true)]
    [ControlDefAttribute("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.OmitWhenRender, "{InternalName}_var_LeftText", true)]
    [ControlDefAttribute("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.OmitWhenRender, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDefAttribute("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.OmitWhenRender, "{InternalName}_var_RightText", true)]
    [VariableDefAttribute("RowSelectionVariable", VariableVisibilityType_Enum.OmitWhenRender, "S_{InternalName}", true)]
    [VariableDefAttribute("IsVisibleSDTVariable", VariableVisibilityType_Enum.OmitWhenRender, "IsVisibleSDTVar_{InternalName}", true)]
    [ControlDefAttribute("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.OmitWhenRender, "{InternalName}_GridSettingsContainer", true)]
    [VariableDefAttribute("SelectionSummaryVariable", VariableVisibilityType_Enum.OmitWhenRender, "SelectionSummary_{InternalName}", true)]
    [ControlDefAttribute("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.OmitWhenRender, "{InternalName}_ColumnsFilterSection", true)]
    [VariableDefAttribute("GridKeySDT", VariableVisibilityType_Enum.OmitWhenRender, "GridKey_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, Jalnora.SELDAZO.Common.CommonGenerationHelpers.ICustomizableColumn
    {
        // Emits code that creates a controls-list item in the web form's contextual-help item
        // variable, attaches it to this node's Variable control, sets its Html to
        // ContextualHelpValue and adds it to the form's contextual-help list. It needs a
        // WebFormNode ancestor to supply both variable names.
        private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
        {
            WebFormNode webFormNode = this.FirstParent<WebFormNode>();
            string reference = webFormNode.ContextualHelpControlsListItem;

            sb.AppendLine(String.Format("&{0} = new K2BControlsList.ControlsListItem()", reference));
            // Instead of the attribute name we are using the internal name because more than one 
            // SDTVariable variable can be mapped to the same attribute.
            sb.AppendLine(String.Format("&{0}.AttachedControl = {1}.InternalName", reference, this.GetControlValueByName("Variable")));
            // Only dynamic controls and radio buttons get an explicit "up" position, and all other
            // controls leave Position unset in the generated code.
            if (IsDynamicControlInfo || IsControlInfo(LanviRaControlType_Enum.RadioButton))
            {
                sb.AppendLine(String.Format("&{0}.Position = \"up\"", reference));
            }
            sb.AppendLine(String.Format("&{0}.Html = {1}", reference, ContextualHelpValue));
            sb.AppendLine(String.Format("&{0}.Add(&{1})", webFormNode.ContextualHelpControlsList, reference));
        }

        // True for dynamic combo and list boxes, and for an Edit control whose input type is
        // Descriptions. The input type comes from a child ControlInfoNode if present. Otherwise it
        // comes from the KB object behind the SDT item's type descriptor, where an InputType
        // property value of 1 counts as descriptions.
        internal bool IsDynamicControlInfo
        {          
            get
            {
                if (this.IsControlInfo(LanviRaControlType_Enum.DynamicComboBox) || this.IsControlInfo(LanviRaControlType_Enum.DynamicListBox))
                {
                    return true;
                }
                else if (this.IsControlInfo(LanviRaControlType_Enum.Edit))
                {
                    ControlInfoNode controlInfoNode = base.GetChildByType<ControlInfoNode>();
                    if (controlInfoNode != null)
                    {
                        return controlInfoNode.GetInputType() == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
                    }

                    SDTItem item = (SDTItem)this.GetSDTFromReference(SDT).GetItem(FieldSpecifier);
                    KBObject typeObject = PluginAPI.KB.Get(item.Rdm, item.TypeDescriptor.Key);
                    return typeObject.GetPropertyValue<int>("InputType") == 1;
                }

                return false;
            }
        }       

        // Decides whether the node renders as the given control type. A child ControlInfoNode
        // takes precedence. Without one, the SDT item's type descriptor is loaded from the KB, and
        // the ControlType property of an Attribute or Domain is compared with the enum's integer
        // value.
        internal bool IsControlInfo(LanviRaControlType_Enum controlType)
        {
            ControlInfoNode controlInfoNode = base.GetChildByType<ControlInfoNode>();

            if (controlInfoNode != null)
            {
                return controlInfoNode.GetControlType() == controlType;
            }

            KBObject typeObject = null;

            SDTItem item = (SDTItem)this.GetSDTFromReference(SDT).GetItem(FieldSpecifier);

            if (item.TypeDescriptor != null)
            {
                typeObject = PluginAPI.KB.Get(item.Rdm, item.TypeDescriptor.Key);
            }
            else
            {
               // An item with no type descriptor has no control type to inspect, so it never
               // matches.
               return false;
            }

            if (typeObject is Jalnora.Genexus.Common.Objects.Attribute)
            {
                return ((Jalnora.Genexus.Common.Objects.Attribute)typeObject).GetPropertyValue<int>("ControlType") == (int)controlType;
            }            
            else if (typeObject is Jalnora.Genexus.Common.Objects.Domain)
            {
                return (((Jalnora.Genexus.Common.Objects.Domain)typeObject).GetPropertyValue<int>("ControlType") == (int)controlType);
            }

            // A type object that is neither an Attribute nor a Domain has no ControlType to
            // compare.
            return false;            
        }
        
        // Builds the access path for FieldSpecifier by walking its dot-separated segments from the
        // structure root. A segment read inside a collection level is prefixed with "Item(0).".
        // For example, with a collection root and FieldSpecifier "Amount", the first pass appends
        // "Item(0).Amount", moves to the Amount item and returns "Item(0).Amount".
        private string GetFieldSpecifier()
        {
            Jalnora.Genexus.Common.Objects.SDT sdt = this.GetSDTFromReference(this.SDT);
            Jalnora.Genexus.Common.Parts.SDTStructurePart structurePart = sdt.Parts.Get<Jalnora.Genexus.Common.Parts.SDTStructurePart>();
            string[] path = this.FieldSpecifier.Split('.');
            StringBuilder sb = new StringBuilder();
            int lastIndex = 0;
            ISDTStructureItem currentLevel = (ISDTStructureItem)structurePart.Root;
            for (int i = 0; i < path.Length; i++)
            {
                if (currentLevel is SDTLevel)
                {
                    Jalnora.Genexus.Common.Parts.SDT.SDTLevel level = currentLevel as SDTLevel;
                    string field = path[i];
                    // The separator goes before every segment except the first, so the path never
                    // starts with a dot.
                    if (i > 0)
                    {
                        sb.Append(".");
                    }
                    if (level.Collection)
                    {
                        sb.Append("Item(0)." + field);
                    }
                    else
                    {
                        sb.Append(field);
                    }
                    // Only SDTItem entries whose Name equals the segment match. If several match,
                    // the first one is used.
                    IEnumerable<IStructureItem> fieldItems = level.Items.Where(x => x is Jalnora.Genexus.Common.Parts.SDT.SDTItem && ((Jalnora.Genexus.Common.Parts.SDT.SDTItem)x).Name == field);
                    if (fieldItems.Count() > 0)
                    {
                        currentLevel = (ISDTStructureItem)fieldItems.ElementAt(0);
                    }
                    else
                    {
                        // A segment missing from its level stops generation with a
                        // WebPanelDesignerException that names the field and the SDT.
                        throw new WebPanelDesignerException(String.Format("Cannot find structure field: {0} in {1}", field, sdt.Name));
                    }
                    // Records the last segment consumed, so the code after the loop can tell
                    // whether the walk stopped early on a non-level item.
                    lastIndex = i;
                }
                else
                {
                    // Reaching a plain item before the last segment leaves the remaining segments
                    // unresolved, and the check after the loop then returns null.
                    break;
                }
            }
            // A path ending on a level names a group rather than a field, so no access path is
            // produced.
            if (currentLevel is Jalnora.Genexus.Common.Parts.SDT.SDTLevel)
            {
                return null;
            }
            if (lastIndex == path.Length - 1)
            {
                return sb.ToString();
            }
            return null;
        }

        public bool IsSelectedKey()
        {
            return this.SelectedKey;
        }

        public string GetContextualHelpValue()
        {
            return this.ContextualHelpValue;
        }
        // Emits the ColumnHeaderClass assignment for this column. A non-Abstract generator uses
        // the fixed HTML column classes. The Abstract generator uses responsive classes computed
        // from this node's position in the parent grid's GridSDTVariables and its four
        // size-visibility flags, which requires a GridNode parent.
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            
            string var =(string)this.GetControlValueByName("Variable");
            List<string> columnClasses;
                        
            if (((WebFormNode)FirstParent<WebPanelNode>()).WebFormGenerator != WebFormGenerators_Enum.Abstract)
            {
                columnClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
            }
            else
            {
                columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(base.GetParent<GridNode>().GridSDTVariables.IndexOf(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }

            // Each class becomes a generated expression, and the expressions are joined with + !"
            // " + so the generated code concatenates them with spaces. For example, classes A and
            // B become exprA + !" " + exprB.
            string styleClasses = string.Join(" + !\" \" + ", columnClasses.Select(column => GenerationHelper.Instance.ExpressionFromValue(column)).ToArray());
            sb.AppendLine(String.Format("{0}.ColumnHeaderClass = {1}", var, styleClasses));    
        }

        // Emits ColumnClass code using the same column-class choice as the header. With
        // conditional cell classes, it writes a Do Case block with one Case per formula, each
        // appending that rule's theme class, and an Otherwise branch. Without them, it writes a
        // single assignment.
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string var =(string)this.GetControlValueByName("Variable");
            List<string> columnClasses;
                        
            if (((WebFormNode)FirstParent<WebPanelNode>()).WebFormGenerator != WebFormGenerators_Enum.Abstract)
            {
                columnClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
            }
            else
            {
                columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(base.GetParent<GridNode>().GridSDTVariables.IndexOf(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }

            if (this.ConditionalCellClasses != null && !this.ConditionalCellClasses.ConditionalClasses.IsEmpty())
            {
                // Built before rowClass is added, so the Case branches carry only the column
                // classes plus the theme class, and only the Otherwise branch gets rowClass.
                string classString = string.Join(" + !\" \" + ", columnClasses.Select(column => GenerationHelper.Instance.ExpressionFromValue(column)).ToArray());
                sb.AppendLine("Do Case");
                foreach (ConditionalThemeClass themeClass in this.ConditionalCellClasses.ConditionalClasses)
                {
                    sb.AppendLine(String.Format("Case {0}", themeClass.ConditionalFormula));
                    sb.AppendLine(String.Format("{0}.ColumnClass = {1} + !\" \" + ThemeClass:{2}", var, classString, themeClass.ThemeClassService));
                }
                sb.AppendLine("Otherwise");
                // A blank or whitespace rowClass is skipped so the join never produces an empty
                // class term.
                if (!string.IsNullOrWhiteSpace(rowClass))
                {
                    columnClasses.Add(rowClass);
                }
                classString = string.Join(" + !\" \" + ", columnClasses.Select(column => GenerationHelper.Instance.ExpressionFromValue(column)).ToArray());
                sb.AppendLine(String.Format("{0}.ColumnClass = {1}", var, classString));
                sb.AppendLine("EndCase");
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(rowClass))
                {
                    columnClasses.Add(rowClass);
                }
                string classString = string.Join(" + !\" \" + ", columnClasses.Select(column => GenerationHelper.Instance.ExpressionFromValue(column)).ToArray());
                sb.AppendLine(String.Format("{0}.ColumnClass = {1}", var, classString));
            }
        }

        public bool ShouldBeIncludedInForm()
        {
            return true;
        }

        public string GetDescriptionTheme()
        {
            // A null DescriptionTheme yields an empty string rather than throwing.
            return (this.DescriptionTheme == null) ? string.Empty : this.DescriptionTheme.ToString();
        }

        public bool ForceGenerateSeparateDescription
        {
            // True when the description theme differs from its default. Both sides are compared by
            // their string forms.
            get { return this.DescriptionTheme.ToString() != this.GetDefaultDescriptionThemeValue().ToString(); }
        }
        public bool IsVariableControl
        {
            get { return true; }
        }

        // The control-name getters return the names resolved from the matching ControlDefAttribute
        // entries for this node.
        public string GetTableContainerControlName()
        {
            return (string)this.GetControlValueByName("TableContainer");
        }
        public string GetLabelControlName()
        {
            return (string)this.GetControlValueByName("Label");
        }
        public string GetLeftTextControlName()
        {
            return (string)this.GetControlValueByName("LeftText");
        }
        public string GetRightTextControlName()
        {
            return (string)GetControlValueByName("RightText");
        }
        public string GetLeftTextTheme()
        {
            // The left and right text themes are mapped to a skin name through
            // BaseLeftRightTextTheme.GetSkin before being returned.
            return (string)BaseLeftRightTextTheme.GetSkin(this.LeftTextTheme);
        }

        public string GetRightTextTheme()
        {
            return (string)BaseLeftRightTextTheme.GetSkin(this.RightTextTheme);
        }
       
        public string GetContextualHelpImageControlName()
        {
            return (string)this.GetControlValueByName("ContextHelpImage");
        }

        public Jalnora.Genexus.Common.Objects.SDT SDTObject
        {
            // Resolved again from the SDT reference on every access, so Item, DataType and
            // TypeInfo each repeat the lookup chain.
            get { return this.GetSDTFromReference(this.SDT); }
        }

        public Jalnora.Genexus.Common.Parts.SDT.SDTItem Item
        {
            // Looks up FieldSpecifier in the SDT object and casts the result to SDTItem, which
            // DataType and TypeInfo then read.
            get { return (Jalnora.Genexus.Common.Parts.SDT.SDTItem)this.SDTObject.GetItem(this.FieldSpecifier); }
        }

        public Jalnora.Genexus.Common.eDBType DataType
        {
            get { return this.Item.Type; }
        }

        public Jalnora.Genexus.Common.ITypedObject TypeInfo
        {
            get { return Item; }
        }
    }
}
