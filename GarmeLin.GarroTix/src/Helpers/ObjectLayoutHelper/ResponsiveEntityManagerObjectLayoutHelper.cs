/*
 * Fills an abstract web-form layout template, held as an XmlDocument, with the generated parts of
 * an entity manager object, on top of the shared steps of ResponsiveBaseObjectLayoutHelper.
 * ReplaceFirstChildContent is the entry point: it rejects non-abstract layouts, runs the base
 * replacement, then updates the top elements, tabs or components, form sections, hidden items and
 * social items in that order. Each content builder renders an XML string, parses it into its own
 * XmlDocument and imports its root into the form document, so ReplaceNode can insert it. Builders
 * return null when their feature is absent. The other overrides tell the base which tables to
 * keep, that this is not a grid layout, and that there is no rules layout or common actions node.
 */
using System.Linq;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using System.Xml.XPath;
using GarmeLin.SELDAZO.Common;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using LanviRa.Resources;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;

namespace GarmeLin.GarroTix.Helpers.ObjectLayoutHelper
{
    public class ResponsiveEntityManagerObjectLayoutHelper : ResponsiveBaseObjectLayoutHelper
    {
        /// <summary>
        /// Shared instance, created lazily on the first GetInstance call and returned by every
        /// later call.
        /// </summary>
        private static ResponsiveEntityManagerObjectLayoutHelper _entityManagerObjectLayoutHelper;

        /// <summary>
        /// Cell names the base class treats as disposable: the left and right form-section
        /// containers. A new array is built on each read.
        /// </summary>
        protected override string[] DisposableCells => new[] { "FormSectionLeftContainer", "FormSectionRightContainer" };


        /// <summary>
        /// Entity manager layouts are never treated as grid layouts.
        /// </summary>
        public override bool IsGridLayout()
        {
            return false;
        }

        /// <summary>
        /// Lists container control names that must survive table cleanup: the content container of
        /// every line separator, the three fixed containers, and, only in component-defined mode,
        /// the subordinated components' containers and the component container tables.
        /// </summary>
        protected override string[] GetNonDeletableTables(IReplaceObjectLayoutObject iReplaceOLObject)
        {
            // Uses an as cast, so a different object type gives null, and the next line then
            // throws a NullReferenceException.
            EntityManagerObject entityManagerObject = iReplaceOLObject as EntityManagerObject;
            List<string> nonDeletableTables = new List<string>();
            nonDeletableTables.AddRange(entityManagerObject.GetLineSeparators().Select(ls => ls.GetContentContainerControlName()));
            nonDeletableTables.Add("K2BTableFirstRowFixedDataContainer");
            nonDeletableTables.Add("K2BTableBottomFixedDataContainer");
            nonDeletableTables.Add("BackToWorkWithContainerTable");
            // Exact, case-sensitive comparison; the same check selects the components branch in
            // UpdateTabbedViewContent, so the two must agree.
            if(entityManagerObject.EntityManager.GetComponentsUIGenerationEffectiveValue() == "DefinedInComponents")
            {
                nonDeletableTables.AddRange(entityManagerObject.EntityManager.SubordinatedComponents().Select(comp => comp.GetComponentContainerControlName()));
                nonDeletableTables.AddRange(entityManagerObject.EntityManager.Components.GetComponentContainerTables());
            }

            return nonDeletableTables.ToArray();
        }

        /// <summary>
        /// Public, so callers may also create separate instances beside the shared one from
        /// GetInstance.
        /// </summary>
        public ResponsiveEntityManagerObjectLayoutHelper()
        {

        }

        /// <summary>
        /// Lazy singleton accessor: the first call creates the instance and later calls reuse it.
        /// </summary>
        public static ResponsiveEntityManagerObjectLayoutHelper GetInstance()
        {
            if (_entityManagerObjectLayoutHelper == null)
            {
                _entityManagerObjectLayoutHelper = new ResponsiveEntityManagerObjectLayoutHelper();
            }
            return _entityManagerObjectLayoutHelper;
        }

        /// <summary>
        /// The layout comes from the entity manager itself, not from the replace object.
        /// </summary>
        public override LayoutObject GetLayoutObject(IReplaceObjectLayoutObject iReplaceOLObject)
        {
            return (iReplaceOLObject as EntityManagerObject).EntityManager.GetLayoutObject();
        }

