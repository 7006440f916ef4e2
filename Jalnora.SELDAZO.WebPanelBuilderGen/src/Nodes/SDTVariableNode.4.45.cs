/*
 * Part of a designer node that binds one field of a structured data type (SDT) to a web panel; the
 * node can sit inside a grid, which ValueExpression checks for. The class attributes declare the
 * node's controls and variables by ID with name patterns, and the methods turn those IDs into
 * names when they generate code. The SDT and the field item are resolved again from the SDT
 * reference and the dot-separated FieldSpecifier on every access, so nothing is cached between
 * calls. The two Append methods write generated assignment lines into a StringBuilder the caller
 * supplies, choosing responsive or plain HTML column classes from the root web form's generator
 * setting. Most other members are fixed answers to the grid-item and generator interfaces.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.Linq;
using System.Text;

using Artech.Common.Framework.Commands;
using Artech.Udm.Framework;

using Artech.GXplorer.Common;

using Artech.Architecture.Common.Objects;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.Layout.Objects;
using Artech.Genexus.Common.Objects;

using SELDAZO.Packages.Editors.UI.Commands;
using LanviRa.Resources;

using Artech.Common.Helpers;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using Jalnora.SELDAZO.WebPanelBuilderGen.Converters;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Meta.Lib.ValuePicker;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.UdmTypes;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Common.Helpers.Structure;
using Artech.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.NewObjects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef and VariableDef pairs an ID with a name pattern built around {InternalName};
    // the methods below pass the IDs "Variable", "Label", "TableContainer", "LeftText",
    // "RightText" and "ContextHelpImage" to GetVariableControlFromID.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [ControlDef("ContextHelpImage", ControlType_Enum.Space, ControlVisibilityType_Enum.Private, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("TableContainer", ControlType_Enum.Space, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Space, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Space, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Space, ControlVisibilityType_Enum.Private, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.Space, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.Space, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Space, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.Space, ControlVisibilityType_Enum.Private, "SDTVar_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
    {
        // Walks the SDT structure from its root along the dot-separated FieldSpecifier and builds
        // a path to that field, putting "Item(0)." before a field whose containing level is a
        // collection. For example, with a collection root and a non-collection level Customer,
        // "Customer.Name" becomes "Item(0).Customer.Name". Returns null when the path ends on a
        // level rather than a leaf, or when a leaf is reached before every part is used.
        private string GetFieldSpecifier()
        {
            SDT sdtObject = this.GetSDTFromReference(this.SDT);
            SDTStructurePart gxPart = sdtObject.Parts.Get<SDTStructurePart>();
            String[] fieldSpec = this.FieldSpecifier.Split('.');
            StringBuilder qualifiedFieldSpecifierSB = new StringBuilder();
            int lastIndex = 0;
            ISDTStructureItem node = gxPart.Root;
            int index;
            // The loop stops as soon as the current node is no longer a level, even if parts of
            // the specifier remain; the checks after the loop detect that case.
            for (index = 0; index < fieldSpec.Length && node is SDTLevel; index++)
            {
                SDTLevel sdtLevel = (SDTLevel)node;
                String field = fieldSpec[index];
                // The separator goes before every part except the first.
                if (index > 0)
                {
                    qualifiedFieldSpecifierSB.Append(".");
                }
                // The collection test looks at the level that holds the field, so the element
                // accessor goes in front of the field name, not after it.
                if (sdtLevel.IsCollection)
                {
                    qualifiedFieldSpecifierSB.Append("Item(0)." + field);
                }
                else
                {
                    qualifiedFieldSpecifierSB.Append(field);
                }
                // Only the first item with exactly this case-sensitive name is followed; a name
                // that is not found aborts the whole walk with an exception instead of returning
                // null.
                IEnumerable<IStructureItem> matchingItems = sdtLevel.Items.Where(item => item.Name == field);
                if (!matchingItems.Any())
                {
                    throw new WebPanelDesignerException(string.Format(Resources.FieldType_Not_Exist, field, sdtObject.Name));
                }
                node = (ISDTStructureItem)matchingItems.ElementAt(0);
                // Records the last part actually consumed, which the check below compares with the
                // number of parts.
                lastIndex = index;
            }

            // A path that ends on a level names a group, not a single value, so there is no field
            // to address.
            if (node is SDTLevel)
            {
                return null;
            }
            // Example: with "Name.Extra" where Name is a leaf, the loop stops after part 0, so
            // lastIndex stays 0 while the last index is 1, and null is returned.
            if (lastIndex != fieldSpec.Length - 1)
            {
                return null;
            }
            return qualifiedFieldSpecifierSB.ToString();
        }

        public bool IsSelectedKey()
        {
            return SelectedKey;
        }

        public string GetContextualHelpValue()
        {
            return ContextualHelpValue;
        }

        // Writes one line that sets the variable control's ColumnHeaderClass. With the abstract
        // generator the classes come from the parent grid's current column widths and the four
        // ShowIn flags; otherwise a fixed HTML class list is used.
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            string varControlName = (string)this.GetVariableControlFromID("Variable");
            List<string> classDefinition;
            if ((((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractGenerator)
            {
                classDefinition = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().GetCurrentColumnWidths(this), false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            }
            else
            {
                classDefinition = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(false);
            }
            // Each class is quoted and the classes are joined with the text + !" " +, so ["a","b"]
            // yields "a" + !" " + "b", an expression that joins the classes with a space in the
            // generated code.
            string classDef = string.Join(@" + !"" "" + ", classDefinition.Select(c => @"""" + c + @"""").ToArray());
            sb.AppendLine(varControlName + ".ColumnHeaderClass = " + classDef);
        }

        // Writes the code that sets the variable control's ColumnClass. With no conditional
        // classes it writes one assignment; otherwise it writes a Do Case block in which each
        // condition adds its ThemeClass to the base classes, and the Otherwise branch uses the
        // base classes alone.
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string ControlName = (string)this.GetVariableControlFromID("Variable");
            List<string> responsiveClasses;

            if ((((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractGenerator)
            {
                responsiveClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().GetCurrentColumnWidths(this), false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            }
            else
            {
                responsiveClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(false);
            }

            // A null ConditionalCellClasses and an empty list of conditional classes lead to the
            // same single assignment.
            if (this.ConditionalCellClasses == null || this.ConditionalCellClasses.ConditionalClasses.IsEmpty())
            {
                // When a row class is given, it is added as the last entry of the class list.
                if (!string.IsNullOrEmpty(rowClass))
                {
                    responsiveClasses.Add(rowClass);
                }
                string defaultValue = string.Join(@" + !"" "" + ", (responsiveClasses).Select(c => @"""" + c + @"""").ToArray());
                sb.AppendLine(ControlName + ".ColumnClass = " + defaultValue);
                return;
            }

            // Built before rowClass is added, so the conditional branches carry only the column
            // classes and the row class appears only in the Otherwise branch.
            string conditionalDefinition = string.Join(@" + !"" "" + ", (responsiveClasses).Select(c => @"""" + c + @"""").ToArray());

            sb.AppendLine("Do Case");

            foreach (ConditionalThemeClass conditionClass in this.ConditionalCellClasses.ConditionalClasses)
            {
                // Each condition text is written as it is after Case, and the cases follow the
                // order of the list.
                sb.AppendLine(string.Concat("Case ", conditionClass.GetPropertyValueStr("Condition")));
                sb.AppendLine(string.Concat(ControlName, ".ColumnClass = ", conditionalDefinition, @" + !"" "" + ThemeClass:", (string)conditionClass.GetPropertyValue("ThemeClass")));
            }

            #region SetColumnClasses

            sb.AppendLine("Otherwise");
            // responsiveClasses is changed only here, after all conditional lines have been
            // written.
            if (!string.IsNullOrEmpty(rowClass))
            {
                responsiveClasses.Add(rowClass);
            }
            string classDef = string.Join(@" + !"" "" + ", responsiveClasses.Select(c => @"""" + c + @"""").ToArray());
            sb.AppendLine(ControlName + ".ColumnClass = " + classDef);
            sb.AppendLine("EndCase");
            #endregion
        }

        public bool ShouldBeIncludedInForm()
        {
            return true;
        }

        // A null theme yields an empty string rather than null.
        public string GetDescriptionTheme()
        {
            if (DescriptionTheme == null)
            {
                return string.Empty;
            }

            return DescriptionTheme.ToString();
        }

        // True when the description theme differs from the default one; the two are compared by
        // their string forms, not as objects.
        public bool ForceGenerateSeparateDescription
        {
            get
            {
                return this.DescriptionTheme.ToString() != this.GetDefaultDescriptionThemeValue().ToString();
            }
        }

        public bool IsVariableControl
        {
            get
            {
                return true;
            }
        }

        // These name getters map the IDs declared in the class attributes to the generated control
        // names.
        public string GetTableContainerControlName()
        {
            return (string)this.GetVariableControlFromID("TableContainer");
        }

        public string GetLabelControlName()
        {
            return (string)this.GetVariableControlFromID("Label");
        }

        public string GetLeftTextControlName()
        {
            return (string)GetVariableControlFromID("LeftText");
        }

        public string GetRightTextControlName()
        {
            return (string)GetVariableControlFromID("RightText");
        }

        public string GetLeftTextTheme()
        {
            return LeftTextTheme.GetDescription();
        }

        public string GetRightTextTheme()
        {
            return RightTextTheme.GetDescription();
        }

        public string GetContextualHelpImageControlName()
        {
            return (string)GetVariableControlFromID("ContextHelpImage");
        }

        // Resolved from the SDT reference on each access, so the getter follows the current
        // reference.
        public SDT SDTObject
        {
            get
            {
                return GetSDTFromReference(this.SDT);
            }
        }

        // Looked up by FieldSpecifier in the resolved SDT on each access and cast to SDTItem;
        // DataType and TypeInfo go through this same lookup.
        public SDTItem Item
        {
            get
            {
                return (SDTItem)CommonHelpers.GetSDTItem(this.SDTObject, FieldSpecifier);
            }
        }

        public eDBType DataType
        {
            get
            {
                return Item.DataType;
            }
        }

        public ITypedObject TypeInfo
        {
            get
            {
                return this.Item;
            }
        }

        // Inside a grid, the value is read from the current item of the grid's SDT variable: if
        // the grid's SDTVariable property is "Orders" and the item's path is "Amount", the result
        // is "&Orders.CurrentItem.Amount". Outside a grid there is no expression and an empty
        // string is returned.
        public string ValueExpression
        {
            get
            {
                SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(SDT), this.FieldSpecifier);
                BaseGridNode gridNode = GetBaseGridNodeIfInsideGrid();

                if (gridNode != null)
                {
                    return string.Concat("&", gridNode.GetControlProperty("SDTVariable"), ".CurrentItem.", sdtItem.GetFieldSpecifierToCurrentItem());
                }

                return string.Empty;
            }
        }

        // The node names no variable or attribute of its own here, so this is always an empty
        // string, while AggregationVariableName below returns null.
        public string EffectiveVarAttName
        {
            get
            {
                return string.Empty;
            }
        }

        public string AggregationVariableName
        {
            get
            {
                return null;
            }
        }

        // A fixed answer: aggregation always covers all rows.
        public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
        {
            return IncludeAggregation_Enum.AllRows;
        }

        // Returns -1 for every instance of this node in place of a help page id.
        public override int GetHelpPageId()
        {
            return -1;
        }

        // Splits the comma-separated CustomClasses setting of the designer part. Entries come back
        // exactly as written between the commas, so "a, b" gives "a" and " b", and an empty
        // setting gives one empty entry.
        public String[] GetAvailableClasses()
        {
            char[] separator = new char[] { ',' };
            FormDesignerPart designerPart = (FormDesignerPart)this.FormDesignerPart;
            WebPanelDesignerSettings settings = designerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            return settings.CustomClasses.Split(separator).Select(s => s).ToArray();
        }

        // Explicit interface implementation that forwards to the node's own InternalName.
        string IGridItem.InternalName
        {
            get
            {
                return this.InternalName;
            }
        }
    }
}
