/*
 * Builds web-form markup for designer nodes by appending fragments to a shared StringBuilder.
 * GetTableRows is the core step: it groups a container's children into rows of cells according to
 * each item's relative position. Most other methods re-derive positions, cell contents and label
 * decisions from that grouping. The responsive path walks those rows and hands each cell either to
 * the node's own abstract web form or to the no-skip cell layout, which decides whether a
 * description is drawn as a separate text block or inside the control. Other helpers build default
 * responsive sizes and label-width percentages as JSON for ResponsiveSizesConverter, emit a plain
 * HTML table layout for attribute runs, and strip ids from or rename controls in an XML layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Common.Collections;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    /// <summary>
    /// All members are static; the only static field is the column-to-percentage table, which no
    /// shown code modifies, so every decision is recomputed from a node's Parent and its Children
    /// on each call.
    /// </summary>
    static class WebFormHelper
    {
        
         #region SmartDevice Methods

        /// <summary>
        /// Invisible items report no contextual help here, and likewise no left text, right text or
        /// required flag in the accessors below, so every check built on them treats a hidden item
        /// as a bare control.
        /// </summary>
        public static string ItemContextualHelpValue(IElementRelativePosition item)
        {
            if (item.Visible)
                return item.GetContextualHelpValue();
            else
                return string.Empty;
        }

        /// <summary>
        /// Required counts only for visible items; a hidden required item is treated as optional by
        /// every caller in this class.
        /// </summary>
        public static bool ItemRequired(IElementRelativePosition item)
        {
            return item.Visible && item.Required;
        }

        public static string ItemLeftText(IElementRelativePosition item)
        {
            if (item.Visible)
                return item.LeftText;
            else
                return string.Empty;
        }

        public static string ItemRightText(IElementRelativePosition item)
        {
            if (item.Visible)
                return item.RightText;
            else
                return string.Empty;
        }
        #endregion
        #region Properties RelatedMethods


        //AttributesNode
        internal static void GenerateResponsiveAttributesInFormSection(string tableId, ResponsiveSizes sizes, BaseDesignerNode node, ref StringBuilder sb, WebFormPart webFormPart)
        {
            // Delegates with a null table class; the class list is still built through
            // Strings.Prepend with "K2BT_NGA".
            GenerateResponsiveAttributesInFormSection(tableId, null, sizes, node, ref sb, webFormPart);
        }

        /// <summary>
        /// The builder is passed by ref so that a null one is replaced by a new builder the caller
        /// receives back. Rows and the cell-description grid both come from GetTableRows of the
        /// same node, so their row and cell indexes line up.
        /// </summary>
        internal static void GenerateResponsiveAttributesInFormSection(string tableId, string tableClass, ResponsiveSizes sizes, BaseDesignerNode node, ref StringBuilder sb, WebFormPart webFormPart)
        {
            if (sb == null)
                sb = new StringBuilder();
            List<List<List<BaseDesignerNode>>> rows = GetTableRows(node);
            string[][] cellDescriptions = GetRowsCells(node);
            sb.Append(WebLayoutHelper.BeginResponsiveTable(sizes, tableId, LanviRa.Utils.Helpers.Strings.Prepend(tableClass, "K2BT_NGA")));
            foreach (var row in rows)
            {
                // Each grouped row becomes one table row, and its cells are rendered left to right
                // in the order GetTableRows produced them.
                AppendAttributesSectionRow(row, sb, webFormPart, cellDescriptions);
            }

            sb.Append(WebLayoutHelper.EndTable());
        }

        /// <summary>
        /// The parameter named rows is the cell-description grid from GetRowsCells, passed through
        /// only so label widths can be computed per row and column.
        /// </summary>
        private static void AppendAttributesSectionRow(List<List<BaseDesignerNode>> row, StringBuilder sb, WebFormPart webFormPart, string[][] rows)
        {

            sb.Append(WebLayoutHelper.BeginTableRow());
            foreach (var cell in row)
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                AppendAttributesSectionCell(cell, sb, webFormPart, rows);
                sb.Append(WebLayoutHelper.EndTableCell());
            }
            sb.Append(WebLayoutHelper.EndTableRow());
        }

        private static void AppendAttributesSectionCell(List<BaseDesignerNode> cell, StringBuilder sb, WebFormPart webFormPart, string[][] rows)
        {
            // A cell holding a single non-positioned node must render itself, and GetTableRows
            // puts each abstract web form generator alone in its own row. Any other single node
            // type raises WebPanelDesignerException. Positioned items and multi-node cells take
            // the no-skip layout.
            if (cell.Count == 1 && !(cell.First() is IElementRelativePosition))
            {
                BaseDesignerNode node = cell.First();
                if (node is IAbstractWebFormGenerator)
                {
                    sb.Append((node as IAbstractWebFormGenerator).GetAbstractWebForm(webFormPart));
                    return;
                }
                else
                {
                    throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECNodeMustBeAbstractWebFormGenerator);
                }

            }
            AppendAttributesSectionNoSkipCell(cell, sb, webFormPart, rows);
        }

        /// <summary>
        /// Nodes that are not positioned elements are ignored, so an empty cell or a cell of only
        /// such nodes counts as all invisible; one visible positioned element is enough to return
        /// false.
        /// </summary>
        public static bool AllCellInvisible(List<BaseDesignerNode> cell)
        {
            foreach (BaseDesignerNode node in cell)
            {
                if (node is IElementRelativePosition)
                {
                    if ((node as IElementRelativePosition).Visible)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Returns if the item in the cell should not be generated so only labels are generated
        /// </summary>
        /// <returns></returns>
        public static bool ShouldHideItem(BaseDesignerNode node)
        {
            // The cell is looked up again in the parent's grouping, so the answer reflects the
            // node's current position among its siblings.
            List<BaseDesignerNode> cell = WebFormHelper.GetCurrentCell(node);
            if (cell != null)
            {
                // In a shared cell, an element is not hidden only when it is the cell's first
                // element and every positioned element in the cell is invisible. Every other
                // element is reported as hidden, and so is the first one once any element is
                // visible.
                if (cell.Count > 1)
                {
                    if (cell.First().InternalName == node.InternalName && AllCellInvisible(cell))
                    {
                        return false;
                    }
                    return true;
                }
                else
                {
                    // A visible optional item with Description "Name", layout Left and no side
                    // text or help gives true. The same item with left text needs a separate
                    // description, so it gives false.
                    IElementRelativePosition item = (IElementRelativePosition)cell.First();
                    return !SimpleItemNeedsSeparateDescription(item, cell) && (item.DescriptionLayout == "Left");
                }
            }
            // A node found in no cell, such as one excluded from the form, is treated as hidden.
            return true;
        }

        /// <summary>
        /// Returns the List of BaseDesignerNodes that are in this node's cell
        /// </summary>
        /// <returns></returns>
        public static List<BaseDesignerNode> GetCurrentCell(BaseDesignerNode node)
        {
            // Matching is by InternalName and only against positioned elements, so excluded items,
            // which GetTableRows never places in a cell, yield null.
            List<List<List<BaseDesignerNode>>> rows = GetTableRows(node.Parent);
            foreach (var row in rows)
            {
                foreach (var cell in row)
                {
                    foreach (var cellElement in cell)
                    {
                        if (cellElement is IElementRelativePosition && (cellElement.InternalName == node.InternalName)) { return cell; }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A cell of several elements uses the unique-description rule. A lone element goes through
        /// the single-item rule and must be a positioned element. An empty list makes First throw.
        /// </summary>
        public static bool ShouldGenerateSeparateDescription(List<BaseDesignerNode> cellElements)
        {
            if (cellElements.Count > 1)
            {
                return UseUniqueDescriptionInCell(cellElements);
            }
            return SimpleItemNeedsSeparateDescription((IElementRelativePosition)cellElements.First(), cellElements);
        }
        /// <summary>
        /// The first element is skipped on purpose. Every later element must be a positioned
        /// element with an empty description. For example, [A "Name", B "", C ""] gives true, while
        /// [A, B "Code"] or a later non-positioned node gives false. A one-element cell gives true.
        /// </summary>
        public static bool UseUniqueDescriptionInCell(IList<BaseDesignerNode> cell)
        {
            for (int i = 1; i < cell.Count(); ++i)
            {
                if (cell[i] is IElementRelativePosition)
                {
                    if (!string.IsNullOrEmpty((cell[i] as IElementRelativePosition).Description))
                    {
                        return false;
                    }
                }
                else { return false; }
            }
            return true;
        }

        /// <summary>
        /// Returns true when the description is forced, or when the visible item has left text,
        /// right text, contextual help or pills. It also returns true when the item is required
        /// with an empty description. Otherwise it is true only for a multi-element cell where only
        /// the first element carries a description; for example, a lone optional item with
        /// Description "Name" gives false.
        /// </summary>
        public static bool SimpleItemNeedsSeparateDescription(IElementRelativePosition item, IList<BaseDesignerNode> cellElements)
        {
            //If any of the supported top/side text contents are present, it needs separate description            
            if (!item.ForceGenerateSeparateDescription && string.IsNullOrEmpty(ItemLeftText(item)) && string.IsNullOrEmpty(ItemRightText(item)) && string.IsNullOrEmpty(ItemContextualHelpValue(item)))
            {
                IDataItemWithPills dataItemWithPill = item as IDataItemWithPills;
                if (dataItemWithPill == null || !dataItemWithPill.HasPills())
                {
                    if (!string.IsNullOrEmpty(item.Description) || !ItemRequired(item))
                    {
                        return cellElements.Count > 1 && UseUniqueDescriptionInCell(cellElements);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The text block is named after the item's label control, and its classes depend on
        /// layout, theme and the required flag, so required labels can be styled apart from
        /// optional ones.
        /// </summary>
        private static void CreateDescriptionTextBlock(IElementRelativePosition nsItem, StringBuilder sb)
        {
            sb.Append(WebLayoutHelper.TextBlock(nsItem.GetLabelControlName(), TabularMainContainerHelper.GetTextBlockClasses(nsItem.DescriptionLayout, nsItem.GetDescriptionTheme(), nsItem.Required).GetValueForWebFormProperty(), nsItem.Description));
        }

        /// <summary>
        /// Picks the description layout the control itself renders. "None" is used when a separate
        /// text block already carries the description or when there is none; otherwise "Top" or
        /// "Left" follows the cell's layout.
        /// </summary>
        private static void AppendAttribute(BaseDesignerNode currentNode, StringBuilder sb, bool ShouldGenerateSeparateDescription, CellType cellType, string descriptionLayout, WebFormPart webFormPart)
        {
            string controlDescriptionLayout;
            string controlDescription = null;
            if (ShouldGenerateSeparateDescription || string.IsNullOrEmpty((currentNode as IElementRelativePosition).Description))
            {
                controlDescriptionLayout = "None";
            }
            else
            {
                if (descriptionLayout == "Top")
                {
                    controlDescriptionLayout = "Top";
                }
                else
                {
                    controlDescriptionLayout = "Left";
                    // Only MultipleCell with a left label passes an empty description string;
                    // every other case passes null. The separate-description test is always false
                    // inside this else branch.
                    if (cellType == CellType.MultipleCell && !ShouldGenerateSeparateDescription)
                    {
                        controlDescription = "";
                    }
                }
            }
            IElementRelativePosition currentNodeElement = currentNode as IElementRelativePosition;
            sb.Append(currentNodeElement.GetAbstractWebForm(webFormPart, controlDescriptionLayout, controlDescription));
            return;
        }

        /// <summary>
        /// A region is needed whenever side text, help or pills exist. Without them, it is needed
        /// only for a required item with no description; for example, such an item gives true,
        /// while the same item with Description "Name" gives false.
        /// </summary>
        public static bool ShouldGenerateSideTextRegion(IElementRelativePosition element)
        {
            //WHen whe set HasDescription = false if should render the span to align the attribute whit the others
            if (string.IsNullOrEmpty(ItemLeftText(element)) && string.IsNullOrEmpty(ItemRightText(element)) && string.IsNullOrEmpty(ItemContextualHelpValue(element)))
            {
                IDataItemWithPills dataItemWithPill = element as IDataItemWithPills;
                if (dataItemWithPill == null || !dataItemWithPill.HasPills())
                {
                    return string.IsNullOrEmpty(element.Description) && (ItemRequired(element));
                }
            }
            return true;
        }

        /// <summary>
        /// Appends pieces in a fixed order: empty-label required text, left text, the control
        /// wrapped in a section item, right text, contextual help, then any pill user control. The
        /// item-level accessors return nothing for hidden items, so a hidden item emits only its
        /// control and pills.
        /// </summary>
        private static void AppendAllAttributeControl(StringBuilder sb, BaseDesignerNode currentNode, bool shouldGenerateSeparateDescription, CellType cellType, string descriptionLayout, WebFormPart webFormPart)
        {
            IElementRelativePosition nsItem = currentNode as IElementRelativePosition;
            // A required item without a description gets the empty-label required text block from
            // TabularMainContainerHelper in place of a label.
            if (string.IsNullOrEmpty(nsItem.Description) && ItemRequired(nsItem))
            {
                TabularMainContainerHelper.AppendEmptyLabelRequiredText(sb, nsItem.GetLabelControlName(), nsItem.GetDescriptionTheme());
            }

            if (!string.IsNullOrEmpty(ItemLeftText(nsItem)))
            {
                TabularMainContainerHelper.AppendSideTextTextBlock(sb, nsItem.GetLeftTextControlName(), nsItem.GetLeftTextTheme(), ItemLeftText(nsItem));
            }
            sb.Append(WebLayoutHelper.BeginSectionItem());
            AppendAttribute(currentNode, sb, shouldGenerateSeparateDescription, cellType, descriptionLayout, webFormPart);
            sb.Append(WebLayoutHelper.EndSectionItem());
            if (!string.IsNullOrEmpty(ItemRightText(nsItem)))
            {
                TabularMainContainerHelper.AppendSideTextTextBlock(sb, nsItem.GetRightTextControlName(), nsItem.GetRightTextTheme(), ItemRightText(nsItem));
            }
            if (!string.IsNullOrEmpty(ItemContextualHelpValue(nsItem)))
            {
                TabularMainContainerHelper.AppendContextHelp(sb, webFormPart.Model, nsItem.GetContextualHelpImageControlName());
            }
            IDataItemWithPills dataItemWithPill = nsItem as IDataItemWithPills;
            if (dataItemWithPill != null)
            {
                DataItemWithPillsHelper.AppendPillUserControlWebFormIfNecessary(dataItemWithPill, sb, currentNode.Model);
            }
        }

        /// <summary>
        /// A cell needing a separate description is NoSkipDescriptionAbove whatever its size.
        /// Otherwise, one element gives SingleCell and more give MultipleCell; for example, a
        /// second element with its own description makes UseUniqueDescriptionInCell false and the
        /// cell MultipleCell.
        /// </summary>
        private static CellType GetCellType(List<BaseDesignerNode> cell)
        {
            CellType cellType;
            if (ShouldGenerateSeparateDescription(cell))
            {
                cellType = CellType.NoSkipDescriptionAbove;
            }
            else
            {
                cellType = (cell.Count == 1) ? CellType.SingleCell : CellType.MultipleCell;
            }
            return cellType;
        }

        private static void AppendAttributesSectionNoSkipCell(List<BaseDesignerNode> cellElements, StringBuilder sb, WebFormPart webFormPart, string[][] rows)
        {
            // An empty cell writes nothing. Every branch reads layout, description and control
            // names from the first element only, which must be a positioned element.
            if (cellElements.Count > 0)
            {
                CellType cellType = GetCellType(cellElements);
                IElementRelativePosition item = cellElements.First() as IElementRelativePosition;
                int row, column;
                // Row and column are the zero-based position of the cell in the parent grouping,
                // used to pick a per-cell label width.
                GetItemPositionInParent(cellElements.First(), out row, out column);
                string descriptionLayout = item.DescriptionLayout;
                CssClasses containerClasses = new CssClasses("K2BT_NGA");
                // Container sizes come from the parent's ResponsiveSizes only when the parent is
                // one of the IGetRowsCells node types; otherwise they stay null.
                ResponsiveSizes sizes = ((cellElements.First().Parent is IGetRowsCells) ? GetResponsiveSizes(cellElements.First().Parent as IGetRowsCells) : null);
                ResponsiveSizes attrContainerSizes = null;
                // Separate-description layout: an outer container sized by label width, an
                // optional description block, then one item container holding the control or
                // controls.
                if (cellType == CellType.NoSkipDescriptionAbove)
                {
                    TabularMainContainerHelper mainContainer = TabularMainContainerHelper.CreateItemContainer(item.Description, item.IsVariableControl, descriptionLayout, cellType, containerClasses, true);
                    // Stays null when the first item has no description, so the container then
                    // gets no label and attribute split.
                    attrContainerSizes = GetAttributeContainerResponsiveSizes(item, sizes, row, column, rows);
                    mainContainer.BeginContainer(sb, item.GetTableContainerControlName(), containerClasses.GetValueForWebFormProperty(), attrContainerSizes);
                    if (!string.IsNullOrEmpty(item.Description))
                    {
                        mainContainer.BeginItemContainer(sb);
                        CreateDescriptionTextBlock(item, sb);
                        mainContainer.EndItemContainer(sb);
                    }

                    mainContainer.BeginItemContainer(sb);
                    // Several elements, or one element needing side text, help or pills, are
                    // wrapped together in a "CellContainer" section. A plain single control is
                    // appended directly. Controls here always get description layout "None",
                    // because the label was already emitted.
                    if (ShouldGenerateSideTextRegion(item) || cellElements.Count > 1)
                    {
                        string sideTextContainerTableClass = "LanviRaTable_SideTextContainer";
                        sb.Append(WebLayoutHelper.BeginSection(item.GetTableContainerControlName() + "CellContainer", sideTextContainerTableClass));
                        AppendAllAttributeControl(sb, cellElements.First(), true, cellType, descriptionLayout, webFormPart);
                        for (int i = 1; i < cellElements.Count; i++)
                        {
                            AppendAllAttributeControl(sb, cellElements[i], true, cellType, descriptionLayout, webFormPart);
                        }
                        sb.Append(WebLayoutHelper.EndSection());
                    }
                    else
                    {
                        AppendAttribute(cellElements.First(), sb, true, cellType, descriptionLayout, webFormPart);
                    }
                    mainContainer.EndItemContainer(sb);
                    mainContainer.EndContainer(sb);
                }
                else
                {
                    if (cellType == CellType.SingleCell)
                    {
                        // attrContainerSizes is still null on this path, so a single cell's
                        // container gets no label-width split. The control is passed false and
                        // renders its own description.
                        TabularMainContainerHelper mainContainer = TabularMainContainerHelper.CreateItemContainer(item.Description, item.IsVariableControl, descriptionLayout, cellType, containerClasses, true);
                        mainContainer.BeginContainer(sb, item.GetTableContainerControlName(), containerClasses.GetValueForWebFormProperty(), attrContainerSizes);
                        mainContainer.BeginItemContainer(sb);
                        AppendAttribute(cellElements.First(), sb, false, cellType, descriptionLayout, webFormPart);
                        mainContainer.EndItemContainer(sb);
                        mainContainer.EndContainer(sb);
                    }
                    else //Multiple
                    {
                        // With a left label, the first element owns the outer sized container and
                        // description block. Later elements are laid out by AddItemInMultipleCell
                        // inside the same "CellContainer" section.
                        if (descriptionLayout == "Left")
                        {
                            CssClasses tableCellClasses = new CssClasses("K2BT_CellMultipleItems");
                            tableCellClasses.AddClass("K2BT_CellDescriptionLeft");
                            string sideTextContainerTableClass = "LanviRaTable_SideTextContainer";
                            TabularMainContainerHelper mainContainer = TabularMainContainerHelper.CreateItemContainer(item.Description, item.IsVariableControl, descriptionLayout, cellType, containerClasses, true);
                            attrContainerSizes = GetAttributeContainerResponsiveSizes(item, sizes, row, column, rows);
                            mainContainer.BeginContainer(sb, item.GetTableContainerControlName(), containerClasses.GetValueForWebFormProperty(), attrContainerSizes);
                            // Replaced with an empty class list after the outer container has used
                            // "K2BT_NGA", so the containers of the following items do not repeat
                            // that class.
                            containerClasses = new CssClasses();
                            if (!string.IsNullOrEmpty(item.Description))
                            {
                                mainContainer.BeginItemContainer(sb);
                                CreateDescriptionTextBlock(item, sb);
                                mainContainer.EndItemContainer(sb);
                            }
                            mainContainer.BeginItemContainer(sb);
                            sb.Append(WebLayoutHelper.BeginSection(item.GetTableContainerControlName() + "CellContainer", tableCellClasses.GetValueForWebFormProperty()));
                            sb.Append(WebLayoutHelper.BeginSectionItem());
                            if (ShouldGenerateSideTextRegion(item))
                            {
                                sb.Append(WebLayoutHelper.BeginSection(item.GetTableContainerControlName() + "SideTextContainer", sideTextContainerTableClass));
                                AppendAllAttributeControl(sb, cellElements.First(), true, cellType, descriptionLayout, webFormPart);
                                sb.Append(WebLayoutHelper.EndSection());
                            }
                            else
                            {
                                AppendAttribute(cellElements.First(), sb, true, cellType, descriptionLayout, webFormPart);
                            }
                            sb.Append(WebLayoutHelper.EndSectionItem());
                            // Later elements start at index 1 and reuse the first element's label
                            // sizes, because the first was already emitted above.
                            for (int j = 1; j < cellElements.Count; j++)
                            {
                                AddItemInMultipleCell(sb, webFormPart, cellType, cellElements, descriptionLayout, containerClasses, attrContainerSizes, sideTextContainerTableClass, cellElements[j], cellElements[j] as IElementRelativePosition);
                            }
                            sb.Append(WebLayoutHelper.EndSection());
                            mainContainer.EndItemContainer(sb);
                            mainContainer.EndContainer(sb);
                        }
                        else
                        {
                            //no-skip with multiple items in a cell, the label will be generated with the same style of any other contents
                            CssClasses tableCellClasses = new CssClasses("K2BT_CellMultipleItems");
                            // Top layout has no outer container. Every element, the first
                            // included, goes through AddItemInMultipleCell with "K2BT_NGA" classes
                            // and null sizes.
                            string sideTextContainerTableClass = "LanviRaTable_SideTextContainer";
                            sb.Append(WebLayoutHelper.BeginSection(item.GetTableContainerControlName() + "CellContainer", tableCellClasses.GetValueForWebFormProperty()));
                            foreach (BaseDesignerNode cellElement in cellElements)
                            {
                                AddItemInMultipleCell(sb, webFormPart, cellType, cellElements, descriptionLayout, containerClasses, attrContainerSizes, sideTextContainerTableClass, cellElement, cellElement as IElementRelativePosition);
                            }
                            sb.Append(WebLayoutHelper.EndSection());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// item and elementRelativePosition are the same node at every call site in this class,
        /// once as a node and once as a positioned element. The last argument to
        /// CreateItemContainer is false here and true in the cell-level callers.
        /// </summary>
        private static void AddItemInMultipleCell(StringBuilder sb, WebFormPart webFormPart, CellType cellType, List<BaseDesignerNode> cellElements, string descriptionLayout, CssClasses containerClasses, ResponsiveSizes sizes, string sideTextContainerTableClass, BaseDesignerNode item, IElementRelativePosition elementRelativePosition)
        {
            TabularMainContainerHelper mainContainer = TabularMainContainerHelper.CreateItemContainer((item as IElementRelativePosition).Description, (item as IElementRelativePosition).IsVariableControl, descriptionLayout, cellType, containerClasses, false);
            //should generate separate description control
            if (SimpleItemNeedsSeparateDescription(item as IElementRelativePosition, cellElements))
            {
                // The extra section item is emitted only when the helper actually produces a
                // container, and it is closed under the same condition below, so open and close
                // tags stay paired.
                if (mainContainer.GeneratesContainer)
                {
                    sb.Append(WebLayoutHelper.BeginSectionItem());
                }
                mainContainer.BeginContainer(sb, elementRelativePosition.GetTableContainerControlName(), containerClasses.GetValueForWebFormProperty(), sizes);
                sb.Append(WebLayoutHelper.BeginSectionItem());
                CreateDescriptionTextBlock(elementRelativePosition, sb);
                sb.Append(WebLayoutHelper.EndSectionItem());

                // The description block is emitted first, then the control with layout "None",
                // wrapped in a side-text section when side text, help, pills or the
                // required-without-description case call for it.
                if (ShouldGenerateSideTextRegion(elementRelativePosition))
                {
                    sb.Append(WebLayoutHelper.BeginSectionItem());
                    sb.Append(WebLayoutHelper.BeginSection(elementRelativePosition.GetTableContainerControlName() + "SideContainer", sideTextContainerTableClass));
                    AppendAllAttributeControl(sb, item, true, cellType, descriptionLayout, webFormPart);
                    sb.Append(WebLayoutHelper.EndSection());
                    sb.Append(WebLayoutHelper.EndSectionItem());
                }
                else
                {
                    AppendAllAttributeControl(sb, item, true, cellType, descriptionLayout, webFormPart);
                }
                mainContainer.EndContainer(sb);
                if (mainContainer.GeneratesContainer)
                {
                    sb.Append(WebLayoutHelper.EndSectionItem());
                }
            }
            else
            {
                // Without a separate description, the control is passed false and shows its own
                // label according to the cell's layout.
                sb.Append(WebLayoutHelper.BeginSectionItem());
                mainContainer.BeginContainer(sb, (item as IElementRelativePosition).GetTableContainerControlName(), containerClasses.GetValueForWebFormProperty(), sizes);
                mainContainer.BeginItemContainer(sb);
                AppendAttribute(item, sb, false, cellType, descriptionLayout, webFormPart);
                mainContainer.EndItemContainer(sb);
                mainContainer.EndContainer(sb);
                sb.Append(WebLayoutHelper.EndSectionItem());
            }
        }



        #region Methods related with IGetRowsCells: AttributesNode, ColumnNode, ColumnsNode, FiltersNode, GroupNode, TabNode, LineSeparatorNode

        /// <summary>
        /// Returns null for a container with no children. Otherwise it follows the designer
        /// setting, and any value other than AlignFields uses the maximize-space-usage split.
        /// </summary>
        public static ResponsiveSizes GetDefaultResponsiveSizesValueForAttributesSection(BaseDesignerNode container)
        {
            if (container.Children.Count > 0)
            {
                switch (container.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().NoSkipResponsiveSizesDefault)
                {
                    case NoSkipResponsiveSizesDefault_Enum.AlignFields:
                        return GetDefaultResponsiveSizesValueAlignFields(container);
                    case NoSkipResponsiveSizesDefault_Enum.MaximizeSpaceUsage:
                    default:
                        return GetDefaultResponsiveSizesValueMaximizeSpaceUsage(container);
                }
            }
            return null;
        }

        private static ResponsiveSizes GetDefaultResponsiveSizesValueAlignFields(BaseDesignerNode container)
        {
            List<List<List<BaseDesignerNode>>> tableRowsWithCells = GetTableRows(container);
            // maxColumns is the largest cell count of any row, clamped to 1..12 grid columns.
            int maxColumns = (tableRowsWithCells != null && tableRowsWithCells.Count > 0) ?
                                                                                    tableRowsWithCells.Max(row => row.Count)
                                                                                    : 1;
            maxColumns = maxColumns < 1 ? 1 : maxColumns > 12 ? 12 : maxColumns;
            // Each row's cells get 12/maxColumns grid columns, and the first 12%maxColumns cells
            // get one more. For example, maxColumns 5 gives 3,3,2,2,2, and a 2-cell row in the
            // same table gets 3,3, so its columns line up with wider rows instead of filling the
            // line.
            int extraColumnsMod = 12 % maxColumns;
            int[][] rowsColumnsSizes = new int[tableRowsWithCells.Count][];
            int rowId = 0;
            foreach (var row in tableRowsWithCells)
            {
                rowsColumnsSizes[rowId] = new int[row.Count];
                // A row that is a single cell headed by a non-positioned node, such as an abstract
                // web form, spans all 12 columns.
                if (row.Count == 1 && !(row.First().First() is IElementRelativePosition))
                {
                    rowsColumnsSizes[rowId][0] = 12;
                }
                else
                {
                    int cellId = 0;
                    foreach (var cell in row)
                    {
                        if (cellId < extraColumnsMod)
                        {
                            rowsColumnsSizes[rowId][cellId] = 12 / maxColumns + 1;
                        }
                        else
                        {
                            rowsColumnsSizes[rowId][cellId] = 12 / maxColumns;
                        }
                        cellId++;
                    }
                }
                rowId++;
            }
            StringBuilder sb = new StringBuilder();
            // string.Format with no arguments only turns the doubled braces into single ones,
            // producing the opening of a JSON array with one "sm" scale entry.
            sb.Append(string.Format("[{{\"scale\":\"sm\",\"rows\":["));
            string[] jsonRows = new string[tableRowsWithCells.Count];

            int rowsCount = 0;
            foreach (var row in rowsColumnsSizes)
            {
                // Grid columns are turned into percentage widths through columnPercentualSize; for
                // example, 3 becomes {"width":25} and 2 becomes {"width":17}.
                jsonRows[rowsCount] = "[" + String.Join(",", row
                                                              .Select<int, string>(cellColumns => string.Format("{{\"width\":{0}}}", columnPercentualSize[cellColumns]))
                                                              .ToArray()
                                                        ) + "]";
                rowsCount++;
            }
            sb.Append(string.Join(",", jsonRows));
            sb.Append("]}]");
            // The JSON has the shape [{"scale":"sm","rows":[[{"width":..},..],..]}] and is parsed
            // by ResponsiveSizesConverter into the returned sizes.
            return new ResponsiveSizesConverter().ConvertFrom(sb.ToString()) as ResponsiveSizes;



        }

        /// <summary>
        /// Unlike the aligned variant, each row divides the 12 grid columns among its own cells, so
        /// every row fills its line.
        /// </summary>
        private static ResponsiveSizes GetDefaultResponsiveSizesValueMaximizeSpaceUsage(BaseDesignerNode container)
        {

            List<List<List<BaseDesignerNode>>> rows = GetTableRows(container);
            StringBuilder sb = new StringBuilder();
            sb.Append(string.Format("[{{\"scale\":\"sm\",\"rows\":["));
            string[] rowsArray = new string[rows.Count];

            int rowid = 0;
            foreach (var row in rows)
            {
                if (row.Count == 1 && (row.First() is IElementRelativePosition))
                {
                    rowsArray[rowid] = "[]";
                }
                else
                {
                    int columns = row.Count;
                    columns = columns < 1 ? 1 : columns > 12 ? 12 : columns;
                    // For example, 5 cells give width 2 with 12-10=2 extra columns, so 3,3,2,2,2
                    // (25,25,17,17,17 percent). A 2-cell row gives 6,6 (50,50 percent).
                    int width = 12 / columns;
                    int extraColumns = 12 - columns * width;
                    int[] cellArray = new int[columns];
                    for (int i = 0; i < columns; i++)
                    {
                        cellArray[i] = (i < extraColumns) ? width + 1 : width;
                    }
                    rowsArray[rowid] = "[" + String.Join(",", cellArray
                                                                .Select(cols => string.Format("{{\"width\":{0}}}", columnPercentualSize[cols]))
                                                                .ToArray()
                                                        ) + "]";
                }
                rowid++;
            }
            sb.Append(string.Join(",", rowsArray));
            sb.Append("]}]");
            return new ResponsiveSizesConverter().ConvertFrom(sb.ToString()) as ResponsiveSizes;
        }

        /// <summary>
        /// Rows start with one empty cell that the first item fills. The walk places each child in
        /// the current cell, a new cell or a new row according to its relative position. For
        /// example, [A NewLine, B SameLine, C other position, D NewLine] gives rows [[A],[B,C]] and
        /// [[D]].
        /// </summary>
        public static List<List<List<BaseDesignerNode>>> GetTableRows(BaseDesignerNode container)
        {
            List<List<List<BaseDesignerNode>>> rows = new List<List<List<BaseDesignerNode>>>();
            List<List<BaseDesignerNode>> row = new List<List<BaseDesignerNode>>();

            List<BaseDesignerNode> cell = new List<BaseDesignerNode>();
            // Set after an abstract web form so the next child starts a new row, which keeps every
            // such form alone in its row.
            bool isPreviousAbstractWebForm = false;
            row.Add(cell);
            rows.Add(row);
            foreach (BaseDesignerNode node in container.Children)
            {
                bool hideItem = false;
                if (isPreviousAbstractWebForm)
                {
                    row = new List<List<BaseDesignerNode>>();
                    cell = new List<BaseDesignerNode>();
                    row.Add(cell);
                    rows.Add(row);
                    isPreviousAbstractWebForm = false;
                }
                if (node is IElementRelativePosition)
                {
                    IElementRelativePosition item = node as IElementRelativePosition;
                    // Items excluded from the form are dropped entirely, and their position
                    // setting is ignored, so they neither open rows nor cells.
                    if (item.ShouldBeIncludedInForm() == true)
                    {
                        if (item.ElementRelativePosition == ElementRelativePositionEnum.NewLine)
                        {
                            //If line is empty does not add another line
                            if (row.Count != 1 || cell.Count != 0)
                            {
                                row = new List<List<BaseDesignerNode>>();
                                cell = new List<BaseDesignerNode>();
                                row.Add(cell);
                                rows.Add(row);
                            }
                        }
                        else
                        {
                            // SameLine opens a new cell in the current row only when the current
                            // cell already holds something. Any other position joins the current
                            // cell, which is how several items come to share one cell.
                            if ((item.ElementRelativePosition == ElementRelativePositionEnum.SameLine) && cell.Count > 0)
                            {
                                cell = new List<BaseDesignerNode>();
                                row.Add(cell);
                            }
                        }
                    }
                    else
                    {
                        hideItem = true;
                    }
                }
                else if (node is IAbstractWebFormGenerator)
                {
                    if (row.Count != 1 || cell.Count != 0)
                    {
                        row = new List<List<BaseDesignerNode>>();
                        cell = new List<BaseDesignerNode>();
                        row.Add(cell);
                        rows.Add(row);
                    }
                    isPreviousAbstractWebForm = true;
                }
                if (!hideItem)
                {
                    cell.Add(node);
                }
            }
            // A trailing empty cell can only be the lone cell of the last row, so that whole row
            // is dropped; a container with no children returns an empty list.
            if (cell.Count == 0)
            {
                rows.Remove(row);
            }
            return rows;
        }

        /// <summary>
        /// Builds a string grid with the same shape as GetTableRows, one description per cell.
        /// Label-width code uses it for its row lengths.
        /// </summary>
        public static string[][] GetRowsCells(BaseDesignerNode node)
        {
            List<List<List<BaseDesignerNode>>> tableRows = GetTableRows(node);
            string[][] rows = new string[tableRows.Count][];
            int rowid = 0;
            foreach (var row in tableRows)
            {
                rows[rowid] = new string[row.Count];
                int cellid = 0;
                foreach (var cell in row)
                {
                    rows[rowid][cellid] = TryGetChildNodeDescription(cell);
                    cellid++;
                }
                rowid++;
            }
            return rows;
        }

        private static string TryGetChildNodeDescription(List<BaseDesignerNode> cell)
        {
            if (cell.Count > 0)
            {
                // A "+" prefix marks a cell whose first element has a side label. Captions, or
                // internal names when a caption is empty, are joined with " - "; for example,
                // "+Name - Code".
                return (DataCellHasLabel(cell) ? "+" : "")
                     + String.Join(" - ", cell.Select(child => !string.IsNullOrEmpty(child.InternalCaption) ? child.InternalCaption : child.InternalName).ToArray());
            }
            return string.Empty;
        }

        /// <summary>
        /// The first element decides. A positioned element has a label unless its layout is Top or
        /// its description is empty; any other node type has none.
        /// </summary>
        private static bool DataCellHasLabel(List<BaseDesignerNode> cell)
        {
            if (cell.Count >= 1)
            {
                BaseDesignerNode child = cell.First();
                if (child is IElementRelativePosition)
                {
                    IElementRelativePosition item = child as IElementRelativePosition;
                    return item.DescriptionLayout != "Top" && !string.IsNullOrEmpty(item.Description);
                }
                //AbsractWebForm
                return false;
            }
            // Reached only for an empty cell, which TryGetChildNodeDescription never passes.
            throw new WebPanelDesignerException(LanviRa.Resources.Messages.CellCannotBeEmpty);
        }

        /// <summary>
        /// Finds the node by reference in its parent's grouping. When it is not found, row ends
        /// equal to the row count and column equal to the last row's cell count.
        /// </summary>
        public static void GetItemPositionInParent(BaseDesignerNode node, out int row, out int column)
        {
            List<List<List<BaseDesignerNode>>> tableRows = GetTableRows(node.Parent);
            row = 0;
            column = 0;
            foreach (var rowItem in tableRows)
            {
                column = 0;
                foreach (var cellItem in rowItem)
                {
                    if (cellItem.Contains(node))
                    {
                        return;
                    }
                    column++;
                }
                row++;
            }
        }

        /// <summary>
        /// Only these seven node types carry ResponsiveSizes; any other IGetRowsCells node gives
        /// null.
        /// </summary>
        public static ResponsiveSizes GetResponsiveSizes(IGetRowsCells node)
        {
            if (node is AttributesNode)
            {
                return (node as AttributesNode).ResponsiveSizes;
            }
            else if (node is ColumnNode)
            {
                return (node as ColumnNode).ResponsiveSizes;
            }
            else if (node is ColumnsNode)
            {
                return (node as ColumnsNode).ResponsiveSizes;
            }
            else if (node is FiltersNode)
            {
                return (node as FiltersNode).ResponsiveSizes;
            }
            else if (node is GroupNode)
            {
                return (node as GroupNode).ResponsiveSizes;
            }
            else if (node is TabNode)
            {
                return (node as TabNode).ResponsiveSizes;
            }
            else if (node is LineSeparatorNode)
            {
                return (node as LineSeparatorNode).ResponsiveSizes;
            }
            return null;
        }
        /// <summary>
        /// Assigns to whichever of the seven node types the node is; a node of any other type is
        /// left unchanged.
        /// </summary>
        public static void SetResponsiveSizes(IGetRowsCells node, ResponsiveSizes r)
        {
            if (node is AttributesNode)
            {
                (node as AttributesNode).ResponsiveSizes = r;
            }
            if (node is ColumnNode)
            {
                (node as ColumnNode).ResponsiveSizes = r;
            }
            if (node is ColumnsNode)
            {
                (node as ColumnsNode).ResponsiveSizes = r;
            }
            if (node is FiltersNode)
            {
                (node as FiltersNode).ResponsiveSizes = r;
            }
            if (node is GroupNode)
            {
                (node as GroupNode).ResponsiveSizes = r;
            }
            if (node is TabNode)
            {
                (node as TabNode).ResponsiveSizes = r;
            }
            if (node is LineSeparatorNode)
            {
                (node as LineSeparatorNode).ResponsiveSizes = r;
            }
        }

        /// <summary>
        /// Resolves a label width percentage for one scale and cell, starting at 25. An explicit
        /// scale default overrides it. Otherwise xs and sm stay at 25, md inherits sm and lg
        /// inherits md through recursion. A per-cell label width then overrides all of these.
        /// </summary>
        private static uint GetLabelSizeFromResponsiveSizesForScale(ResponsiveSizes rs, ResponsiveScale scale, int row, int column, string[][] rows)
        {
            // The cell count of every row is passed to PropagateDefaults on rs before any scale
            // values are read.
            int[] rowCells = rows.Select(r => r.Length).ToArray();
            rs.PropagateDefaults(rowCells);
            uint size = 25;
            ResponsiveScaleValues rsv = rs.Values.FirstOrDefault(v => v.Scale == scale);
            // When rs has no values for the scale, 25 is returned without consulting other scales.
            if (rsv != null)
            {
                if (!rsv.DefaultLabelWidthIsDefault)
                {
                    size = rsv.DefaultLabelWidthPercentage;
                }
                else
                {
                    switch (scale)
                    {
                        case ResponsiveScale.sm:
                        case ResponsiveScale.xs:
                            size = 25;
                            break;
                        case ResponsiveScale.md:
                            // The recursive result for a smaller scale already includes that
                            // scale's per-cell override. For example, an md cell width of 40
                            // reaches lg unless lg sets its own default or cell width.
                            size = GetLabelSizeFromResponsiveSizesForScale(rs, ResponsiveScale.sm, row, column, rows);
                            break;
                        case ResponsiveScale.lg:
                            size = GetLabelSizeFromResponsiveSizesForScale(rs, ResponsiveScale.md, row, column, rows);
                            break;
                    }
                }

                // The per-cell override applies only when the row and column exist in this scale's
                // rows.
                if (row < rsv.Rows.Count && column < rsv.Rows[row].Cells.Count)
                {
                    ResponsiveCellValues rse = rsv.Rows[row].Cells[column];
                    if (!rse.LabelWidthIsDefault)
                    {
                        size = rse.LabelWidthPercentage;
                    }
                }
            }

            return size;
        }

        /// <summary>
        /// Returns null when the item has no description, so no label and attribute split is
        /// applied.
        /// </summary>
        public static ResponsiveSizes GetAttributeContainerResponsiveSizes(IElementRelativePosition node, ResponsiveSizes rs, int row, int column, string[][] rows)
        {
            if (string.IsNullOrEmpty(node.Description))
            {
                return null;
            }
            uint sm, md, lg;
            sm = GetLabelSizeFromResponsiveSizesForScale(rs, ResponsiveScale.sm, row, column, rows);
            md = GetLabelSizeFromResponsiveSizesForScale(rs, ResponsiveScale.md, row, column, rows);
            lg = GetLabelSizeFromResponsiveSizesForScale(rs, ResponsiveScale.lg, row, column, rows);
            // Each scale gets one row of two cells, the label width and the rest of 100; for
            // example, sm 25 gives {"width":25}, {"width":75}.
            string json = string.Format("[{{\"scale\":\"sm\",\"rows\":[[{{\"width\":{0}}}, {{\"width\":{1}}}]]}},{{\"scale\":\"md\",\"rows\":[[{{\"width\":{2}}}, {{\"width\":{3}}}]]}},{{\"scale\":\"lg\",\"rows\":[[{{\"width\":{4}}}, {{\"width\":{5}}}]]}}]", sm, 100 - sm, md, 100 - md, lg, 100 - lg);
            return new ResponsiveSizesConverter().ConvertFrom(json) as ResponsiveSizes;
        }

        #endregion



        #endregion







        #region AttributesNode

        /// <summary>
        /// Each run of consecutive positioned children becomes one HTML table filled by
        /// GenerateNoSkipItems. Other children that are IWebFormGenerator append their own web form
        /// between tables, and any other child is skipped.
        /// </summary>
        internal static void GenerateAttributesInFormSection(BaseDesignerNode node, StringBuilder sb, WebFormPart webFormPart, string tableNoSkipTheme)
        {
            int childrensCount = node.Children.Count;
            for (int i = 0; i < childrensCount; i++)
            {
                BaseDesignerNode currentChildren = node.Children[i];
                if (currentChildren is IElementRelativePosition)
                {
                    IBaseCollection<IElementRelativePosition> nodeCollection = new BaseCollection<IElementRelativePosition>();
                    // The inner loop consumes the whole run, and the decrement below steps back
                    // one so the outer loop's increment lands on the first child after the run.
                    while (i < childrensCount && (node.Children[i] is IElementRelativePosition))
                    {
                        nodeCollection.Add(node.Children[i] as IElementRelativePosition);
                        i++;
                    }
                    i--;
                    //Assuring that it doesn't skip any item
                    if (!(node.Parent is FiltersNode) && node.Parent is GridNode)
                    {
                        // A run inside a grid that is not a filters node uses the "Table_Summary"
                        // table; every other run uses the theme passed in.
                        sb.Append(Artech.Genexus.Common.Helpers.WebForm.BeginTable("", "Table_Summary", 0, 0));
                    }
                    else
                    {
                        sb.Append(Artech.Genexus.Common.Helpers.WebForm.BeginTable("", tableNoSkipTheme));
                    }
                    GenerateNoSkipItems(nodeCollection, ref sb, webFormPart);
                    sb.Append(Artech.Genexus.Common.Helpers.WebForm.EndTable());
                }
                else
                {
                    if (currentChildren is IWebFormGenerator)
                    {
                        sb.Append(((IWebFormGenerator)(currentChildren)).GetWebForm(webFormPart));
                    }
                }
            }
        }

        internal static void GenerateAttributesInFormSection(BaseDesignerNode node, StringBuilder sb, WebFormPart webFormPart)
        {
            // Uses "Table_NoSkipItems" as the table theme.
            GenerateAttributesInFormSection(node, sb, webFormPart, "Table_NoSkipItems");
        }

        /// <summary>
        /// Lays out items as HTML rows, starting a row at the first item and at every NewLine item.
        /// An item with a left description takes a label TD and a control TD. Other described items
        /// put label and control in one TD. Hidden or undescribed items are merged into the open
        /// TD.
        /// </summary>
        private static void GenerateNoSkipItems(IBaseCollection<IElementRelativePosition> nodeCollection, ref StringBuilder sb,
            WebFormPart webFormPart)
        {
            //Para calcular cuantas columnas generar
            int maxColumns = GetMaxColumns(nodeCollection);

            int columns = 0;
            bool openTD = false;
            for (int i = 0; i < nodeCollection.Count; i++)
            {
                IElementRelativePosition currentnode = nodeCollection[i];
                // A still-open cell and its row are closed before a new row starts; the first item
                // never has one open.
                if (i == 0 || currentnode.ElementRelativePosition == ElementRelativePositionEnum.NewLine)
                {
                    if (openTD)
                    {
                        sb.Append("</TD>");
                        sb.Append("</TR>");
                        openTD = false;
                    }
                    sb.Append("<TR>");
                    columns = 0;
                }
                // A hidden item or one with no description joins the open TD. Only when none is
                // open does it start one, spanning the remaining columns if it ends the row.
                if (!currentnode.Visible || string.IsNullOrEmpty(currentnode.Description))
                {
                    if (!openTD)
                    {
                        // The last item on a line gets colspan maxColumns minus columns used. For
                        // example, with maxColumns 4, a lone left-described item uses one label TD
                        // and gets colspan 3.
                        if (IsLastColumnItem(i, nodeCollection))
                        {
                            sb.Append(String.Format("<TD colspan=\"{0}\">", maxColumns - columns));
                        }
                        else
                        {
                            sb.Append("<TD>");
                        }
                        openTD = true;
                        columns++;
                    }

                    sb.Append(((IWebFormGenerator)(currentnode)).GetWebForm(webFormPart));
                }
                else
                {
                    if (openTD)
                    {
                        sb.Append("</TD>");
                    }
                    if (currentnode.DescriptionLayout == "Left")
                    {
                        sb.Append("<TD>");
                        columns++;
                        sb.Append(currentnode.GenerateWebDescription);
                        sb.Append("</TD>");
                        if (IsLastColumnItem(i, nodeCollection))
                        {
                            sb.Append(String.Format("<TD colspan=\"{0}\">", maxColumns - columns));
                        }
                        else
                        {
                            sb.Append("<TD>");
                        }
                        openTD = true;
                        columns++;
                        sb.Append(((IWebFormGenerator)(currentnode)).GetWebForm(webFormPart));
                    }
                    else
                    {
                        if (IsLastColumnItem(i, nodeCollection))
                        {
                            sb.Append(String.Format("<TD colspan=\"{0}\">", maxColumns - columns));
                        }
                        else
                        {
                            sb.Append("<TD>");
                        }
                        columns++;
                        sb.Append(currentnode.GenerateWebDescription);
                        sb.Append(((IWebFormGenerator)(currentnode)).GetWebForm(webFormPart));
                        openTD = true;
                        columns++;
                    }
                }
            }
            // Closes the final row, which is left open because only a following NewLine item would
            // close it.
            if (openTD)
            {
                sb.Append("</TD>");
                sb.Append("</TR>");
            }
        }

        /// <summary>
        /// True for the last item, for an item followed by a NewLine, and for an item where every
        /// following item on the line would merge into its TD because it is hidden or undescribed.
        /// </summary>
        private static bool IsLastColumnItem(int index, IBaseCollection<IElementRelativePosition> nodeCollection)
        {
            int count = nodeCollection.Count;
            if (index >= count - 1)
            {
                return true;
            }
            IElementRelativePosition nextItem = nodeCollection[index + 1];
            if (nextItem.ElementRelativePosition == ElementRelativePositionEnum.NewLine)
            {
                return true;
            }
            //If the next item is not visible or doesn't have description it will be merged so it might be the last one
            if (!nextItem.Visible || string.IsNullOrEmpty(nextItem.Description))
            {
                return IsLastColumnItem(index + 1, nodeCollection);
            }
            return false;
        }

        /// <summary>
        /// Counts columns per line: 2 for a visible, described item with a left label, 1 for other
        /// visible, described items, and 0 for merged items. For example, [A Left, B Left] then [C
        /// Top] gives 4.
        /// </summary>
        private static int GetMaxColumns(IBaseCollection<IElementRelativePosition> nodeCollection)
        {
            int maxcol = 0;
            int columns = 0;
            for (int i = 0; i < nodeCollection.Count; i++)
            {
                IElementRelativePosition currentnode = nodeCollection[i];
                if (i == 0 || currentnode.ElementRelativePosition == ElementRelativePositionEnum.NewLine)
                {
                    if (columns > maxcol)
                    {
                        maxcol = columns;
                    }
                    columns = 0;
                }
                if (currentnode.Visible && currentnode.Description != String.Empty)
                {
                    if (currentnode.DescriptionLayout == "Left")
                    {
                        columns = columns + 2;
                    }
                    else
                    {
                        columns++;
                    }
                }
                // The last line has no following NewLine to trigger the comparison, so it is
                // checked here.
                if ((i == nodeCollection.Count - 1) && (columns > maxcol))
                {
                    maxcol = columns;
                }
            }
            return maxcol;
        }
        #endregion AttributesNode

        /// <summary>
        /// Removes the id attributes, except those of the wizard layout containers
        /// </summary>
        internal static void ClearNodesIdAttributes(XmlNode node)
        {
            // Attributes is null for non-element nodes such as text, so only elements are
            // inspected; the walk still recurses into every child.
            if (node.Attributes != null)
            {
                if (node.Attributes["id"] != null)
                {
                    List<string> wizardLayoutControlNames = new List<string>()
                    {
                        "PagingContainer",
                        "SELDAZOSectionRuntimeColumnsManagerContainer",
                        "SELDAZOSectionHiddenFiltersContainer",
                        "SELDAZOSectionFiltersContainer",
                        "SELDAZOSectionGridContainer",
                        "SELDAZOSectionOrderedByContainer",
                        "SELDAZOSectionPagingPageCountContainer",
                        "SELDAZOSectionPagingLeftContainer",
                        "SELDAZOSectionPagingRightContainer",
                        "SELDAZOSection_GridSummary",
                        "SELDAZOSection_GridActions",
                    };
                    // Ids in this fixed list of layout container names are kept; every other id
                    // attribute is removed.
                    if (!wizardLayoutControlNames.Contains(node.Attributes["id"].Value))
                    {
                        node.Attributes.Remove(node.Attributes["id"]);
                    }
                }
            }
            foreach (XmlNode child in node.ChildNodes)
            {
                ClearNodesIdAttributes(child);
            }
        }

        /// <summary>
        /// Repeatedly picks the first element whose controlName neither equals nor starts with any
        /// used name. It renames that element to the LayoutDefined form and records the new name.
        /// The loop ends because each renamed element then equals a used name and is no longer
        /// selected.
        /// </summary>
        internal static void ReplaceControlNames(XmlNode wizardLayoutDoc, List<string> usedControlNames, string internalName)
        {
            bool repeat = true;
            while (repeat)
            {
                repeat = false;
                // The XPath excludes exact matches, and the LINQ filter also excludes names
                // starting with a used name. controlName is present on every selected node because
                // the XPath requires it.
                XmlNode result = wizardLayoutDoc.SelectNodes(GetChangedControlNamesXPath(usedControlNames)).Cast<XmlNode>().FirstOrDefault(n => usedControlNames.All(cn => !n.Attributes["controlName"].Value.StartsWith(cn)));
                if (result != null)
                {
                    repeat = true;
                    string newControlName = GetLayoutDefiledControlNewControlName(result.Attributes["controlName"].Value, internalName);
                    result.Attributes["controlName"].Value = newControlName;
                    usedControlNames.Add(newControlName);
                }
            }
        }

        internal static string GetChangedControlNamesXPath(List<string> UsedControlNames)
        {
            return "//*[@controlName and " + string.Join(" and ", UsedControlNames.Select(s => "@controlName!='" + s + "'")) + "]";
        }

        internal static string GetLayoutDefiledControlNewControlName(string layoutValue, string internalName)
        {
            // For example, "Grid" and internal name "Customers" give
            // "LayoutDefined_Grid_Customers".
            return string.Format("LayoutDefined_{0}_{1}", layoutValue, internalName);
        }

        internal static void SetLabelPositionProperty(string labelPosition, string labelWidth, Dictionary<string, object> properties)
        {
            // Only non-null values are written, so existing entries in properties are kept
            // otherwise.
            if (labelPosition != null)
            {
                properties["labelPosition"] = labelPosition;
            }
            // A label width is written only for the Left position, since it is only set alongside
            // a left label.
            if (labelPosition == "Left" && labelWidth != null)
            {
                properties["labelWidth"] = labelWidth;
            }
        }

        /// <summary>
        /// Maps 0..12 grid columns to whole-number percentages of twelfths; for example, 1 gives 8,
        /// 4 gives 33 and 12 gives 100. Callers clamp column counts to 12 before indexing.
        /// </summary>
        private static int[] columnPercentualSize = new int[] { 0, 8, 17, 25, 33, 42, 50, 58, 67, 75, 83, 92, 100 };
    }
}
