/*
 * Fills the two-pane placeholders of an abstract responsive work-with layout, after
 * ResponsiveWorkWithObjectLayoutHelper has checked the layout and replaced the description and
 * fixed data. The no-item-selected and more-information textblocks get new caption values, and the
 * TwoPaneActionsContainer table gets its child nodes replaced with the grid's "TwoPane" actions.
 * Controls are found by their controlName attribute, and all values are read from the work-with
 * object and the instance settings.
 */
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Packages.Patterns;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;
using System.Xml;
using System.Xml.XPath;

namespace GarmeLin.GarroTix.Helpers.ObjectLayoutHelper
{
    internal class ResponsiveMasterDetailWorkWithObjectLayoutHelper : ResponsiveWorkWithObjectLayoutHelper
    {

        #region Singleton
        private static ResponsiveMasterDetailWorkWithObjectLayoutHelper _responsiveTwoPaneWorkWithObjectLayoutHelper;

        /// <summary>
        /// Lazily builds one shared instance, which is separate from the one kept by the base
        /// class's own GetInstance.
        /// </summary>
        public static ResponsiveMasterDetailWorkWithObjectLayoutHelper GetInstance()
        {
            if (_responsiveTwoPaneWorkWithObjectLayoutHelper == null)
            {
                _responsiveTwoPaneWorkWithObjectLayoutHelper = new ResponsiveMasterDetailWorkWithObjectLayoutHelper();
            }
            return _responsiveTwoPaneWorkWithObjectLayoutHelper;
        }

        #endregion

        #region Public Methods
        
        /// <summary>
        /// Always returns null, so no rules layout element is associated with this helper.
        /// </summary>
        public override ISettingsObjectRulesLayoutElement GetObjectRulesLayout(Jalnora.SELDAZO.Common.LayoutObject layout, IK2BInstance instance)
        {
            return null;
        }

        protected override void ReplaceFirstChildContent(IK2BInstance instance, IReplaceObjectLayoutObject replaceWebFormObject, XmlDocument xmlDocumentForm, Jalnora.SELDAZO.Common.LayoutObject layout)
        {
            WebPanel layoutObject = layout.Layout;

            // The base call must come first: it throws for a non-abstract layout and performs the
            // description and fixed-data replacements before the two-pane controls are touched.
            base.ReplaceFirstChildContent(instance, replaceWebFormObject, xmlDocumentForm, layout);
            GarroTixInstance esInstance = instance as GarroTixInstance;
            // Casts yield null for other types. The getters below would then fail on member
            // access, so callers must pass a GarroTixInstance and a WorkWithObject.
            WorkWithObject workWithObject = replaceWebFormObject as WorkWithObject; ;

            ChangePropertyInNode(XPathExpression.Compile(@"//textblock[@controlName=""TwoPaneNoItemSelected""]"), "caption", GetNoItemSelectedCaption(workWithObject), xmlDocumentForm, false , layoutObject);
            // The actions container receives the markup built from the grid actions tagged
            // "TwoPane", or null when there is none.
            ReplaceChildNodes(XPathExpression.Compile(@"//table[@controlName=""TwoPaneActionsContainer""]"), GetTwoPaneActions(workWithObject),xmlDocumentForm, layoutObject);
            ChangePropertyInNode(XPathExpression.Compile(@"//textblock[@controlName=""TwoPaneMoreInformation""]"), "caption", GetMoreInformationCaption(esInstance, workWithObject), xmlDocumentForm, true , layoutObject);
        }

        private string GetMoreInformationCaption(GarroTixInstance esInstance, WorkWithObject workWithObject)
        {
            // The caption comes from the transaction settings only when the grid has a
            // master-detail more-information action; otherwise it is null.
            if (workWithObject.IGridElement.HasMasterDetailMoreInformationAction)
            {
                return esInstance.Settings.Transaction.MoreInformationActionCaption;
            }
            return null;
        }

        private string GetTwoPaneActions(WorkWithObject workWithObject)
        {
            string actions = workWithObject.IGridElement.Actions.AbstractFormStandaloneActions("TwoPane");

            // IsNullOrWhiteSpace maps both "" and whitespace-only text such as "  " to null, so
            // blank markup is never handed to ReplaceChildNodes.
            return string.IsNullOrWhiteSpace(actions) ? null : actions;
        }

        private string GetNoItemSelectedCaption(WorkWithObject workWithObject)
        {
            return workWithObject.NoItemSelectedCaption;
        }
        #endregion
    }
}
