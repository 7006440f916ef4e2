/*
 * Holds one action of a pattern instance. Each setting is a private field paired with a flag, and
 * the flag stays true until the public setter runs or a load from the stored element clears it.
 * LoadFrom fills fields and flags from a PatternInstanceElement of type Action, plus an optional
 * arguments child. SaveTo writes back only values whose flag is false and that are not null, so
 * settings left untouched remain absent from the element. The Get... overrides serve the shared
 * action code, and several of them combine a field with the action's place in the tree (reached
 * through Parent.Parent) or with model-wide settings.
 */
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using GarmeLin.SELDAZO.Common.Item;
using StandardActivityType = Jalnora.SELDAZO.Common.StandardActivityType;
using StandardActivityTypeProperty = GarmeLin.GarroTix.PropertiesDefinition.Action.StandardActivityTypeProperty;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Implements the shared action contract through the CommonAction overrides and the
	/// instance-tree contract through IGarroTixInstanceElement; Parent links it into that tree, and
	/// most context-dependent answers, as well as lazy object resolution through Instance.Model,
	/// depend on it.
	/// </summary>
	public class ActionElement : CommonAction, IGarroTixInstanceElement
	{
		/// <summary>
		/// The element last passed to LoadFrom, stored by OnLoadedFrom; ItemProperties exposes its
		/// Attributes and returns null before any load.
		/// </summary>
		private PatternInstanceElement m_element;

		/// <summary>
		/// These public fields are filled by OnLoadedFrom from property definitions on the
		/// element's attributes; the constructors and Initialize leave them at their CLR defaults
		/// (false, null, the enum's zero value).
		/// </summary>
		public bool HasSecurity;
		public string EntityName;
		public string TransactionName;
		public string ActivityName;
		public StandardActivityType StandardActivityType;
		#region Properties

		/// <summary>
		/// Known values of Target: Initialize starts every action at Standard, and GetGlobalRefresh
		/// compares the stored value against PopUp.
		/// </summary>
		public static class TargetValue
		{
			public const string Standard = "Standard";
			public const string Blank = "_blank";
			public const string PopUp = "PopUp";
		}
		
		/// <summary>
		/// Marker that Initialize stores in m_PopUpHeight before any explicit height is set; the
		/// width below uses the same marker.
		/// </summary>
		public static class PopUpHeightValue
		{
			public const string Default = "<default>";
		}
		
		public static class PopUpWidthValue
		{
			public const string Default = "<default>";
		}
		
		/// <summary>
		/// Values of RowSelection: None is the start value, and GetRowSelection forces it for the
		/// InGrid layout whatever is stored.
		/// </summary>
		public static class RowSelectionValue
		{
			public const string None = "None";
			public const string Single = "Single";
			public const string Multiple = "Multiple";
		}
		
		/// <summary>
		/// OnlyVisibleRows is the value Initialize stores in m_RowSelectionScope.
		/// </summary>
		public static class RowSelectionScopeValue
		{
			public const string OnlyVisibleRows = "OnlyVisibleRows";
			public const string AllSelectedRows = "AllSelectedRows";
		}

		/// <summary>
		/// Name of the element last loaded; it reads '&lt;Unknown&gt;' until LoadFrom runs and is
		/// exposed only through the internal ElementName.
		/// </summary>
		protected string m_ElementName;

		/// <summary>
		/// Each setting from here on is a value plus an Is...Default flag: true after Initialize,
		/// false once the public setter runs, and copied from IsPropertyDefault on load; SaveTo
		/// skips the value while the flag is true.
		/// </summary>
		private string m_Name;
		private bool m_IsNameDefault;

		/// <summary>
		/// The object is a cache and the reference is what gets persisted; the Gxobject getter
		/// resolves the reference on demand.
		/// </summary>
		private KBObject m_Gxobject;
		private KBObjectReference m_GxobjectReference;
		private bool m_IsGxobjectDefault;

		private string m_Caption;
		private bool m_IsCaptionDefault;

		private Image m_Image;
		private KBObjectReference m_ImageReference;
		private bool m_IsImageDefault;

		private Image m_DisabledImage;
		private KBObjectReference m_DisabledImageReference;
		private bool m_IsDisabledImageDefault;

		private string m_Condition;
		private bool m_IsConditionDefault;

		private string m_Tooltip;
		private bool m_IsTooltipDefault;

		private string m_AlternateText;  //do not delete: pattern uses this property
		private bool m_IsAlternateTextDefault;

		private string m_Target;
		private bool m_IsTargetDefault;

		private bool m_PopUpAutoresize;
		private bool m_IsPopUpAutoresizeDefault;

		private string m_PopUpHeight;
		private bool m_IsPopUpHeightDefault;

		private string m_PopUpWidth;
		private bool m_IsPopUpWidthDefault;

		private string m_ImageClass;
		private bool m_IsImageClassDefault;

		private string m_ButtonClass;
		private bool m_IsButtonClassDefault;

		private int m_ColumnWidth;
		private bool m_IsColumnWidthDefault;

		private string m_RowSelection;
		private bool m_IsRowSelectionDefault;

		private string m_RowSelectionScope;
		private bool m_IsRowSelectionScopeDefault;

		private bool m_ClearSelectionAfterActionExecution;
		private bool m_IsClearSelectionAfterActionExecutionDefault;

		private bool m_ErrorNotSelectedLines;
		private bool m_IsErrorNotSelectedLinesDefault;

		private string m_ErrorMessage;
		private bool m_IsErrorMessageDefault;

		private bool m_ShowActionOnlyIfAvailable;
		private bool m_IsShowActionOnlyIfAvailableDefault;

		private bool m_Confirm;
		private bool m_IsConfirmDefault;

		private string m_ConfirmMessage;
		private bool m_IsConfirmMessageDefault;

		private string m_EventBeginCode;
		private bool m_IsEventBeginCodeDefault;

		private string m_EventEndCode;
		private bool m_IsEventEndCodeDefault;

		private bool m_RefreshGrid;
		private bool m_IsRefreshGridDefault;

		private bool m_ShowInExtraSmall;
		private bool m_IsShowInExtraSmallDefault;

		private bool m_ShowInSmall;
		private bool m_IsShowInSmallDefault;

		private bool m_ShowInMedium;
		private bool m_IsShowInMediumDefault;

		private bool m_ShowInLarge;
		private bool m_IsShowInLargeDefault;

		/// <summary>
		/// Optional arguments child; it is null unless set or loaded, and SaveTo adds an arguments
		/// child element only when it is not null.
		/// </summary>
		private ArgumentsElement m_Arguments;
		#endregion
		
		#region Impl IItemCommon
		/// <summary>
		/// Aliases Name, so setting it also clears the name's default flag and makes SaveTo write
		/// it.
		/// </summary>
		public override string ItemName
		{
			get
			{
				return Name;
			}
			set
			{
				Name = value;
			}
		}

		/// <summary>
		/// Goes through Gxobject, so a get may resolve the stored reference against the model and a
		/// set replaces the reference.
		/// </summary>
		public override KBObject ItemGxobject
		{
			get
			{
				return Gxobject;
			}
			set
			{
				Gxobject = value;
			}
		}

		/// <summary>
		/// Null until LoadFrom has run, since m_element is assigned only in OnLoadedFrom.
		/// </summary>
		public override IPropertyBag ItemProperties
		{
			get { return m_element != null ? m_element.Attributes : null; }
		}
		#endregion

		#region Impl ICommonAction
		/// <summary>
		/// Passes the raw Condition through ConditionsHelper.RemoveSemicolon before handing it to
		/// the shared code; the stored value itself is not changed.
		/// </summary>
		public override string GetCondition()
		{
			return Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.RemoveSemicolon(Condition);
		}

		public override string GetActivityName()
		{
			return ActivityName;
		}

		public override string GetCaption()
		{
			return Caption;
		}

		public override string GetTooltip()
		{
			return Tooltip;
		}

		/// <summary>
		/// Example: Layout InGrid with RowSelection Multiple yields None; any other Layout,
		/// including null, yields the stored value.
		/// </summary>
		public override string GetRowSelection()
		{
			// In grid actions must always be Row selection none
			return Layout == "InGrid" ? "None" : RowSelection;
		}

		/// <summary>
		/// True only when the stored flag is set and the model's general settings report the smooth
		/// UX value SMOOTH; it reads Instance.Model, so Parent must be attached.
		/// </summary>
		public override bool GetShowActionOnlyIfAvailable()
		{
			return ShowActionOnlyIfAvailable && Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.Get(Instance.Model).GetSmoothUXValue() == "SMOOTH";
		}

		public override bool GetEventAlreadyDefined()
		{
			return base.EventAlreadyDefined;
		}

		public override bool GetEventNameSet()
		{
			return base.EventNameSet;
		}

		/// <summary>
		/// Delegates to the nearest CommonActions ancestor found by GetParent, which decides from
		/// the model.
		/// </summary>
		public override bool ShouldGenerateRowSelectionDeprecatedCode()
		{
			var commonActions = this.GetParent<CommonActions>();
			return commonActions.ShouldGenerateDeprecatedRowSelection(Instance.Model);
		}

		public override string GetRowSelectionScope()
		{
			return RowSelectionScope;
		}

		public override bool GetErrorNotSelectedLines()
		{
			return ErrorNotSelectedLines;
		}
		
		public override string GetErrorMessage()
		{
			return ErrorMessage;
		}

		/// <summary>
		/// Decided from the action's Name alone via StandardAction.IsStandardSecurityActivity, not
		/// from the StandardActivityType field.
		/// </summary>
		public override bool GetIsStandardSecurityActivity()
		{
			return StandardAction.IsStandardSecurityActivity(Name);
		}

		public override string GetEntitySecurityName()
		{
			return EntityName;
		}

		public override string GetRelatedTransactionName()
		{
			return TransactionName;			
		}

		/// <summary>
		/// Text form of the enum loaded in OnLoadedFrom; before any load it is the enum's zero
		/// value.
		/// </summary>
		public override string SecurityActivityType
		{
			get { return this.StandardActivityType.ToString(); }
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

		/// <summary>
		/// True only when RefreshGrid is set and the action sits under a grid, either as the
		/// parent's parent or one level above that. Example: RefreshGrid true with a grandparent
		/// grid gives true; the same flag under a non-grid container whose parent is not a grid
		/// gives false.
		/// </summary>
		public override bool GetRefreshGrid()
		{
			return RefreshGrid && (Parent.Parent is IGridElement || Parent.Parent.Parent is IGridElement);
		}

		/// <summary>
		/// Adds the condition that Target equals PopUp, so an action with the Standard or _blank
		/// target never reports a global refresh.
		/// </summary>
		public override bool GetGlobalRefresh()
		{
			return Target == TargetValue.PopUp && GetRefreshGrid();
		}

		public override string GetEventBeginCode()
		{
			return EventBeginCode;
		}

		public override string GetEventEndCode()
		{
			return EventEndCode;
		}
		
		/// <summary>
		/// Asks the nearest CommonActions ancestor for its grid attributes instead of keeping any
		/// list on the action.
		/// </summary>
		public override IEnumerable<IGenericGridItem> GetAssociatedGridAttributes()
		{
			var commonActions = this.GetParent<CommonActions>();
			return commonActions.GetAssociatedGridAttributes();
		}

		public override bool GetShowInExtraSmall()
		{
			return ShowInExtraSmall;
		}

		/// <summary>
		/// Reads the backing field, which holds the same value the ShowInSmall getter returns.
		/// </summary>
		public override bool GetShowInSmall()
		{
			return m_ShowInSmall;
		}

		public override bool GetShowInMedium()
		{
			return ShowInMedium;
		}

		public override bool GetShowInLarge()
		{
			return ShowInLarge;
		}

		public override string GetAlternateText()
		{
			return AlternateText;
		}
		public override string GetLayout()
		{
			return Layout;
		}
		public override string GetMoveToOverflowMenu()
		{
			return MoveToOverflowMenu;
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
			return Arguments;
		}

		public override bool GetClearSelectionAfterActionExecution()
		{
			return ClearSelectionAfterActionExecution;
		}


		/// <summary>
		/// The grandparent viewed as IGetRelatedTransactionElement; it is null when the grandparent
		/// does not implement that interface.
		/// </summary>
		private IGetRelatedTransactionElement ParentRelatedElement
		{
			get
			{
				return this.Parent.Parent as IGetRelatedTransactionElement;
			}
		}

		

		/// <summary>
		/// Not reset by Initialize. It is set on load from the layout attribute, and SaveTo always
		/// passes it with a false default flag, so any non-null value is written.
		/// </summary>
		public string Layout { get; set; }

		public string MoveToOverflowMenu { get; set; }
		#endregion

		public override bool GetHasSecurity()
		{
			return HasSecurity;
		}

		/// <summary>
		/// Requires the InGrid layout and a grandparent grid whose Attributes collection exists; a
		/// grid with null Attributes does not count as standard.
		/// </summary>
		public override bool IsInStandardGrid()
		{
			return Layout == "InGrid" && Parent.Parent is IGridElement && (Parent.Parent as IGridElement).Attributes != null;
		}

		/// <summary>
		/// Picks the transaction used as context for the condition. Only an action that is not in
		/// the InGrid layout and has no row selection gets one. Under a SubWorkWithElement it takes
		/// the entity manager's related transaction. Under a GeneralElement it takes that element's
		/// related transaction, unless either content mode is Attributes and the attribute list is
		/// not null. Every other case yields null.
		/// </summary>
		public override Transaction GetConditionContextTransaction()
		{
			// Uses GetRowSelection rather than the field, so an InGrid action already counts as
			// having no row selection.
			bool hasRowSelection = GetRowSelection() != "None";
			bool inGenericGrid = Layout == "InGrid";

			if (inGenericGrid == false && hasRowSelection == false)
			{
				if (Parent.Parent is SubWorkWithElement)
				{
					return (Parent.Parent as SubWorkWithElement).EntityManagerElement.RelatedTransaction;
				}
				if (Parent.Parent is GeneralElement)
				{
					GeneralElement aux = Parent.Parent as GeneralElement;
					// Example: ContentInDisplayMode Attributes with a non-null attribute list
					// returns null; the same mode with null Attributes falls through to
					// RelatedTransaction.
					if (aux.ContentInDisplayMode == "Attributes" || aux.ContentInEditModes == "Attributes")
					{
						if (aux.Attributes != null)
						{
							return null;
						}
					}
					return aux.RelatedTransaction;
				}
			}

			return null;
		}

		public override GarmeLin.SELDAZO.Common.IK2BInstance GetK2BInstance()
		{
			return this.Instance;
		}

		/// <summary>
		/// False when the grandparent is not an IGridElement; otherwise the grid's own decision is
		/// returned.
		/// </summary>
		public override bool IsInGridWithoutBaseTable()
		{
			return (Parent.Parent as IGridElement)?.ShouldGenerateGridWithoutBaseTable() ?? false;
		}

		/// <summary>
		/// Nearest CommonActionGroup ancestor as found by GetParent.
		/// </summary>
		public override CommonActionGroup GetActionGroup()
		{
			return this.GetParent<CommonActionGroup>();
		}
		/// <summary>
		/// Starts from the defaults of Initialize; Parent stays null until the owner assigns it.
		/// </summary>
		public ActionElement()
		{
			Initialize();
		}

		/// <summary>
		/// The name is set after Initialize, so it is the one setting whose default flag is already
		/// false, and SaveTo will write it.
		/// </summary>
		public ActionElement(string name)
		{
			Initialize();
			Name = name;
		}

		/// <summary>
		/// Resets every backing field and marks it default, giving the state of a new object;
		/// LoadFrom calls it first. It does not touch Parent, InternalPath, m_element, Layout,
		/// MoveToOverflowMenu or the public security fields.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_Name = "";
			m_IsNameDefault = true;
			m_Gxobject = null;
			m_GxobjectReference = null;
			m_IsGxobjectDefault = true;
			m_Caption = "";
			m_IsCaptionDefault = true;
			m_Image = null;
			m_ImageReference = null;
			m_IsImageDefault = true;
			m_DisabledImage = null;
			m_DisabledImageReference = null;
			m_IsDisabledImageDefault = true;
			m_Condition = "";
			m_IsConditionDefault = true;
			m_Tooltip = "";
			m_IsTooltipDefault = true;
			m_AlternateText = "";
			m_IsAlternateTextDefault = true;
			m_Target = "Standard";
			m_IsTargetDefault = true;
			m_PopUpAutoresize = false;
			m_IsPopUpAutoresizeDefault = true;
			m_PopUpHeight = "<default>";
			m_IsPopUpHeightDefault = true;
			m_PopUpWidth = "<default>";
			m_IsPopUpWidthDefault = true;
			m_ImageClass = "";
			m_IsImageClassDefault = true;
			m_ButtonClass = "";
			m_IsButtonClassDefault = true;
			m_ColumnWidth = 0;
			m_IsColumnWidthDefault = true;
			m_RowSelection = "None";
			m_IsRowSelectionDefault = true;
			m_RowSelectionScope = "OnlyVisibleRows";
			m_IsRowSelectionScopeDefault = true;
			m_ClearSelectionAfterActionExecution = false;
			m_IsClearSelectionAfterActionExecutionDefault = true;
			m_ErrorNotSelectedLines = true;
			m_IsErrorNotSelectedLinesDefault = true;
			m_ErrorMessage = "<default>";
			m_IsErrorMessageDefault = true;
			m_ShowActionOnlyIfAvailable = false;
			m_IsShowActionOnlyIfAvailableDefault = true;
			m_Confirm = false;
			m_IsConfirmDefault = true;
			m_ConfirmMessage = "";
			m_IsConfirmMessageDefault = true;
			m_EventBeginCode = "";
			m_IsEventBeginCodeDefault = true;
			m_EventEndCode = "";
			m_IsEventEndCodeDefault = true;
			m_RefreshGrid = false;
			m_IsRefreshGridDefault = true;
			m_ShowInExtraSmall = true;
			m_IsShowInExtraSmallDefault = true;
			m_ShowInSmall = true;
			m_IsShowInSmallDefault = true;
			m_ShowInMedium = true;
			m_IsShowInMediumDefault = true;
			m_ShowInLarge = true;
			m_IsShowInLargeDefault = true;
			m_Arguments = null;	}

		#region IK2BInstanceElement Members

		/// <summary>
		/// Read from the parent on every access, so Parent must be set; the lazy object getters and
		/// GetShowActionOnlyIfAvailable rely on it.
		/// </summary>
		public GarroTixInstance Instance
		{
			get { return this.Parent.Instance; }
		}

		/// <summary>
		/// Unlike the public Instance, this uses null-conditional access on the cast parent, so it
		/// returns null when Parent is null.
		/// </summary>
		GarmeLin.SELDAZO.Common.IK2BInstance GarmeLin.SELDAZO.Common.IK2BInstanceElement.Instance
		{
			get { return ((GarmeLin.SELDAZO.Common.IK2BInstanceElement)Parent)?.Instance; }
		}

		/// <summary>
		/// Casts through object, so asking for a TData that the instance is not raises
		/// InvalidCastException.
		/// </summary>
		public TData GetInstance<TData>()
			where TData : class
		{
			return (TData)(object)this.Instance;
		}

		private IGarroTixInstanceElement m_Parent;
		public IGarroTixInstanceElement Parent
		{
			get { return m_Parent; }
			// The setter is internal: the owning element assigns it, the same way the Arguments
			// setter parents its child.
			internal set { m_Parent = value; }
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Parent
		{
			get{ return this.Parent; }
		}

		GarmeLin.SELDAZO.Common.IK2BInstanceElement GarmeLin.SELDAZO.Common.IK2BInstanceElement.Parent
		{
			get { return this.Parent; }
		}

		/// <summary>
		/// The explicit interface versions return the typed Clone result.
		/// </summary>
		GarmeLin.SELDAZO.Common.IK2BInstanceElement GarmeLin.SELDAZO.Common.IK2BInstanceElement.Clone()
		{
			return this.Clone();
		}

		#endregion


		#region Accessors

		internal string ElementName
		{
			get { return m_ElementName; }
		}


		public string Name
		{
			get { return m_Name; }
			set
			{
				m_Name = value;
				m_IsNameDefault = false;
			}
		}

		/// <summary>
		/// Lazy: the first read with a stored reference resolves it against Instance.Model and
		/// caches the object, and later reads return the cache. Setting builds a new reference from
		/// the object, or clears it for null, and marks the setting non-default.
		/// </summary>
		public KBObject Gxobject
		{
			get
			{
				if ((m_Gxobject == null) && (m_GxobjectReference != null))
				{
					m_Gxobject = m_GxobjectReference.GetKBObject(Instance.Model);
				}

				return m_Gxobject;
			}
			set
			{
				m_Gxobject = value;
				m_GxobjectReference = (value != null) ? new KBObjectReference(value) : null;
				m_IsGxobjectDefault = false;
			}
		}

		/// <summary>
		/// Null when no object is set or when the reference resolves to nothing.
		/// </summary>
		public string GxobjectName
		{
			get
			{
				return (Gxobject != null) ? Gxobject.Name : null;
			}
		}


		public string Caption
		{
			get { return m_Caption; }
			set
			{
				m_Caption = value;
				m_IsCaptionDefault = false;
			}
		}

		/// <summary>
		/// Same lazy pattern as Gxobject, with the resolved object cast to Image.
		/// </summary>
		public Image Image
		{
			get
			{
				if ((m_Image == null) && (m_ImageReference != null))
				{
					m_Image = (Image)m_ImageReference.GetKBObject(Instance.Model);
				}

				return m_Image;
			}
			set
			{
				m_Image = value;
				m_ImageReference = (value != null) ? new KBObjectReference(value) : null;
				m_IsImageDefault = false;
			}
		}

		public string ImageName
		{
			get
			{
				return (Image != null) ? Image.Name : null;
			}
		}

		/// <summary>
		/// Same lazy pattern again, kept in its own object and reference pair.
		/// </summary>
		public Image DisabledImage
		{
			get
			{
				if ((m_DisabledImage == null) && (m_DisabledImageReference != null))
				{
					m_DisabledImage = (Image)m_DisabledImageReference.GetKBObject(Instance.Model);
				}

				return m_DisabledImage;
			}
			set
			{
				m_DisabledImage = value;
				m_DisabledImageReference = (value != null) ? new KBObjectReference(value) : null;
				m_IsDisabledImageDefault = false;
			}
		}

		public string DisabledImageName
		{
			get
			{
				return (DisabledImage != null) ? DisabledImage.Name : null;
			}
		}

		public string Condition
		{
			get { return m_Condition; }
			set
			{
				m_Condition = value;
				m_IsConditionDefault = false;
			}
		}

		public string Tooltip
		{
			get { return m_Tooltip; }
			set
			{
				m_Tooltip = value;
				m_IsTooltipDefault = false;
			}
		}

		public string AlternateText
		{
			get { return m_AlternateText; }
			set
			{
				m_AlternateText = value;
				m_IsAlternateTextDefault = false;
			}
		}

		public string Target
		{
			get { return m_Target; }
			set
			{
				m_Target = value;
				m_IsTargetDefault = false;
			}
		}

		public bool PopUpAutoresize
		{
			get { return m_PopUpAutoresize; }
			set
			{
				m_PopUpAutoresize = value;
				m_IsPopUpAutoresizeDefault = false;
			}
		}

		public string PopUpHeight
		{
			get { return m_PopUpHeight; }
			set
			{
				m_PopUpHeight = value;
				m_IsPopUpHeightDefault = false;
			}
		}

		public string PopUpWidth
		{
			get { return m_PopUpWidth; }
			set
			{
				m_PopUpWidth = value;
				m_IsPopUpWidthDefault = false;
			}
		}

		public string ImageClass
		{
			get { return m_ImageClass; }
			set
			{
				m_ImageClass = value;
				m_IsImageClassDefault = false;
			}
		}

		public string ButtonClass
		{
			get { return m_ButtonClass; }
			set
			{
				m_ButtonClass = value;
				m_IsButtonClassDefault = false;
			}
		}

		public int ColumnWidth
		{
			get { return m_ColumnWidth; }
			set
			{
				m_ColumnWidth = value;
				m_IsColumnWidthDefault = false;
			}
		}

		public string RowSelection
		{
			get { return m_RowSelection; }
			set
			{
				m_RowSelection = value;
				m_IsRowSelectionDefault = false;
			}
		}

		public string RowSelectionScope
		{
			get { return m_RowSelectionScope; }
			set
			{
				m_RowSelectionScope = value;
				m_IsRowSelectionScopeDefault = false;
			}
		}

		public bool ClearSelectionAfterActionExecution
		{
			get { return m_ClearSelectionAfterActionExecution; }
			set
			{
				m_ClearSelectionAfterActionExecution = value;
				m_IsClearSelectionAfterActionExecutionDefault = false;
			}
		}

		public bool ErrorNotSelectedLines
		{
			get { return m_ErrorNotSelectedLines; }
			set
			{
				m_ErrorNotSelectedLines = value;
				m_IsErrorNotSelectedLinesDefault = false;
			}
		}

		public string ErrorMessage
		{
			get { return m_ErrorMessage; }
			set
			{
				m_ErrorMessage = value;
				m_IsErrorMessageDefault = false;
			}
		}

		public bool ShowActionOnlyIfAvailable
		{
			get { return m_ShowActionOnlyIfAvailable; }
			set
			{
				m_ShowActionOnlyIfAvailable = value;
				m_IsShowActionOnlyIfAvailableDefault = false;
			}
		}

		public bool Confirm
		{
			get { return m_Confirm; }
			set
			{
				m_Confirm = value;
				m_IsConfirmDefault = false;
			}
		}

		public string ConfirmMessage
		{
			get { return m_ConfirmMessage; }
			set
			{
				m_ConfirmMessage = value;
				m_IsConfirmMessageDefault = false;
			}
		}

		public string EventBeginCode
		{
			get { return m_EventBeginCode; }
			set
			{
				m_EventBeginCode = value;
				m_IsEventBeginCodeDefault = false;
			}
		}

		public string EventEndCode
		{
			get { return m_EventEndCode; }
			set
			{
				m_EventEndCode = value;
				m_IsEventEndCodeDefault = false;
			}
		}

		public bool RefreshGrid
		{
			get { return m_RefreshGrid; }
			set
			{
				m_RefreshGrid = value;
				m_IsRefreshGridDefault = false;
			}
		}

		public bool ShowInExtraSmall
		{
			get { return m_ShowInExtraSmall; }
			set
			{
				m_ShowInExtraSmall = value;
				m_IsShowInExtraSmallDefault = false;
			}
		}

		public bool ShowInSmall
		{
			get { return m_ShowInSmall; }
			set
			{
				m_ShowInSmall = value;
				m_IsShowInSmallDefault = false;
			}
		}

		public bool ShowInMedium
		{
			get { return m_ShowInMedium; }
			set
			{
				m_ShowInMedium = value;
				m_IsShowInMediumDefault = false;
			}
		}

		public bool ShowInLarge
		{
			get { return m_ShowInLarge; }
			set
			{
				m_ShowInLarge = value;
				m_IsShowInLargeDefault = false;
			}
		}

		/// <summary>
		/// A non-null value is re-parented to this action. No default flag is involved, because
		/// arguments are saved as a child element rather than as an attribute.
		/// </summary>
		public ArgumentsElement Arguments
		{
			get { return m_Arguments; }
			set
			{
				m_Arguments = value;
				if (m_Arguments != null)
				{
					m_Arguments.Parent = this;
				}
			}
		}

		private string m_InternalPath;

		/// <summary>
		/// Copied from the element in LoadFrom and again at the end of SaveTo; Initialize leaves it
		/// alone.
		/// </summary>
		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}

		#endregion



		/// <summary>
		/// Rebuilds the whole state from an element of type Action, reading each attribute together
		/// with its default flag, so a later SaveTo writes only the settings the element had set
		/// explicitly. A child named arguments becomes the Arguments object, and other children are
		/// ignored; if several share that name, the last one wins. It ends with OnLoadedFrom.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			this.InternalPath = element.InternalPath;

			if (element == null)
			{
				throw new System.ArgumentNullException("element");
			}

			// Any other element type is rejected with a PatternInstanceException naming this
			// class.
			if (element.Type != "Action")
			{
				throw new Artech.Packages.Patterns.PatternInstanceException(
					string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'",
					this.GetType().FullName, "Action"));
			}

			// Clears the cached resolved objects and the arguments, which the attribute reads
			// below do not reset; without this, a reload would keep returning the earlier image,
			// object or arguments.
			this.Initialize();

			m_ElementName = element.Name;

			m_Name = element.Attributes.GetPropertyValue<string>("name");
			m_IsNameDefault = element.Attributes.IsPropertyDefault("name");

			// Only the reference is read here; the object itself is resolved on the first access
			// to Gxobject.
			m_GxobjectReference = element.Attributes.GetPropertyValue<KBObjectReference>("gxobjectReference");
			m_IsGxobjectDefault = element.Attributes.IsPropertyDefault("gxobject");

			m_Caption = element.Attributes.GetPropertyValue<string>("caption");
			m_IsCaptionDefault = element.Attributes.IsPropertyDefault("caption");

			m_ImageReference = element.Attributes.GetPropertyValue<KBObjectReference>("imageReference");
			m_IsImageDefault = element.Attributes.IsPropertyDefault("image");

			m_DisabledImageReference = element.Attributes.GetPropertyValue<KBObjectReference>("disabledImageReference");
			m_IsDisabledImageDefault = element.Attributes.IsPropertyDefault("disabledImage");

			m_Condition = element.Attributes.GetPropertyValue<string>("condition");
			m_IsConditionDefault = element.Attributes.IsPropertyDefault("condition");

			m_Tooltip = element.Attributes.GetPropertyValue<string>("tooltip");
			m_IsTooltipDefault = element.Attributes.IsPropertyDefault("tooltip");

			m_AlternateText = element.Attributes.GetPropertyValue<string>("alternateText");
			m_IsAlternateTextDefault = element.Attributes.IsPropertyDefault("alternateText");

			m_Target = element.Attributes.GetPropertyValue<string>("target");
			m_IsTargetDefault = element.Attributes.IsPropertyDefault("target");

			m_PopUpAutoresize = element.Attributes.GetPropertyValue<bool>("popUpAutoresize");
			m_IsPopUpAutoresizeDefault = element.Attributes.IsPropertyDefault("popUpAutoresize");

			m_PopUpHeight = element.Attributes.GetPropertyValue<string>("popUpHeight");
			m_IsPopUpHeightDefault = element.Attributes.IsPropertyDefault("popUpHeight");

			m_PopUpWidth = element.Attributes.GetPropertyValue<string>("popUpWidth");
			m_IsPopUpWidthDefault = element.Attributes.IsPropertyDefault("popUpWidth");

			m_ImageClass = element.Attributes.GetPropertyValue<string>("imageClass");
			m_IsImageClassDefault = element.Attributes.IsPropertyDefault("imageClass");

			m_ButtonClass = element.Attributes.GetPropertyValue<string>("buttonClass");
			m_IsButtonClassDefault = element.Attributes.IsPropertyDefault("buttonClass");

			m_ColumnWidth = element.Attributes.GetPropertyValue<int>("columnWidth");
			m_IsColumnWidthDefault = element.Attributes.IsPropertyDefault("columnWidth");

			m_RowSelection = element.Attributes.GetPropertyValue<string>("rowSelection");
			m_IsRowSelectionDefault = element.Attributes.IsPropertyDefault("rowSelection");

			m_RowSelectionScope = element.Attributes.GetPropertyValue<string>("rowSelectionScope");
			m_IsRowSelectionScopeDefault = element.Attributes.IsPropertyDefault("rowSelectionScope");

			m_ClearSelectionAfterActionExecution = element.Attributes.GetPropertyValue<bool>("clearSelectionAfterActionExecution");
			m_IsClearSelectionAfterActionExecutionDefault = element.Attributes.IsPropertyDefault("clearSelectionAfterActionExecution");

			m_ErrorNotSelectedLines = element.Attributes.GetPropertyValue<bool>("errorNotSelectedLines");
			m_IsErrorNotSelectedLinesDefault = element.Attributes.IsPropertyDefault("errorNotSelectedLines");

			m_ErrorMessage = element.Attributes.GetPropertyValue<string>("errorMessage");
			m_IsErrorMessageDefault = element.Attributes.IsPropertyDefault("errorMessage");

			m_ShowActionOnlyIfAvailable = element.Attributes.GetPropertyValue<bool>("showActionOnlyIfAvailable");
			m_IsShowActionOnlyIfAvailableDefault = element.Attributes.IsPropertyDefault("showActionOnlyIfAvailable");

			m_Confirm = element.Attributes.GetPropertyValue<bool>("confirm");
			m_IsConfirmDefault = element.Attributes.IsPropertyDefault("confirm");

			m_ConfirmMessage = element.Attributes.GetPropertyValue<string>("confirmMessage");
			m_IsConfirmMessageDefault = element.Attributes.IsPropertyDefault("confirmMessage");

			m_EventBeginCode = element.Attributes.GetPropertyValue<string>("EventBeginCode");
			m_IsEventBeginCodeDefault = element.Attributes.IsPropertyDefault("EventBeginCode");

			m_EventEndCode = element.Attributes.GetPropertyValue<string>("EventEndCode");
			m_IsEventEndCodeDefault = element.Attributes.IsPropertyDefault("EventEndCode");

			m_RefreshGrid = element.Attributes.GetPropertyValue<bool>("refreshGrid");
			m_IsRefreshGridDefault = element.Attributes.IsPropertyDefault("refreshGrid");

			m_ShowInExtraSmall = element.Attributes.GetPropertyValue<bool>("showInExtraSmall");
			m_IsShowInExtraSmallDefault = element.Attributes.IsPropertyDefault("showInExtraSmall");

			m_ShowInSmall = element.Attributes.GetPropertyValue<bool>("showInSmall");
			m_IsShowInSmallDefault = element.Attributes.IsPropertyDefault("showInSmall");

			m_ShowInMedium = element.Attributes.GetPropertyValue<bool>("showInMedium");
			m_IsShowInMediumDefault = element.Attributes.IsPropertyDefault("showInMedium");

			m_ShowInLarge = element.Attributes.GetPropertyValue<bool>("showInLarge");
			m_IsShowInLargeDefault = element.Attributes.IsPropertyDefault("showInLarge");

			foreach (PatternInstanceElement childElement in element.Children)
			{
				if (childElement.Name == "arguments")
				{
					ArgumentsElement child = new ArgumentsElement();
					child.LoadFrom(childElement);
					// Assigned through the property, so the new child's Parent points back to this
					// action.
					this.Arguments = child;
				}
			}

			this.OnLoadedFrom(element);
		}

		/// <summary>
		/// These values are read from the element on every load. Only Layout is written back by
		/// SaveTo, and Clone does not copy them.
		/// </summary>
		private void OnLoadedFrom(PatternInstanceElement element)
		{
			HasSecurity = SecurityTrnProperty.Instance.GetValue(element.Attributes);
			EntityName = GarroTix.Editor.EntitySecurityNamePatternProperty.Instance.GetValue(element.Attributes);
			TransactionName = TransactionNameProperty.Instance.GetValue(element.Attributes);
			ActivityName = ActivityNameProperty.Instance.GetValue(element.Attributes);
			StandardActivityType = (StandardActivityType)StandardActivityTypeProperty.Instance.GetValue(element.Attributes);
			// Read as a plain attribute with no default flag; GetRowSelection, IsInStandardGrid
			// and GetConditionContextTransaction all compare it with InGrid.
			Layout = element.Attributes.GetPropertyValue<string>("layout");
			MoveToOverflowMenu = element.Attributes.GetPropertyValue<string>("MoveToOverflowMenu");

			// Stored last, after which ItemProperties returns this element's attributes.
			m_element = element;
		}
		

		/// <summary>
		/// Clears the target element, then writes each non-default, non-null setting under the same
		/// keys LoadFrom reads. Arguments, when present, go into a new arguments child. Example:
		/// new ActionElement("Edit") with Caption set saves name, caption and any non-null Layout;
		/// Target stays absent even though its field holds Standard.
		/// </summary>
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new System.ArgumentNullException("element");
			}

			if (element.Type != "Action")
			{
				throw new Artech.Packages.Patterns.PatternInstanceException(
					string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'",
					this.GetType().FullName, "Action"));
			}

			element.Initialize();
			// Set before any attribute is written and reset as the last step of this method.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

			SaveAttribute(element, "name", m_Name, m_IsNameDefault);
			SaveAttribute(element, "gxobjectReference", m_GxobjectReference, m_IsGxobjectDefault);
			SaveAttribute(element, "caption", m_Caption, m_IsCaptionDefault);
			SaveAttribute(element, "imageReference", m_ImageReference, m_IsImageDefault);
			SaveAttribute(element, "disabledImageReference", m_DisabledImageReference, m_IsDisabledImageDefault);
			SaveAttribute(element, "condition", m_Condition, m_IsConditionDefault);
			SaveAttribute(element, "tooltip", m_Tooltip, m_IsTooltipDefault);
			SaveAttribute(element, "alternateText", m_AlternateText, m_IsAlternateTextDefault);
			SaveAttribute(element, "target", m_Target, m_IsTargetDefault);
			SaveAttribute(element, "popUpAutoresize", m_PopUpAutoresize, m_IsPopUpAutoresizeDefault);
			SaveAttribute(element, "popUpHeight", m_PopUpHeight, m_IsPopUpHeightDefault);
			SaveAttribute(element, "popUpWidth", m_PopUpWidth, m_IsPopUpWidthDefault);
			SaveAttribute(element, "imageClass", m_ImageClass, m_IsImageClassDefault);
			SaveAttribute(element, "buttonClass", m_ButtonClass, m_IsButtonClassDefault);
			SaveAttribute(element, "columnWidth", m_ColumnWidth, m_IsColumnWidthDefault);
			SaveAttribute(element, "rowSelection", m_RowSelection, m_IsRowSelectionDefault);
			SaveAttribute(element, "rowSelectionScope", m_RowSelectionScope, m_IsRowSelectionScopeDefault);
			SaveAttribute(element, "clearSelectionAfterActionExecution", m_ClearSelectionAfterActionExecution, m_IsClearSelectionAfterActionExecutionDefault);
			SaveAttribute(element, "errorNotSelectedLines", m_ErrorNotSelectedLines, m_IsErrorNotSelectedLinesDefault);
			SaveAttribute(element, "errorMessage", m_ErrorMessage, m_IsErrorMessageDefault);
			SaveAttribute(element, "showActionOnlyIfAvailable", m_ShowActionOnlyIfAvailable, m_IsShowActionOnlyIfAvailableDefault);
			SaveAttribute(element, "confirm", m_Confirm, m_IsConfirmDefault);
			SaveAttribute(element, "confirmMessage", m_ConfirmMessage, m_IsConfirmMessageDefault);
			SaveAttribute(element, "EventBeginCode", m_EventBeginCode, m_IsEventBeginCodeDefault);
			SaveAttribute(element, "EventEndCode", m_EventEndCode, m_IsEventEndCodeDefault);
			SaveAttribute(element, "refreshGrid", m_RefreshGrid, m_IsRefreshGridDefault);
			SaveAttribute(element, "showInExtraSmall", m_ShowInExtraSmall, m_IsShowInExtraSmallDefault);
			SaveAttribute(element, "showInSmall", m_ShowInSmall, m_IsShowInSmallDefault);
			SaveAttribute(element, "showInMedium", m_ShowInMedium, m_IsShowInMediumDefault);
			SaveAttribute(element, "showInLarge", m_ShowInLarge, m_IsShowInLargeDefault);
			SaveAttribute(element, "layout", Layout, false);

			if (m_Arguments != null)
			{
				PatternInstanceElement instanceElement = element.Children.AddNewElement("arguments");
				m_Arguments.SaveTo(instanceElement);
			}
			// Taken after the children are added, from the element just written.
			this.InternalPath = element.InternalPath;

			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Skips only default or null values, so a boxed false or 0 is still written when its flag
		/// is non-default.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if ((!isAttDefault) && (attValue != null))
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}

		/// <summary>
		/// Copies each setting through its public setter, which marks every copied setting
		/// non-default even where the source kept the default, so SaveTo on the copy writes them
		/// all. Object settings are read through the getters, so the source resolves its references
		/// first. Arguments are copied through their own Clone; Parent and ElementName are not set
		/// on the copy.
		/// </summary>
		public ActionElement Clone()
		{
			ActionElement copy = new ActionElement();
			
			copy.Name = Name;
			copy.Gxobject = Gxobject;
			copy.Caption = Caption;
			copy.Image = Image;
			copy.DisabledImage = DisabledImage;
			copy.Condition = Condition;
			copy.Tooltip = Tooltip;
			copy.AlternateText = AlternateText;
			copy.Target = Target;
			copy.PopUpAutoresize = PopUpAutoresize;
			copy.PopUpHeight = PopUpHeight;
			copy.PopUpWidth = PopUpWidth;
			copy.ImageClass = ImageClass;
			copy.ButtonClass = ButtonClass;
			copy.ColumnWidth = ColumnWidth;
			copy.RowSelection = RowSelection;
			copy.RowSelectionScope = RowSelectionScope;
			copy.ClearSelectionAfterActionExecution = ClearSelectionAfterActionExecution;
			copy.ErrorNotSelectedLines = ErrorNotSelectedLines;
			copy.ErrorMessage = ErrorMessage;
			copy.ShowActionOnlyIfAvailable = ShowActionOnlyIfAvailable;
			copy.Confirm = Confirm;
			copy.ConfirmMessage = ConfirmMessage;
			copy.EventBeginCode = EventBeginCode;
			copy.EventEndCode = EventEndCode;
			copy.RefreshGrid = RefreshGrid;
			copy.ShowInExtraSmall = ShowInExtraSmall;
			copy.ShowInSmall = ShowInSmall;
			copy.ShowInMedium = ShowInMedium;
			copy.ShowInLarge = ShowInLarge;
			if (Arguments != null)
			{
				copy.Arguments = Arguments.Clone();
			}
			return copy;
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return this.Clone();
		}



		/// <summary>
		/// Walks a path of child segments, where an empty list means this action. It removes the
		/// first segment from the caller's list, parses it with ParseChildPath, and passes the rest
		/// to Arguments when that segment names arguments. Any other name throws, and a missing
		/// Arguments gives null.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
			{
				return this;
			}

			string childName;
			int childPos;

			GarroTixInstance.ParseChildPath(path[0], out childName, out childPos);
			path.RemoveAt(0);

			if (childName == "arguments")
			{
				if (this.Arguments != null)
				{
					return Arguments.GetElement(path);
				}
				return null;
			}

			throw new Artech.Packages.Patterns.PatternInstanceException(
				string.Format("Child '{0}' not found in '{1}'.", childName, this.GetType()));
		}

		/// <summary>
		/// Returns the name, or an empty string when it is null, because string interpolation turns
		/// null into empty text.
		/// </summary>
		public override string ToString()
		{
			return $"{this.Name}";
		}
	}
}