        /// <summary>
        /// Entity managers supply no rules layout, so the base receives null.
        /// </summary>
        public override ISettingsObjectRulesLayoutElement GetObjectRulesLayout(LayoutObject layout, IK2BInstance instance)
        {
            return null;
        }

        /// <summary>
        /// Order matters: the layout is validated before any change to the document, and the base
        /// content is replaced before the entity-manager-specific updates search the document for
        /// their placeholders.
        /// </summary>
        protected override void ReplaceFirstChildContent(IK2BInstance instance, IReplaceObjectLayoutObject replaceWebFormObject, XmlDocument xmlDocumentForm, LayoutObject layout)
        {
            WebPanel layoutObject = layout.Layout;
            // Only abstract layouts carry the textblock placeholders replaced below, so any other
            // layout stops processing with a PatternApplicationException naming the layout.
            if (!layout.IsAbstractLayout)
            {
                throw new PatternApplicationException(string.Format(Messages.EMLayoutIsNotAbstractExceptionMessage, layoutObject));
            }

            base.ReplaceFirstChildContent(instance, replaceWebFormObject, xmlDocumentForm, layout);
            // A direct cast, so an instance of another type throws InvalidCastException here; the
            // entity manager object uses as and may be null.
            GarroTixInstance esInstance = (GarroTixInstance)instance;
            EntityManagerObject entityManagerObject = replaceWebFormObject as EntityManagerObject;

            UpdateTopElementsContent(xmlDocumentForm, esInstance, entityManagerObject, layout);
            UpdateTabbedViewContent(xmlDocumentForm, entityManagerObject, layoutObject);
            UpdateFormSectionsContent(xmlDocumentForm, entityManagerObject, layoutObject);
            UpdateHiddenItemsContent(xmlDocumentForm, entityManagerObject, layoutObject);
            UpdateSocialItemsContent(xmlDocumentForm, entityManagerObject);
        }

        /// <summary>
        /// Removes, rather than fills, the social parts of the template when the parent entity
        /// disables them. Each node is removed only if the template contains it.
        /// </summary>
        private void UpdateSocialItemsContent(XmlDocument xmlDocumentForm, EntityManagerObject entityManagerObject)
        {
            // The event subscription image is looked up even when subscriptions are allowed, but
            // only removed when they are not.
            XmlNode fileManagement = xmlDocumentForm.SelectSingleNode(LayoutObject.EntityManagerEventSubscriptionImagePath);
            if (!entityManagerObject.EntityManagerElement.Parent.AllowEventSubscription && fileManagement != null)
            {
                fileManagement.ParentNode.RemoveChild(fileManagement);
            }

            // Disabling user comments drops both the comments image and the comments section; each
            // is checked for null on its own.
            if (!entityManagerObject.EntityManagerElement.Parent.AllowUserComments)
            {
                XmlNode commentsImage = xmlDocumentForm.SelectSingleNode(LayoutObject.EntityManagerCommentsImagePath);
                if (commentsImage != null)
                {
                    commentsImage.ParentNode.RemoveChild(commentsImage);
                }

                XmlNode commentsSection = xmlDocumentForm.SelectSingleNode(LayoutObject.EntityManagerCommentsSectionPath);
                if (commentsSection != null)
                {
                    commentsSection.ParentNode.RemoveChild(commentsSection);
                }
            }
        }

