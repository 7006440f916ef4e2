/*
 * Three preview helpers each wrap a WebPanel in a LayoutObject and give that same object back
 * whenever a layout is requested. Each one overrides its responsive base helper in the same way.
 * The rules layout is always null, and grid layout is always reported as false.
 */
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;
using GarmeLin.GarroTix.Helpers.ObjectLayoutHelper;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.SettingInterfaces;

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
	public class LayoutPreviewHelper : ResponsiveWorkWithObjectLayoutHelper
	{
		/// <summary>
		/// Created once in the constructor. Every GetLayoutObject call returns this same instance,
		/// so changes made through it carry over between calls.
		/// </summary>
		private readonly LayoutObject _layout;

		public LayoutPreviewHelper(WebPanel webPanel)
		{
			_layout = new LayoutObject(webPanel);
		}

		public LayoutObject LayoutObject
		{
			get { return _layout; }
		}

		/// <summary>
		/// The iReplaceOLObject argument is ignored. The layout built from the constructor's
		/// WebPanel is always the one returned.
		/// </summary>
		public override LayoutObject GetLayoutObject(IReplaceObjectLayoutObject iReplaceOLObject)
		{
			return LayoutObject;
		}

		/// <summary>
		/// Returns null whatever layout or instance is passed in.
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

	/// <summary>
	/// Works the same way as LayoutPreviewHelper, but on the entity-manager base helper.
	/// </summary>
	public class EntityManagerPreviewHelper : ResponsiveEntityManagerObjectLayoutHelper
	{
		private readonly LayoutObject _layout;

		public EntityManagerPreviewHelper(WebPanel webPanel)
		{
			_layout = new LayoutObject(webPanel);
		}

		public LayoutObject LayoutObject
		{
			get { return _layout; }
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

	/// <summary>
	/// Works the same way as LayoutPreviewHelper, but on the general-object base helper.
	/// </summary>
	public class GeneralPreviewHelper : ResponsiveGeneralObjectLayoutHelper
	{
		private readonly LayoutObject _layout;

		public GeneralPreviewHelper(WebPanel webPanel)
		{
			_layout = new LayoutObject(webPanel);
		}

		public LayoutObject LayoutObject
		{
			get { return _layout; }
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
}
