/*
 * Fills the section containers of an entity manager's layout form with generated HTML and reports
 * which sections have content. ReplaceFirstChildContent calls the inherited AddXmlNode for each of
 * the ten section ids. Each call passes two div XPaths, the section's markup and the layout's web
 * panel. The markup comes from private builders that read the EntityManagerObject's EntityManager.
 * A builder returns an empty string when the part it needs (FixedData, FormSection, a
 * back-to-work-with target) is absent. GetInstance hands out one shared instance, and settings
 * rules are matched to a layout by web panel key.
 */
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using Artech.Packages.Patterns;
using System.Text;
using System.Xml;

namespace GarmeLin.GarroTix.Helpers.ObjectLayoutHelper
{
    public class EntityManagerObjectLayoutHelper : BaseObjectLayoutHelper
    {
        /// <summary>
        /// Each constant is a div id in the layout form. The same ids appear as literals in the
        /// XPaths of ReplaceFirstChildContent, so renaming one means changing both places.
        /// </summary>
        public const string PgmDescriptionSection = "K2BSectionPgmDescriptionContainer";
        public const string FirstRowFixedDataSection = "K2BSectionFirstRowFixedDataContainer";
        public const string BottomFixedDataSection = "K2BSectionBottomFixedDataContainer";
        public const string BackToWorkWithSection = "K2BSectionBackToWorkWithContainer";
        public const string TabbedViewSection = "K2BSectionTabbedViewContainer";
        public const string FormSectionTopSection = "K2BSectionFormSectionTopContainer";
        public const string FormSectionBottomSection = "K2BSectionFormSectionBottomContainer";
        public const string FormSectionRightSection = "K2BSectionFormSectionRightContainer";
        public const string FormSectionLeftSection = "K2BSectionFormSectionLeftContainer";
        public const string HiddenItemsSection = "K2BSectionHiddenItemsContainer";

        /// <summary>
        /// Holds the same ten ids as the constants above, in declaration order.
        /// </summary>
        public static readonly string[] sections =  { PgmDescriptionSection, FirstRowFixedDataSection, BottomFixedDataSection, BackToWorkWithSection, TabbedViewSection, FormSectionTopSection, FormSectionBottomSection, FormSectionRightSection, FormSectionLeftSection, HiddenItemsSection };

        private static EntityManagerObjectLayoutHelper _entityManagerObjectLayoutHelper;

        /// <summary>
        /// Creates the shared instance on the first call and returns that same object on every
        /// later call.
        /// </summary>
        public static EntityManagerObjectLayoutHelper GetInstance()
        {
            if (_entityManagerObjectLayoutHelper == null)
            {
                _entityManagerObjectLayoutHelper = new EntityManagerObjectLayoutHelper();
            }
            return _entityManagerObjectLayoutHelper;
        }

        /// <summary>
        /// Returns false for every entity manager layout object.
        /// </summary>
        public override bool IsGridLayout()
        {
            return false;
        }

        /// <summary>
        /// The argument is cast with as, so anything other than an EntityManagerObject gives null
        /// and the member access then throws NullReferenceException.
        /// </summary>
        public override Jalnora.SELDAZO.Common.LayoutObject GetLayoutObject(IReplaceObjectLayoutObject iReplaceOLObject)
        {
            return (iReplaceOLObject as EntityManagerObject).EntityManager.GetLayoutObject();
        }

        /// <summary>
        /// Walks EntityManagerRulesLayouts from the instance settings in order and returns the
        /// first entry whose LayoutObject key equals layout.Layout.Key, or null if none match. An
        /// entry with a null LayoutObject reached before a match throws
        /// PatternApplicationException. One incomplete entry early in the list therefore stops the
        /// whole lookup.
        /// </summary>
        public override ISettingsObjectRulesLayoutElement GetObjectRulesLayout(Jalnora.SELDAZO.Common.LayoutObject layout, IK2BInstance instance)
        {
            foreach (SettingsEntityManagerRulesLayoutElement emLayout in (instance as GarroTixInstance).Settings.Layout.EntityManagerRulesLayouts)
            {
                if (emLayout.LayoutObject == null)
                {
                    throw new Artech.Packages.Patterns.PatternApplicationException(LanviRa.Resources.Messages.EMLayoutObjectNotFoundExceptionMessage);
                }

                if (layout.Layout.Key == emLayout.LayoutObject.Key)
                {
                    return emLayout;
                }
            }

            return null;
        }