        /// <summary>
        /// Panel titles decide whether the Description and first-row fixed data placeholders are
        /// filled or removed. Bottom fixed data and back-to-work-with are replaced in both cases,
        /// possibly with null content.
        /// </summary>
        private void UpdateTopElementsContent(XmlDocument xmlDocumentForm, GarroTixInstance esInstance, EntityManagerObject entityManagerObject, LayoutObject layout)
        {
            WebPanel layoutObject = layout.Layout;
            if (SELDAZOGeneralSettings.Get(esInstance.Model).GeneratePanelTitles)
            {
                ReplaceNode(XPathExpression.Compile("//textblock[@controlName=\"Description\"]"), AbstractPgmDescriptionContent(entityManagerObject, xmlDocumentForm), xmlDocumentForm, layoutObject);
                // The first-row fixed data placeholder is touched only when the layout declares
                // it, in both branches.
                if (layout.HasFirstRowFixedData)
                {
                    ReplaceNode(XPathExpression.Compile("//textblock[@controlName='FirstRowFixedData']"), AbstractFirstRowFixedDataContent(entityManagerObject, xmlDocumentForm), xmlDocumentForm, layoutObject);
                }
            }
            else
            {
                RemoveNode(XPathExpression.Compile("//textblock[@controlName=\"Description\"]"), xmlDocumentForm, layoutObject);
                if (layout.HasFirstRowFixedData)
                {
                    RemoveNode(XPathExpression.Compile("//textblock[@controlName='FirstRowFixedData']"), xmlDocumentForm, layoutObject);
                }
            }
            ReplaceNode(XPathExpression.Compile("//textblock[@controlName=\"BottomFixedData\"]"), AbstractBottomFixedDataContent(entityManagerObject, xmlDocumentForm), xmlDocumentForm, layoutObject);
            ReplaceNode(XPathExpression.Compile("//textblock[@controlName=\"BackToWorkWith\"]"), AbstractBackToWorkWithContent(esInstance, entityManagerObject, xmlDocumentForm), xmlDocumentForm, layoutObject);
        }

        /// <summary>
        /// Component-defined mode swaps the TabsHTML node and ComponentsSection placeholder for
        /// component content, then keeps or drops the URL tabs forms. Otherwise the TabbedView
        /// placeholder gets the tabbed view.
        /// </summary>
        private void UpdateTabbedViewContent(XmlDocument xmlDocumentForm, EntityManagerObject entityManagerObject, WebPanel layoutObject)
        {
            if (entityManagerObject.EntityManager.GetComponentsUIGenerationEffectiveValue() == "DefinedInComponents")
            {
                // Example: if TabsHTML has formId="5", tabsContentFormId is 5; if Form 5 holds a
                // TabLayouts gxLayout with formId="7", urlTabsFormId is 7; without URL tabs, Forms
                // 7 and 5 are both removed.
                XmlNode componentsNode = xmlDocumentForm.SelectSingleNode("//html[@controlName='TabsHTML']");
                // The template must contain this node with a numeric formId; a missing node, a
                // missing attribute or a non-numeric value makes this line throw.
                int tabsContentFormId = int.Parse(componentsNode.Attributes["formId"].Value);
                // The id is read before the node is removed, because the node is not available
                // afterwards.
                componentsNode.ParentNode.RemoveChild(componentsNode);

                ReplaceNode(XPathExpression.Compile("//textblock[@controlName=\"ComponentsSection\"]"), ComponentDefinedContent(entityManagerObject, xmlDocumentForm, tabsContentFormId), xmlDocumentForm, layoutObject);

                // Runs after the ComponentsSection replacement; a Form with the tabs content id
                // must exist at this point, with a TabLayouts gxLayout inside it.
                int urlTabsFormId = int.Parse(xmlDocumentForm.SelectSingleNode(string.Format("//Form[@id='{0}']", tabsContentFormId)).SelectSingleNode(".//gxLayout[@ControlName='TabLayouts']").Attributes["formId"].Value);
                if (entityManagerObject.EntityManager.Components.ContainsURLTabs())
                {
                    ReplaceNode(XPathExpression.Compile(string.Format("//Form[@id='{0}']", urlTabsFormId)), URLTabsContent(entityManagerObject, xmlDocumentForm, tabsContentFormId, urlTabsFormId), xmlDocumentForm, layoutObject);
                }
                else
                {
                    // The inner URL tabs form is removed before the tabs content form that held
                    // it.
                    RemoveNode(XPathExpression.Compile(string.Format("//Form[@id='{0}']", urlTabsFormId)), xmlDocumentForm, layoutObject);
                    RemoveNode(XPathExpression.Compile(string.Format("//Form[@id='{0}']", tabsContentFormId)), xmlDocumentForm, layoutObject);
                }
            }
            else
            {
                ReplaceNode(XPathExpression.Compile("//textblock[@controlName=\"TabbedView\"]"), TabbedViewContent(entityManagerObject, xmlDocumentForm), xmlDocumentForm, layoutObject);
            }
        }

