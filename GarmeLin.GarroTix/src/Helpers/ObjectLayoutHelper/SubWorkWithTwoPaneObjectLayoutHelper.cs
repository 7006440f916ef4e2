/*
 * Two-pane variant of the classic sub work-with helper. Its rules layout lookup searches
 * SubWorkWithTwoPaneRulesLayouts, and after the base replacements it fills the two-pane
 * placeholders. It works on HTML-style form XML: controls are matched by id on gxTextBlock and
 * uppercase TABLE elements, captions go into the CaptionExpression property, and actions come from
 * FormStandaloneActions and are inserted through ReplaceChildNodesHtml.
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
    internal class SubWorkWithTwoPaneObjectLayoutHelper : SubWorkWithObjectLayoutHelper
    {

        #region Singleton
        private static SubWorkWithTwoPaneObjectLayoutHelper _TwoPaneSubWorkWithObjectLayoutHelper;

        /// <summary>
        /// Returns its own lazily created instance, which is separate from the base class's shared
        /// one.
        /// </summary>
        public static SubWorkWithTwoPaneObjectLayoutHelper GetInstance()
		{
			if (_TwoPaneSubWorkWithObjectLayoutHelper == null)
			{
                _TwoPaneSubWorkWithObjectLayoutHelper = new SubWorkWithTwoPaneObjectLayoutHelper();
			}
		    return _TwoPaneSubWorkWithObjectLayoutHelper;
		}
		#endregion

		#region Public Methods
		
		/// <summary>
		/// Unlike the base lookup, entries with a null LayoutObject are skipped rather than causing
		/// an exception. With entries [null, B] and layout B, B is returned.
		/// </summary>
		public override ISettingsObjectRulesLayoutElement GetObjectRulesLayout(LayoutObject layout, IK2BInstance instance)
		{
			foreach (SettingsSubWorkWithTwoPaneRulesLayoutElement item in (instance as GarroTixInstance).Settings.Layout.SubWorkWithTwoPaneRulesLayouts)
			{
				if ((item.LayoutObject != null) && (layout.Layout.Key == item.LayoutObject.Key))
				{
					return item;
				}
			}

			return null;
		}
		#endregion

		protected override void ReplaceFirstChildContent(IK2BInstance instance, IReplaceObjectLayoutObject replaceWebFormObject, XmlDocument xmlDocumentForm, Jalnora.SELDAZO.Common.LayoutObject layout)
		{
			WebPanel layoutObject = layout.Layout;

			// Base replacements run before the two-pane controls are filled.
			base.ReplaceFirstChildContent(instance, replaceWebFormObject, xmlDocumentForm, layout);
			GarroTixInstance esInstance = instance as GarroTixInstance;
			SubWorkWithObject subWorkWithObject = replaceWebFormObject as SubWorkWithObject;;

			// XPath name matching is case-sensitive, so this matches only gxTextBlock elements
			// whose id is TwoPaneNoItemSelected.
			ChangePropertyInNode(XPathExpression.Compile(@"//gxTextBlock[@id=""TwoPaneNoItemSelected""]"), "CaptionExpression", GetNoItemSelectedCaption(subWorkWithObject), xmlDocumentForm, false , layoutObject);
			// Matches only elements named exactly TABLE; a lowercase table element would not be
			// found by this selector.
			ReplaceChildNodesHtml(XPathExpression.Compile(@"//TABLE[@id=""TwoPaneActionsContainer""]"), GetTwoPaneActions(subWorkWithObject) ,xmlDocumentForm, layoutObject);
			ChangePropertyInNode(XPathExpression.Compile(@"//gxTextBlock[@id=""TwoPaneMoreInformation""]"), "CaptionExpression", GetMoreInformationCaption(esInstance, subWorkWithObject), xmlDocumentForm, true , layoutObject);
		}

        private string GetMoreInformationCaption(GarroTixInstance esInstance, SubWorkWithObject subWorkWithObject)
        {
            GarroTixSettings instanceSettings = esInstance.Settings;
            // Returns null when the grid has no master-detail more-information action; otherwise
            // it returns the transaction's caption setting.
            if (!subWorkWithObject.IGridElement.HasMasterDetailMoreInformationAction)
            {
                return null;
            }
            return instanceSettings.Transaction.MoreInformationActionCaption;
        }

		private string GetTwoPaneActions(SubWorkWithObject subWorkWithObject)
		{
		    string actions = subWorkWithObject.IGridElement.Actions.FormStandaloneActions("TwoPane");

		    // Empty markup becomes null, but whitespace-only markup is kept.
		    return string.IsNullOrEmpty(actions) ? null : actions;
        }

        private string GetNoItemSelectedCaption(SubWorkWithObject subWorkWithObject)
        {
            return subWorkWithObject.NoItemSelectedCaption;
        }
	}
}
