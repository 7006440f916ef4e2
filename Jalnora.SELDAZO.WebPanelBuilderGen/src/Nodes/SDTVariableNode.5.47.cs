/*
 * Builds the generated code and control names for a designer node that is bound to one field of a
 * structured data type (SDT). GetFieldSpecifier turns the dotted field path into an access path,
 * stepping into the first element of each collection level. ValueExpression produces the grid's
 * current-item expression. The two Append methods write column header and cell class assignments
 * into a StringBuilder, with a Do Case block when conditional classes are set. Control and
 * variable names are read back through GetPropertyValue under the keys that the class attributes
 * declare, and the SDT is resolved again from its reference on each access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Framework;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Udm.Framework;
using LanviRa.Resources; 

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The first argument of each attribute below is the key that GetPropertyValue reads later in
    // this class, such as "Variable" or "TableContainer". The braced part of each name template is
    // filled with the node's internal name.
    [ControlDef("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.DoNotGenerate, "TextBlock_var_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.DoNotGenerate, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.DoNotGenerate, "IsVisibleSDTVar_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.DoNotGenerate, "Table_Container_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.DoNotGenerate, "{InternalName}_var_RightText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Label, ControlVisibilityType_Enum.DoNotGenerate, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.DoNotGenerate, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.Label, ControlVisibilityType_Enum.DoNotGenerate, "SDTVar_{InternalName}", true)]
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons),
                    InternalNameVisible = false,
                    CaptionProperties = "SDT:Field",
                    InternalNameDescription = "Name")]
    [ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.DoNotGenerate, "{InternalName}_var_LeftText", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.DoNotGenerate, "SelectionSummary_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.DoNotGenerate, "S_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.DoNotGenerate, "GridKey_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
    {

        // Walks the SDT structure from its root along the dotted FieldSpecifier. Example: for
        // "Customers.Name", where Customers is a collection level, this returns
        // "Customers.Item(0).Name". The field is looked up in the current level's items. A missing
        // segment throws WebPanelDesignerException.
        private string GetFieldSpecifier()
        {
            SDT sdt = this.GetSDTFromReference(this.SDT);
            SDTStructurePart structurePart = sdt.Parts.Get<SDTStructurePart>();
            string[] fieldReferenceSplitByUnderscore = this.FieldSpecifier.Split(new char[] { '.' });
            StringBuilder fieldSpecifierWithCollection = new StringBuilder();
            int j = 0;
            ISDTStructureItem sdtStructItem = (ISDTStructureItem)structurePart.Structure;

            // The loop stops early once the current item is no longer a level, so a path that
            // reaches a plain item before its last segment leaves j short.
            for (int i = 0; i < fieldReferenceSplitByUnderscore.Length && sdtStructItem is SDTLevel; i++)
            {
                SDTLevel sdtLevel = sdtStructItem as SDTLevel;
                string field = fieldReferenceSplitByUnderscore[i];

                if (i > 0)
                    fieldSpecifierWithCollection.Append(".");

                //If the level is a collection we need to add "Item(0)." to the sdt string
                if (sdtLevel.IsCollection)
                    fieldSpecifierWithCollection.Append(@"Item(0)." + field);
                else
                    fieldSpecifierWithCollection.Append(field);

                // Only the first item with a matching name is used; any later duplicates are
                // ignored.
                IEnumerable<IStructureItem> items = sdtLevel.Items.Where(n => n.Name == field);
                if (items.Count() > 0)
                    sdtStructItem = (ISDTStructureItem)items.ElementAt(0);
                else
                    throw new WebPanelDesignerException(string.Format(Messages.SDT_Field_Not_Found, field, sdt.Name));

                // j records the last segment index that was consumed. The check below uses it to
                // reject paths that ended on a leaf before all segments were used.
                j = i;
            }

            // A path that ends on a level rather than a plain item has no single value, so null is
            // returned.
            if (sdtStructItem is SDTLevel)
                return null;

            if (j == fieldReferenceSplitByUnderscore.Length - 1)
                return fieldSpecifierWithCollection.ToString();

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

        // Emits one assignment of the header class expression. Example: classes ["A","B"] give
        // `Var.ColumnHeaderClass = "A" + !" " + "B"`. The responsive variant takes the four Show*
        // flags into account only when the form generator is WCAG30.
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            string sdtVariableName = (string)this.GetPropertyValue("Variable");
            List<string> classes;

            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WCAG30)
                classes = WebLayoutHelper.GetHTMLColumnClasses(false);
            else
                classes = WebLayoutHelper.GetResponsiveColumnClasses(false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

            // Each class is quoted and joined with a space literal, which yields a concatenation
            // expression in the generated code rather than a single string.
            string themeColumnClass = string.Join(" + !\" \" + ", classes.Select(name => $"\"{name}\"").ToArray());

            sb.AppendLine(sdtVariableName + ".ColumnHeaderClass = " + themeColumnClass);
        }

        // When conditional classes exist, this writes a Do Case block with one Case per
        // ColumnIndex. Each case assigns the default classes plus its ThemeClass. The Otherwise
        // branch assigns the default classes plus rowClass. With no conditional classes, only that
        // default assignment is written.
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string sdtVariableName = (string)this.GetPropertyValue("Variable");
            List<string> defaultClasses;
            string defaultCellClasses;

            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WCAG30)
                defaultClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
            else
                defaultClasses = WebLayoutHelper.GetResponsiveColumnClasses(false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

            // A null ConditionalCellClasses makes the expression null, which is not equal to
            // false, so control falls to the plain branch.
            if (ConditionalCellClasses?.ConditionalClasses.IsEmpty() == false)
            {
                // This string is built before rowClass is appended, so the Case branches never
                // carry the row class; only the Otherwise and plain assignments do.
                string conditionalCellClasses = string.Join(" + !\" \" + ", defaultClasses.Select(name => $"\"{name}\"").ToArray());

                sb.AppendLine(@"Do Case");
                foreach (Jalnora.SELDAZO.Common.Types.ConditionalThemeClass c in this.ConditionalCellClasses.ConditionalClasses)
                {
                    sb.AppendLine($@"Case {c.ColumnIndex}");

                    sb.AppendLine(sdtVariableName + ".ColumnClass = " + conditionalCellClasses + " + !\" \" + ThemeClass:" + c.ThemeClass);
                }

                sb.AppendLine("Otherwise");
                // An empty or null rowClass adds nothing, which keeps a stray empty class out of
                // the list.
                if (!string.IsNullOrEmpty(rowClass))
                    defaultClasses.Add(rowClass);

                defaultCellClasses = string.Join(" + !\" \" + ", defaultClasses.Select(name => $"\"{name}\"").ToArray());
                sb.AppendLine(sdtVariableName + ".ColumnClass = " + defaultCellClasses);

                sb.AppendLine(@"EndCase");
            }
            else
            {
                if (!string.IsNullOrEmpty(rowClass))
                    defaultClasses.Add(rowClass);

                defaultCellClasses = string.Join(" + !\" \" + ", defaultClasses.Select(name => $"\"{name}\"").ToArray());
                sb.AppendLine(sdtVariableName + ".ColumnClass = " + defaultCellClasses);
            }

        }

        // A null theme is reported as an empty string, so callers can compare it without a null
        // check.
        public string GetDescriptionTheme()
        {
            if (this.DescriptionTheme == null)
                return string.Empty;
            else
                return this.DescriptionTheme.ToString();
        }

        // True when the description theme differs from the default description theme value,
        // compared by string.
        public bool ForceGenerateSeparateDescription
        {
            get
            {
                // DescriptionTheme is read through GetDescriptionTheme, so an unset theme counts as an empty string.
                return this.GetDescriptionTheme() != this.GetDefaultDescriptionThemeValue().ToString();
            }
        }

        public bool IsVariableControl
        {
            get
            {
                return true;
            }
        }


        public string GetTableContainerControlName()
        {
            return (string)this.GetPropertyValue("TableContainer");
        }

        public string GetLabelControlName()
        {
            return (string)this.GetPropertyValue("Label");
        }


        public string GetLeftTextControlName()
        {
            return (string)this.GetPropertyValue("LeftText");
        }

        public string GetRightTextControlName()
        {
            return (string)this.GetPropertyValue("RightText");
        }

        public string GetLeftTextTheme()
        {
            if (this.LeftTextTheme == null)
                return string.Empty;
            else
                return this.LeftTextTheme.ToString();
        }

        public string GetRightTextTheme()
        {
            if (this.RightTextTheme == null)
                return string.Empty;
            else
                return this.RightTextTheme.ToString();
        }

        public string GetContextualHelpImageControlName()
        {
            return (string)this.GetPropertyValue("ContextHelpImage");
        }

        // Each read resolves the SDT from its reference again; nothing is cached. Item, DataType
        // and TypeInfo therefore redo this lookup every time they are read.
        public SDT SDTObject
        {
            get
            {
                return this.GetSDTFromReference(SDT);
            }
        }

        // The lookup result is cast to SDTItem, so the field specifier must name an item rather
        // than a level, or the cast fails.
        public SDTItem Item
        {
            get
            {
                return (SDTItem)CommonHelpers.GetSDTItem(this.SDTObject, this.FieldSpecifier);
            }
        }

        public eDBType DataType
        {
            get
            {
                return this.Item.EffectiveEDBType;
            }
        }

        public ITypedObject TypeInfo
        {
            get
            {
                return this.Item;
            }
        }

        // Inside a grid, this returns the grid SDT variable's current-item member for this field.
        // Example: grid variable "Orders" and item "Total" give "&Orders.CurrentItem.Total". Only
        // the item's own name is used, not its full path. Outside a grid the result is empty.
        public string ValueExpression
        {
            get
            {
                SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
                BaseGridNode gridNode = this.GetBaseGridNodeIfInsideGrid();
                if (gridNode != null)
                {
                    string gridSdtVariableName = (string)gridNode.GetPropertyValue("SDTVariable");
                    return $"&{gridSdtVariableName}.CurrentItem.{sdtItem.Name}";
                }

                return string.Empty;
            }
        }

        public string EffectiveVarAttName
        {
            get
            {
                return string.Empty;
            }
        }

        public override int GetHelpPageId()
        {
            return -1;
        }

        // Splits the mobile form theme class setting on commas. Entries are not trimmed, so any
        // spaces around the commas stay part of the class names.
        public string[] GetAvailableClasses()
        {
            return ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()[_STG_FORMTHEMECLASS_MOBILE].Value
                                    .Split(',')
                                    .Select(name => $"{name}").ToArray();
        }

        // Explicit IGridItem implementation; it reads the node's name property rather than
        // returning a stored field.
        string IGridItem.InternalName
        {
            get { return (string)this.GetPropertyValue(_PROP_NAME); }
        }
    }
}