        /// <summary>
        /// Each of the four section placeholders is filled from the same builder, which differs
        /// only in the position name passed in.
        /// </summary>
        private void UpdateFormSectionsContent(XmlDocument xmlDocumentForm, EntityManagerObject entityManagerObject, WebPanel layoutObject)
        {
            ReplaceNode(XPathExpression.Compile("//textblock[@controlName=\"FormSectionTop\"]"), AbstractFormSectionContent(entityManagerObject, "Top", ItemInForm.GetItemInForm, xmlDocumentForm), xmlDocumentForm, layoutObject);
            ReplaceNode(XPathExpression.Compile("//textblock[@controlName=\"FormSectionBottom\"]"), AbstractFormSectionContent(entityManagerObject, "Bottom", ItemInForm.GetItemInForm, xmlDocumentForm), xmlDocumentForm, layoutObject);
            ReplaceNode(XPathExpression.Compile("//textblock[@controlName=\"FormSectionLeft\"]"), AbstractFormSectionContent(entityManagerObject, "Left", ItemInForm.GetItemInForm, xmlDocumentForm), xmlDocumentForm, layoutObject);
            ReplaceNode(XPathExpression.Compile("//textblock[@controlName=\"FormSectionRight\"]"), AbstractFormSectionContent(entityManagerObject, "Right", ItemInForm.GetItemInForm, xmlDocumentForm), xmlDocumentForm, layoutObject);
        }

        /// <summary>
        /// The builder always returns null, so the placeholder always receives null content.
        /// </summary>
        private void UpdateHiddenItemsContent(XmlDocument xmlDocumentForm, EntityManagerObject emObject, WebPanel layoutObject)
        {
            ReplaceNode(XPathExpression.Compile("//textblock[@controlName=\"HiddenItems\"]"), AbstractHiddenItemsContent(emObject, xmlDocumentForm), xmlDocumentForm, layoutObject);
        }

        /// <summary>
        /// The components append the URL tabs markup for the two form ids; the result must be one
        /// well-formed root element, or LoadXml throws an XmlException.
        /// </summary>
        private XmlNode URLTabsContent(EntityManagerObject entityManagerObject, XmlDocument xmlDocumentForm, int tabsFormId, int tabsContentFormId)
        {
            StringBuilder urlTabsSb = new StringBuilder();
            entityManagerObject.EntityManager.Components.AppendURLTabsContent(urlTabsSb, tabsFormId, tabsContentFormId);
            string abstractURLTabs = urlTabsSb.ToString();

            XmlDocument urlTabsXmlDocument = new XmlDocument();
            urlTabsXmlDocument.LoadXml(abstractURLTabs);
            // ImportNode makes a deep copy owned by the form document; a node owned by another
            // XmlDocument cannot be inserted into it.
            return xmlDocumentForm.ImportNode(urlTabsXmlDocument.DocumentElement, true);
        }


        private XmlNode TabbedViewContent(EntityManagerObject entityManagerHelper, XmlDocument xmlDocumentForm)
        {
            // With no tabbed view object, the abstract tabs form is used; otherwise a web
            // component named TabbedView is emitted.
            string tabbedView = entityManagerHelper.TabbedView() == null
                ? entityManagerHelper.GetTabsAbstractForm()
                : WebLayoutHelper.WebComponent("TabbedView", string.Empty);

            XmlDocument tabbedViewXmlDocument = new XmlDocument();
            tabbedViewXmlDocument.LoadXml(tabbedView);
            return xmlDocumentForm.ImportNode(tabbedViewXmlDocument.DocumentElement, true);
        }

        /// <summary>
        /// Renders the components' abstract web form for the given tabs form id and imports its
        /// root element into the form document.
        /// </summary>
        private XmlNode ComponentDefinedContent(EntityManagerObject entityManagerHelper, XmlDocument xmlDocumentForm, int tabsFormId)
        {
            StringBuilder componentDefinedSB = new StringBuilder();
            entityManagerHelper.EntityManager.Components.AppendAbstractWebForm(componentDefinedSB, tabsFormId);
            string componentDefinedContent = componentDefinedSB.ToString();

            XmlDocument transactionXMLDocument = new XmlDocument();
            transactionXMLDocument.LoadXml(componentDefinedContent);
            return xmlDocumentForm.ImportNode(transactionXMLDocument.DocumentElement, true);
        }

