/*
 * Defines the abstract base for an action element. Subclasses supply the item name, KB object,
 * properties and the many Get… settings, while this class derives names, security and activity-log
 * values and picks the helper that renders the action. GetImplementation chooses exactly one
 * helper per action: the matching group member if the action belongs to a group, else an attribute
 * link, else a grid or standalone form split by whether an image is used. The secondary-grid and
 * calendar variants build on or bypass that choice, and ObjectName falls back from an explicit
 * value to the linked object's name.
 */
using System;
using System.Collections.Generic;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.Helpers.Actions;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Common.Collections;
using System.Linq;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Item;
using ActivityLogDefaultItemsProperty = GarmeLin.SELDAZO.Common.ActivityLogDefaultItemsProperty;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
	public abstract class CommonAction : IActionNoInsideCombo, IAction, Jalnora.SELDAZO.Common.IGetArguments, Jalnora.SELDAZO.Common.IStandardGridActionColumn,
		Jalnora.SELDAZO.Common.IStandardGridColumn, Jalnora.SELDAZO.Common.IStandardGridActionGroupMember
	{
		public abstract string ItemName { get; set; }
		public abstract KBObject ItemGxobject { get; set; }

		public abstract IPropertyBag ItemProperties { get; }

		/// <summary>
		/// Backing value for ObjectName, where an empty string means "not set" so the getter can
		/// fall back to the KB object's name.
		/// </summary>
		private string _ObjectName = string.Empty;


		public string GetName()
		{
			return ItemName;
		}

		/// <summary>
		/// Reports false for every action, whatever the subclass settings.
		/// </summary>
		public bool IsVisible
		{
			get
			{
				return false;
			}
		}

		public KBObject GetGxobject()
		{
			return this.ItemGxobject;
		}

		public string GetGxobjectName()
		{
			// Returns null instead of throwing when no KB object is linked.
			return ItemGxobject?.Name;
		}

		public bool GenAsImage { get; set; }

		public Artech.Genexus.Common.Objects.Attribute LinkAttribute { get; set; }

		public string EventKey { get; set; }
		public string EventName { get; set; }
		public bool EventAlreadyDefined { get; set; }
		public bool EventNameSet { get; set; }

		public string ModuleName { get; set; }

		/// <summary>
		/// Prefers the linked object's qualified name. Without one, ObjectName yields _ObjectName,
		/// so the name is built from ModuleName and whatever was set explicitly.
		/// </summary>
		public string GetQualifiedName()
		{
			if (GetGxobject() != null)
			{
				return GetGxobject().QualifiedName.ToString();
			}
			return ModuleHelper.GetQualifiedName(ModuleName, ObjectName);
		}

		public abstract string GetCondition();

		public string ObjectName {
			get
			{
				// An explicit value wins even when an object is linked, so setting "X" returns
				// "X". With neither an explicit value nor an object, the getter returns the empty
				// string, not null.
				if (_ObjectName != string.Empty)
					return _ObjectName;
				if (GetGxobject() != null)
					return GetGxobjectName();
				return _ObjectName;
			}
			set { _ObjectName = value; }
		}

		public abstract bool IsInStandardGrid();
		public abstract bool GetHasSecurity();
		/// <summary>
		/// Delegates to the abstract GetHasSecurity, so subclasses control both answers through one
		/// override.
		/// </summary>
		public bool GetGenerateSecurity()
		{
			return this.GetHasSecurity();
		}
		/// <summary>
		/// Holds -1 until a caller assigns a number.
		/// </summary>
		public int SecurityNumber { get; set; } = -1;
		public abstract string GetActivityName();
		public abstract string GetCaption();
		public abstract string GetTooltip();
		public abstract string GetRowSelection();
		public abstract bool GetShowActionOnlyIfAvailable();
		public abstract bool GetEventAlreadyDefined();
		public abstract bool GetEventNameSet();
		public abstract string GetRowSelectionScope();
		public abstract bool ShouldGenerateRowSelectionDeprecatedCode();
		public abstract bool GetErrorNotSelectedLines();
		public abstract string GetErrorMessage();
		public abstract bool GetIsStandardSecurityActivity();
		public abstract string GetEntitySecurityName();
		public abstract string GetRelatedTransactionName();
		public abstract string SecurityActivityType { get; }
		public abstract string GetTarget();
		public abstract bool GetPopUpAutoresize();
		public abstract string GetPopUpWidth();
		public abstract string GetPopUpHeight();
		public abstract bool GetRefreshGrid();
		public abstract bool GetGlobalRefresh();

		public abstract string GetEventBeginCode();

		public abstract string GetEventEndCode();
		
		/// <summary>
		/// The order of checks decides precedence: group membership overrides LinkAttribute, which
		/// overrides layout. For example, layout "InGrid" with no image and GenAsImage false yields
		/// GridTextAction, the same with an image yields GridImageAction, and any other layout
		/// yields StandaloneImageAction or StandaloneButtonAction.
		/// </summary>
		public IActionImplementation GetImplementation()
		{

			if (this.GetActionGroup() != null)
			{
				ActionGroup actionGroup = new ActionGroup(this.GetActionGroup());
				// First throws if no member of the group has this action's name; if several share
				// the name, the first one is returned.
				return actionGroup.ActionImplementations.First<ActionInActionGroup>(hlp => hlp.Action.GetName() == this.GetName());
			}

			if (LinkAttribute != null)
			{
				return new AttributeLinkAction(this, LinkAttribute);
			}
			// The comparison is exact and case-sensitive, so any other value, including null,
			// takes the standalone branch.
			if (GetLayout() == "InGrid")
			{
				if (GetImage() != null || GenAsImage)
				{
					return new GridImageAction(this);
				}
				else
				{
					return new GridTextAction(this);
				}
			}
			else
			{
				if (GetImage() != null || GenAsImage)
				{
					return new StandaloneImageAction(this);
				}
				else
				{
					return new StandaloneButtonAction(this);
				}
			}
		}

		public IActionImplementation GetImplementationForSecondaryGrid()
		{
			IActionImplementation impl = this.GetImplementation();
			// Only grid implementations carry the secondary-grid flag; other kinds are returned
			// unchanged.
			if (impl is GridAction)
			{
				((GridAction)impl).GeneratingSecondaryGrid = true;
			}
			return impl;
		}

		/// <summary>
		/// Bypasses GetImplementation, so group, link and layout settings do not affect calendar
		/// rendering.
		/// </summary>
		public CalendarAction GetImplementationForCalendarView()
		{
			return new CalendarAction(this);
		}

		public abstract IEnumerable<IGenericGridItem> GetAssociatedGridAttributes();

		public IEnumerable<IGenericGridItem> GetAssociatedGridKeyAttributes()
		{
			// Keeps only items whose GetIsSelectedKey is true. The query is lazy and is
			// re-evaluated on each enumeration.
			return GetAssociatedGridAttributes().Where<IGenericGridItem>(i => i.GetIsSelectedKey());
		}

		public abstract bool GetShowInExtraSmall();
		public abstract bool GetShowInSmall();
		public abstract bool GetShowInMedium();
		public abstract bool GetShowInLarge();

		public abstract string GetAlternateText();

		public abstract string GetLayout();

		public abstract Image GetImage();

		public abstract string GetImageName();

		public abstract Image GetDisabledImage();

		public abstract string GetDisabledImageName();

		public abstract string GetImageClass();

		public abstract string GetButtonClass();

		public abstract bool GetConfirm();

		public abstract string GetConfirmMessage();

		public abstract int GetColumnWidth();

		public abstract bool GetClearSelectionAfterActionExecution();

		public abstract CommonArguments GetArguments();

		public LanviRa.Utils.ActivityLogValue ActivityLogValue
		{
			get
			{
				// Without a property bag the value is NotSet rather than read from the properties.
				if (ItemProperties != null)
					return ActivityLogProperty.Instance.GetValue(ItemProperties);
				return LanviRa.Utils.ActivityLogValue.NotSet;
			}
		}

		public LanviRa.Utils.ActivityLogDefaultItems ActivityLogDefaultItems
		{
			get
			{
				if (ItemProperties != null)
					return ActivityLogDefaultItemsProperty.Instance.GetValue(ItemProperties);
				return LanviRa.Utils.ActivityLogDefaultItems.NotSet;
			}
		}

		/// <summary>
		/// Unlike the two properties above, these pass ItemProperties to the helpers without a null
		/// check.
		/// </summary>
		public LanviRa.Utils.ActivityLogItemsCollection ActivityLogItems { get { return ActivityLogProperties.ActivityLogItemsCollection(ItemProperties); } }

		public string ActivityLogClass { get { return ActivityLogProperties.ActivityLogClass(ItemProperties); } }

		public abstract Transaction GetConditionContextTransaction();

		public abstract IK2BInstance GetK2BInstance();

		public abstract bool IsInGridWithoutBaseTable();

		public abstract string GetMoveToOverflowMenu();

		public abstract CommonActionGroup GetActionGroup();
	}
}
