/*
 * Defines an action shown inside a combo. Concrete subclasses supply its settings through abstract
 * getters. The base class keeps settable state: link attribute, module, event details, object name
 * and security number. From these it derives the qualified name, the activity log values, whether
 * security is generated and the grid key attributes. The activity log getters fall back to fixed
 * defaults when ItemProperties is null. CommonComboAction describes the combo itself and exposes
 * the collection of these actions it holds.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Packages.Patterns;
using GarmeLin.SELDAZO.Common.Helpers.Actions;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Item;
using Messages = GarmeLin.SELDAZO.Common.Resources.Messages;
using ActivityLogDefaultItemsProperty = GarmeLin.SELDAZO.Common.ActivityLogDefaultItemsProperty;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
    public abstract class CommonActionInCombo : IAction, IGetArguments
    {
        /// <summary>
        /// Backing fields for the settable properties below; of these, only the ObjectName getter
        /// adds logic beyond plain get and set.
        /// </summary>
        private Artech.Genexus.Common.Objects.Attribute _LinkAttribute;
        private string _ModuleName;
        private string _EventKey;
        private string _EventName;
        private bool _EventAlreadyDefined;
        private bool _EventNameSet;
        private string _ObjectName;
        private int _SecurityNumber;

        public abstract string GetName();
        public abstract KBObject GetGxobject();
        public abstract string GetGxobjectName();
        public abstract IPropertyBag ItemProperties { get; }
        public abstract string GetCondition();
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
        public abstract string GetSecurityActivityType();
        public string SecurityActivityType => GetSecurityActivityType();
        // An action in a combo belongs to the combo, not to an action group.
        public CommonActionGroup GetActionGroup() => null;
        public abstract string GetTarget();
        public abstract bool GetPopUpAutoresize();
        public abstract string GetPopUpWidth();
        public abstract string GetPopUpHeight();
        public abstract bool GetRefreshGrid();
        public abstract bool GetGlobalRefresh();
        public abstract string GetEventBeginCode();
        public abstract string GetEventEndCode();
        public abstract IEnumerable<IGenericGridItem> GetAssociatedGridAttributes();
        public abstract bool GetShowInExtraSmall();
        public abstract bool GetShowInSmall();
        public abstract bool GetShowInMedium();
        public abstract bool GetShowInLarge();
        public abstract CommonArguments GetArguments();
        public abstract bool GetConfirm();
        public abstract bool GetClearSelectionAfterActionExecution();
        public abstract string GetConfirmMessage();
        public abstract IK2BInstance GetK2BInstance();
        public abstract Transaction GetConditionContextTransaction();

        public Artech.Genexus.Common.Objects.Attribute LinkAttribute { get { return _LinkAttribute; } set { _LinkAttribute = value; } }
        public string ModuleName { get { return _ModuleName; } set { _ModuleName = value; } }
        public string EventKey { get { return _EventKey; } set { _EventKey = value; } }
        public string EventName { get { return _EventName; } set { _EventName = value; } }
        public bool EventAlreadyDefined { get { return _EventAlreadyDefined; } set { _EventAlreadyDefined = value; } }
        public bool EventNameSet { get { return _EventNameSet; } set { _EventNameSet = value; } }
        /// <summary>
        /// An explicitly set name wins; the empty string the constructor stores means unset. In
        /// that case the name comes from GetGxobjectName when GetGxobject returns an object. If
        /// there is no object either, a PatternApplicationException naming the action is thrown.
        /// </summary>
        public string ObjectName { set { _ObjectName = value; } get { if (_ObjectName != string.Empty) return _ObjectName; else if (GetGxobject() != null) return GetGxobjectName(); else throw new PatternApplicationException(string.Format(Messages.ActionNeedsObject, GetName())); } }
        public int SecurityNumber { get { return _SecurityNumber; } set { _SecurityNumber = value; } }

        /// <summary>
        /// Actions in a combo report the fixed value "Never", so they are not moved to an overflow
        /// menu.
        /// </summary>
        public string GetMoveToOverflowMenu()
        {
            return "Never";
        }

        /// <summary>
        /// Lazily filters the associated grid attributes to those marked as selected keys, so each
        /// enumeration calls GetAssociatedGridAttributes again.
        /// </summary>
        public IEnumerable<IGenericGridItem> GetAssociatedGridKeyAttributes()
        {
            return from i in GetAssociatedGridAttributes()
                   where i.GetIsSelectedKey()
                   select i;
        }

        public LanviRa.Utils.ActivityLogValue ActivityLogValue
        {
            get
            {
                // With no item properties, the logging setting falls back to Never.
                if (ItemProperties != null)
                    return ActivityLogProperty.Instance.GetValue(ItemProperties);
                else
                    return LanviRa.Utils.ActivityLogValue.Never;
            }
        }

        public LanviRa.Utils.ActivityLogDefaultItems ActivityLogDefaultItems
        {
            get
            {
                // With no item properties, the default logged items fall back to GTL.
                if (ItemProperties != null)
                    return ActivityLogDefaultItemsProperty.Instance.GetValue(ItemProperties);
                else
                    return LanviRa.Utils.ActivityLogDefaultItems.GTL;
            }
        }

        public LanviRa.Utils.ActivityLogItemsCollection ActivityLogItems
        {
            get
            {
                return Jalnora.SELDAZO.Common.ActivityLogProperties.ActivityLogItemsCollection(ItemProperties);
            }
        }

        public string ActivityLogClass
        {
            get
            {
                return Jalnora.SELDAZO.Common.ActivityLogProperties.ActivityLogClass(ItemProperties);
            }
        }

        /// <summary>
        /// A linked object's qualified name takes precedence. Otherwise ModuleName is combined with
        /// ObjectName, and that path throws through ObjectName when neither a name nor an object is
        /// available.
        /// </summary>
        public string GetQualifiedName()
        {
            if (GetGxobject() != null)
                return GetGxobject().QualifiedName.ToString();
            else
                return Jalnora.SELDAZO.Common.Helpers.ModuleHelper.GetQualifiedName(ModuleName, ObjectName);
        }

        /// <summary>
        /// Security is generated as soon as any one of four settings is present, checked in order:
        /// activity name, an activity type other than "None", entity security name, related
        /// transaction name. For example, an empty activity name with type "None" and an entity
        /// security name set returns true at the third check without reading the transaction name.
        /// </summary>
        public bool GetGenerateSecurity()
        {
            if (!string.IsNullOrEmpty(this.GetActivityName()))
                return true;
            if (this.GetSecurityActivityType() != "None")
                return true;
            if (!string.IsNullOrEmpty(this.GetEntitySecurityName()))
                return true;
            return !string.IsNullOrEmpty(this.GetRelatedTransactionName());
        }

        /// <summary>
        /// Actions in a combo always report that they are not in a grid without a base table.
        /// </summary>
        public bool IsInGridWithoutBaseTable()
        {
            return false;
        }

        /// <summary>
        /// Empty string marks the object name as unset for the ObjectName fallback, and the
        /// security number starts at -1 until something assigns it.
        /// </summary>
        protected CommonActionInCombo()
        {
            this._ObjectName = string.Empty;
            this._SecurityNumber = -1;
        }
    }

    /// <summary>
    /// Describes the combo itself: its name, caption and layout, plus the actions listed inside it.
    /// </summary>
    public abstract class CommonComboAction
    {
        public abstract string GetName();
        public abstract string GetCaption();
        public abstract string GetLayout();
        public abstract IBaseCollection<CommonActionInCombo> GetActionsInCombo();
    }
}
