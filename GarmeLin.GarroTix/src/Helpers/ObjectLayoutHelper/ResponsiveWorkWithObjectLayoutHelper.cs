/*
 * Prepares an abstract responsive work-with layout. It rejects non-abstract layouts, then lets the
 * grid base class do its replacements. After that it fills or removes the Description and
 * FirstRowFixedData textblocks depending on the model's GeneratePanelTitles setting, and always
 * replaces BottomFixedData. Each replacement is built as an XML string by a layout helper, parsed
 * into a separate XmlDocument and imported into the form document before being handed to
 * ReplaceNode. A single instance is created lazily by GetInstance.
 */
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Helpers;
using Artech.Packages.Patterns;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;
using Jalnora.SELDAZO.Common;
using System.Xml;
using System.Xml.XPath;
using LanviRa.Resources;

namespace GarmeLin.GarroTix.Helpers.ObjectLayoutHelper
{

    public class ResponsiveWorkWithObjectLayoutHelper : ResponsiveGridObjectObjectLayoutHelper
    {
        
        #region Singleton
        private static ResponsiveWorkWithObjectLayoutHelper _workWithObjectLayoutHelper;

        /// <summary>
        /// The only entry in sections; it names the container id used for the left actions section.
        /// </summary>
        public const string ActionsLeftSection               = "K2BSectionActionsLeftContainer";

        public static readonly string[] sections = new string[] { ActionsLeftSection };

        public ResponsiveWorkWithObjectLayoutHelper()
        {
        }
        /// <summary>
        /// Creates the instance on first use; later calls return the same object.
        /// </summary>
        public static ResponsiveWorkWithObjectLayoutHelper GetInstance()
        {
            if (_workWithObjectLayoutHelper == null)
            {
                _workWithObjectLayoutHelper = new ResponsiveWorkWithObjectLayoutHelper();
            }
            return _workWithObjectLayoutHelper;
        }
        #endregion

        #region Public Methods
        
        /// <summary>
        /// Always null, so no rules layout element is looked up for responsive work-with layouts.
        /// </summary>
        public override ISettingsObjectRulesLayoutElement GetObjectRulesLayout(Jalnora.SELDAZO.Common.LayoutObject layout, IK2BInstance instance)
        {
            return null;
        }

        protected override void ReplaceFirstChildContent(IK2BInstance instance, IReplaceObjectLayoutObject replaceWebFormObject, XmlDocument xmlDocumentForm, Jalnora.SELDAZO.Common.LayoutObject layout)
        {
            WebPanel layoutObject = layout.Layout;

            // This check runs before any change so that a non-abstract layout fails with its name
            // in the message and the form XML is left untouched.
            if (!layout.IsAbstractLayout)
            {
                throw new PatternApplicationException(string.Format(Messages.WWLayoutIsNotAbstractExceptionMessage, layoutObject.Name));
            }

            base.ReplaceFirstChildContent(instance, replaceWebFormObject, xmlDocumentForm, layout);
            GarroTixInstance esInstance = instance as GarroTixInstance;
            WorkWithObject workWithObject = replaceWebFormObject as WorkWithObject; ;
            // Panel-title generation is a model-wide setting read from the instance's model, not
            // from the work-with object.
            SELDAZOGeneralSettings instanceSettings = SELDAZOGeneralSettings.Get(instance.Model);


            // With titles on, the description textblock (and the first-row fixed data textblock,
            // if the layout has one) is replaced by generated content; with titles off, those same
            // nodes are removed.
            if (instanceSettings.GeneratePanelTitles)
            { 
                ReplaceNode(XPathExpression.Compile(@"//textblock[@controlName=""Description""]"), AbstractPgmDescriptionContent(esInstance, workWithObject, xmlDocumentForm), xmlDocumentForm, layoutObject);

                // HasFirstRowFixedData comes from the layout, so a layout without that textblock
                // is not searched for it.
                if (layout.HasFirstRowFixedData)
                {
                    ReplaceNode(XPathExpression.Compile("//textblock[@controlName='FirstRowFixedData']"), AbstractFirstRowFixedDataContent(workWithObject, xmlDocumentForm), xmlDocumentForm, layoutObject);
                }
            }
            else
            {
                RemoveNode(XPathExpression.Compile(@"//textblock[@controlName=""Description""]"), xmlDocumentForm, layoutObject);

                if (layout.HasFirstRowFixedData)
                    RemoveNode(XPathExpression.Compile("//textblock[@controlName='FirstRowFixedData']"), xmlDocumentForm, layoutObject);
            }

            // Bottom fixed data is replaced regardless of the title setting. Its content is null
            // when the work-with element has no fixed data, or when the layout conversion returns
            // null.
            ReplaceNode(XPathExpression.Compile("//textblock[@controlName=\"BottomFixedData\"]"), AbstractBottomFixedDataContent(workWithObject, xmlDocumentForm), xmlDocumentForm, layoutObject);
       
        }

        /// <summary>
        /// Builds the description textblock as a markup string from the theme's work-with title
        /// setting and the element's description. It parses that string into its own document, then
        /// imports it so it can be inserted into the form document.
        /// </summary>
        private XmlNode AbstractPgmDescriptionContent(GarroTixInstance esInstance, WorkWithObject workWithObject, XmlDocument xmlDocumentForm)
        {
            XmlDocument xmlTextblockDocument = new XmlDocument();
            xmlTextblockDocument.LoadXml(WebLayoutHelper.TextBlock("PgmDescriptorTextBlock", esInstance.Settings.Theme.WorkWith.Title, workWithObject.WorkWithElement.Description));
            // ImportNode with deep=true copies the whole subtree into xmlDocumentForm; a node that
            // belongs to another XmlDocument cannot be inserted directly.
            return xmlDocumentForm.ImportNode(xmlTextblockDocument.DocumentElement, true);
        }
        /// <summary>
        /// Returns null when the element has no fixed data. Otherwise it returns the imported
        /// first-row layout built with the "_FixedDataWW" argument that the bottom-data conversion
        /// also uses.
        /// </summary>
        private XmlNode AbstractFirstRowFixedDataContent(WorkWithObject workWithObject, XmlDocument xmlDocumentForm)
        {
            if (workWithObject.WorkWithElement.FixedData != null)
            {
                XmlDocument fixedDataDocument = new XmlDocument();
                fixedDataDocument.LoadXml(workWithObject.WorkWithElement.FixedData.ToAbstractLayoutFirstRow(true, "_FixedDataWW"));
                return xmlDocumentForm.ImportNode(fixedDataDocument.DocumentElement, true);
            }
            return null;
        }
        private XmlNode AbstractBottomFixedDataContent(WorkWithObject workWithObject, XmlDocument xmlDocumentForm)
        {
            if (workWithObject.WorkWithElement.FixedData != null)
            {
                // The conversion can itself return null, which is checked separately below so that
                // LoadXml is never called with null.
                string fixedData = workWithObject.WorkWithElement.FixedData.ToAbstractLayout(AttAsVarItemInForm.GetAttAsVarItemInForm("_FixedDataWW"));

                if (fixedData != null)
                {
                    XmlDocument fixedDataDocument = new XmlDocument();
                    fixedDataDocument.LoadXml(fixedData);
                    return xmlDocumentForm.ImportNode(fixedDataDocument.DocumentElement, true);
                }
            }
            return null;
        }
        #endregion
    }
}