        private XmlNode AbstractBackToWorkWithContent(GarroTixInstance esInstance, EntityManagerObject entityManagerHelper, XmlDocument xmlDocumentForm)
        {
            // The link is built only when back-to-work-with is enabled and the parent has at least
            // one WorkWith; in any other case null is returned.
            if (entityManagerHelper.EntityManager.BackToWorkWith && entityManagerHelper.EntityManager.Parent.WorkWiths.Count > 0)
            {
                // The textblock uses the back-to-work-with value from the theme's entity manager
                // settings.
                string backToWorkWith = WebLayoutHelper.TextBlock("BackToWorkWith", esInstance.Settings.Theme.EntityManager.BackToWorkWith, string.Empty);

                XmlDocument backToWorkWithXmlDocument = new XmlDocument();
                backToWorkWithXmlDocument.LoadXml(backToWorkWith);
                return xmlDocumentForm.ImportNode(backToWorkWithXmlDocument.DocumentElement, true);
            }
            return null;
        }

        /// <summary>
        /// Returns null when there is no fixed data or when its abstract layout renders to null.
        /// </summary>
        private XmlNode AbstractBottomFixedDataContent(EntityManagerObject entityManagerHelper, XmlDocument xmlDocumentForm)
        {
            if (entityManagerHelper.EntityManager.FixedData != null)
            {
                string bottomFixedData = entityManagerHelper.EntityManager.FixedData.ToAbstractLayout(ItemInForm.GetItemInForm);
                if (bottomFixedData != null)
                {
                    XmlDocument bottomFixedDataXMLDocument = new XmlDocument();
                    bottomFixedDataXMLDocument.LoadXml(bottomFixedData);
                    return xmlDocumentForm.ImportNode(bottomFixedDataXMLDocument.DocumentElement, true);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null without fixed data. The first row is rendered with false and an empty
        /// string as arguments.
        /// </summary>
        private XmlNode AbstractFirstRowFixedDataContent(EntityManagerObject entityManagerHelper, XmlDocument xmlDocumentForm)
        {
            if (entityManagerHelper.EntityManager.FixedData != null)
            {
                XmlDocument firstRowFixedDataXMLDocument = new XmlDocument();
                firstRowFixedDataXMLDocument.LoadXml(entityManagerHelper.EntityManager.FixedData.ToAbstractLayoutFirstRow(false, string.Empty));
                return xmlDocumentForm.ImportNode(firstRowFixedDataXMLDocument.DocumentElement, true);
            }
            return null;
        }

        /// <summary>
        /// Always builds a node from the title XML held by the entity manager object, so that
        /// string must be well-formed XML.
        /// </summary>
        private XmlNode AbstractPgmDescriptionContent(EntityManagerObject entityManagerHelper, XmlDocument xmlDocumentForm)
        {
            XmlDocument abstractFormPutWebPanelTitleXMLDocument = new XmlDocument();
            abstractFormPutWebPanelTitleXMLDocument.LoadXml(entityManagerHelper.AbstractFormPutWebPanelTitle);
            return xmlDocumentForm.ImportNode(abstractFormPutWebPanelTitleXMLDocument.DocumentElement, true);
        }


        /// <summary>
        /// The layout argument is the section position name (Top, Bottom, Left or Right). A missing
        /// form section, or a null or empty rendering, gives null.
        /// </summary>
        private XmlNode AbstractFormSectionContent(EntityManagerObject entityManagerObject, string layout, ItemInForm itemInForm, XmlDocument xmlDocumentForm)
        {
            if (entityManagerObject.EntityManager.FormSection != null)
            {
                string abstractFormSectionContent = entityManagerObject.EntityManager.FormSection.ToAbstractLayout(layout, itemInForm);
                if (!string.IsNullOrEmpty(abstractFormSectionContent))
                {
                    XmlDocument abstractformSectionContentXMLDocument = new XmlDocument();
                    abstractformSectionContentXMLDocument.LoadXml(abstractFormSectionContent);
                    return xmlDocumentForm.ImportNode(abstractformSectionContentXMLDocument.DocumentElement, true);
                }
            }
            return null;
        }

        /// <summary>
        /// Hidden items produce no content for entity managers.
        /// </summary>
        private XmlNode AbstractHiddenItemsContent(EntityManagerObject emObject, XmlDocument xmlDocumentForm)
        {
            return null;
        }

        /// <summary>
        /// No common actions node is provided for entity managers.
        /// </summary>
        protected override CommonActions GetCommonActionsNode(IReplaceObjectLayoutObject replaceWebFormObject)
        {
            return null;
        }
    }
}
