/*
 * Fills a grid object's layout template. The base class and the steps in ReplaceFirstChildContent
 * find placeholder controls in the layout's form XML by their controlName attribute, then replace
 * them with generated markup or remove them. Each generated string is parsed into its own
 * XmlDocument and brought in with ImportNode before insertion, because XmlDocument refuses nodes
 * that belong to another document. The grid's filter layout (no filters, generic, detailed,
 * combined or columns only) is the shared decision. It controls which filter tables are kept in
 * the form, which "//+ If.X" ... "//-" blocks are cut from the settings and layout event source,
 * and whether the generic search variable survives. Every override expects the
 * IReplaceObjectLayoutObject it receives to be a BaseGridObject, because the `as` casts are
 * dereferenced without a null check.
 */
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.BasicLayout;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Packages.Patterns;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Messages = LanviRa.Resources.Messages;
using OutputError = Artech.Common.Diagnostics.OutputError;

namespace GarmeLin.GarroTix.Helpers.ObjectLayoutHelper
{
    /// <summary>
    /// Abstract base for grid layout helpers. It adds grid, filter, paging, hidden-item, confirm
    /// and record-count handling on top of the responsive base helper, plus trimming of grid
    /// settings event blocks.
    /// </summary>
    public abstract class ResponsiveGridObjectObjectLayoutHelper : ResponsiveBaseObjectLayoutHelper
    {
        /// <summary>
        /// Gest 'this' grid layout object.
        /// </summary>
        public override LayoutObject GetLayoutObject(IReplaceObjectLayoutObject iReplaceOLObject)
        {
            // The layout belongs to the grid element rather than to the object itself, so every
            // lookup below that needs LayoutObject flags goes through this method.
            return (iReplaceOLObject as BaseGridObject).IGridElement.GetLayoutObject();
        }

        /// <summary>
        /// The base replacement runs first, then the grid-specific regions. The actions layout
        /// check gets the grid element's actions and the layout before any action content is
        /// written. Record count handling runs last and only removes a region.
        /// </summary>
        protected override void ReplaceFirstChildContent(IK2BInstance instance, IReplaceObjectLayoutObject replaceWebFormObject, XmlDocument xmlDocumentForm, LayoutObject layout)
        {
            // Steps that only edit the form's panel receive this WebPanel. Steps that need flags
            // such as SupportsGenericFilters or SupportsContentViews receive the whole
            // LayoutObject.
            WebPanel layoutObject = layout.Layout;

            base.ReplaceFirstChildContent(instance, replaceWebFormObject, xmlDocumentForm, layout);
            // The instance is expected to be a GarroTixInstance, since the paging and confirm
            // steps read its Model and Settings.
            GarroTixInstance esInstance = instance as GarroTixInstance;

            ///Replace layout content
            BaseGridObject baseGridObject = replaceWebFormObject as BaseGridObject;
            ActionObjectLayoutHelper.CheckActionsLayoutAvailability(baseGridObject.IGridElement.Actions, layout);
            UpdateGridContent(esInstance, xmlDocumentForm, baseGridObject, layout);
            UpdateBusinessAnalysisViewContent(xmlDocumentForm, baseGridObject, layout);
            base.UpdateActionsContent(instance, replaceWebFormObject, xmlDocumentForm, layoutObject);
            UpdateFormSectionContent(xmlDocumentForm, baseGridObject, layoutObject);
            UpdateHiddenItemsContent(xmlDocumentForm, baseGridObject, layoutObject);
            UpdateConditionalConfirmContent(esInstance, xmlDocumentForm, baseGridObject, layoutObject);
            // Passes false for isGeneratingSecondaryView, so the main view's record count rule
            // decides.
            ResponsiveGridObjectObjectLayoutHelper.UpdateRecordCountAbstractWebForm(baseGridObject.IGridElement, xmlDocumentForm, layout, false);
        }

        /// <summary>
        /// Removes the record count textblock region only when the layout declares one and the
        /// grid's generation helper says not to generate it for this view kind. In every other case
        /// the form is left unchanged.
        /// </summary>
        public static void UpdateRecordCountAbstractWebForm(IGridElement gridElement, XmlDocument xmlDocumentForm, LayoutObject layout, bool isGeneratingSecondaryView)
        {
            if (layout.HasRecordCountTextblock && !gridElement.GetGridGenerationHelper().ShouldGenerateRecordCount(isGeneratingSecondaryView))
            {
                // HasRecordCountTextblock is taken as the promise that this XPath matches. A miss
                // would make the next line throw on the null node.
                XmlNode recordCountLayoutNode = xmlDocumentForm.SelectSingleNode(LayoutObject.RecordCountTextblockRegionXPath);
                recordCountLayoutNode.ParentNode.RemoveChild(recordCountLayoutNode);
            }
        }

        public override bool IsGridLayout()
        {
            return true;
        }

        /// <summary>
        /// The HiddenItems textblock is replaced by the section built in
        /// AbstractHiddenItemsContent, which is null when none of its parts are needed.
        /// </summary>
        private void UpdateHiddenItemsContent(XmlDocument xmlDocumentForm, BaseGridObject baseGridObject, Artech.Genexus.Common.Objects.WebPanel layoutObject)
        {
            ReplaceNode(XPathExpression.Compile("//textblock[@controlName=\"HiddenItems\"]"), AbstractHiddenItemsContent(baseGridObject, xmlDocumentForm), xmlDocumentForm, layoutObject);
        }

