/*
 * Describes a form node bound to one field of a structured data type. It resolves that type
 * through the SDT reference and walks the dotted FieldSpecifier path to reach the field's item,
 * data type, domain control type and grid value expression. For grid use, it emits generated-code
 * lines that assign column header and cell classes. It picks responsive breakpoint classes or
 * plain HTML column classes according to the parent form generator. Control and variable names are
 * read through GetValue, using the keys declared in the class attributes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common.Metadata;
using Jalnora.SELDAZO.WebPanelBuilderGen.DocumentBuilders;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.Drawing.Design;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using System.Linq;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generation;
using Jalnora.SELDAZO.WebPanelBuilderGen.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Traits;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Helpers.Properties;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner.Properties.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Structures;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Resources;
using Jalnora.Common.Controls.ValueSelection;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef/VariableDef key here ("Variable", "Label", "TableContainer",
    // "IsVisibleSDTVariable", ...) is the key later passed to GetValue, and each name template
    // embeds {InternalName} so names differ per node.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "Table_Container_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "TextBlock_var_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "SDTVar_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "{InternalName}_var_LeftText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "{InternalName}_var_RightText", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Always, "S_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Always, "IsVisibleSDTVar_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "{InternalName}_GridSettingsContainer", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Always, "SelectionSummary_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "{InternalName}_ColumnsFilterSection", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Always, "GridKey_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn
    {
        // A ControlInfoNode child, when present, decides alone: its ForcedControlType must equal
        // controlType. Only without such a child is the field's domain consulted. False results
        // when the child's type differs, the item has no domain, the domain object is not found,
        // or it is neither an Attribute nor a Domain.
        internal bool IsControlInfo(LanviRaControlType_Enum controlType)
        {
            ControlInfoNode controlNode = base.GetChildByType<ControlInfoNode>();
            if (controlNode != null)
            {
                if (controlNode.ForcedControlType == controlType)
                    return true;
            }
            else
            {
                // Check underlying domain
                SDTItem sdtItem = (SDTItem)GetSDTFromReference(SDT)[FieldSpecifier];
                // The lookup result is cast to SDTItem, so FieldSpecifier is expected to name a
                // leaf item here, not a level.
                if (sdtItem.Domain != null)
                {
                    Jalnora.Architecture.Common.Objects.KBObject domainObject = FormDesignerPart.Model.Objects.Get(sdtItem.Domain);
                    if (domainObject != null)
                    {
                        if (domainObject is Jalnora.Genexus.Common.Objects.Attribute)
                        {
                            // The ControlType property is read as an int and compared with the
                            // enum's numeric value, so both sides must use the same numbering.
                            return (domainObject as Jalnora.Genexus.Common.Objects.Attribute).GetPropertyValue<int>("ControlType") == (int)controlType;
                        }
                        else if (domainObject is Jalnora.Genexus.Common.Objects.Domain)
                        {
                            return (domainObject as Jalnora.Genexus.Common.Objects.Domain).GetPropertyValue<int>("ControlType") == (int)controlType;
                        }
                    }
                }
            }
            return false;
        }

        // Builds an access path for FieldSpecifier, inserting "Item(0)." wherever the level being
        // entered is a collection. For example, with "Orders.Total", a non-collection root and
        // Orders a collection level: step 0 appends "Orders"; step 1 appends "." and then
        // "Item(0).Total", giving "Orders.Item(0).Total".
        private string GetFieldSpecifier()
        {
            Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(SDT);
            SDTStructurePart structurePart = sdt.Parts.Get<SDTStructurePart>();
            string[] fields = FieldSpecifier.Split('.');
            StringBuilder result = new StringBuilder();
            int lastFieldIndex = 0;
            ISDTStructureItem structureItem = (ISDTStructureItem)structurePart.Root;

            // The loop also stops as soon as the matched item is no longer a level, so segments
            // after a leaf are never visited.
            for (int fieldIndex = 0; fieldIndex < fields.Length && structureItem is SDTLevel; fieldIndex++)
            {
                SDTLevel currentLevel = structureItem as SDTLevel;
                string field = fields[fieldIndex];

                // The separator goes before every segment except the first, so the path never
                // starts or ends with a dot.
                if (fieldIndex > 0) result.Append(".");
                if (IsCollection(currentLevel))
                    result.Append("Item(0)." + field);
                else
                    result.Append(field);
                // Names match case-insensitively by lowering both sides, and the first match wins
                // when several items share a name.
                IEnumerable<IStructureItem> matchingItems = ((IEnumerable<IStructureItem>)currentLevel.Items).Where(c => c.Name.ToLower() == field.ToLower());
                if (matchingItems.Count() > 0)
                {
                    structureItem = (ISDTStructureItem)matchingItems.ElementAt(0);
                }
                else
                {
                    // An unknown segment aborts the whole resolution with an exception rather than
                    // returning null.
                    throw new WebPanelDesignerException(String.Format(Strings.SDTAttributeNotFound, field, sdt.Name));
                }
                lastFieldIndex = fieldIndex;
            }

            // A path ending on a level does not address a single value, so there is no usable
            // field path.
            if (structureItem is SDTLevel) return null;
            // Only succeeds when the last segment was consumed. If a leaf was hit before the end,
            // lastFieldIndex is smaller and null is returned.
            if (lastFieldIndex == fields.Length - 1) return result.ToString();
            return null;
        }
        public bool IsSelectedKey()
        {
            return SelectedKey;
        }

        public string GetContextualHelpValue()
        {
            return this.ContextualHelpValue;
        }

        // Emits a single line "<variable>.ColumnHeaderClass = <expression>". In responsive mode,
        // the classes come from the grid's column layout for this item and its per-breakpoint
        // visibility flags.
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            List<string> classes;
            string variableName = (string)this.GetValue("Variable");
            string headerClassVarExpression;
            if (GetParentFormGeneratorPart().Root.WebFormGenerator == WebFormGenerators_Enum.Responsive)
            {
                classes = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().GetGridItemColumns(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }
            else
            {
                classes = WebLayoutHelper.GetHTMLColumnClasses(false);
            }
            // Class names are joined with the generated language's concatenation plus a literal
            // space, e.g. classes A and B give A + !" " + B.
            headerClassVarExpression = String.Join(" + !\" \" + ", classes.Select(x => x.ToString()).ToArray());

            sb.AppendFormat("{0}.ColumnHeaderClass = {1}", variableName, headerClassVarExpression);
            sb.AppendLine();
        }

        // With conditional classes configured, emits a Do Case block in which each Case assigns
        // the base classes plus that case's ThemeClass, and Otherwise assigns the base classes
        // plus rowClass. Without them, only the Otherwise assignment is emitted.
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            List<string> classes;
            string variableName = (string)this.GetValue("Variable");
            String normalCellClass = String.Empty;

            if (GetParentFormGeneratorPart().Root.WebFormGenerator == WebFormGenerators_Enum.Responsive)
            {
                classes = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().GetGridItemColumns(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }
            else
            {
                classes = WebLayoutHelper.GetHTMLColumnClasses(false);
            }

            if (ConditionalCellClasses != null && !ConditionalCellClasses.ConditionalClasses.IsEmpty())
            {
                // This expression is built before rowClass is added to classes, so rowClass
                // applies only to the Otherwise branch and never to a conditional case.
                String conditionalExpression = String.Join(" + !\" \" + ", classes.Select(x => x.ToString()).ToArray());
                sb.AppendLine("Do Case");
                foreach (ConditionalThemeClass conditionalClass in ConditionalCellClasses.ConditionalClasses)
                {
                    sb.AppendLine(String.Format("Case {0}", conditionalClass.GetConditionalClassCode()));
                    sb.AppendLine(String.Format("{0}.ColumnClass = {1} + !\" \" + ThemeClass:{2}", variableName, conditionalExpression, conditionalClass.Value));
                }
                sb.AppendLine("Otherwise");
                // An empty or null rowClass is skipped so no empty term is concatenated.
                if (!String.IsNullOrEmpty(rowClass))
                {
                    classes.Add(rowClass);
                }
                normalCellClass = String.Join(" + !\" \" + ", classes.Select(x => x.ToString()).ToArray());
                sb.AppendLine(String.Format("{0}.ColumnClass = {1}", variableName, normalCellClass));
                sb.AppendLine("EndCase");
            }
            else
            {
                if (!String.IsNullOrEmpty(rowClass))
                {
                    classes.Add(rowClass);
                }
                normalCellClass = String.Join(" + !\" \" + ", classes.Select(x => x.ToString()).ToArray());
                sb.AppendLine(String.Format("{0}.ColumnClass = {1}", variableName, normalCellClass));
            }
        }

        public bool ShouldBeIncludedInForm()
        {
            return true;
        }

        // Null maps to an empty string instead of a theme name.
        public String GetDescriptionTheme()
        {
            if (DescriptionTheme == null)
                return String.Empty;
            else
                return DescriptionTheme.ToString();
        }

        // True when the chosen description theme's text differs from the default theme's text, so
        // a description is generated separately only for a non-default theme.
        public bool ForceGenerateSeparateDescription
        {
            get
            {
                return DescriptionTheme.ToString() != GetDefaultDescriptionThemeValue().ToString();
            }
        }

        //Variable Controls
        public bool IsVariableControl { get { return true; } }

        public string GetTableContainerControlName()
        {
            return (string)GetValue("TableContainer");
        }

        public string GetLabelControlName()
        {
            return (string)GetValue("Label");
        }

        public string GetLeftTextControlName()
        {
            return (string)GetValue("LeftText");
        }

        public string GetRightTextControlName()
        {
            return (string)GetValue("RightText");
        }

        public string GetLeftTextTheme()
        {
            return LeftTextTheme.ToString();
        }

        public string GetRightTextTheme()
        {
            return RightTextTheme.ToString();
        }
        public string GetContextualHelpImageControlName()
        {
            return (string)GetValue("ContextHelpImage");
        }

        // The SDT is resolved again from the reference on every access. Item, DataType and
        // TypeInfo all go through this lookup, which means all of them reflect the current SDT and
        // FieldSpecifier values.
        public Jalnora.Genexus.Common.Objects.SDT SDTObject
        {
            get
            {
                return GetSDTFromReference(SDT);
            }
        }
        public Jalnora.Genexus.Common.Parts.SDT.SDTItem Item
        {
            get
            {
                // The cast assumes FieldSpecifier reaches a leaf item of the SDT.
                return (Jalnora.Genexus.Common.Parts.SDT.SDTItem)SDTObject[FieldSpecifier];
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
                return Item;
            }
        }

        // Inside a grid this yields "&" + the grid's SDTVariable name + ".CurrentItem." + the
        // field's own name. For example, grid variable "Customers" and field "Name" give
        // "&Customers.CurrentItem.Name". Outside a grid it is empty.
        public string ValueExpression
        {
            get
            {
                SDTItem field = (SDTItem)GetSDTFromReference(SDT)[FieldSpecifier];
                BaseGridNode gridNode = GetBaseGridNodeIfInsideGrid();
                if (gridNode != null)
                {
                    // Only the resolved item's Name is appended, not the full dotted
                    // FieldSpecifier path.
                    return String.Concat("&", gridNode.GetValue("SDTVariable"), ".CurrentItem.", field.Name);
                }
                else
                {
                    return String.Empty;
                }
            }
        }

        // This node has no attribute or variable name of its own to expose, so it reports an empty
        // string.
        public string EffectiveVarAttName
        {
            get { return string.Empty; }
        }
        // No aggregation variable exists for this node, matching the None returned by
        // GetEffectiveIncludeAggregation.
        public string AggregationVariableName
        {
            get { return null; }
        }
        public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
        {
            return IncludeAggregation_Enum.None;
        }
        public string IsVisibleColumnVariableName => (string)GetValue("IsVisibleSDTVariable");

        public string GridSettingsAttributeContainerControlName => (string)GetValue("GridSettingsContainer");

        // Returns -1 instead of a help page number.
        public override int GetHelpPageId()
        {
            return -1;
        }

        public String[] GetAvailableClasses()
        {
            // The comma-separated Conditional_ColumnClasses setting is split without trimming, so
            // spaces around commas stay in the class names, and an empty setting yields one empty
            // entry.
            return ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().Conditional_ColumnClasses.Split(',').Select(x => x.ToString()).ToArray();
        }
        // Explicit interface member: the IGridItem InternalName is the string form of
        // GetInternalName(), and it is visible only through that interface.
        string Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Traits.IGridItem.InternalName => GetInternalName().ToString();
    }
}
