/*
 * Fills an abstract prompt layout's XML form with content generated from a prompt element. It also
 * prunes the code slots and variables that the prompt's filter setup leaves unused.
 * ReplaceFirstChildContent is the entry point for the form: it checks that the layout is abstract,
 * then swaps placeholder controls found by controlName XPath for generated markup, and finally
 * drops the record-count textblock when it is not wanted. Each Abstract*Content method builds an
 * XML string, parses it in a scratch XmlDocument and imports its root into the form document; null
 * means the placeholder should go. The filter layout value drives matching deletions in the form,
 * in code slots and in the variable dictionary, so those three places must stay in step.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Packages.Patterns;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using GarmeLin.RaltaVio;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;

namespace GarmeLin.RaltaVio.Helpers.ObjectLayout
{
    /// <summary>
    /// Every IReplaceObjectLayoutObject this helper receives is cast to PromptElement with "as", so
    /// callers must pass prompt elements; any other kind becomes null and fails on its first member
    /// access.
    /// </summary>
    public class ResponsivePromptObjectLayoutHelper : ResponsiveBaseObjectLayoutHelper
    {
        /// <summary>
        /// Holds the one instance that GetInstance creates and then hands out on every later call.
        /// </summary>
        private static ResponsivePromptObjectLayoutHelper _promptObjectLayoutHelper;

        /// <summary>
        /// The constructor is private, so instances can only be obtained through GetInstance.
        /// </summary>
        private ResponsivePromptObjectLayoutHelper()
        { }

        public static ResponsivePromptObjectLayoutHelper GetInstance()
        {
            // The instance is created on the first call, and every later call returns that same
            // object.
            if (_promptObjectLayoutHelper == null)
                _promptObjectLayoutHelper = new ResponsivePromptObjectLayoutHelper();
            return _promptObjectLayoutHelper;
        }

        /// <summary>
        /// Prompts always report a grid layout, whatever element or instance is involved.
        /// </summary>
        public override bool IsGridLayout()
        { return true; }

        /// <summary>
        /// The layout object comes from the prompt element itself rather than from the instance
        /// settings.
        /// </summary>
        public override LayoutObject GetLayoutObject(IReplaceObjectLayoutObject iReplaceOLObject)
        {
            return (iReplaceOLObject as PromptElement).GetLayoutObject();
        }

        /// <summary>
        /// Scans the prompt layout settings in order and returns the first one whose LayoutObject
        /// key equals the key of the layout's web panel. Settings without a LayoutObject are
        /// skipped, and null is returned when nothing matches. The instance must be a
        /// RaltaVioInstance so that its settings can be read.
        /// </summary>
        public override ISettingsObjectRulesLayoutElement GetObjectRulesLayout(LayoutObject layout, IK2BInstance instance)
        {
            RaltaVioSettings promptSettings = (instance as RaltaVioInstance).Settings;
            foreach (SettingsPromptRulesLayoutElement layoutSetting in promptSettings.Layout.PromptLayouts)
            {
                if ((layoutSetting.LayoutObject != null) && (layout.Layout.Key == layoutSetting.LayoutObject.Key))
                    return layoutSetting;
            }
            return null;
        }

        protected override void ReplaceFirstChildContent(IK2BInstance instance, IReplaceObjectLayoutObject replaceWebFormObject,
                                   XmlDocument xmlDocumentForm, LayoutObject layout)
        {
            WebPanel layoutObject = layout.Layout;
            // Only abstract layouts can be filled; a concrete layout raises
            // PatternApplicationException naming the web panel, before any node is touched.
            if (!layout.IsAbstractLayout)
            {
                throw new PatternApplicationException(string.Format(Messages.PromptLayoutIsNotAbstractExceptionMessage, layoutObject.Name));
            }

            PromptElement p = replaceWebFormObject as PromptElement;
            // Grid and filter placeholders are filled first, then the base class fills the
            // actions, then form sections, confirm and hidden items. The record-count step runs
            // last because it only removes a region and adds nothing.
            UpdateGridContent(xmlDocumentForm, p, layout);
            base.UpdateActionsContent(instance, replaceWebFormObject, xmlDocumentForm, layoutObject);
            UpdateFormSectionContent(xmlDocumentForm, p, layoutObject);
            UpdateConditionalConfirmContent(xmlDocumentForm, p, layoutObject);
            UpdateHiddenItemsContent(xmlDocumentForm, p, layoutObject);

            UpdateRecordCountAbstractWebForm(p, xmlDocumentForm, layout);
        }

        /// <summary>
        /// Removes the record-count region only when the layout has one and either page-count
        /// display is off or the prompt does not generate the textblock. Example:
        /// HasRecordCountTextblock true, GetDisplayPageCount true, GenerateRecordCountTextblock
        /// false, so the region is removed.
        /// </summary>
        private void UpdateRecordCountAbstractWebForm(PromptElement promptElement, XmlDocument xmlDocumentForm, LayoutObject layout)
        {
            if (layout.HasRecordCountTextblock)
            {
                XmlNode node = xmlDocumentForm.SelectSingleNode(LayoutObject.RecordCountTextblockRegionXPath);
                if (!promptElement.Attributes.GetDisplayPageCount() || !promptElement.GenerateRecordCountTextblock)
                {
                    node.ParentNode.RemoveChild(node);
                }
            }
        }

        private void UpdateHiddenItemsContent(XmlDocument xmlDocumentForm, PromptElement baseGridObject, WebPanel layoutObject)
        {
            // The HiddenItems placeholder receives the hidden section built by
            // AbstractHiddenItemsContent, which is null when there is nothing hidden to add.
            base.ReplaceNode(XPathExpression.Compile("//textblock[@controlName=\"HiddenItems\"]"), AbstractHiddenItemsContent(baseGridObject, xmlDocumentForm), xmlDocumentForm, layoutObject);
        }

        private void UpdateConditionalConfirmContent(XmlDocument xmlDocumentForm, PromptElement promptElement, WebPanel layoutObject)
        {
            // The content is built before the lookup; null means there is no confirm markup to
            // place.
            XmlNode newXmlNode = AbstractConditionalConfirmContent(promptElement, xmlDocumentForm);
            XPathExpression nodeToReplace = XPathExpression.Compile("//textblock[@controlName=\"ConditionalConfirm\"]");

            // If the new node is null, delete the node in the layout.
            if (newXmlNode != null)
            {
                XmlNode oldXmlNode = xmlDocumentForm.SelectSingleNode(nodeToReplace.Expression);
                // A layout without the ConditionalConfirm placeholder gets an error message in the
                // output, with a help position attached. The confirm markup is still added: it is
                // wrapped in a table row and cell, parsed, imported, and appended as the last
                // child of the first //layout/table.
                if (oldXmlNode == null)
                {
                    OutputMessages messages = new OutputMessages();
                    UrlPosition urlPos = new UrlPosition("http://docs.example/wiki/servlet/hwikibypageid?20957", Messages.HowToSolveThisProblem);
                    OutputError outputMessage = new OutputError(String.Format(Messages.UpdateLayoutToUseConfirmAction, layoutObject.Name), MessageLevel.Error, new IPosition[] { urlPos });
                    messages.Add(outputMessage);
                    Artech.Architecture.Common.Services.CommonServices.Output.AddAll(messages, false);
                    StringBuilder sb = new StringBuilder();
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append(newXmlNode.OuterXml);
                    sb.Append(WebLayoutHelper.EndTableCell());
                    sb.Append(WebLayoutHelper.EndTableRow());
                    XmlDocument xmlDocumentTextblock = new XmlDocument();
                    xmlDocumentTextblock.LoadXml(sb.ToString());
                    newXmlNode = xmlDocumentForm.ImportNode(xmlDocumentTextblock.DocumentElement, true);
                    // oldXmlNode is reused here to hold the root layout table that will receive
                    // the wrapped confirm content.
                    oldXmlNode = xmlDocumentForm.SelectSingleNode("//layout/table");
                    // A layout with neither the placeholder nor a root table cannot receive the
                    // confirm markup, so processing stops with an exception.
                    if (oldXmlNode == null)
                        throw new PatternApplicationException(String.Format(Messages.LayoutObjectDoesNotContainRootTable, layoutObject.Name));
                    oldXmlNode.AppendChild(newXmlNode);
                    return;
                }
                // The placeholder exists, so the confirm markup takes its place at the same
                // position in the tree.
                oldXmlNode.ParentNode.ReplaceChild(newXmlNode, oldXmlNode);
                return;
            }
            // There is no confirm content, so the placeholder is removed through the base class.
            base.RemoveNode(nodeToReplace, xmlDocumentForm, layoutObject);
        }

        private void UpdateFormSectionContent(XmlDocument xmlDocumentForm, PromptElement baseGridObject, WebPanel layoutObject)
        {
            // Each of the four placeholders receives the section generated for its position
            // string: Top, Bottom, Left and Right. A position whose section is empty yields null
            // for that placeholder.
            base.ReplaceNode(XPathExpression.Compile("//textblock[@controlName=\"FormSectionTop\"]"), AbstractFormSectionContent(baseGridObject, "Top", ItemInForm.GetItemInForm, xmlDocumentForm), xmlDocumentForm, layoutObject);
            base.ReplaceNode(XPathExpression.Compile("//textblock[@controlName=\"FormSectionBottom\"]"), AbstractFormSectionContent(baseGridObject, "Bottom", ItemInForm.GetItemInForm, xmlDocumentForm), xmlDocumentForm, layoutObject);
            base.ReplaceNode(XPathExpression.Compile("//textblock[@controlName=\"FormSectionLeft\"]"), AbstractFormSectionContent(baseGridObject, "Left", ItemInForm.GetItemInForm, xmlDocumentForm), xmlDocumentForm, layoutObject);
            base.ReplaceNode(XPathExpression.Compile("//textblock[@controlName=\"FormSectionRight\"]"), AbstractFormSectionContent(baseGridObject, "Right", ItemInForm.GetItemInForm, xmlDocumentForm), xmlDocumentForm, layoutObject);
        }

        private void UpdateGridContent(XmlDocument xmlDocumentForm, PromptElement promptElement, LayoutObject layout)
        {
            WebPanel layoutObject = layout.Layout;
            //Grid
            base.ReplaceNode(XPathExpression.Compile("//simplegrid[@controlName=\"MainGrid\"]"), AbstractGridContent(promptElement, xmlDocumentForm), xmlDocumentForm, layoutObject);
            // Filters are updated between the grid and the order-by container, so the grid
            // placeholder is already replaced when filter nodes are removed.
            UpdateFiltersContent(xmlDocumentForm, promptElement, layout);
            base.ReplaceNode(XPathExpression.Compile("//table[@controlName=\"OrderByContainer\"]"), AbstractOrderByContent(promptElement, xmlDocumentForm), xmlDocumentForm, layoutObject);
            base.ReplaceNode(XPathExpression.Compile("//table[@controlName=\"PagingContainer\"]"), AbstractPagingContent(promptElement, xmlDocumentForm), xmlDocumentForm, layoutObject);
            // The RuntimeColumnManagement textblock is removed for every prompt; it is never
            // filled with content.
            base.RemoveNode(XPathExpression.Compile("//textblock[@controlName=\"RuntimeColumnManagement\"]"), xmlDocumentForm, layoutObject, false);
            // The GridSettings textblock gets the grid helper's settings markup, or null when that
            // markup is empty.
            base.ReplaceNode(XPathExpression.Compile("//textblock[@controlName=\"GridSettings\"]"), AbstractGridSettingsContent(promptElement, xmlDocumentForm), xmlDocumentForm, layoutObject);
        }
        private void UpdateFiltersContent(XmlDocument xmlDocumentForm, PromptElement promptElement, LayoutObject layout)
        {
            // Clean-filter controls are removed when there is no filter or the filter does not
            // generate a clean action. Each name in the layout's CleanActionControlList matches
            // any element with that controlName.
            if (promptElement.Filter == null || !promptElement.Filter.ShouldGenerateCleanFilterAction())
            {
                foreach (string controlName in layout.CleanActionControlList)
                {
                    XmlHelpers.RemoveNode(xmlDocumentForm, "//*[@controlName='" + controlName + "']");
                }
            }
            // Layouts without generic filter support use one detailed FiltersContainer and take
            // the simpler path; the switch on filter layout applies only to the other layouts.
            if (!layout.SupportsGenericFilters)
            {
                UpdateFiltersWithNoGenericFilterSupport(xmlDocumentForm, promptElement, layout.Layout);
                return;
            }
            UpdateFiltersWithGenericFilterSupport(xmlDocumentForm, promptElement, layout);
        }

        private void UpdateFiltersWithGenericFilterSupport(XmlDocument xmlDocumentForm, PromptElement promptElement, LayoutObject layout)
        {
            string detailedControlName = null;
            FilterElement filter = promptElement.Filter;
            // A missing filter is treated as NoFilters, which keeps every later dereference of
            // filter behind a non-NoFilters check.
            FilterLayoutEnum filterLayout = filter != null ? filter.GetFiltersLayout() : FilterLayoutEnum.NoFilters;
            switch (filterLayout)
            {
                case FilterLayoutEnum.NoFilters:
                    // With no filters, the global container and both detailed sections are
                    // removed, and nothing is filled in afterwards.
                    XmlHelpers.RemoveNode(xmlDocumentForm, "//table[@controlName=\"FilterGlobalContainer\"]");
                    XmlHelpers.RemoveNode(xmlDocumentForm, "//section[@controlName='DetailedFiltersContainer_OnlyDetailed']");
                    XmlHelpers.RemoveNode(xmlDocumentForm, "//section[@controlName='DetailedFiltersContainer_Combined']");
                    break;
                case FilterLayoutEnum.OnlyGeneric:
                    // Each case keeps its own variant and deletes the others. OnlyGeneric keeps
                    // the generic table and sets the invite message; OnlyDetailed and Combined
                    // also name a detailed container to fill; OnlyOffSection keeps only the
                    // off-section table.
                    DeleteOnlyDetailedLayout(xmlDocumentForm);
                    DeleteCombinedFiltersLayout(xmlDocumentForm);
                    DeleteOnlyOffSectionFiltersLayout(xmlDocumentForm);
                    UpdateGenericFilterInviteMessage(filter, xmlDocumentForm);
                    break;
                case FilterLayoutEnum.OnlyDetailed:
                    DeleteOnlyGenericLayout(xmlDocumentForm);
                    DeleteCombinedFiltersLayout(xmlDocumentForm);
                    DeleteOnlyOffSectionFiltersLayout(xmlDocumentForm);
                    // detailedControlName is set only for OnlyDetailed and Combined; after the
                    // switch it selects which table receives the detailed filter markup.
                    detailedControlName = "FiltersContainer_OnlyDetailed";
                    break;
                case FilterLayoutEnum.Combined:
                    DeleteOnlyDetailedLayout(xmlDocumentForm);
                    DeleteOnlyGenericLayout(xmlDocumentForm);
                    DeleteOnlyOffSectionFiltersLayout(xmlDocumentForm);
                    UpdateGenericFilterInviteMessage(filter, xmlDocumentForm);
                    detailedControlName = "FiltersContainer_Combined";
                    break;
                case FilterLayoutEnum.OnlyOffSection:
                    DeleteCombinedFiltersLayout(xmlDocumentForm);
                    DeleteOnlyDetailedLayout(xmlDocumentForm);
                    DeleteOnlyGenericLayout(xmlDocumentForm);
                    break;
                // Any other value deletes nothing and leaves detailedControlName null, so only the
                // summary handling below runs.
                default:
                    break;
            }

            // filter is non-null here, because a null filter always maps to NoFilters.
            if (filterLayout != FilterLayoutEnum.NoFilters)
            {
                // The summary textblock is removed when the summary is off. When the summary is on
                // and tags are requested, it is replaced by the tags user control. Otherwise the
                // template's textblock is left unchanged.
                if (!filter.ShouldGenerateFilterSummary())
                {
                    XmlHelpers.RemoveNode(xmlDocumentForm, String.Format("//textblock[@controlName='{0}']", filter.GetFilterSummaryTextblockName()));
                }
                else if (filter.ShouldGenerateFilterSummaryTags())
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.LoadXml(filter.GetFilterTagsUserControlAbstractForm());
                    XmlNode newXmlNode = xmlDocumentForm.ImportNode(xmlDocument.DocumentElement, true);//importNode puts the xml content into the new document
                    base.ReplaceNode(XPathExpression.Compile(String.Format("//textblock[@controlName='{0}']", filter.GetFilterSummaryTextblockName())), newXmlNode, xmlDocumentForm, layout.Layout);
                }
                // The detailed table is replaced even when AbstractDetailedFilterContent returns
                // null; what happens then is left to the base ReplaceNode.
                if (!string.IsNullOrEmpty(detailedControlName))
                {
                    XmlNode newXmlNode = AbstractDetailedFilterContent(promptElement, xmlDocumentForm);
                    base.ReplaceNode(XPathExpression.Compile("//table[@controlName=\"" + detailedControlName + "\"]"), newXmlNode, xmlDocumentForm, layout.Layout);
                }
            }
        }

        /// <summary>
        /// The off-section filter table is dropped for every filter layout except OnlyOffSection.
        /// </summary>
        private void DeleteOnlyOffSectionFiltersLayout(XmlDocument xmlDocumentForm)
        {
            XmlHelpers.RemoveNode(xmlDocumentForm, "//table[@controlName=\"OnlyOffSectionFilterLayout\"]");
        }

        private void UpdateGenericFilterInviteMessage(FilterElement filter, XmlDocument xmlDocumentForm)
        {
            // The generic search field is located by its data attribute. The template's invite
            // message stays unless the filter supplies a non-blank one.
            XmlNode textBoxFilter = xmlDocumentForm.SelectSingleNode("//data[@attribute='&LanviRaGenericSearchField']");
            if (!string.IsNullOrWhiteSpace(filter.GetGenericFilterInviteMessage()))
            {
                XmlHelpers.SetXmlProperty(textBoxFilter, "inviteMessage", filter.GetGenericFilterInviteMessage());
            }
        }

        /// <summary>
        /// The OnlyDetailed variant has both a table and a section, so both are removed.
        /// </summary>
        private static void DeleteOnlyDetailedLayout(XmlDocument xmlDocumentForm)
        {
            XmlHelpers.RemoveNode(xmlDocumentForm, "//table[@controlName=\"OnlyDetailedFilterLayout\"]");
            XmlHelpers.RemoveNode(xmlDocumentForm, "//section[@controlName='DetailedFiltersContainer_OnlyDetailed']");
        }

        private static void DeleteOnlyGenericLayout(XmlDocument xmlDocumentForm)
        {
            // Only a table exists for the generic-only variant, so only that table is removed.
            XmlHelpers.RemoveNode(xmlDocumentForm, "//table[@controlName=\"OnlyGenericFilterLayout\"]");
        }

        /// <summary>
        /// The Combined variant, like OnlyDetailed, has both a table and a section to remove.
        /// </summary>
        private static void DeleteCombinedFiltersLayout(XmlDocument xmlDocumentForm)
        {
            XmlHelpers.RemoveNode(xmlDocumentForm, "//table[@controlName=\"CombinedFilterLayout\"]");
            XmlHelpers.RemoveNode(xmlDocumentForm, "//section[@controlName='DetailedFiltersContainer_Combined']");
        }

        private void UpdateFiltersWithNoGenericFilterSupport(XmlDocument xmlDocumentForm, PromptElement promptElement, WebPanel layoutObject)
        {
            // Without detailed content, both the global and detailed containers are removed
            // directly. Each is removed only if present, so layouts missing either container are
            // still accepted.
            XmlNode newXmlNode = AbstractDetailedFilterContent(promptElement, xmlDocumentForm);
            if (newXmlNode != null)
            { base.ReplaceNode(XPathExpression.Compile("//table[@controlName=\"FiltersContainer\"]"), newXmlNode, xmlDocumentForm, layoutObject); }
            else // If the newXmlNode is null, delete the node in the layout.
            {
                XmlNode filterNode = xmlDocumentForm.SelectSingleNode("//table[@controlName=\"FilterGlobalContainer\"]");
                if (filterNode != null)
                { filterNode.ParentNode.RemoveChild(filterNode); }
                XmlNode detailedFiltersNode = xmlDocumentForm.SelectSingleNode("//table[@controlName=\"FiltersContainer\"]");
                if (detailedFiltersNode != null)
                { detailedFiltersNode.ParentNode.RemoveChild(detailedFiltersNode); }
            }
        }

        /// <summary>
        /// The grid markup comes from the prompt attributes and is always parsed and imported;
        /// unlike the other builders, this one has no null branch.
        /// </summary>
        private XmlNode AbstractGridContent(PromptElement PromptElement, XmlDocument xmlDocumentForm)
        {
            XmlDocument xmlDocumentGrid = new XmlDocument();
            xmlDocumentGrid.LoadXml(PromptElement.Attributes.GetAbstractWebForm());
            return xmlDocumentForm.ImportNode(xmlDocumentGrid.DocumentElement, true);
        }

        private XmlNode AbstractDetailedFilterContent(PromptElement PromptElement, XmlDocument xmlDocumentForm)
        {
            string filtersContent = null;
            // A null filter leaves filtersContent null, which leads to the null return below.
            if (PromptElement.Filter != null)
            {
                filtersContent = PromptElement.Filter.ToAbstractLayout(ItemInForm.GetItemInForm);
            }
            if (!string.IsNullOrEmpty(filtersContent))
            {
                XmlDocument xmlDocumentFilters = new XmlDocument();
                xmlDocumentFilters.LoadXml(filtersContent);
                return xmlDocumentForm.ImportNode(xmlDocumentFilters.DocumentElement, true);
            }
            // If the filters content is null we return null so the task deletes the node in the layout.
            return null;
        }

        private XmlNode AbstractOrderByContent(PromptElement PromptElement, XmlDocument xmlDocumentForm)
        {
            if (PromptElement.Orders != null)
            {
                string content = PromptElement.Orders.ToAbstractLayout();
                // Only an exactly empty string counts as no order-by content here.
                if (content != string.Empty)
                {
                    XmlDocument xmlDocumentOrderBy = new XmlDocument();
                    xmlDocumentOrderBy.LoadXml(content);
                    return xmlDocumentForm.ImportNode(xmlDocumentOrderBy.DocumentElement, true);
                }
                else
                {
                    // If the orderby content is null we return null so the task deletes the node in the layout.
                    return null;
                }
            }
            // If the orderby object is null we return null so the task deletes the node in the layout.
            return null;
        }

        private XmlNode AbstractPagingContent(PromptElement promptElement, XmlDocument xmlDocumentForm)
        {
            string content = null;
            // The general settings are read from the instance's model even when no paging is
            // generated.
            SELDAZOGeneralSettings k2BGeneralSettings = SELDAZOGeneralSettings.Get(promptElement.Instance.Model);
            // Paging is produced only when the grid helper allows it, with false passed as its
            // argument. The UseNewPagination setting then chooses between the pagination bar and
            // the version without a bar.
            if (promptElement.GetGridGenerationHelper().ShouldGeneratePaging(false))
            {
                var useNewPagination = k2BGeneralSettings.GetPropertyValue<bool>("UseNewPagination");
                if (!useNewPagination)
                {
                    content = promptElement.GetGridGenerationHelper().ToAbstractLayoutPaginationWithoutBar();
                }
                else
                {
                    content = promptElement.GetGridGenerationHelper().ToAbstractLayoutPaginationBar();
                }
            }
            if (!string.IsNullOrEmpty(content))
            {
                XmlDocument xmlDocumentPaging = new XmlDocument();
                xmlDocumentPaging.LoadXml(content);
                return xmlDocumentForm.ImportNode(xmlDocumentPaging.DocumentElement, true);
            }
            // If the paging content is null we return null so the task deletes the node in the layout.
            return null;
        }

        private XmlNode AbstractGridSettingsContent(PromptElement promptElement, XmlDocument xmlDocumentForm)
        {
            // Grid settings markup comes from the grid generation helper; an empty result means
            // the placeholder gets no content.
            string content = promptElement.GetGridGenerationHelper().GridSettingsAbstractFormCode();
            if (!string.IsNullOrEmpty(content))
            {
                XmlDocument xmlDocumentPaging = new XmlDocument();
                xmlDocumentPaging.LoadXml(content);
                return xmlDocumentForm.ImportNode(xmlDocumentPaging.DocumentElement, true);
            }
            // If the Grid Settings content is null we return null so the task deletes the node in the layout.
            return null;
        }

        /// <summary>
        /// layout is the position name (Top, Bottom, Left or Right) that FormSection uses to select
        /// which section markup to emit.
        /// </summary>
        private XmlNode AbstractFormSectionContent(PromptElement baseGridObject, string layout, ItemInForm itemInForm, XmlDocument xmlDocumentForm)
        {
            string formSectionContent = null;
            if (baseGridObject.FormSection != null)
            {
                formSectionContent = baseGridObject.FormSection.ToAbstractLayout(layout, itemInForm);
            }
            if (!string.IsNullOrEmpty(formSectionContent))
            {
                XmlDocument xmlDocumentFormSection = new XmlDocument();
                xmlDocumentFormSection.LoadXml(formSectionContent);
                return xmlDocumentForm.ImportNode(xmlDocumentFormSection.DocumentElement, true);
            }
            // If the formSectionContent is null, we return null so the task deletes the node in the layout.
            return null;
        }

        private XmlNode AbstractHiddenItemsContent(PromptElement baseGridObject, XmlDocument xmlDocumentForm)
        {
            // A hidden section is built when any of these holds: contextual help, a filter with no
            // visible detailed filters, popover controls, a modal window, or a grid extension user
            // control. Example: a filter whose detailed filters are all hidden, and nothing else,
            // gives a section holding one item with the hidden filters.
            if (baseGridObject.ShouldGenerateContextualHelpUserControl() || (baseGridObject.Filter != null && !baseGridObject.Filter.HasVisibleDetailedFilters)
                || PopOverHelper.ShouldGeneratePopOverControls(baseGridObject) || baseGridObject.ShouldGenerateModalWindow() || GridExtensionsHelper.ShouldGenerateGridExtensionUC(baseGridObject))
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(WebLayoutHelper.BeginSection("LanviRaAbstractHiddenItemsPrompt", null));
                // Popover markup is appended directly, without a section item around it; every
                // other part gets its own item.
                if (PopOverHelper.ShouldGeneratePopOverControls(baseGridObject))
                { sb.Append(PopOverHelper.GetAbstractPopOverControls(baseGridObject, baseGridObject.Instance.Model)); }

                if (baseGridObject.ShouldGenerateContextualHelpUserControl())
                {
                    sb.Append(WebLayoutHelper.BeginSectionItem());
                    sb.Append(baseGridObject.GetContextualHelpUserControlAbstractForm());
                    sb.Append(WebLayoutHelper.EndSectionItem());
                }
                if (baseGridObject.Filter != null && !baseGridObject.Filter.HasVisibleDetailedFilters)
                {
                    sb.Append(WebLayoutHelper.BeginSectionItem());
                    // The hidden filters are written straight into the shared builder rather than
                    // returned as a string.
                    baseGridObject.AbstractHiddenFilters(sb);
                    sb.Append(WebLayoutHelper.EndSectionItem());
                }
                if (GridExtensionsHelper.ShouldGenerateGridExtensionUC(baseGridObject))
                {
                    sb.Append(WebLayoutHelper.BeginSectionItem());
                    GridExtensionsHelper.AppendGridExtensionUCWebForm(baseGridObject, sb);
                    sb.Append(WebLayoutHelper.EndSectionItem());
                }
                if (baseGridObject.ShouldGenerateModalWindow())
                {
                    sb.Append(WebLayoutHelper.BeginSectionItem());
                    sb.Append(baseGridObject.GenerateModalWindowWebForm());
                    sb.Append(WebLayoutHelper.EndSectionItem());
                }

                // The parts appear in a fixed order: popovers, help, hidden filters, grid
                // extension, modal window. The section is closed before the whole string is parsed
                // as one XML root.
                sb.Append(WebLayoutHelper.EndSection());

                XmlDocument xmlDocumentHiddenItems = new XmlDocument();
                xmlDocumentHiddenItems.LoadXml(sb.ToString());
                return xmlDocumentForm.ImportNode(xmlDocumentHiddenItems.DocumentElement, true);
            }
            else
            {
                // If the hidden items is null, we return null so the task deletes the node in the layout.
                return null;
            }
        }

        protected override string[] GetNonDeletableTables(IReplaceObjectLayoutObject iReplaceOLObject)
        {
            PromptElement o = iReplaceOLObject as PromptElement;

            BaseCollection<string> nonDeletableTables = new BaseCollection<string>();
            // These tables must be kept by the deletion logic. They are each line separator's
            // content container, plus the no-results table and the filters container.
            nonDeletableTables.AddRange(o.GetLineSeparators().Select(ls => ls.GetContentContainerControlName()));
            nonDeletableTables.Add("NoResultsFoundTable");
            nonDeletableTables.Add("LanviRaFiltersContainer");
            return nonDeletableTables.ToArray();
        }

        private XmlNode AbstractConditionalConfirmContent(PromptElement promptElement, XmlDocument xmlDocumentForm)
        {
            // The result is null when the prompt has no actions or no confirm action.
            if (promptElement.Actions != null)
            {
                if (promptElement.Actions.HasConfirmAction())
                {
                    StringBuilder textBlock = new StringBuilder();

                    // The confirm markup is generated from the instance's model, not from the
                    // prompt's action list.
                    CommonActions.AbstractFormConfirmActions(promptElement.Instance.Model, textBlock);
                    // An empty builder returns null, so LoadXml is never called on an empty
                    // string.
                    if (textBlock.Length == 0)
                        return null;

                    XmlDocument xmlDocumentConfirm = new XmlDocument();
                    xmlDocumentConfirm.LoadXml(textBlock.ToString());
                    return xmlDocumentForm.ImportNode(xmlDocumentConfirm.DocumentElement, true);
                }
            }
            // If the confirm is null, we return null so the task deletes the node in the layout.
            return null;
        }

        /// <summary>
        /// Names the left and right form-section container cells; a new two-element array is built
        /// on every read.
        /// </summary>
        protected override string[] DisposableCells { get { return new string[2] { "FormSectionLeftContainer", "FormSectionRightContainer" }; } }

        protected override void RemoveSlotsBasedOnObjectLogic(IReplaceObjectLayoutObject iReplaceOLObject, IK2BInstance instance, BasicParser parser)
        {
            // The base slot removal runs first, and then the filter-specific slots for prompts are
            // removed.
            base.RemoveSlotsBasedOnObjectLogic(iReplaceOLObject, instance, parser);
            PromptElement promptElement = iReplaceOLObject as PromptElement;
            LayoutObject layout = GetLayoutObject(iReplaceOLObject);

            FilterElement filter = promptElement.Filter;

            // Without generic filter support, only the If.Filters slot matters. It is deleted when
            // there is no filter or the filter has no visible filters.
            if (!layout.SupportsGenericFilters)
            {
                if (promptElement.Filter == null || !promptElement.Filter.HasVisibleFilters)
                {
                    DeleteGlobalFilterSlot(parser);
                }
                return;
            }
            FilterLayoutEnum filterLayout = filter != null ? filter.GetFiltersLayout() : FilterLayoutEnum.NoFilters;
            // This switch mirrors the one that edits the form. NoFilters deletes all four slots.
            // OnlyGeneric, OnlyDetailed and Combined each keep their own slot. OnlyOffSection
            // keeps only the global If.Filters slot.
            switch (filterLayout)
            {
                case FilterLayoutEnum.NoFilters:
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
                case FilterLayoutEnum.OnlyOffSection:
                    DeleteGenericFilterSlot(parser);
                    DeleteDetailedFilterSlot(parser);
                    DeleteCombinedFilterSlot(parser);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Each Delete*Slot method passes one begin marker and the shared end marker to
        /// DeleteBlocks, which removes the blocks opened by that marker.
        /// </summary>
        private static void DeleteGlobalFilterSlot(BasicParser parser)
        {
            var beginFiltersSlot = @"//+ If.Filters";
            var endBlock = @"//-";
            parser.DeleteBlocks(new string[] { beginFiltersSlot }, new string[] { endBlock });
        }

        private static void DeleteGenericFilterSlot(BasicParser parser)
        {
            var beginOnlyGenericFilterSlot = @"//+ If.OnlyGenericFilter";
            var endBlock = @"//-";
            parser.DeleteBlocks(new string[] { beginOnlyGenericFilterSlot }, new string[] { endBlock });
        }

        private static void DeleteDetailedFilterSlot(BasicParser parser)
        {
            var beginOnlyDetailedFilterSlot = @"//+ If.OnlyDetailedFilter";
            var endBlock = @"//-";
            parser.DeleteBlocks(new string[] { beginOnlyDetailedFilterSlot }, new string[] { endBlock });
        }

        private static void DeleteCombinedFilterSlot(BasicParser parser)
        {
            var beginCombinedFiltersSlot = @"//+ If.CombinedFilters";
            var endBlock = @"//-";
            parser.DeleteBlocks(new string[] { beginCombinedFiltersSlot }, new string[] { endBlock });
        }

        protected override void RemoveVariablesBasedOnObjectLogic(IReplaceObjectLayoutObject iReplaceOLObject, IK2BInstance instance, Dictionary<string, string> dicVariables)
        {
            base.RemoveVariablesBasedOnObjectLogic(iReplaceOLObject, instance, dicVariables);
            LayoutObject layout = GetLayoutObject(iReplaceOLObject);
            // The generic search variable is removed when the layout supports generic filters and
            // the filter layout is NoFilters or OnlyDetailed. These are the cases whose form path
            // never calls UpdateGenericFilterInviteMessage; a null filter counts as NoFilters.
            if (layout.SupportsGenericFilters)
            {
                PromptElement p = iReplaceOLObject as PromptElement;
                FilterLayoutEnum filterLayout = p.Filter != null ? p.Filter.GetFiltersLayout() : FilterLayoutEnum.NoFilters;
                if (filterLayout == FilterLayoutEnum.NoFilters || filterLayout == FilterLayoutEnum.OnlyDetailed)
                {
                    dicVariables.Remove("LanviRaGenericSearchField");
                }
            }
        }

        /// <summary>
        /// Supplies the prompt's own actions to the base class as the common actions node.
        /// </summary>
        protected override CommonActions GetCommonActionsNode(IReplaceObjectLayoutObject replaceWebFormObject)
        {
            return (replaceWebFormObject as PromptElement).Actions;
        }

    }
}