        /// <summary>
        /// Handles three cases. Confirm content with a placeholder replaces it in place. Confirm
        /// content without a placeholder is appended to the root table after a warning. No content
        /// removes the placeholder.
        /// </summary>
        private void UpdateConditionalConfirmContent(GarroTixInstance esInstance, XmlDocument xmlDocumentForm, BaseGridObject baseGridObject, Artech.Genexus.Common.Objects.WebPanel layoutObject)
        {
            XmlNode newConditionalConfirmNode = AbstractConditionalConfirmContent(esInstance, baseGridObject, xmlDocumentForm);
            XPathExpression xpath = XPathExpression.Compile("//textblock[@controlName=\"ConditionalConfirm\"]");

            if (newConditionalConfirmNode != null)
            {
                XmlNode oldConditionalConfirmNode = xmlDocumentForm.SelectSingleNode(xpath.Expression);
                // The layout has no ConditionalConfirm textblock, so a warning that names the
                // layout is written to the output and the content is still placed.
                if (oldConditionalConfirmNode == null)
                {
                    Artech.Architecture.Common.Services.CommonServices.Output.Add(new OutputError(string.Format(Messages.UpdateLayoutToUseConfirmAction, layoutObject.Name), MessageLevel.Warning,
                         new UrlPosition("http://help.example/servlet/hwikibypageid?20957", Messages.HowToSolveThisProblem)));

                    // Generate a row here so that the layout looks properly
                    StringBuilder body = new StringBuilder();
                    // The confirm node is wrapped in its own table row and cell so it can be
                    // appended as a row of the root table.
                    body.Append(WebLayoutHelper.BeginTableRow());
                    body.Append(WebLayoutHelper.BeginTableCell());
                    body.Append(newConditionalConfirmNode.OuterXml);
                    body.Append(WebLayoutHelper.EndTableCell());
                    body.Append(WebLayoutHelper.EndTableRow());

                    // The wrapped markup is reparsed and imported so the form document owns the
                    // node that is appended.
                    XmlDocument tempDoc = new XmlDocument();
                    tempDoc.LoadXml(body.ToString());
                    newConditionalConfirmNode = xmlDocumentForm.ImportNode(tempDoc.DocumentElement, true);

                    // The appended row needs the first table under a layout element. Without one,
                    // generation stops with PatternApplicationException.
                    XmlNode rootTable = xmlDocumentForm.SelectSingleNode("//layout/table");
                    if (rootTable == null)
                        throw new PatternApplicationException(Messages.LayoutObjectDoesNotContainRootTable);

                    rootTable.AppendChild(newConditionalConfirmNode);
                }
                else
                    oldConditionalConfirmNode.ParentNode.ReplaceChild(newConditionalConfirmNode, oldConditionalConfirmNode);

            }
            else
            {
                // No confirm control is needed, so the placeholder textblock is dropped.
                base.RemoveNode(xpath, xmlDocumentForm, layoutObject);
            }
        }

        /// <summary>
        /// Fills the four form section placeholders. The position word ("Top", "Bottom", "Left" or
        /// "Right") is passed to FormSection.ToAbstractLayout, and a null result is passed on when
        /// there is no form section or it has no content for that side.
        /// </summary>
        private void UpdateFormSectionContent(XmlDocument xmlDocumentForm, BaseGridObject baseGridObject, Artech.Genexus.Common.Objects.WebPanel layoutObject)
        {
            ReplaceNode(XPathExpression.Compile("//textblock[@controlName=\"FormSectionTop\"]"), AbstractFormSectionContent(baseGridObject, "Top", ItemInForm.GetItemInForm, xmlDocumentForm), xmlDocumentForm, layoutObject);
            ReplaceNode(XPathExpression.Compile("//textblock[@controlName=\"FormSectionBottom\"]"), AbstractFormSectionContent(baseGridObject, "Bottom", ItemInForm.GetItemInForm, xmlDocumentForm), xmlDocumentForm, layoutObject);
            ReplaceNode(XPathExpression.Compile("//textblock[@controlName=\"FormSectionLeft\"]"), AbstractFormSectionContent(baseGridObject, "Left", ItemInForm.GetItemInForm, xmlDocumentForm), xmlDocumentForm, layoutObject);
            ReplaceNode(XPathExpression.Compile("//textblock[@controlName=\"FormSectionRight\"]"), AbstractFormSectionContent(baseGridObject, "Right", ItemInForm.GetItemInForm, xmlDocumentForm), xmlDocumentForm, layoutObject);

        }

