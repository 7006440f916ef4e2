/*
 * Part of the designer node for a structured-data-type (SDT) variable that turns its settings into
 * generated source text, mostly code lines for a web panel. The class attributes declare named
 * controls, variables and methods whose name templates contain {InternalName}, and the methods
 * here fetch those entries through GetVariableName using the first attribute argument, such as
 * "Variable" or "Iterator". GetFieldSpecifier resolves a dotted field path against the referenced
 * SDT's structure. The other methods write column header classes and conditional cell classes for
 * a grid column, plus the dynamic combo subroutine and create-item event. Those last two carry the
 * same names as the two MethodDef attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Resources;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Types.Grid;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Expressions.Functions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Models.TableModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.UIObjects;
using Jalnora.SELDAZO.WebPanelBuilderGen.WAFOMappers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The keys in these attributes ("Variable", "Label", "Iterator", "MatchCount", the
    // SELDAZODynamicCombo* names and the two LanviRa method names) are the strings that the
    // methods below pass to GetVariableName or to BaseDesignerNodeMethodImplementer. Renaming a
    // key here without changing those calls breaks the lookup.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
    [IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons))]
    [IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons))]
    [IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons))]
    [IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
    [IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]
    [ControlDef("Variable", ControlType.Code, ControlVisibilityType.Visible, "SDTVar_{InternalName}", true)]
    [ControlDef("Label", ControlType.Code, ControlVisibilityType.Visible, "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType.Code, ControlVisibilityType.Visible, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType.Code, ControlVisibilityType.Visible, "{InternalName}_var_RightText", true)]
    [ControlDef("RequiredTextBlock", ControlType.Code, ControlVisibilityType.Visible, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType.Code, ControlVisibilityType.Visible, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("TableContainer", ControlType.Code, ControlVisibilityType.Visible, "Table_Container_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType.Code, ControlVisibilityType.Visible, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType.Code, ControlVisibilityType.Visible, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType.Code, ControlVisibilityType.Visible, "{InternalName}_ColumnsFilterSection", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType.Visible, "S_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType.Visible, "GridKey_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType.Visible, "SelectionSummary_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType.Visible, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("Iterator", VariableVisibilityType.Visible, "{InternalName}_Iterator", true)]
    [VariableDef("MatchCount", VariableVisibilityType.Visible, "{InternalName}_MatchCount", true)]
    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType.Visible, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType.Visible, "{InternalName}_DynamicComboCategoryValue", true)]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType.Visible, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType.Visible, "{InternalName}_SourceDPItem", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType.Subroutine, MethodVisibilityType.Visible, "'{InternalName}_SetValues'", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType.Event, MethodVisibilityType.Visible, "&{InternalName}.CreateItem", true)]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue,
        IVariablesGenerator, IGridSDTVariableNode, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn
    {
        // Walks the dot-separated FieldSpecifier through the SDT structure, starting at the root
        // level, and builds an access path that inserts "Item(0)." whenever the current level is a
        // collection. For example, with a plain root, "Lines.Amount" and Lines being a collection
        // level, i=0 appends "Lines" and i=1 appends ".Item(0).Amount", giving
        // "Lines.Item(0).Amount". The loop stops early once it reaches an item that is not an
        // SDTLevel.
        private string GetFieldSpecifier()
        {
            SDT sdt = this.GetSDTFromReference(this.SDT);
            SDTStructurePart sdtStructure = sdt.Parts.Get<SDTStructurePart>();
            string[] fieldNames = this.FieldSpecifier.Split(new char[] { '.' });
            StringBuilder path = new StringBuilder();
            // Records the last segment actually consumed. If a leaf is reached before the final
            // segment, lastIndex stays below fieldNames.Length - 1 and the method returns null
            // instead of a partial path.
            int lastIndex = 0;
            ISDTStructureItem item = sdtStructure.Root;

            for (int i = 0; i < fieldNames.Length && item is SDTLevel; i++)
            {
                SDTLevel sdtLevel = item as SDTLevel;
                string fieldName = fieldNames[i];

                if (i > 0)
                {
                    path.Append(".");
                }
                // The collection check uses the level being walked into, so a collection root
                // prefixes even the first segment with "Item(0).".
                if (sdtLevel.IsCollection)
                {
                    path.Append("Item(0)." + fieldName);
                }
                else
                {
                    path.Append(fieldName);
                }

                // Matches on Alias and takes the first match, so a duplicated alias resolves to
                // whichever item comes first in the level.
                IEnumerable<IStructureItem> fields = sdtLevel.Items.Where(x => x.Alias == fieldName);
                if (fields.Any())
                {
                    item = (ISDTStructureItem)fields.ElementAt(0);
                }
                else
                {
                    // An unknown segment throws instead of returning null, so a misspelled field
                    // stops generation with a message naming the field and the SDT.
                    throw new WebPanelDesignerException(string.Format(Messages.FieldNotExistInSDTControl, fieldName, sdt.Name));
                }
                lastIndex = i;
            }

            // A path is returned only when it ends on a leaf field and every segment was used. A
            // path that ends on a level, or has segments left over after a leaf, yields null.
            if (!(item is SDTLevel) && lastIndex == fieldNames.Length - 1)
            {
                return path.ToString();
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

        #region Property methods

        // The generated variable name of the "Variable" control entry. The dynamic combo
        // subroutine passes it as the target control.
        public string ControlName
        {
            get
            {
                return this.GetVariableName("Variable");
            }
        }

        #endregion

        // Produces the subroutine body only when the control is a dynamic combobox or a toggle,
        // and returns null in every other case. The six variable names come from the VariableDef
        // entries, so each node gets its own iterator, match counter and value holders.
        [BaseDesignerNodeMethodImplementer("LanviRaDynamicComboSetValues")]
        public string GenerateLanviRaDynamicComboSetValuesSubroutine()
        {
            ControlInfoNode parentControlInfo = this.GetChildByType<ControlInfoNode>();
            if (HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType())
            {
                var varSELDAZODynamicComboValues = this.GetVariableName("SELDAZODynamicComboValues");
                var varSELDAZODynamicComboCategoryValue = this.GetVariableName("SELDAZODynamicComboCategoryValue");
                var varSELDAZODynamicComboValue = this.GetVariableName("SELDAZODynamicComboValue");
                var varSELDAZODynamicComboSourceDPItem = this.GetVariableName("SELDAZODynamicComboSourceDPItem");
                var varIterator = this.GetVariableName("Iterator");
                var varMatchCount = this.GetVariableName("MatchCount");

                StringBuilder sb = new StringBuilder();
                // The location comment goes first so that the generated block is preceded by a
                // marker of the node it came from.
                sb.AppendCommentCode(this.Location);
                sb.Append(WebCodeProducer.GenerateDynamicComboBoxSubroutine(parentControlInfo, varSELDAZODynamicComboValues, varSELDAZODynamicComboCategoryValue, varSELDAZODynamicComboValue, null, varSELDAZODynamicComboSourceDPItem, ControlName, false, this.TypeInfo, this.DomainElement, null, varMatchCount, varIterator));
                return sb.ToString();
            }
            return null;
        }

        // Writes the line that sets the generated control's ColumnHeaderClass. This assumes
        // ParentNode is a GridNode, because the cast result is dereferenced directly.
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            string headerObject = this.GetVariableName("Variable");
            // In table view mode or a TABLE pattern, the fixed HTML column classes are used and
            // the method returns at once. Otherwise the classes come from the grid's breakpoint
            // classes for this column and the four ShowIn flags.
            if ((ParentNode as GridNode).ViewMode == GridViewMode.Table || ((WebPanelPatternType)this.GetControlRoot().PatternType == WebPanelPatternType.TABLE))
            {
                List<string> htmlColumnClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
                // Each class is quoted and the classes are joined with + !" " +, so the classes a
                // and b become "a" + !" " + "b" in the generated code, which is a space-separated
                // class string.
                string columnClasses = string.Join(" + !\" \" + ", htmlColumnClasses.Select(className => $"\"{className}\"").ToArray());
                sb.AppendLine($"{headerObject}.ColumnHeaderClass = {columnClasses}");
                return;
            }

            GridNode grid = base.GetParent<GridNode>();
            List<string> cssClassList = WebLayoutHelper.GetResponsiveColumnClasses(grid.GetResponsiveBreakpointClasses(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            string expression = string.Join(" + !\" \" + ", cssClassList.Select(className => $"\"{className}\"").ToArray());
            sb.AppendLine($"{headerObject}.ColumnHeaderClass = {expression}");
        }

        // Writes the ColumnClass assignment for the cell. The base classes are chosen the same way
        // as in AppendColumnHeaderInitialization, depending on table or responsive layout.
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string headerObject = this.GetVariableName("Variable");
            List<string> cssClassList;
            if ((ParentNode as GridNode).ViewMode == GridViewMode.Table || ((WebPanelPatternType)this.GetControlRoot().PatternType == WebPanelPatternType.TABLE))
            {
                cssClassList = WebLayoutHelper.GetHTMLColumnClasses(false);
            }
            else
            {
                cssClassList = WebLayoutHelper.GetResponsiveColumnClasses(base.GetParent<GridNode>().GetResponsiveBreakpointClasses(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }
            // With conditional classes, this emits a Do Case block. Each Case adds
            // StyleClass:style after the base classes, and the Otherwise branch gets the base
            // classes only.
            if (ConditionalCellClasses != null && !ConditionalCellClasses.ConditionalClasses.IsEmpty())
            {
                // The joined string is built before rowClass is added, so the conditional Case
                // lines never include the row class. Only the Otherwise branch and the
                // no-condition path include it.
                string defaultClasses = string.Join(" + !\" \" + ", cssClassList.Select(className => $"\"{className}\"").ToArray());
                sb.AppendLine($"Do Case");
                foreach (ConditionalThemeClass conditionalClass in ConditionalCellClasses.ConditionalClasses)
                {
                    sb.AppendLine($"Case {conditionalClass.Condition}");
                    sb.AppendLine($"{headerObject}.ColumnClass = {defaultClasses} + !\" \" + StyleClass:{conditionalClass.Style}");
                }
                sb.AppendLine($"Otherwise");
                if (!string.IsNullOrEmpty(rowClass))
                {
                    // This appends rowClass to the list returned by the layout helper, after the
                    // Case lines have already been written. With the conditions c1 and c2 and the
                    // row class r, the output is Case c1, Case c2, then Otherwise with the base
                    // classes plus "r".
                    cssClassList.Add(rowClass);
                }
                defaultClasses = string.Join(" + !\" \" + ", cssClassList.Select(className => $"\"{className}\"").ToArray());
                sb.AppendLine($"{headerObject}.ColumnClass = {defaultClasses}");
                sb.AppendLine("EndCase");
            }
            else
            {
                // Without conditional classes, a single assignment is written. A null or empty
                // rowClass is skipped, so no empty class is joined in.
                if (!string.IsNullOrEmpty(rowClass))
                {
                    cssClassList.Add(rowClass);
                }
                string cssClasses = string.Join(" + !\" \" + ", cssClassList.Select(className => $"\"{className}\"").ToArray());
                sb.AppendLine($"{headerObject}.ColumnClass = {cssClasses}");
            }
        }

        // Emits the create-item event only for a dynamic combobox whose control info enables
        // adding items, and returns null otherwise. Toggle controls never get this event, unlike
        // the subroutine above.
        [BaseDesignerNodeMethodImplementer("LanviRaDynamicComboCreateItem")]
        public string GenerateLanviRaDynamicComboCreateItemEvent()
        {
            ControlInfoNode parentControlInfo = this.GetChildByType<ControlInfoNode>();
            if (HasDynamicComboboxLanviRaControlType())
            {
                if (parentControlInfo != null && parentControlInfo.EnableAddItem)
                {
                    // The modal window settings are read from the control root, which must be a
                    // WebFormNode here, since webForm is dereferenced without a check.
                    WebFormNode webForm =  this.GetControlRoot() as WebFormNode;

                    StringBuilder sb = new StringBuilder();
                    sb.AppendWebCodeProducerCreateItemEventCode(parentControlInfo, webForm.ModalWindowOrigin, this.GetGridNode(), webForm.ModalWindow, webForm.ModalWebComponent
                        , this.Location, parentControlInfo.DynPropSourceItemsGXControl);
                    return sb.ToString();
                }
            }
            return null;
        }
    }
}
