/*
 * Base for the responsive sub work-with helpers. Before passing form replacement on to
 * ResponsiveGridObjectObjectLayoutHelper, it requires the layout to be abstract. It also provides
 * its own lazily created shared instance and matches no rules layout.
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
using LanviRa.Resources;

namespace GarmeLin.GarroTix.Helpers.ObjectLayoutHelper
{

    public class ResponsiveSubWorkWithObjectLayoutHelper : ResponsiveGridObjectObjectLayoutHelper
    {

        #region Singleton
        private static ResponsiveSubWorkWithObjectLayoutHelper _subWorkWithWebFormHelper;

        /// <summary>
        /// GetInstance is static, so each derived class keeps its own field and returns its own
        /// single instance rather than this one.
        /// </summary>
        public static ResponsiveSubWorkWithObjectLayoutHelper GetInstance()
        {
            if (_subWorkWithWebFormHelper == null)
            {
                _subWorkWithWebFormHelper = new ResponsiveSubWorkWithObjectLayoutHelper();
            }
            return _subWorkWithWebFormHelper;
        }
        #endregion

        #region Public Methods
        
        /// <summary>
        /// Always returns null: no rules layout settings element applies to responsive sub
        /// work-with layouts here.
        /// </summary>
        public override ISettingsObjectRulesLayoutElement GetObjectRulesLayout(LayoutObject layout, IK2BInstance instance)
        {
            return null;
        }

        protected override void ReplaceFirstChildContent(IK2BInstance instance, IReplaceObjectLayoutObject replaceWebFormObject, XmlDocument xmlDocumentForm, Jalnora.SELDAZO.Common.LayoutObject layout)
        {
            WebPanel layoutObject = layout.Layout;

            // The guard runs before the base call, so a non-abstract layout fails with the
            // layout's name in the message and the XML stays unchanged.
            if (!layout.IsAbstractLayout)
            {
                throw new PatternApplicationException(string.Format(Messages.SubWWLayoutIsNotAbstractExceptionMessage , layoutObject.Name));
            }

            base.ReplaceFirstChildContent(instance, replaceWebFormObject, xmlDocumentForm, layout);
        }
        #endregion

    }
}