        /// <summary>
        /// Each call passes a lowercase div and an uppercase DIV XPath for the same id. XPath name
        /// tests are case-sensitive, so the two match different element names.
        /// </summary>
        protected override void ReplaceFirstChildContent(IK2BInstance instance, IReplaceObjectLayoutObject replaceWebFormObject, XmlDocument xmlDocumentForm, Jalnora.SELDAZO.Common.LayoutObject layout)
        {
            WebPanel webPanel = layout.Layout;
            GarroTixInstance esInstance = (GarroTixInstance)instance;
            EntityManagerObject entityManagerHelper = replaceWebFormObject as EntityManagerObject;

            this.AddXmlNode(xmlDocumentForm, "//div[@id=\"K2BSectionPgmDescriptionContainer\"]", "//DIV[@id=\"K2BSectionPgmDescriptionContainer\"]", PgmDescriptionContent(entityManagerHelper), webPanel);
            this.AddXmlNode(xmlDocumentForm, "//div[@id=\"K2BSectionFirstRowFixedDataContainer\"]", "//DIV[@id=\"K2BSectionFirstRowFixedDataContainer\"]", FirstRowFixedDataContent(entityManagerHelper), webPanel);
            this.AddXmlNode(xmlDocumentForm, "//div[@id=\"K2BSectionBottomFixedDataContainer\"]", "//DIV[@id=\"K2BSectionBottomFixedDataContainer\"]", BottomFixedDataContent(entityManagerHelper), webPanel);
            this.AddXmlNode(xmlDocumentForm, "//div[@id=\"K2BSectionBackToWorkWithContainer\"]", "//DIV[@id=\"K2BSectionBackToWorkWithContainer\"]", BackToWorkWithContent(esInstance, entityManagerHelper), webPanel);
            this.AddXmlNode(xmlDocumentForm, "//div[@id=\"K2BSectionTabbedViewContainer\"]", "//DIV[@id=\"K2BSectionTabbedViewContainer\"]", TabbedViewContent(), webPanel);

            // The four form section containers differ only in the layout name handed to
            // FormSection.ToHtml: Top, Bottom, Left and Right.
            this.AddXmlNode(xmlDocumentForm, "//div[@id=\"K2BSectionFormSectionTopContainer\"]", "//DIV[@id=\"K2BSectionFormSectionTopContainer\"]", FormSectionContent(entityManagerHelper, "Top", ItemInForm.GetItemInForm), webPanel);
            this.AddXmlNode(xmlDocumentForm, "//div[@id=\"K2BSectionFormSectionBottomContainer\"]", "//DIV[@id=\"K2BSectionFormSectionBottomContainer\"]", FormSectionContent(entityManagerHelper, "Bottom", ItemInForm.GetItemInForm), webPanel);
            this.AddXmlNode(xmlDocumentForm, "//div[@id=\"K2BSectionFormSectionLeftContainer\"]", "//DIV[@id=\"K2BSectionFormSectionLeftContainer\"]", FormSectionContent(entityManagerHelper, "Left", ItemInForm.GetItemInForm), webPanel);
            this.AddXmlNode(xmlDocumentForm, "//div[@id=\"K2BSectionFormSectionRightContainer\"]", "//DIV[@id=\"K2BSectionFormSectionRightContainer\"]", FormSectionContent(entityManagerHelper, "Right", ItemInForm.GetItemInForm), webPanel);
            this.AddXmlNode(xmlDocumentForm, "//div[@id=\"K2BSectionHiddenItemsContainer\"]", "//DIV[@id=\"K2BSectionHiddenItemsContainer\"]", HiddenBottomItemsContent(entityManagerHelper), webPanel);
        }

        /// <summary>
        /// Wraps whatever FormHiddenBottomItems appends in a one-cell table with id
        /// K2BTableHiddenItemsContainer. The table is emitted even when nothing is appended.
        /// </summary>
        private string HiddenBottomItemsContent(EntityManagerObject entityManagerObject)
        {
            StringBuilder hiddenItems = new StringBuilder();
                hiddenItems.AppendLine(WebForm.BeginTable("K2BTableHiddenItemsContainer", string.Empty, 0, 0));
                hiddenItems.AppendLine("<TR><TD>");
                // Appends straight into the same builder, so its output lands between the opening
                // and closing cell tags.
                entityManagerObject.FormHiddenBottomItems(hiddenItems);
                hiddenItems.AppendLine("</TD></TR>");
                hiddenItems.AppendLine(WebForm.EndTable());
            return hiddenItems.ToString();
        }

