/*
 * Four layout helpers, one for each kind of responsive object, let the layout logic of their base
 * classes work on one given web panel. Each constructor wraps that panel in a LayoutObject once.
 * Every GetLayoutObject call then returns that same instance, whatever replacement object is
 * passed in. None of the helpers supplies an object-rules layout; each returns null instead. Only
 * the entity manager helper can report a grid layout, and only when its constructor is told so.
 */
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using GarmeLin.K2B.Common.Helpers.ObjectLayout;
using GarmeLin.K2B.Common;
using Jalnora.SELDAZO.Common;
using GarmeLin.GarroTix.Helpers.ObjectLayoutHelper;
using GarmeLin.K2B.Common.SettingInterfaces;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    #region UpdateLayout, SubLayout, Preview and EM Layout

    public class WorkWithPreviewHelper : ResponsiveWorkWithObjectLayoutHelper
    {
        /// <summary>
        /// Built once from the constructor's web panel and never reassigned, so repeated calls on
        /// this helper all share one layout object.
        /// </summary>
        readonly LayoutObject _layoutObject;

        public WorkWithPreviewHelper(WebPanel webPanel)
        {
            _layoutObject = new LayoutObject(webPanel);
        }

        public LayoutObject LayoutObject
        {
            get { return _layoutObject; }
        }

        /// <summary>
        /// The argument is ignored: the layout always comes from the panel given at construction,
        /// not from the replacement object.
        /// </summary>
        public override LayoutObject GetLayoutObject(IReplaceObjectLayoutObject iReplaceOLObject)
        {
            return LayoutObject;
        }

        /// <summary>
        /// Callers get null here, meaning no object-rules layout element is offered for this
        /// object.
        /// </summary>
        public override ISettingsObjectRulesLayoutElement GetObjectRulesLayout(LayoutObject layout, IK2BInstance instance)
        {
            return null;
        }

        public override bool IsGridLayout()
        {
            return false;
        }
    }

    public class SubWorkWithPreviewHelper : ResponsiveSubWorkWithObjectLayoutHelper
    {
        readonly LayoutObject _layoutObject;

        public SubWorkWithPreviewHelper(WebPanel webPanel)
        {
            _layoutObject = new LayoutObject(webPanel);
        }

        public LayoutObject LayoutObject
        {
            get { return _layoutObject; }
        }

        public override LayoutObject GetLayoutObject(IReplaceObjectLayoutObject iReplaceOLObject)
        {
            return LayoutObject;
        }

        public override ISettingsObjectRulesLayoutElement GetObjectRulesLayout(LayoutObject layout, IK2BInstance instance)
        {
            return null;
        }

        public override bool IsGridLayout()
        {
            return false;
        }
    }

    public class EntityManagerPreviewHelper : ResponsiveEntityManagerObjectLayoutHelper
    {
        /// <summary>
        /// Fixed at construction, this flag is the only thing that makes this helper's IsGridLayout
        /// differ from the other three.
        /// </summary>
        readonly bool m_hasGrid;
        readonly LayoutObject _layoutObject;

        public EntityManagerPreviewHelper(WebPanel webPanel, bool hasGrid)
        {
            _layoutObject = new LayoutObject(webPanel);
            m_hasGrid = hasGrid;
        }

        public LayoutObject LayoutObject
        {
            get { return _layoutObject; }
        }

        public override LayoutObject GetLayoutObject(IReplaceObjectLayoutObject iReplaceOLObject)
        {
            return LayoutObject;
        }

        public override ISettingsObjectRulesLayoutElement GetObjectRulesLayout(LayoutObject layout, IK2BInstance instance)
        {
            return null;
        }

        /// <summary>
        /// Returns the constructor flag unchanged. For example, building with hasGrid true makes
        /// this return true, while the other helpers always answer false.
        /// </summary>
        public override bool IsGridLayout()
        {
            return m_hasGrid;
        }
    }

    public class GeneralPreviewHelper : ResponsiveGeneralObjectLayoutHelper
    {
        readonly LayoutObject _layoutObject;

        public GeneralPreviewHelper(WebPanel webPanel)
        {
            _layoutObject = new LayoutObject(webPanel);
        }

        public LayoutObject LayoutObject
        {
            get { return _layoutObject; }
        }

        public override LayoutObject GetLayoutObject(IReplaceObjectLayoutObject iReplaceOLObject)
        {
            return LayoutObject;
        }

        public override ISettingsObjectRulesLayoutElement GetObjectRulesLayout(LayoutObject layout, IK2BInstance instance)
        {
            return null;
        }

        public override bool IsGridLayout()
        {
            return false;
        }
    }
    #endregion
}
