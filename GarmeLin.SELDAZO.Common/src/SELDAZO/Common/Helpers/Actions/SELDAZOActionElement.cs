/*
 * Holds one action as plain settable properties and exposes them through the CommonAction getters
 * that the action generators call, such as the grid image and text actions and StandaloneAction.
 * Both constructors bind the element to its instance and reset the properties through Initialize.
 * Many getters return fixed answers instead of stored values. The action shows at every screen
 * size, is never in a standard grid, has a column width of 14 and always refreshes the grid. It
 * has no arguments, action group or condition context, and its overflow-menu value is "Never". The
 * instance is reached through the IK2BInstanceElement members, which is how theme lookups find it.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Item;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using LanviRa.Resources;
using System;
using System.Collections.Generic;

namespace GarmeLin.SELDAZO.Common.Helpers.Actions
{
	public class SELDAZOActionElement : CommonAction, IK2BInstanceElement
	{
		/// <summary>
		/// Set once at construction. It backs the explicit Instance member, GetInstance and
		/// GetK2BInstance, and its Model goes to the parent's deprecated row-selection check.
		/// </summary>
		private readonly IK2BInstance _instance;
		/// <summary>
		/// Never changed after construction, so RefreshGrid and GetRefreshGrid always return true.
		/// </summary>
		private readonly bool _refreshGrid = true;

		/// <summary>
		/// The strings StandaloneAction compares GetRowSelection against; None skips all selection
		/// checks in its EventBody.
		/// </summary>
		public static class RowSelectionValue
		{
			public const string None = "None";
			public const string Single = "Single";
			public const string Multiple = "Multiple";
		}

		/// <summary>
		/// Standard falls into StandaloneAction's default invocation branch, and PopUp into its
		/// pop-up branch.
		/// </summary>
		public static class TargetValue
		{
			public const string Standard = "Standard";
			public const string PopUp = "PopUp";
		}

		#region Constructor

		public SELDAZOActionElement(IK2BInstance instance)
		{
			_instance = instance;
			Initialize();
		}

		/// <summary>
		/// Initialize runs before the name is assigned, because Initialize resets Name to an empty
		/// string.
		/// </summary>
		public SELDAZOActionElement(IK2BInstance instance, string name)
		{
			_instance = instance;
			Initialize();
			Name = name;
		}

		/// <summary>
		/// Resets the settable properties to defaults. ConfirmMessage, AlternateText and
		/// PopUpAutoresize are not touched, so a new element starts with null, null and false. The
		/// "&lt;default&gt;" strings are stored as they stand; for example, ErrorMessage reaches
		/// Helpers.ValidValue in StandaloneAction together with the ErrorNoneRowsSelected setting.
		/// </summary>
		public void Initialize()
		{
			Name = "";
			Tooltip = "";
			Gxobject = null;
			Condition = "";
			Layout = "Bottom";
			ActivityName = "";
			Caption = "";
			Image = null;
			DisabledImage = null;
			ImageClass = "";
			Target = TargetValue.Standard;
			ButtonClass = "";
			RowSelection = RowSelectionValue.None;
			ErrorNotSelectedLines = true;
			ErrorMessage = "<default>";
			Confirm = false;
			PopUpWidth = "<default>";
			PopUpHeight = "<default>";
		}

		#endregion Constructor

		#region Properties

		public string Name
		{
			get;
			set;
		}

		public string Tooltip
		{
			get;
			set;
		}

		public KBObject Gxobject
		{
			get;
			set;
		}

		/// <summary>
		/// Null when no object is set, instead of failing on a missing object.
		/// </summary>
		public string GxobjectName
		{
			get
			{
				return this.Gxobject != null ? this.Gxobject.Name : null;
			}
		}

		public string ActivityName
		{
			get;
			set;
		}

		public string Condition
		{
			get;
			set;
		}

		public string Layout
		{
			get;
			set;
		}

		public string Caption
		{
			get;
			set;
		}

		public Image Image
		{
			get;
			set;
		}

		public string ImageName
		{
			get
			{
				return this.Image != null ? this.Image.Name : null;
			}
		}

		public Image DisabledImage
		{
			get;
			set;
		}

		public string DisabledImageName
		{
			get
			{
				return this.DisabledImage != null ? this.DisabledImage.Name : null;
			}
		}

		public string Target
		{
			get;
			set;
		}

		public string PopUpHeight
		{
			get;
			set;
		}

		public bool PopUpAutoresize
		{
			get;
			set;
		}

		public string PopUpWidth
		{
			get;
			set;
		}

		public string ImageClass
		{
			get;
			set;
		}

		public string ButtonClass
		{
			get;
			set;
		}

		public string RowSelection
		{
			get;
			set;
		}

		/// <summary>
		/// Deprecated row-selection code is generated whenever the parent is not a CommonActions,
		/// including a null parent. Under a CommonActions, the parent decides using the instance's
		/// model.
		/// </summary>
		public override bool ShouldGenerateRowSelectionDeprecatedCode()
		{
			return !(this.Parent is CommonActions) ||
				(this.Parent as CommonActions).ShouldGenerateDeprecatedRowSelection(_instance.Model);
		}

		public override string GetRowSelectionScope()
		{
			return null;
		}

		public bool ErrorNotSelectedLines
		{
			get;
			set;
		}

		public string ErrorMessage
		{
			get;
			set;
		}

		public bool Confirm
		{
			get;
			set;
		}

		public string ConfirmMessage
		{
			get;
			set;
		}

		/// <summary>
		/// Fixed at 14. Because it is not zero, the grid image action writes it as the ColWidth of
		/// its column.
		/// </summary>
		public int ColumnWidth
		{
			get
			{
				return 14;
			}
		}

		public bool RefreshGrid
		{
			get { return _refreshGrid; }
		}

		public string AlternateText
		{
			get;
			set;
		}

		public string EventBeginCode
		{
			get
			{
				return string.Empty;
			}
		}

		public string EventEndCode
		{
			get
			{
				return string.Empty;
			}
		}

		#endregion Properties

		#region Local Instance Override Methods

		/// <summary>
		/// Explicit implementation, so outside the interface the instance is reached through
		/// GetK2BInstance or GetInstance.
		/// </summary>
		IK2BInstance IK2BInstanceElement.Instance
		{
			get { return _instance; }
		}

		/// <summary>
		/// Gets or sets a value indicating the parent element of the current one in the Instance chain
		/// </summary>
		public IK2BInstanceElement Parent
		{
			get;
			set;
		}

		IK2BInstanceElement IK2BInstanceElement.Parent { get { return Parent; } }

		public ISettingsThemeElement ISettingsThemeElement
		{
			get;
			set;
		}

		#endregion Local Instance Override Methods

		#region IK2BInstanceElement Members

		/// <summary>
		/// Cloning is not supported and always throws.
		/// </summary>
		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			throw new PatternApplicationException();
		}

		/// <summary>
		/// Casts the stored instance directly, so asking for a type the instance does not have
		/// throws InvalidCastException; a null instance comes back as null.
		/// </summary>
		public TData GetInstance<TData>() where TData : class
		{
			return (TData)_instance;
		}

		#endregion IK2BInstanceElement Members

		#region Override Methods

		public override string ItemName
		{
			get { return Name; }
			set { Name = value; }
		}

		public override KBObject ItemGxobject
		{
			get { return Gxobject; }
			set { Gxobject = value; }
		}

		public override Artech.Common.Properties.IPropertyBag ItemProperties
		{
			get { return null; }
		}

		/// <summary>
		/// The stored condition goes through ConditionsHelper.RemoveSemicolon. StandaloneAction and
		/// the grid actions compare the result with the empty string to decide whether to write
		/// conditional code.
		/// </summary>
		public override string GetCondition()
		{
			return Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.RemoveSemicolon(Condition);
		}

		public override string GetCaption()
		{
			return Caption;
		}

		public override string GetTooltip()
		{
			return Tooltip;
		}

		public override string GetRowSelection()
		{
			return RowSelection;
		}

		public override bool GetShowActionOnlyIfAvailable()
		{
			return true;
		}

		public override bool GetEventAlreadyDefined()
		{
			return this.EventAlreadyDefined;
		}

		public override bool GetEventNameSet()
		{
			return this.EventNameSet;
		}

		public override bool GetErrorNotSelectedLines()
		{
			return ErrorNotSelectedLines;
		}

		public override string GetErrorMessage()
		{
			return ErrorMessage;
		}

		public override bool GetIsStandardSecurityActivity()
		{
			return false;
		}

		/// <summary>
		/// Security applies exactly when an activity name is set; null and empty both mean none.
		/// </summary>
		public override bool GetHasSecurity()
		{
			return !string.IsNullOrEmpty(GetActivityName());
		}

		public override string GetActivityName()
		{
			return ActivityName;
		}

		public override string GetEntitySecurityName()
		{
			return string.Empty;
		}

		public override string GetRelatedTransactionName()
		{
			return string.Empty;
		}

		public override string SecurityActivityType
		{
			get
			{
				return string.Empty;
			}
		}

		public override string GetTarget()
		{
			return Target;
		}

		public override bool GetPopUpAutoresize()
		{
			return PopUpAutoresize;
		}

		public override string GetPopUpWidth()
		{
			return PopUpWidth;
		}

		public override string GetPopUpHeight()
		{
			return PopUpHeight;
		}

		public override bool GetRefreshGrid()
		{
			return RefreshGrid;
		}

		public override bool GetGlobalRefresh()
		{
			return false;
		}

		public override string GetEventBeginCode()
		{
			return EventBeginCode;
		}

		public override string GetEventEndCode()
		{
			return EventEndCode;
		}

		public override IEnumerable<IGenericGridItem> GetAssociatedGridAttributes()
		{
			// These elements have no grid attributes. StandaloneAction's argument helper asks for
			// them when RowSelection is Single, and gets this exception.
			throw new PatternApplicationException(Messages.SELDAZOActionElementsHaveNoAssociatedAttributesExceptionMessage);
		}

		public override bool GetShowInExtraSmall()
		{
			return true;
		}

		public override bool GetShowInSmall()
		{
			return true;
		}

		public override bool GetShowInMedium()
		{
			return true;
		}

		public override bool GetShowInLarge()
		{
			return true;
		}

		public override string GetAlternateText()
		{
			return AlternateText;
		}

		public override string GetLayout()
		{
			return Layout;
		}

		public override Image GetImage()
		{
			return Image;
		}

		public override string GetImageName()
		{
			return ImageName;
		}

		public override Image GetDisabledImage()
		{
			return DisabledImage;
		}

		public override string GetDisabledImageName()
		{
			return DisabledImageName;
		}

		public override string GetImageClass()
		{
			return ImageClass;
		}

		public override string GetButtonClass()
		{
			return ButtonClass;
		}

		public override bool GetConfirm()
		{
			return Confirm;
		}

		public override string GetConfirmMessage()
		{
			return ConfirmMessage;
		}

		public override int GetColumnWidth()
		{
			return ColumnWidth;
		}

		public override CommonArguments GetArguments()
		{
			return null;
		}

		public override bool GetClearSelectionAfterActionExecution()
		{
			return false;
		}

		/// <summary>
		/// Always false, so the grid actions name the control after the action instead of the
		/// grid's base name.
		/// </summary>
		public override bool IsInStandardGrid()
		{
			return false;
		}

		public override Transaction GetConditionContextTransaction()
		{
			return null;
		}

		public override IK2BInstance GetK2BInstance()
		{
			return _instance;
		}

		public override bool IsInGridWithoutBaseTable()
		{
			return false;
		}

		/// <summary>
		/// The literal "Never", which the grid actions pass on when computing responsive column
		/// classes.
		/// </summary>
		public override string GetMoveToOverflowMenu()
		{
			return "Never";
		}

		public override CommonActionGroup GetActionGroup()
		{
			return null;
		}

		#endregion Override Methods
	}
}
