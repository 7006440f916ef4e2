/*
 * Fills the two-pane placeholders of an abstract responsive layout for a sub work-with object.
 * ReplaceFirstChildContent first lets the inherited steps check the layout and do their own
 * replacements. It then finds three controls by controlName in the form XML and fills them from
 * the object's grid element and the instance settings: the no-item-selected caption, the two-pane
 * action markup and the more-information caption. GetInstance hands out one shared instance of
 * this class.
 */
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;
using Jalnora.SELDAZO.Common;
using System.Xml;
using System.Xml.XPath;

namespace GarmeLin.GarroTix.Helpers.ObjectLayoutHelper
{
    internal class ResponsiveMasterDetailSubWorkWithObjectLayoutHelper : ResponsiveSubWorkWithObjectLayoutHelper
    {

        #region Singleton
        private static ResponsiveMasterDetailSubWorkWithObjectLayoutHelper _responsiveTwoPaneSubWorkWithObjectLayoutHelper;

        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call.
        /// </summary>
        public static ResponsiveMasterDetailSubWorkWithObjectLayoutHelper GetInstance()
        {
            if (_responsiveTwoPaneSubWorkWithObjectLayoutHelper == null)
            {
                _responsiveTwoPaneSubWorkWithObjectLayoutHelper = new ResponsiveMasterDetailSubWorkWithObjectLayoutHelper();
            }
            return _responsiveTwoPaneSubWorkWithObjectLayoutHelper;
        }

        #endregion

        #region Public Methods
        
        /// <summary>
        /// No rules layout is matched for this helper, whatever layout or instance is passed.
        /// </summary>
        public override ISettingsObjectRulesLayoutElement GetObjectRulesLayout(LayoutObject layout, IK2BInstance instance)
        {
            return null;
        }

        protected override void ReplaceFirstChildContent(IK2BInstance instance, IReplaceObjectLayoutObject replaceWebFormObject, XmlDocument xmlDocumentForm, Jalnora.SELDAZO.Common.LayoutObject layout)
        {
            WebPanel layoutObject = layout.Layout;

            // The base call runs first, so its check that the layout is abstract happens before
            // any node here changes. A non-abstract layout throws there, and nothing below runs.
            base.ReplaceFirstChildContent(instance, replaceWebFormObject, xmlDocumentForm, layout);
            // Both casts give null for other types. The getters below would then throw on their
            // first member access, so callers must pass a GarroTixInstance and a
            // SubWorkWithObject.
            GarroTixInstance esInstance = instance as GarroTixInstance;
            SubWorkWithObject subWorkWithObject = replaceWebFormObject as SubWorkWithObject; ;

            ChangePropertyInNode( XPathExpression.Compile(@"//textblock[@controlName=""TwoPaneNoItemSelected""]"), "caption", GetNoItemSelectedCaption(subWorkWithObject), xmlDocumentForm, false , layoutObject);
            ReplaceChildNodes(XPathExpression.Compile(@"//table[@controlName=""TwoPaneActionsContainer""]"), GetTwoPaneActions(subWorkWithObject) ,xmlDocumentForm, layoutObject);
            ChangePropertyInNode(XPathExpression.Compile(@"//textblock[@controlName=""TwoPaneMoreInformation""]"), "caption", GetMoreInformationCaption(esInstance, subWorkWithObject), xmlDocumentForm, true , layoutObject);
        }

        private string GetMoreInformationCaption(GarroTixInstance esInstance, SubWorkWithObject workWithObject)
        {
            // The caption is the transaction setting only when the grid has a more-information
            // action; otherwise it is null.
            if (workWithObject.IGridElement.HasMasterDetailMoreInformationAction)
            {
                return esInstance.Settings.Transaction.MoreInformationActionCaption;
            }
            return null;
        }

        private string GetTwoPaneActions(SubWorkWithObject workWithObject)
        {
            string actions = workWithObject.IGridElement.Actions.AbstractFormStandaloneActions("TwoPane");

            // IsNullOrEmpty turns only "" into null, so a whitespace-only string such as " " is
            // passed on as action markup.
            return string.IsNullOrEmpty(actions) ? null : actions;
        }

        private string GetNoItemSelectedCaption(SubWorkWithObject workWithObject)
        {
            return workWithObject.NoItemSelectedCaption;
        }
        #endregion
    }
}
