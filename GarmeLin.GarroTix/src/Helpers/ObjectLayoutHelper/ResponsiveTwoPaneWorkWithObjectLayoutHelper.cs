/*
 * Fills in the two-pane parts of a responsive layout for a WorkWithObject. The steps match the
 * sub-work-with variant but differ in the object type. A single helper is created lazily by
 * GetInstance. ReplaceFirstChildContent first lets the base class replace the first child content.
 * It then uses XPath to locate three controls by controlName, setting the no-item-selected
 * caption, replacing the children of the actions table and setting the more-information caption.
 * GetObjectRulesLayout always returns null.
 */
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.XPath;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;
using GarmeLin.SELDAZO.Common.SettingInterfaces;

namespace GarmeLin.GarroTix.Helpers.ObjectLayoutHelper 
{
    internal class ResponsiveTwoPaneWorkWithObjectLayoutHelper : ResponsiveWorkWithObjectLayoutHelper
    {
         /// <summary>
         /// Holds the shared helper as object; GetInstance casts it back to the concrete type.
         /// </summary>
         private static object _responsiveTwoPaneWorkWithObjectLayoutHelper;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ResponsiveTwoPaneWorkWithObjectLayoutHelper GetInstance()
        {
            // Lazy creation: the first call builds the helper and later calls return that same
            // object.
            if (_responsiveTwoPaneWorkWithObjectLayoutHelper == null)
            {
                _responsiveTwoPaneWorkWithObjectLayoutHelper = new ResponsiveTwoPaneWorkWithObjectLayoutHelper();
            }

            return (ResponsiveTwoPaneWorkWithObjectLayoutHelper)_responsiveTwoPaneWorkWithObjectLayoutHelper;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ISettingsObjectRulesLayoutElement GetObjectRulesLayout(LayoutObject layout,
            GarmeLin.SELDAZO.Common.IK2BInstance instance)
        {
            // No object rules layout is supplied for this kind of layout.
            return null;

        }
       
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ReplaceFirstChildContent(GarmeLin.SELDAZO.Common.IK2BInstance instance, 
            GarmeLin.SELDAZO.Common.Helpers.ObjectLayout.IReplaceObjectLayoutObject replaceWebFormObject, 
            XmlDocument xmlDocumentForm, LayoutObject layout)
        {

            var layoutWebPanel = layout.Layout;

            // Called before the two-pane edits, which then look up controls by name in the form
            // produced so far.
            base.ReplaceFirstChildContent(instance, replaceWebFormObject, xmlDocumentForm, layout);

            var esInstance = (GarroTixInstance)instance;
            // The as conversion gives null for anything that is not a WorkWithObject, and each
            // helper then reads members from it. The cast above throws for a non-GarroTixInstance
            // instance.
            var workWithObject = replaceWebFormObject as WorkWithObject;

            // No Item Selected Label Caption
            ChangePropertyInNode(XPathExpression.Compile("//textblock[@controlName=\"TwoPaneNoItemSelected\"]"), "caption", GetNoItemSelectedCaption(workWithObject), xmlDocumentForm, false, layoutWebPanel);

            // Add Two Pane Actions
            ReplaceChildNodes(
                XPathExpression.Compile(string.Format("//table[@controlName=\"{0}\"]",
                    "TwoPaneActionsContainer")), GetTwoPaneActions(workWithObject), xmlDocumentForm,
                layoutWebPanel);

            // More Information Label Caption
            ChangePropertyInNode(XPathExpression.Compile(string.Format("//textblock[@controlName=\"{0}\"]", "TwoPaneMoreInformation")), "caption", GetMoreInformationCaption(esInstance, workWithObject), xmlDocumentForm, true, layoutWebPanel);

        }
           
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetMoreInformationCaption(GarroTixInstance esInstance, WorkWithObject workWithObject)
        {
            var settings = esInstance.Settings;
            // Returns null unless the grid has a master-detail more-information action, in which
            // case the transaction settings' caption is used.
            if (!workWithObject.IGridElement.HasMasterDetailMoreInformationAction)
            {
                return null;
            }

            return settings.Transaction.MoreInformationActionCaption;
        }
           
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetTwoPaneActions(WorkWithObject workWithObject)
        {
            // The actions are rendered as standalone form markup under the "TwoPane" key.
            var twoPaneActions = workWithObject.IGridElement.Actions.AbstractFormStandaloneActions("TwoPane");

            // An empty result becomes null, so ReplaceChildNodes gets null for both the null and
            // the empty case.
            if (string.IsNullOrEmpty(twoPaneActions))
            {
                return null;
            }

            return twoPaneActions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetNoItemSelectedCaption(WorkWithObject workWithObject)
        {
            return workWithObject.NoItemSelectedCaption; 
        }
    }
}
