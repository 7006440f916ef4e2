/*
 * Two-pane variant of the classic work-with helper. Its rules layout lookup searches
 * WorkWithTwoPaneRulesLayouts and skips entries without a layout object. After the inherited
 * replacements, it fills three placeholders in the HTML-style form XML by id. The no-item-selected
 * and more-information gxTextBlock controls get CaptionExpression values. The
 * TwoPaneActionsContainer TABLE gets the grid's "TwoPane" standalone actions through
 * ReplaceChildNodesHtml. Values come from the work-with object and the instance's transaction
 * settings.
 */
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Helpers;
using Artech.Packages.Patterns;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;
using System.Xml;
using System.Xml.XPath;

namespace GarmeLin.GarroTix.Helpers.ObjectLayoutHelper
{
    internal class WorkWithTwoPaneLayoutObjectHelper : WorkWithObjectLayoutHelper
    {

        #region Singleton
        private static WorkWithTwoPaneLayoutObjectHelper _TwoPaneWorkWithObjectLayoutHelper;

        /// <summary>
        /// Keeps its own single instance, built on first call, apart from the one
        /// WorkWithObjectLayoutHelper.GetInstance returns.
        /// </summary>
        public static WorkWithTwoPaneLayoutObjectHelper GetInstance()
        {
            if (_TwoPaneWorkWithObjectLayoutHelper == null)
            {
                _TwoPaneWorkWithObjectLayoutHelper = new WorkWithTwoPaneLayoutObjectHelper();
            }
            return _TwoPaneWorkWithObjectLayoutHelper;
        }
        #endregion

        #region Public Methods
        
        /// <summary>
        /// Returns the first entry whose non-null LayoutObject key equals the layout's key, or
        /// null. Entries without a LayoutObject are passed over instead of throwing as in the base
        /// lookup.
        /// </summary>
        public override ISettingsObjectRulesLayoutElement GetObjectRulesLayout(LayoutObject layout, IK2BInstance instance)
        {
            foreach (SettingsWorkWithTwoPaneRulesLayoutElement item in (instance as GarroTixInstance).Settings.Layout.WorkWithTwoPaneRulesLayouts)
            {
                if ((item.LayoutObject != null) && (layout.Layout.Key == item.LayoutObject.Key))
                {
                    return item;
                }
            }

            return null;
        }

        protected override void ReplaceFirstChildContent(IK2BInstance instance, IReplaceObjectLayoutObject replaceWebFormObject, XmlDocument xmlDocumentForm, Jalnora.SELDAZO.Common.LayoutObject layout)
        {
            WebPanel layoutObject = layout.Layout;

            // The inherited step runs first. The two-pane controls are filled after it, and
            // whatever it replaces in the form XML is not touched here.
            base.ReplaceFirstChildContent(instance, replaceWebFormObject, xmlDocumentForm, layout);
            GarroTixInstance esInstance = instance as GarroTixInstance;
            // The cast gives null for other object types, and the getters below would then throw
            // on member access.
            WorkWithObject workWithObject = replaceWebFormObject as WorkWithObject; ;

            // Selectors match by the id attribute on exact element names; XPath is case-sensitive,
            // so gxTextBlock and TABLE must be spelled as in the form.
            ChangePropertyInNode(XPathExpression.Compile(@"//gxTextBlock[@id=""TwoPaneNoItemSelected""]"), "CaptionExpression", GetNoItemSelectedCaption(workWithObject), xmlDocumentForm, false , layoutObject);
            ReplaceChildNodesHtml(XPathExpression.Compile(@"//TABLE[@id=""TwoPaneActionsContainer""]"), GetTwoPaneActions(workWithObject),xmlDocumentForm, layoutObject);
            ChangePropertyInNode(XPathExpression.Compile(@"//gxTextBlock[@id=""TwoPaneMoreInformation""]"), "CaptionExpression", GetMoreInformationCaption(esInstance, workWithObject), xmlDocumentForm, true , layoutObject);
        }

        private string GetMoreInformationCaption(GarroTixInstance esInstance, WorkWithObject workWithObject)
        {
            GarroTixSettings instanceSettings = esInstance.Settings;
            // The caption is null unless the grid has a master-detail more-information action.
            if (!workWithObject.IGridElement.HasMasterDetailMoreInformationAction)
            {
                return null;
            }
            return instanceSettings.Transaction.MoreInformationActionCaption;
        }

        private string GetTwoPaneActions(WorkWithObject workWithObject)
        {
            string actions = workWithObject.IGridElement.Actions.FormStandaloneActions("TwoPane");

            // Only "" becomes null; markup made of spaces is passed on unchanged.
            return string.IsNullOrEmpty(actions) ? null : actions;
        }

        private string GetNoItemSelectedCaption(WorkWithObject workWithObject)
        {
            return workWithObject.NoItemSelectedCaption;
        }
        #endregion
    }
}