        /// <summary>
        /// Fills the main grid region and its surrounding regions in order: grid views, filters,
        /// order-by, paging, grid settings, then the optional content view toolbar. Theme classes
        /// are applied last, after all grid markup is in the form.
        /// </summary>
        private void UpdateGridContent(GarroTixInstance instance, XmlDocument xmlDocumentForm, BaseGridObject baseGridObject, LayoutObject layout)
        {
            WebPanel layoutObject = layout.Layout;

            // The MainGrid simplegrid is replaced by the grid views markup, which is always
            // generated.
            ReplaceNode(XPathExpression.Compile("//simplegrid[@controlName=\"MainGrid\"]"), AbstractGridContent(baseGridObject, xmlDocumentForm), xmlDocumentForm, layoutObject);
            UpdateFiltersContent(instance, xmlDocumentForm, baseGridObject, layout);
            ReplaceNode(XPathExpression.Compile("//table[@controlName=\"OrderByContainer\"]"), AbstractOrderByContent(baseGridObject, xmlDocumentForm), xmlDocumentForm, layoutObject);
            ReplaceNode(XPathExpression.Compile("//table[@controlName=\"PagingContainer\"]"), AbstractPagingContent(instance, baseGridObject, xmlDocumentForm), xmlDocumentForm, layoutObject);
            // The RuntimeColumnManagement textblock is removed unconditionally for every grid.
            RemoveNode(XPathExpression.Compile("//textblock[@controlName=\"RuntimeColumnManagement\"]"), xmlDocumentForm, layoutObject, false);
            ReplaceNode(XPathExpression.Compile("//textblock[@controlName=\"GridSettings\"]"), AbstractGridSettingsContent(baseGridObject, xmlDocumentForm), xmlDocumentForm, layoutObject);
            // The content view toolbar placeholder is touched only when the layout supports
            // content views. In that case GetContentViewToolbarWebForm may return null.
            if (layout.SupportsContentViews)
                ReplaceNode(XPathExpression.Compile("//textblock[@controlName=\"ContentViewToolbar\"]"), GetContentViewToolbarWebForm(baseGridObject, xmlDocumentForm), xmlDocumentForm, layoutObject);
            UpdateGridThemeClasses(baseGridObject, xmlDocumentForm);
        }

        /// <summary>
        /// Public so the theme class update can run on its own. It delegates to the grid object,
        /// which edits the form document directly.
        /// </summary>
        public void UpdateGridThemeClasses(BaseGridObject baseGridObject, XmlDocument xmlDocumentForm)
        {
            baseGridObject.UpdateGridThemeClasses(xmlDocumentForm);
        }

        /// <summary>
        /// Update the business analysis content, which is placed to the right of the grid.
        /// </summary>
        private void UpdateBusinessAnalysisViewContent(XmlDocument xmlDocumentForm, BaseGridObject baseGridObject, LayoutObject layout)
        {
            // Chooses StandardGridContent when it is set and falls back to LayoutContent. With no
            // grid element, the business analysis region is removed instead.
            IGrid grid = baseGridObject.IGridElement;
            if (grid != null)
                ReplaceNode(XPathExpression.Compile(LayoutObject.BusinessAnalysisRegionPath), grid.GetCollectionViewContentsAbstractWebForm(grid.StandardGridContent ?? grid.LayoutContent, xmlDocumentForm), xmlDocumentForm, layout.Layout);
            else
                RemoveNode(XPathExpression.Compile(LayoutObject.BusinessAnalysisRegionPath), xmlDocumentForm, layout.Layout);
        }

        /// <summary>
        /// Returns null when there is no grid element or the toolbar HTML is null or empty.
        /// Otherwise it returns the toolbar root element imported into the form.
        /// </summary>
        private XmlNode GetContentViewToolbarWebForm(BaseGridObject baseGridObject, XmlDocument xmlDocumentForm)
        {
            if (baseGridObject.IGridElement != null)
            {
                string toolbarCode = baseGridObject.IGridElement.GenerateViewSwitchToolbarHtml();

                if (!string.IsNullOrEmpty(toolbarCode))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(toolbarCode);

                    return xmlDocumentForm.ImportNode(doc.DocumentElement, true);
                }
            }

            return null;
        }

        /// <summary>
        /// Clean filter controls are removed first, wherever they appear in the form. This happens
        /// when the grid has no filter or the filter declines the clean action. Then the flow
        /// splits on whether the layout supports generic filters.
        /// </summary>
        private void UpdateFiltersContent(GarroTixInstance instance, XmlDocument xmlDocumentForm, BaseGridObject baseGridObject, LayoutObject layout)
        {
            //If the filter action isn't available, remove the clean filter action 
            if (baseGridObject.IGridElement.Filter == null || !baseGridObject.IGridElement.Filter.ShouldGenerateCleanFilterAction())
            {
                foreach (string cleanActionControl in layout.CleanActionControlList)
                {
                    // The control name is concatenated into the XPath between single quotes. Each
                    // name in CleanActionControlList removes the element that has that
                    // controlName.
                    XmlHelpers.RemoveNode(xmlDocumentForm, "//*[@controlName='" + cleanActionControl + "']");
                }
            }

            if (!layout.SupportsGenericFilters)
            {
                //If the layout doesn't support any generic filtering, update the filter layout accordingly.
                UpdateFiltersWithNoGenericFilterSupport(instance, xmlDocumentForm, baseGridObject, layout);
                return;
            }

            UpdateFiltersWithGenericFilterSupport(xmlDocumentForm, baseGridObject, layout);
        }