        /// <summary>
        /// True only when FixedData exists and GetRemovingFirstRow() yields fewer items than
        /// FixedData.Attributes.Items. Example: with 5 attributes and 3 returned, 3 &lt; 5 gives
        /// true; with 5 returned it gives false.
        /// </summary>
        public override bool HasFirstRowFixedData(IReplaceObjectLayoutObject baseAllObject)
        {
            EntityManagerObject entityManagerObject = baseAllObject as EntityManagerObject;
            return (entityManagerObject.EntityManager.FixedData != null
                     && (entityManagerObject.EntityManager.FixedData.GetRemovingFirstRow().Count < entityManagerObject.EntityManager.FixedData.Attributes.Items.Count));
        }

        /// <summary>
        /// True only when FixedData exists and GetRemovingFirstRow() returns at least one item.
        /// With 5 attributes and 3 returned, both this and HasFirstRowFixedData are true.
        /// </summary>
        public override bool HasBottomFixedData(IReplaceObjectLayoutObject baseAllObject)
        {
            EntityManagerObject entityManagerObject = baseAllObject as EntityManagerObject;
            return (entityManagerObject.EntityManager.FixedData != null
                    && (entityManagerObject.EntityManager.FixedData.GetRemovingFirstRow().Count > 0));
        }

        /// <summary>
        /// Short-circuits on a null FormSection before asking it about the given layout name.
        /// </summary>
        public override bool HasFormSection(IReplaceObjectLayoutObject replaceWebFormObject, string layout)
        {
            EntityManagerObject entityManagerObject = replaceWebFormObject as EntityManagerObject;
            return (entityManagerObject.EntityManager.FormSection != null && entityManagerObject.EntityManager.FormSection.HasFormSection(layout));
        }

        /// <summary>
        /// Needs both the BackToWorkWith flag and at least one work-with in the entity manager's
        /// Parent. BackToWorkWithContent uses the same test, so the two must change together.
        /// </summary>
        public override bool HasBackToWorkWith(IReplaceObjectLayoutObject replaceWebFormObject)
        {
            EntityManagerObject entityManagerObject = replaceWebFormObject as EntityManagerObject;
            if (entityManagerObject.EntityManager.BackToWorkWith && entityManagerObject.EntityManager.Parent.WorkWiths.Count > 0)
            {
                return true;
            }
            return false;
        }

        private string TabbedViewContent()
        {
            return WebForm.WebComponent("TabbedView", string.Empty);
        }

        /// <summary>
        /// Emits a text block whose caption comes from the theme settings, or an empty string
        /// whenever HasBackToWorkWith would return false.
        /// </summary>
        private string BackToWorkWithContent(GarroTixInstance esInstance, EntityManagerObject entityManagerHelper)
        {
            if (entityManagerHelper.EntityManager.BackToWorkWith && entityManagerHelper.EntityManager.Parent.WorkWiths.Count > 0)
            {
                return Artech.Genexus.Common.Helpers.WebForm.TextBlock("BackToWorkWith", esInstance.Settings.Theme.EntityManager.BackToWorkWith, string.Empty);
            }
            return string.Empty;
        }

        /// <summary>
        /// Renders FixedData through ToHtml, while FirstRowFixedDataContent uses ToHtmlFirstRow.
        /// Both return empty when FixedData is null.
        /// </summary>
        private string BottomFixedDataContent(EntityManagerObject entityManagerHelper)
        {
            if (entityManagerHelper.EntityManager.FixedData != null)
            {
                return entityManagerHelper.EntityManager.FixedData.ToHtml(ItemInForm.GetItemInForm);
            }
            return string.Empty;
        }

        private string FirstRowFixedDataContent(EntityManagerObject entityManagerHelper)
        {
            if (entityManagerHelper.EntityManager.FixedData != null)
            {
                return entityManagerHelper.EntityManager.FixedData.ToHtmlFirstRow(false, string.Empty);
            }
            return string.Empty;
        }

        /// <summary>
        /// Uses the object's FormPutWebPanelTitle value directly as the description section markup.
        /// </summary>
        private string PgmDescriptionContent(EntityManagerObject entityManagerHelper)
        {
            return entityManagerHelper.FormPutWebPanelTitle;
        }

        /// <summary>
        /// Returns empty when FormSection is null, matching the null test in HasFormSection.
        /// Otherwise FormSection renders the given side with itemInForm.
        /// </summary>
        private string FormSectionContent(EntityManagerObject entityManagerObject, string layout, ItemInForm itemInForm)
        {
            if (entityManagerObject.EntityManager.FormSection != null)
            {
                return entityManagerObject.EntityManager.FormSection.ToHtml(layout, itemInForm);
            }
            return string.Empty;
        }
    }
}