        /// <summary>
        /// Keeps only the filter layout tables that match the filter's layout and removes the rest.
        /// It then fills the filter summary and, for detailed or combined layouts, the detailed
        /// filter region. A null filter is treated as NoFilters.
        /// </summary>
        private void UpdateFiltersWithGenericFilterSupport(XmlDocument xmlDocumentForm, BaseGridObject baseGridObject, LayoutObject layout)
        {
            string detailedFilterRegionName = null;
            FilterElement filter = baseGridObject.IGridElement.Filter;
            FilterLayoutEnum filterLayoutEnum = filter != null ? filter.GetFiltersLayout() : FilterLayoutEnum.NoFilters;

            switch (filterLayoutEnum)
            {
                case FilterLayoutEnum.NoFilters:
                    // NoFilters removes the whole global container and both detailed section
                    // containers. The individual layout tables are not deleted one by one here.
                    XmlHelpers.RemoveNode(xmlDocumentForm, "//table[@controlName=\"FilterGlobalContainer\"]");
                    XmlHelpers.RemoveNode(xmlDocumentForm, "//section[@controlName='DetailedFiltersContainer_OnlyDetailed']");
                    XmlHelpers.RemoveNode(xmlDocumentForm, "//section[@controlName='DetailedFiltersContainer_Combined']");
                    break;
                case FilterLayoutEnum.OnlyGeneric:
                    DeleteOnlyDetailedLayout(xmlDocumentForm);
                    DeleteCombinedFiltersLayout(xmlDocumentForm);
                    DeleteOnlyOffSectionFiltersLayout(xmlDocumentForm);
                    UpdateGenericFilterInviteMessage(baseGridObject, xmlDocumentForm);
                    break;
                case FilterLayoutEnum.OnlyDetailed:
                    DeleteOnlyGenericLayout(xmlDocumentForm);
                    DeleteCombinedFiltersLayout(xmlDocumentForm);
                    DeleteOnlyOffSectionFiltersLayout(xmlDocumentForm);
                    // For example, OnlyDetailed deletes the generic, combined and off-section
                    // tables, then records "FiltersContainer_OnlyDetailed". That table is later
                    // replaced by the detailed filter markup.
                    detailedFilterRegionName = "FiltersContainer_OnlyDetailed";
                    break;
                case FilterLayoutEnum.Combined:
                    DeleteOnlyDetailedLayout(xmlDocumentForm);
                    DeleteOnlyGenericLayout(xmlDocumentForm);
                    DeleteOnlyOffSectionFiltersLayout(xmlDocumentForm);
                    UpdateGenericFilterInviteMessage(baseGridObject, xmlDocumentForm);
                    detailedFilterRegionName = "FiltersContainer_Combined";
                    break;
                // OnlyColumns keeps the OnlyOffSectionFilterLayout table, sets no invite message
                // and sets no detailed region, so only the summary handling below applies.
                case FilterLayoutEnum.OnlyColumns:
                    DeleteCombinedFiltersLayout(xmlDocumentForm);
                    DeleteOnlyDetailedLayout(xmlDocumentForm);
                    DeleteOnlyGenericLayout(xmlDocumentForm);
                    break;
            }

            // Past this guard the filter is non-null, because a null filter always maps to
            // NoFilters.
            if (filterLayoutEnum != FilterLayoutEnum.NoFilters)
            {
                // When no summary is wanted, the summary textblock is removed. When summary tags
                // are wanted, it is replaced by the tags user control markup. Otherwise the
                // textblock stays as designed.
                if (!filter.ShouldGenerateFilterSummary())
                    XmlHelpers.RemoveNode(xmlDocumentForm, $"//textblock[@controlName='{filter.GetFilterSummaryTextblockName()}']");
                else if (filter.ShouldGenerateFilterSummaryTags())
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(filter.GetFilterTagsUserControlAbstractForm());
                    XmlNode tempNode = xmlDocumentForm.ImportNode(doc.DocumentElement, true);

                    ReplaceNode(XPathExpression.Compile($"//textblock[@controlName='{filter.GetFilterSummaryTextblockName()}']"), tempNode, xmlDocumentForm, layout.Layout);
                }

                // The region name is set only in the OnlyDetailed and Combined cases.
                if (!string.IsNullOrEmpty(detailedFilterRegionName))
                {
                    XmlNode newContent = AbstractDetailedFilterContent(baseGridObject, xmlDocumentForm);
                    ReplaceNode(XPathExpression.Compile("//table[@controlName=\"" + detailedFilterRegionName + "\"]"), newContent, xmlDocumentForm, layout.Layout);
                }
            }
        }

        private void DeleteOnlyOffSectionFiltersLayout(XmlDocument xmlDocumentForm)
        {
            XmlHelpers.RemoveNode(xmlDocumentForm, "//table[@controlName=\"OnlyOffSectionFilterLayout\"]");
        }

        /// <summary>
        /// Expects the form to contain a data control bound to &amp;LanviRaGenericSearchField,
        /// since the match is dereferenced without a null check. The inviteMessage property is set
        /// only when the filter returns a non-blank message. It runs only for OnlyGeneric and
        /// Combined layouts, which are exactly the layouts where RemoveVariablesBasedOnObjectLogic
        /// keeps that variable.
        /// </summary>
        private void UpdateGenericFilterInviteMessage(BaseGridObject baseGridObject, XmlDocument xmlDocumentForm)
        {
            XmlNode search = xmlDocumentForm.SelectSingleNode("//data[@attribute='&LanviRaGenericSearchField']");
            search.Attributes["attribute"].Value = "&LanviRaGenericSearchField";
            if (!string.IsNullOrWhiteSpace(baseGridObject.IGridElement.Filter.GetGenericFilterInviteMessage()))
            {
                XmlHelpers.SetXmlProperty(search, "inviteMessage", baseGridObject.IGridElement.Filter.GetGenericFilterInviteMessage());
            }
        }

        /// <summary>
        /// Removes both the OnlyDetailed layout table and its section container.
        /// </summary>
        private static void DeleteOnlyDetailedLayout(XmlDocument xmlDocumentForm)
        {
            XmlHelpers.RemoveNode(xmlDocumentForm, "//table[@controlName=\"OnlyDetailedFilterLayout\"]");
            XmlHelpers.RemoveNode(xmlDocumentForm, "//section[@controlName='DetailedFiltersContainer_OnlyDetailed']");
        }

        private static void DeleteOnlyGenericLayout(XmlDocument xmlDocumentForm)
        {
            XmlHelpers.RemoveNode(xmlDocumentForm, "//table[@controlName=\"OnlyGenericFilterLayout\"]");
        }

        /// <summary>
        /// Removes both the Combined layout table and its section container.
        /// </summary>
        private static void DeleteCombinedFiltersLayout(XmlDocument xmlDocumentForm)
        {
            XmlHelpers.RemoveNode(xmlDocumentForm, "//table[@controlName=\"CombinedFilterLayout\"]");
            XmlHelpers.RemoveNode(xmlDocumentForm, "//section[@controlName='DetailedFiltersContainer_Combined']");
        }

        /// <summary>
        /// Used by layouts without generic filter support. Detailed filter content fills
        /// FiltersContainer when there is any. Otherwise FilterGlobalContainer and FiltersContainer
        /// are both removed, each only if present. Either way the filter labels are localized
        /// afterwards.
        /// </summary>
        private void UpdateFiltersWithNoGenericFilterSupport(GarroTixInstance instance, XmlDocument xmlDocumentForm, BaseGridObject baseGridObject, LayoutObject layout)
        {
            WebPanel layoutObject = layout.Layout;

            XmlNode newDetailedFilterNode = AbstractDetailedFilterContent(baseGridObject, xmlDocumentForm);
            if (newDetailedFilterNode != null)
            {
                //Replace the region found.
                ReplaceNode(XPathExpression.Compile("//table[@controlName=\"FiltersContainer\"]"), newDetailedFilterNode, xmlDocumentForm, layoutObject);
            }
            else
            {
                //Remove both the root container and the detailed filter container.
                XmlNode newGlobalFilter = xmlDocumentForm.SelectSingleNode("//table[@controlName=\"FilterGlobalContainer\"]");
                if (newGlobalFilter != null)
                    newGlobalFilter.ParentNode.RemoveChild(newGlobalFilter);

                XmlNode newDetailedFilter = xmlDocumentForm.SelectSingleNode("//table[@controlName=\"FiltersContainer\"]");
                if (newDetailedFilter != null)
                    newDetailedFilter.ParentNode.RemoveChild(newDetailedFilter);
            }

            UpdateFilterHeaderLabel(instance, xmlDocumentForm);
        }

        /// <summary>
        /// A caption is replaced with the configured Filters label only when it equals "filters"
        /// ignoring case, such as "Filters" or "FILTERS". Any other caption is treated as
        /// customized and left alone. The same rule is applied to the title and the summary label.
        /// </summary>
        private void UpdateFilterHeaderLabel(GarroTixInstance instance, XmlDocument xmlDocumentForm)
        {
            XmlNode filterLabel = xmlDocumentForm.SelectSingleNode("//textblock[@controlName=\"TextBlockFilterTitle\"]");
            if (filterLabel != null && filterLabel.Attributes["caption"] != null && string.Equals(filterLabel.Attributes["caption"].Value, "filters", StringComparison.InvariantCultureIgnoreCase))
            {
                filterLabel.Attributes["caption"].Value = instance.Settings.Labels.Filters;
            }

            filterLabel = xmlDocumentForm.SelectSingleNode("//textblock[@controlName=\"FilterSummaryLabel\"]");
            if (filterLabel != null && filterLabel.Attributes["caption"] != null && string.Equals(filterLabel.Attributes["caption"].Value, "filters", StringComparison.InvariantCultureIgnoreCase))
            {
                filterLabel.Attributes["caption"].Value = instance.Settings.Labels.Filters;
            }
        }

        /// <summary>
        /// Returns null when the grid needs no confirm control or the model's confirm actions
        /// produce no text. Otherwise the builder holds one XML element, which is imported.
        /// </summary>
        private XmlNode AbstractConditionalConfirmContent(GarroTixInstance esInstance, BaseGridObject baseGridObject, XmlDocument xmlDocumentForm)
        {
            if (baseGridObject.ShouldGenerateConfirmControl())
            {
                StringBuilder fullContents = new StringBuilder();
                CommonActions.AbstractFormConfirmActions(esInstance.Model, fullContents);

                if (fullContents.Length == 0)
                    return null;

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(fullContents.ToString());
                return xmlDocumentForm.ImportNode(doc.DocumentElement, true);
            }

            return null;
        }

        /// <summary>
        /// The grid views markup must be a single well-formed element. Empty or malformed text
        /// makes LoadXml throw XmlException.
        /// </summary>
        private XmlNode AbstractGridContent(BaseGridObject BaseGridObject, XmlDocument xmlDocumentForm)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(BaseGridObject.GenerateGridViewsAbstractForm());
            return xmlDocumentForm.ImportNode(doc.DocumentElement, true);
        }

        /// <summary>
        /// Returns null when the grid has no filter or its abstract layout is null or empty.
        /// </summary>
        private XmlNode AbstractDetailedFilterContent(BaseGridObject BaseGridObject, XmlDocument xmlDocumentForm)
        {
            if (BaseGridObject.IGridElement.Filter != null)
            {
                string newContents = BaseGridObject.IGridElement.Filter.ToAbstractLayout(ItemInForm.GetItemInForm);
                if (!string.IsNullOrEmpty(newContents))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(newContents);
                    return xmlDocumentForm.ImportNode(doc.DocumentElement, true);
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null when the grid has no orders element or its abstract layout is the empty
        /// string.
        /// </summary>
        private XmlNode AbstractOrderByContent(BaseGridObject BaseGridObject, XmlDocument xmlDocumentForm)
        {
            if (BaseGridObject.IGridElement.Orders != null)
            {
                string newContents = BaseGridObject.IGridElement.Orders.ToAbstractLayout();
                if (newContents != string.Empty)
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(newContents);
                    return xmlDocumentForm.ImportNode(doc.DocumentElement, true);
                }
                else
                    return null;
            }

            return null;
        }

        /// <summary>
        /// Paging markup is built only when the helper says main-view paging is needed. The model
        /// setting UseNewPagination then chooses between the pagination bar (true) and the version
        /// without a bar (false). With no paging, newContents stays null and null is returned.
        /// </summary>
        private XmlNode AbstractPagingContent(GarroTixInstance instance, BaseGridObject baseGridObject, XmlDocument xmlDocumentForm)
        {
            string newContents = null;
            SELDAZOGeneralSettings settings = SELDAZOGeneralSettings.Get(instance.Model);

            if (baseGridObject.IGridElement.GetGridGenerationHelper().ShouldGeneratePaging(false))
            {
                if (!settings.GetPropertyValue<bool>("UseNewPagination"))
                {
                    newContents = baseGridObject.IGridElement.GetGridGenerationHelper().ToAbstractLayoutPaginationWithoutBar();
                }
                else
                {
                    newContents = baseGridObject.IGridElement.GetGridGenerationHelper().ToAbstractLayoutPaginationBar();
                }
            }

            if (!string.IsNullOrEmpty(newContents))
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(newContents);
                return xmlDocumentForm.ImportNode(doc.DocumentElement, true);
            }

            return null;
        }

        /// <summary>
        /// The null-conditional call gives null when the grid has no form section. The layout
        /// argument is the side name passed by UpdateFormSectionContent.
        /// </summary>
        private XmlNode AbstractFormSectionContent(BaseGridObject baseGridObject, string layout, ItemInForm itemInForm, XmlDocument xmlDocumentForm)
        {
            string newContents = baseGridObject.IGridElement.FormSection?.ToAbstractLayout(layout, itemInForm);
            if (!string.IsNullOrEmpty(newContents))
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(newContents);
                return xmlDocumentForm.ImportNode(doc.DocumentElement, true);
            }
            return null;
        }

        /// <summary>
        /// Builds one LanviRaAbstractHiddenItemsGrid section when any of five parts is needed.
        /// Those parts are popover controls, hidden filters, the grid extension user control, the
        /// row detail component and the modal window. For example, a filter with no visible
        /// detailed filters and nothing else yields a section holding only the hidden filters item.
        /// A filter whose detailed filters are all visible, with no other parts, yields null.
        /// </summary>
        private XmlNode AbstractHiddenItemsContent(BaseGridObject baseGridObject, XmlDocument xmlDocumentForm)
        {
            // The hidden section is built when at least one of these parts is needed.
            if ((baseGridObject.IGridElement.Filter != null && !baseGridObject.IGridElement.Filter.HasVisibleDetailedFilters) || PopOverHelper.ShouldGeneratePopOverControls(baseGridObject) ||
                baseGridObject.ShouldGenerateModalWindow() || baseGridObject.IGridElement.ShouldGenerateGridExtensionUC() ||
                baseGridObject.IGridElement.Attributes?.ShouldGenerateRowDetailComponent() == true)
            {
                StringBuilder customTemplateHiddenItemsContents = new StringBuilder();
                customTemplateHiddenItemsContents.Append(WebLayoutHelper.BeginSection("LanviRaAbstractHiddenItemsGrid", ""));

                if (PopOverHelper.ShouldGeneratePopOverControls(baseGridObject))
                {
                    // Popover controls are appended directly inside the section, without the
                    // section item wrapper used by the other parts.
                    customTemplateHiddenItemsContents.Append(PopOverHelper.GetAbstractPopOverControls(baseGridObject, baseGridObject.IGridElement.Instance.Model));
                }
                // Filters exist but none of the detailed ones are visible, so they are emitted in
                // the hidden section.
                if (baseGridObject.IGridElement.Filter != null && !baseGridObject.IGridElement.Filter.HasVisibleDetailedFilters)
                {
                    customTemplateHiddenItemsContents.Append(WebLayoutHelper.BeginSectionItem());
                    baseGridObject.AbstractHiddenFilters(customTemplateHiddenItemsContents);
                    customTemplateHiddenItemsContents.Append(WebLayoutHelper.EndSectionItem());
                }
                if (baseGridObject.IGridElement.ShouldGenerateGridExtensionUC())
                {
                    customTemplateHiddenItemsContents.Append(WebLayoutHelper.BeginSectionItem());
                    baseGridObject.IGridElement.AppendGridExtensionUCWebForm(customTemplateHiddenItemsContents);
                    customTemplateHiddenItemsContents.Append(WebLayoutHelper.EndSectionItem());
                }
                if (baseGridObject.IGridElement.Attributes?.ShouldGenerateRowDetailComponent() == true)
                {
                    customTemplateHiddenItemsContents.Append(WebLayoutHelper.BeginSectionItem());
                    baseGridObject.IGridElement.Attributes.AppendRowDetailSectionWebForm(customTemplateHiddenItemsContents );
                    customTemplateHiddenItemsContents.Append(WebLayoutHelper.EndSectionItem());
                }
                if (baseGridObject.ShouldGenerateModalWindow())
                {
                    customTemplateHiddenItemsContents.Append(WebLayoutHelper.BeginSectionItem());
                    customTemplateHiddenItemsContents.Append(baseGridObject.GenerateModalWindowWebForm());
                    customTemplateHiddenItemsContents.Append(WebLayoutHelper.EndSectionItem());
                }
                customTemplateHiddenItemsContents.Append(WebLayoutHelper.EndSection());

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(customTemplateHiddenItemsContents.ToString());
                return xmlDocumentForm.ImportNode(doc.DocumentElement, true);
            }

            return null;
        }

        /// <summary>
        /// Returns null when the helper produces no grid settings markup. The GridSettings
        /// placeholder is then given null.
        /// </summary>
        private XmlNode AbstractGridSettingsContent(BaseGridObject baseGridObject, XmlDocument xmlDocumentForm)
        {
            string newContents = baseGridObject.IGridElement.GetGridGenerationHelper().GridSettingsAbstractFormCode();
            if (!string.IsNullOrEmpty(newContents))
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(newContents);
                return xmlDocumentForm.ImportNode(doc.DocumentElement, true);
            }

            return null;
        }

        /// <summary>
        /// Names the left and right form section container cells for the base class.
        /// </summary>
        protected override string[] DisposableCells
        {
            get
            {
                return new string[] { "FormSectionLeftContainer", "FormSectionRightContainer" };
            }
        }

        /// <summary>
        /// Gets a list of tables that shouldn't be deleted.
        /// </summary>
        protected override string[] GetNonDeletableTables(IReplaceObjectLayoutObject iReplaceOLObject)
        {
            BaseGridObject gridObject = iReplaceOLObject as BaseGridObject;
            BaseCollection<string> nonDeletableTables = new BaseCollection<string>();

            nonDeletableTables.AddRange(gridObject.GetLineSeparators().Select(ls => ls.GetContentContainerControlName()));
            nonDeletableTables.Add("NoResultsFoundTable");
            nonDeletableTables.Add("LanviRaFiltersContainer");

            return nonDeletableTables.ToArray();
        }

        /// <summary>
        /// Gets a list of the events
        /// </summary>
        public override List<BasicLayoutParsedEvent> LayoutEvents(IK2BInstance instance, IReplaceObjectLayoutObject iReplaceOLObject)
        {
            List<BasicLayoutParsedEvent> methodsList = base.LayoutEvents(instance, iReplaceOLObject);
            // The null-conditional gives a null key when the layout references no grid settings
            // layout.
            LayoutObject settingsLayout = LayoutObjectCache.GetLayoutObject(GetLayoutObject(iReplaceOLObject).GridSettingsLayout?.EntityKey, instance.Model);
            if (settingsLayout != null && settingsLayout.HasEventsCode)
            {
                BasicParser parser = new BasicParser(settingsLayout.Layout.Events.Source);

                BaseGridObject gridObject = iReplaceOLObject as BaseGridObject;

                // With no grid settings at all, the customization, grid views and combined blocks
                // are all removed. The runtime column selection block is left in this case.
                if (!gridObject.IGridElement.GetGridGenerationHelper().ShouldGenerateGridSettings())
                {
                    //object does not need the settings
                    DeleteGridSettingsCustomizationSlot(parser);
                    DeleteGridSettingsGridViewsSlot(parser);
                    DeleteGridSettingsGridViewsAndCustomizationSlot(parser);
                }
                else
                {
                    //Object needs filters, but not the grid view persistence
                    if (!gridObject.IGridElement.GetGridGenerationHelper().ShouldGenerateGridViewPersistence())
                    {
                        DeleteGridSettingsGridViewsSlot(parser);
                        DeleteGridSettingsGridViewsAndCustomizationSlot(parser);
                    }
                    //Object does not need the grid customization
                    if (!GridSettingsHelper.ShouldContainGridCustomization(gridObject.IGridElement.GetGridGenerationHelper()))
                    {
                        DeleteGridSettingsCustomizationSlot(parser);
                        DeleteGridSettingsGridViewsAndCustomizationSlot(parser);
                    }
                    //Object does not need the runtime columns selection
                    if (!((IGridSettingsCaller)gridObject.IGridElement.GetGridGenerationHelper()).ColumnsInfo.Any())
                    {
                        DeleteGridSettingsRuntimeColumnSelectionSlot(parser);
                    }
                }

                // Only the blocks that survived the deletions above reach the parsed method list.
                methodsList.AddRange(LayoutObjectEventsHelper.GetParsedMethods(parser));
            }

            return methodsList;
        }

        /// <summary>
        /// Every Delete...Slot helper removes the source blocks that open with its "//+ If.Name"
        /// marker and close at the next "//-".
        /// </summary>
        private static void DeleteGridSettingsGridViewsAndCustomizationSlot(BasicParser parser)
        {
            string Deletesearch = "//+ If.HasBothGridViewsAndCustomization";
            string DeleteBlockEnd = "//-";
            parser.DeleteBlocks(new[] { Deletesearch }, new[] { DeleteBlockEnd });
        }

        private static void DeleteGridSettingsCustomizationSlot(BasicParser parser)
        {
            string Deletesearch = "//+ If.HasGridCustomization";
            string DeleteBlockEnd = "//-";
            parser.DeleteBlocks(new[] { Deletesearch }, new[] { DeleteBlockEnd });
        }

        private static void DeleteGridSettingsRuntimeColumnSelectionSlot(BasicParser parser)
        {
            string Deletesearch = "//+ If.HasRuntimeColumnSelection";
            string DeleteBlockEnd = "//-";
            parser.DeleteBlocks(new[] { Deletesearch }, new[] { DeleteBlockEnd });
        }

        private static void DeleteGridSettingsGridViewsSlot(BasicParser parser)
        {
            string Deletesearch = "//+ If.HasGridViews";
            string DeleteBlockEnd = "//-";
            parser.DeleteBlocks(new[] { Deletesearch }, new[] { DeleteBlockEnd });
        }

        /// <summary>
        /// Removes the slots that depends on the object logic
        /// </summary>
        protected override void RemoveSlotsBasedOnObjectLogic(IReplaceObjectLayoutObject iReplaceOLObject, IK2BInstance instance, BasicParser parser)
        {
            base.RemoveSlotsBasedOnObjectLogic(iReplaceOLObject, instance, parser);

            BaseGridObject gridObject = iReplaceOLObject as BaseGridObject;
            LayoutObject gridLayout = GetLayoutObject(iReplaceOLObject);
            FilterElement filter = gridObject.IGridElement.Filter;

            if (!gridLayout.SupportsGenericFilters)
            {
                //If the filter is not available or it doesn't have any visible filters, just remove the filter slots
                if (filter == null || !filter.HasVisibleFilters)
                {
                    DeleteGlobalFilterSlot(parser);
                }

                return;
            }

            // A null filter is treated as NoFilters, mirroring
            // UpdateFiltersWithGenericFilterSupport, so the kept event blocks match the kept form
            // tables.
            switch (filter != null ? filter.GetFiltersLayout() : FilterLayoutEnum.NoFilters)
            {
                case FilterLayoutEnum.NoFilters:
                    // NoFilters also deletes the global Filters block. OnlyColumns below deletes
                    // the other three blocks but keeps the global one.
                    DeleteGlobalFilterSlot(parser);
                    DeleteGenericFilterSlot(parser);
                    DeleteDetailedFilterSlot(parser);
                    DeleteCombinedFilterSlot(parser);
                    break;
                case FilterLayoutEnum.OnlyGeneric:
                    DeleteDetailedFilterSlot(parser);
                    DeleteCombinedFilterSlot(parser);
                    break;
                case FilterLayoutEnum.OnlyDetailed:
                    DeleteGenericFilterSlot(parser);
                    DeleteCombinedFilterSlot(parser);
                    break;
                case FilterLayoutEnum.Combined:
                    DeleteGenericFilterSlot(parser);
                    DeleteDetailedFilterSlot(parser);
                    break;
                case FilterLayoutEnum.OnlyColumns:
                    DeleteCombinedFilterSlot(parser);
                    DeleteDetailedFilterSlot(parser);
                    DeleteGenericFilterSlot(parser);
                    break;
            }
        }

        private static void DeleteGlobalFilterSlot(BasicParser parser)
        {
            string Deletesearch = "//+ If.Filters";
            string DeleteBlockEnd = "//-";
            parser.DeleteBlocks(new[] { Deletesearch }, new[] { DeleteBlockEnd });
        }

        private static void DeleteGenericFilterSlot(BasicParser parser)
        {
            string deleteSearch = "//+ If.OnlyGenericFilter";
            string deleteBlockEnd = "//-";
            parser.DeleteBlocks(new[] { deleteSearch }, new[] { deleteBlockEnd });
        }

        private static void DeleteDetailedFilterSlot(BasicParser parser)
        {
            string deleteSearch = "//+ If.OnlyDetailedFilter";
            string deleteBlockEnd = "//-";
            parser.DeleteBlocks(new[] { deleteSearch }, new[] { deleteBlockEnd });
        }

        private static void DeleteCombinedFilterSlot(BasicParser parser)
        {
            string deleteSearch = "//+ If.CombinedFilters";
            string deleteBlockEnd = "//-";
            parser.DeleteBlocks(new[] { deleteSearch }, new[] { deleteBlockEnd });
        }

        /// <summary>
        /// Removes the variables that depends on the object logic
        /// </summary>
        protected override void RemoveVariablesBasedOnObjectLogic(IReplaceObjectLayoutObject iReplaceOLObject, IK2BInstance instance, Dictionary<string, string> dicVariables)
        {
            base.RemoveVariablesBasedOnObjectLogic(iReplaceOLObject, instance, dicVariables);

            if (GetLayoutObject(iReplaceOLObject).SupportsGenericFilters)
            {
                BaseGridObject gridObject = iReplaceOLObject as BaseGridObject;

                FilterLayoutEnum filterLayoutEnum = gridObject.IGridElement.Filter != null ? gridObject.IGridElement.Filter.GetFiltersLayout() : FilterLayoutEnum.NoFilters;

                if (filterLayoutEnum == FilterLayoutEnum.NoFilters || filterLayoutEnum == FilterLayoutEnum.OnlyDetailed)
                    dicVariables.Remove("LanviRaGenericSearchField");
            }
        }

        /// <summary>
        /// Returns the same grid element actions that ReplaceFirstChildContent checks for layout
        /// availability.
        /// </summary>
        protected override CommonActions GetCommonActionsNode(IReplaceObjectLayoutObject replaceWebFormObject)
        {
            return (replaceWebFormObject as BaseGridObject).IGridElement.Actions;
        }
    }
}
