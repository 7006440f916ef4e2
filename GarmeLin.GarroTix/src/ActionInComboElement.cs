using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Udm.Framework;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common;
using Artech.Packages.Patterns;
using Artech.Common.Collections;
using Artech.Common;
using Artech.Common.Properties;
using GarmeLin.SELDAZO.Common.Item;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// One action inside a combo of actions. Each setting keeps a value and a flag telling whether
	/// it is still the default, so only non-default settings are saved.
	/// </summary>
	public class ActionInComboElement : CommonActionInCombo, IGarroTixInstanceElement, IK2BInstanceElement
	{
        #region Fields

		private PatternInstanceElement m_element;
	
		protected string m_ElementName;
		
		private string m_Name;
		
		private bool m_IsNameDefault;
		private KBObject m_Gxobject;
		
		private KBObjectReference m_GxobjectReference;
		
		private bool m_IsGxobjectDefault;
		private string m_Caption;
		
		private bool m_IsCaptionDefault;
		private string m_Condition;
		
		private bool m_IsConditionDefault;
		private string m_Target;
		
		private bool m_IsTargetDefault;
		private bool m_PopUpAutoresize;
		
		private bool m_IsPopUpAutoresizeDefault;
		private string m_PopUpHeight;
		
		private bool m_IsPopUpHeightDefault;
		private string m_PopUpWidth;
		
		private bool m_IsPopUpWidthDefault;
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
		private string m_EventBeginCode;
		
		private bool m_IsEventBeginCodeDefault;
		private string m_EventEndCode;
		
		private bool m_IsEventEndCodeDefault;
		private string m_EntityName;
		
		private bool m_IsEntityNameDefault;
		private string m_TransactionName;
		
		private bool m_IsTransactionNameDefault;
		private string m_StandardActivityType;
		
		private bool m_IsStandardActivityTypeDefault;
		private string m_ActivityName;
		
		private bool m_IsActivityNameDefault;
		private bool m_RefreshGrid;
		
		private bool m_IsRefreshGridDefault;
		private ArgumentsElement m_Arguments;
		private ComboActionElement m_Parent;
	
		private string m_InternalPath;
        #endregion
		
       #region Overrides

		/// <summary>
		///<para>The 'key' to get the action name</para>
		/// </summary>
        public override string GetName()
        {
		#region Generated
		return Name;
		#endregion
        }

		/// <summary>
		///<para>Gets the GX object associated to this action.</para>
		/// </summary>
        public override KBObject GetGxobject()
        {
		#region Generated
		return Gxobject;
		#endregion
        }
		
		/// <summary>
		///<para>Gets the name of the GX object (or null) if it is not defined</para>
		/// </summary>
        public override string GetGxobjectName()
        {
		#region Generated
		return GxobjectName;
		#endregion
        }

		/// <summary>
		///<para>Gets the properties of the pattern instance element.</para>
		/// </summary>
        public override IPropertyBag ItemProperties
        {
            get {
		#region Generated
		return m_element.Attributes;
		#endregion
            }
        }

		/// <summary>
		///<para>Gets the action condition value. This indicates whether the user is allowed to execute the action.</para>
		/// </summary>
        public override string GetCondition()
        {
		#region Generated
		return Condition;
		#endregion
        }

		/// <summary>
		///<para>This attribute is used if the target is of 'Activity' type. The default is ""</para>
		/// </summary>
        public override string GetActivityName()
        {
		#region Generated
		return ActivityName;
		#endregion
        }
		
		/// <summary>
		/// The action caption.
		/// </summary>
		public override string GetCaption()
		{
		#region Generated
		return Caption;
		#endregion
		}
		
		/// <summary>
		///<para>The tooltip to be displayed</para>
		/// </summary>
		public override string GetTooltip()
		{
		#region Generated
		// The action never supplies a tooltip, whatever else is set.
		return string.Empty;
		#endregion
		}
		/// <summary>
		/// This function is specific for Generators that do not support the new row selection properties.
		/// Generate a different code according to if row selection is enabled only <c>InGrid</c>.
		/// </summary>
		
		public override string GetRowSelection()
		{
		#region Generated
		// Row selection is reported only when the parent combo's layout is "InGrid"; any other
		// layout yields "None" whatever RowSelection holds.
		if(Parent.Layout != "InGrid")
		{
			return "None";
		}
		else
		{
			return RowSelection;
		}
		#endregion
		}
		
		/// <summary>
		/// This function is specific for Generators that do not support the new row selection properties.
		/// It returns true if the code needs to be generated with the old property.
		/// </summary>
		
		public override bool ShouldGenerateRowSelectionDeprecatedCode()
		{
		#region Generated
		// Row selection support is decided by the combo's container for the instance model, not by
		// this action.
		return Parent.Parent.ShouldGenerateDeprecatedRowSelection(Instance.Model);
		#endregion
		}
		
		/// <summary>
		///<para>Code generator internal use - Gets whether the action choose to be displayed only if available. This comes from the ShowOnlyIfAvailable property and the General settings smooth UX option.</para>
		/// </summary>
        public override bool GetShowActionOnlyIfAvailable()
        {
		#region Generated
		// Both the action flag and the general setting must hold. For example, with
		// ShowActionOnlyIfAvailable true but a smooth UX value other than "SMOOTH", the result is
		// false.
		return ShowActionOnlyIfAvailable && SELDAZOGeneralSettings.Get(Instance.Model).GetSmoothUXValue() == "SMOOTH";
		#endregion
        }
		
		/// <summary>
		///<para>Gets a value indicating whether the event is manually defined</para>
		/// </summary>
        public override bool GetEventAlreadyDefined()
        {
		#region Generated
		return EventAlreadyDefined;
		#endregion
        }

		/// <summary>
		///<para>Gets a value indicating whether the event name is defined</para>
		/// </summary>
        public override bool GetEventNameSet()
        {
		#region Generated
		return EventNameSet;
		#endregion
        }
		
	    /// <summary>
		///<para>Code generator internal use - Gets the scope for the row selection of the ActionInCombo. In grid related actions, where this value is defined, all the selection features will depend on this property. Regarding standard transaction View related actions, the "All selected rows" value is not defined.</para>
		/// </summary>
		
		public override string GetRowSelectionScope()
		{
		#region Generated
		return RowSelectionScope;
		#endregion
		}
		
	    /// <summary>
		///<para>Code generator internal use - Indicates idf an alert must ve shown when the action is raised in a grid without selecting rows. Only grid related actions are allowed to define this behavior.</para>
		/// </summary>
		
		public override bool GetErrorNotSelectedLines()
		{
		#region Generated
		return ErrorNotSelectedLines;
		#endregion
		}
		
	    /// <summary>
		///<para>Code generator internal use - Alert message to be show when the action is raised in a grid without selecting rows. Only grid related actions are allowed to define this message.</para>
		/// </summary>
		
		public override string GetErrorMessage()
		{
		#region Generated
		return ErrorMessage;
		#endregion
		}
		
	    /// <summary>
		///<para>Code generator internal use - Indicates if the action name is the name of a standard security activity.</para>
		/// </summary>
		
		public override bool GetIsStandardSecurityActivity()
		{
		#region Generated
		return LanviRa.Utils.StandardAction.IsStandardSecurityActivity(Name);
		#endregion
		}
		
	    /// <summary>
		///<para>Code generator internal use - Name of the entity related to the action. It is used to execute security checks for GenXSecurity.</para>
		/// </summary>
		
		public override string GetEntitySecurityName()
		{
		#region Generated
		return EntityName;
		#endregion
		}
		

		public override string GetRelatedTransactionName()
		{
		#region Generated
		return TransactionName;
		#endregion
		}
		
	    /// <summary>
		///<para>Code generator internal use - Type of security activity that the action represents. This is not defined in cases where the action having the same name of a standard security activity, does not represents a standard security activity.</para>
		/// </summary>
		
		public override string GetSecurityActivityType()
		{
		#region Generated
		return StandardActivityType;
		#endregion
		}
		

		public override string GetTarget()
		{
		#region Generated
		return Target;
		#endregion
		}
		
	    /// <summary>
		///<para>Code generator internal use</para>
		/// </summary>
		
		public override bool GetPopUpAutoresize()
		{
		#region Generated
		return PopUpAutoresize;
		#endregion
		}
		
	    /// <summary>
		///<para>Code generator internal use</para>
		/// </summary>
		
		public override string GetPopUpWidth()
		{
		#region Generated
		return PopUpWidth;
		#endregion
		}
		
	    /// <summary>
		///<para>Code generator internal use</para>
		/// </summary>
		
		public override string GetPopUpHeight()
		{
		#region Generated
		return PopUpHeight;
		#endregion
		}
		
	    /// <summary>
		///<para>Code generator internal use. Specifies whether the refresh grid option is enabled for the action or not.</para>
		/// </summary>
		
		public override bool GetRefreshGrid()
		{
		#region Generated
		// Grid refresh applies only when the element three levels up implements IGridElement;
		// elsewhere the stored RefreshGrid value is ignored.
		return RefreshGrid && Parent.Parent.Parent is IGridElement;
		#endregion
		}
		
	    /// <summary>
		///<para>Code generator internal use - Indicates when the action implies a full page refresh. Only valid for PopUp actions.</para>
		/// </summary>
		
		public override bool GetGlobalRefresh()
		{
		#region Generated
		// True only for a "PopUp" target whose grid refresh is in effect as computed above, so a
		// "Standard" target never reports a global refresh.
		return Target == "PopUp" && GetRefreshGrid();
		#endregion
		}
		
	    /// <summary>
		///<para> Code to by called at the begining of the action. </para>
		/// </summary>
		
		public override string GetEventBeginCode()
		{
		#region Generated
		return EventBeginCode;
		#endregion
		}
		
	    /// <summary>
		///<para> Code to by called at the end of the action. </para>
		/// </summary>
		
		public override string GetEventEndCode()
		{
		#region Generated
		return EventEndCode;
		#endregion
		}

		public override IEnumerable<IGenericGridItem> GetAssociatedGridAttributes()
		{
		#region Generated
		return Parent.Parent.GetAssociatedGridAttributes();
		#endregion
		}
		/// <summary>
		///<para>Code generator internal use - Gets whether the action should be displayed in extra small screens. By default visible.</para>
		/// </summary>
		
		public override bool GetShowInExtraSmall()
		{
		#region Generated
		// Combo actions are always visible at every screen size; none of these four methods reads
		// a setting.
		return true;
		#endregion
		}

		/// <summary>
		///<para>Code generator internal use - Gets whether the action should be displayed in small screens. By default visible.</para>
		/// </summary>
		
		public override bool GetShowInSmall()
		{
		#region Generated
		return true;
		#endregion
		}

		/// <summary>
		///<para>Code generator internal use - Gets whether the action should be displayed in medium screens. By default visible.</para>
		/// </summary>
		
		public override bool GetShowInMedium()
		{
		#region Generated
		return true;
		#endregion
		}

		/// <summary>
		///<para>Code generator internal use - Gets whether the action should be displayed in large screens. By default visible.</para>
		/// </summary>
		
		public override bool GetShowInLarge()
		{
		#region Generated
		return true;
		#endregion
		}

		public override Jalnora.SELDAZO.Common.CommonArguments GetArguments()
		{
		#region Generated
		return m_Arguments;
		#endregion
		}

		

		/// <summary>
		///<para>Code generator internal use - True to show a confirmation alert when the action is executed.</para>
		/// </summary>
		
		public override bool GetConfirm()
		{
		#region Default
			// A confirmation is never requested for combo actions, so GetConfirmMessage is never
			// used with a value.
			return false;
		#endregion
		}
		
		/// <summary>
		///<para>The confirmation alert message.</para>
		/// </summary>
		
		public override string GetConfirmMessage()
		{
		#region Default
			return "";
		#endregion
		}

		/// <summary>
		///<para>Indicates if the selected records must be cleared after action execution.</para>
		/// </summary>
		
		public override bool GetClearSelectionAfterActionExecution()
		{
		#region Generated
		return ClearSelectionAfterActionExecution;
		#endregion
		}
        #endregion
		
		private IGetRelatedTransactionElement ParentRelatedElement
		{
			get { return Parent.Parent.Parent as IGetRelatedTransactionElement ; }
		}

		public override Transaction GetConditionContextTransaction()
		{
		#region Generated
			// An action that works on selected rows has no single-record transaction context, so
			// the condition gets none.
			if(GetRowSelection() != "None")
			{
				return null;
			}
			// A SubWorkWith container is checked before a General one; the first match supplies
			// the transaction, and any other container yields null.
			if(Parent.Parent.Parent as SubWorkWithElement != null)
            {
				return (Parent.Parent.Parent as SubWorkWithElement).EntityManagerElement.RelatedTransaction;
            }
			if(Parent.Parent.Parent as GeneralElement != null)
			{
				return (Parent.Parent.Parent as GeneralElement).RelatedTransaction;
			}
		#endregion
			return null;
		}
		public override IK2BInstance GetK2BInstance()
		{
			return Instance;
		}
	
		#region Constructors

		public ActionInComboElement() {Initialize(); }
		        
		public ActionInComboElement(string name) {Initialize(); Name = name; }	
		
		/// <summary>
		/// Defaults every setting and marks it as default. LoadFrom calls this before reading, so
		/// these values are the baseline for each load.
		/// </summary>
		public void Initialize()
		{
		#region Generated
			m_ElementName ="<Unknown>";
			m_Name ="";
			m_IsNameDefault = true;
			m_Gxobject = null;
			m_GxobjectReference = null;
			m_IsGxobjectDefault = true;
			m_Caption ="";
			m_IsCaptionDefault = true;
			m_Condition ="";
			m_IsConditionDefault = true;
			m_Target ="Standard";
			m_IsTargetDefault = true;
			m_PopUpAutoresize =false;
			m_IsPopUpAutoresizeDefault = true;
			// "<default>" is a marker value matching PopUpHeightValue.Default, not a size.
			m_PopUpHeight ="<default>";
			m_IsPopUpHeightDefault = true;
			m_PopUpWidth ="<default>";
			m_IsPopUpWidthDefault = true;
			m_RowSelection ="None";
			m_IsRowSelectionDefault = true;
			m_RowSelectionScope ="OnlyVisibleRows";
			m_IsRowSelectionScopeDefault = true;
			m_ClearSelectionAfterActionExecution = false;
			m_IsClearSelectionAfterActionExecutionDefault = true;
			m_ErrorNotSelectedLines =true;
			m_IsErrorNotSelectedLinesDefault = true;
			// "<default>" is a marker value, not message text.
			m_ErrorMessage ="<default>";
			m_IsErrorMessageDefault = true;
			m_ShowActionOnlyIfAvailable =false;
			m_IsShowActionOnlyIfAvailableDefault = true;
			m_EventBeginCode ="";
			m_IsEventBeginCodeDefault = true;
			m_EventEndCode ="";
			m_IsEventEndCodeDefault = true;
			m_EntityName ="";
			m_IsEntityNameDefault = true;
			m_TransactionName ="";
			m_IsTransactionNameDefault = true;
			m_StandardActivityType ="None";
			m_IsStandardActivityTypeDefault = true;
			m_ActivityName ="";
			m_IsActivityNameDefault = true;
			m_RefreshGrid =false;
			m_IsRefreshGridDefault = true;
			m_Arguments = null;
			#endregion
		}
		
		#endregion
		
		/// <summary>
		/// These constants are the exact strings stored in the settings and compared by the
		/// generator, such as "None" in GetRowSelection.
		/// </summary>
		public static class RowSelectionValue
		{
			public const string None = "None";
			public const string Single = "Single";
			public const string Multiple = "Multiple";
		}
		public static class RowSelectionScopeValue
		{
			public const string OnlyVisibleRows = "OnlyVisibleRows";
			public const string AllSelectedRows = "AllSelectedRows";
		}
		public static class TargetValue
		{
			public const string Standard = "Standard";
			public const string PopUp = "PopUp";
		}
		public static class PopUpWidthValue
		{
			public const string Default = "<default>";
		}
		public static class PopUpHeightValue
		{
			public const string Default = "<default>";
		}
		public static class StandardActivityTypeValue
		{
			public const string List = "List";
			public const string Display = "Display";
			public const string Insert = "Insert";
			public const string Update = "Update";
			public const string Delete = "Delete";
			public const string None = "None";
		}
		public GarroTixInstance Instance
		{
			// Requires a parent that implements IGarroTixInstanceElement and an instance
			// of type GarroTixInstance; with no parent this throws, unlike the explicit
			// interface version below, which returns null.
			get { return ((IGarroTixInstanceElement)Parent).Instance; }
		}
		IK2BInstance IK2BInstanceElement.Instance
		{
			get 
			{ 
				var parent = Parent;
				if (parent == null)
					return null;
				return ((IK2BInstanceElement)parent).Instance;
			}
		}
		public TData GetInstance<TData>() where TData : class
		{
			// The cast throws InvalidCastException when TData is not a type the instance can be
			// cast to.
			return (TData)(object)this.Instance;
		}
		public ComboActionElement Parent
		{
			get { return m_Parent ; }
			internal set { m_Parent = value; }
		}
		IGarroTixInstanceElement IGarroTixInstanceElement.Parent
		{
			get { return this.Parent ; }
		}

		IK2BInstanceElement IK2BInstanceElement.Parent
		{
			get { return this.Parent; }
		}

		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			return this.Clone();
		}
		internal string ElementName
		{
			get { return m_ElementName ; }
		}
		
		public string Name
		{
			get { return m_Name ; }
			// Any assignment, even of the default value, marks the property as explicitly set, so
			// the value is saved.
			set
			{
				m_Name = value;
				m_IsNameDefault = false;
			}
		}
		/// <summary>
		///<para>Gets the GX object associated to this action, resolving its reference when needed.</para>
		/// </summary>
		public KBObject  Gxobject
		{
			get
			{
				// Resolves the stored reference on first use and caches the result. If the object
				// is not found, the field stays null and the lookup runs again on the next call.
				if(m_Gxobject == null && m_GxobjectReference != null)
				{
					m_Gxobject = m_GxobjectReference.GetKBObject(Instance.Model);
					if(m_Gxobject == null)
					{
						return null;
					}
				}
				return m_Gxobject ; 
			}
			set
			{
				m_Gxobject = value;
				// Keeps the reference in step with the object so a save writes the current object;
				// a null object also clears the reference.
				m_GxobjectReference = value != null ? new KBObjectReference(value) : null;
				m_IsGxobjectDefault = false;
			}
		}
		
		/// <summary>
		/// <para>Gets the name of the GX object (or null) if it is not defined</para>
		/// </summary>
		public string GxobjectName 
		{ 
			get
			{
				if(Gxobject == null)
				{
					return null;
				}
				else
				{
					return Gxobject.Name;
				}
			}
		}
		public string Caption
		{
			get { return m_Caption ; }
			set
			{
				m_Caption = value;
				m_IsCaptionDefault = false;
			}
		}
		
		/// <summary>
		///<para>Gets the action condition value. This indicates whether the user is allowed to execute the action.</para>
		/// </summary>
		public string Condition
		{
			get { return m_Condition ; }
			set
			{
				m_Condition = value;
				m_IsConditionDefault = false;
			}
		}
		public string Target
		{
			get { return m_Target ; }
			set
			{
				m_Target = value;
				m_IsTargetDefault = false;
			}
		}
		
	    /// <summary>
		///<para>Code generator internal use</para>
		/// </summary>
		public bool  PopUpAutoresize
		{
			get { return m_PopUpAutoresize ; }
			set
			{
				m_PopUpAutoresize = value;
				m_IsPopUpAutoresizeDefault = false;
			}
		}
		
	    /// <summary>
		///<para>Code generator internal use</para>
		/// </summary>
		public string PopUpHeight
		{
			get { return m_PopUpHeight ; }
			set
			{
				m_PopUpHeight = value;
				m_IsPopUpHeightDefault = false;
			}
		}
		
	    /// <summary>
		///<para>Code generator internal use</para>
		/// </summary>
		public string PopUpWidth
		{
			get { return m_PopUpWidth ; }
			set
			{
				m_PopUpWidth = value;
				m_IsPopUpWidthDefault = false;
			}
		}
		
	    /// <summary>
		///<para>Code generator internal use - This property will indicate the type of row selection action will be.</para>
		/// </summary>
		public string RowSelection
		{
			get { return m_RowSelection ; }
			set
			{
				m_RowSelection = value;
				m_IsRowSelectionDefault = false;
			}
		}
		
	    /// <summary>
		///<para>Code generator internal use - Scope for the row selection of the ActionInCombo. In grid related actions, where this value is defined, all the selection features will depend on this property. Regarding standard transaction View related actions, the "All selected rows" value is not defined, by default.</para>
		/// </summary>
		public string RowSelectionScope
		{
			get { return m_RowSelectionScope ; }
			set
			{
				m_RowSelectionScope = value;
				m_IsRowSelectionScopeDefault = false;
			}
		}
		
		/// <summary>
		///<para>Indicates if the selected records must be cleared after action execution.</para>
		/// </summary>
		public bool  ClearSelectionAfterActionExecution
		{
			get { return m_ClearSelectionAfterActionExecution ; }
			set
			{
				m_ClearSelectionAfterActionExecution = value;
				m_IsClearSelectionAfterActionExecutionDefault = false;
			}
		}
		
	    /// <summary>
		///<para>Code generator internal use - Indicates idf an alert must ve shown when the action is raised in a grid without selecting rows. Only grid related actions are allowed to define this behavior. By default, the behavior is 'true'.</para>
		/// </summary>
		public bool  ErrorNotSelectedLines
		{
			get { return m_ErrorNotSelectedLines ; }
			set
			{
				m_ErrorNotSelectedLines = value;
				m_IsErrorNotSelectedLinesDefault = false;
			}
		}
		
	    /// <summary>
		///<para>Code generator internal use - Alert message to be show when the action is raised in a grid without selecting rows. Only grid related actions are allowed to define this message.</para>
		/// </summary>
		public string ErrorMessage
		{
			get { return m_ErrorMessage ; }
			set
			{
				m_ErrorMessage = value;
				m_IsErrorMessageDefault = false;
			}
		}
		
	    /// <summary>
		///<para>Code generator internal use - Gets whether the action choose to be displayed only if available. This comes from the ShowOnlyIfAvailable property.</para>
		/// </summary>
		public bool  ShowActionOnlyIfAvailable
		{
			get { return m_ShowActionOnlyIfAvailable ; }
			set
			{
				m_ShowActionOnlyIfAvailable = value;
				m_IsShowActionOnlyIfAvailableDefault = false;
			}
		}
		
		/// <summary>
		///<para>Code generator internal use - Code to by called at the begining of the action.</para>
		/// </summary>
		public string EventBeginCode
		{
			get { return m_EventBeginCode ; }
			set
			{
				m_EventBeginCode = value;
				m_IsEventBeginCodeDefault = false;
			}
		}
		
		/// <summary>
		///<para>Code generator internal use - Code to by called at the end of the action.</para>
		/// </summary>
		public string EventEndCode
		{
			get { return m_EventEndCode ; }
			set
			{
				m_EventEndCode = value;
				m_IsEventEndCodeDefault = false;
			}
		}
		
	    /// <summary>
		///<para>Code generator internal use - Entity name related to the action. It is used to execute security checks for GenXSecurity.</para>
		/// </summary>
		public string EntityName
		{
			get { return m_EntityName ; }
			set
			{
				m_EntityName = value;
				m_IsEntityNameDefault = false;
			}
		}
		
		public string TransactionName
		{
			get { return m_TransactionName ; }
			set
			{
				m_TransactionName = value;
				m_IsTransactionNameDefault = false;
			}
		}
		
	    /// <summary>
		///<para>Code generator internal use - Standard activity type. This is not defined in cases where the action having the same name of a standard security activity, does not represents a standard security activity.</para>
		/// </summary>
		public string StandardActivityType
		{
			get { return m_StandardActivityType ; }
			set
			{
				m_StandardActivityType = value;
				m_IsStandardActivityTypeDefault = false;
			}
		}
		
		/// <summary>
		///<para>This attribute is used if the target is of 'Activity' type. The default is ""</para>
		/// </summary>
		public string ActivityName
		{
			get { return m_ActivityName ; }
			set
			{
				m_ActivityName = value;
				m_IsActivityNameDefault = false;
			}
		}
		
	    /// <summary>
		///<para>Code generator internal use. Property to tell if after running an action, the grid has to be refreshed.</para>
		/// </summary>
		public bool  RefreshGrid
		{
			get { return m_RefreshGrid ; }
			set
			{
				m_RefreshGrid = value;
				m_IsRefreshGridDefault = false;
			}
		}

		public ArgumentsElement Arguments
		{
		#region Generated
			get { return m_Arguments; }
			set
			{
				m_Arguments = value;
				// Links the arguments back to this element; assigning null leaves no parent to
				// update.
				if(m_Arguments != null)
			 	m_Arguments.Parent = this;
            }
		#endregion
		}
	
		public string InternalPath
		{
			get { return m_InternalPath ; }
			internal set { m_InternalPath = value; }
		}		

		#region Element Load & Save

		internal void LoadFrom(PatternInstanceElement element)
		{
		#region Generated
			InternalPath = element.InternalPath;
			if(element == null)
			{
				throw new ArgumentNullException("element");
			}
			if(element.Type != "ActionInCombo")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "ActionInCombo"));
			}
			// Resets every field, including the resolved GX object and the arguments, so nothing
			// from a previous load survives when the element has no "arguments" child.
			Initialize();
			m_ElementName = element.Name;
			m_Name = element.Attributes.GetPropertyValue<string>("name");
			m_IsNameDefault = element.Attributes.IsPropertyDefault("name");
			// Only the reference is loaded; the KBObject is resolved lazily by the Gxobject getter
			// against the instance model.
			m_GxobjectReference = element.Attributes.GetPropertyValue<Artech.Architecture.Common.Objects.KBObjectReference>("gxobjectReference");
			// The default flag is read from "gxobject" while the value comes from
			// "gxobjectReference".
			m_IsGxobjectDefault = element.Attributes.IsPropertyDefault("gxobject");
			m_Caption = element.Attributes.GetPropertyValue<string>("caption");
			m_IsCaptionDefault = element.Attributes.IsPropertyDefault("caption");
			m_Condition = element.Attributes.GetPropertyValue<string>("condition");
			m_IsConditionDefault = element.Attributes.IsPropertyDefault("condition");
			m_Target = element.Attributes.GetPropertyValue<string>("target");
			m_IsTargetDefault = element.Attributes.IsPropertyDefault("target");
			m_PopUpAutoresize = element.Attributes.GetPropertyValue<bool>("popUpAutoresize");
			m_IsPopUpAutoresizeDefault = element.Attributes.IsPropertyDefault("popUpAutoresize");
			m_PopUpHeight = element.Attributes.GetPropertyValue<string>("popUpHeight");
			m_IsPopUpHeightDefault = element.Attributes.IsPropertyDefault("popUpHeight");
			m_PopUpWidth = element.Attributes.GetPropertyValue<string>("popUpWidth");
			m_IsPopUpWidthDefault = element.Attributes.IsPropertyDefault("popUpWidth");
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
			m_EventBeginCode = element.Attributes.GetPropertyValue<string>("EventBeginCode");
			m_IsEventBeginCodeDefault = element.Attributes.IsPropertyDefault("EventBeginCode");
			m_EventEndCode = element.Attributes.GetPropertyValue<string>("EventEndCode");
			m_IsEventEndCodeDefault = element.Attributes.IsPropertyDefault("EventEndCode");
			m_EntityName = element.Attributes.GetPropertyValue<string>("entityName");
			m_IsEntityNameDefault = element.Attributes.IsPropertyDefault("entityName");
			m_TransactionName = element.Attributes.GetPropertyValue<string>("transactionName");
			m_IsTransactionNameDefault = element.Attributes.IsPropertyDefault("transactionName");
			m_StandardActivityType = element.Attributes.GetPropertyValue<string>("standardActivityType");
			m_IsStandardActivityTypeDefault = element.Attributes.IsPropertyDefault("standardActivityType");
			m_ActivityName = element.Attributes.GetPropertyValue<string>("activityName");
			m_IsActivityNameDefault = element.Attributes.IsPropertyDefault("activityName");
			m_RefreshGrid = element.Attributes.GetPropertyValue<bool>("refreshGrid");
			m_IsRefreshGridDefault = element.Attributes.IsPropertyDefault("refreshGrid");
			// Only a child named "arguments" is read and any other child is ignored; if several
			// exist, the last one loaded wins.
			foreach(PatternInstanceElement childElement in element.Children)
			{
				string name = childElement.Name;
			if(name == "arguments")
				{
					ArgumentsElement child = new ArgumentsElement();child.LoadFrom(childElement);
					// Goes through the property setter so the loaded arguments get this element as
					// their parent.
					Arguments = child;
				}
			}
			// Keeps the loaded element so ItemProperties can read its attributes; until a load
			// runs, m_element is null and ItemProperties throws.
			OnLoadedFrom(element);
			#endregion
		}
		
		private void OnLoadedFrom(PatternInstanceElement element)
		{
			m_element = element;
		}

		internal void SaveTo(PatternInstanceElement element)
		{
		#region Generated
			if(element == null)
			{
				throw new ArgumentNullException("element");
			}
			if(element.Type != "ActionInCombo")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "ActionInCombo"));
			}
			// Clears the target element first, so attributes or "arguments" children from an
			// earlier save are not left beside the new ones.
			element.Initialize();
			// The serializing flag is raised for the whole write and reset at the end; any
			// attribute write added later belongs between this line and the reset.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			SaveAttribute(element, "name", m_Name, m_IsNameDefault);
			SaveAttribute(element, "gxobjectReference", m_GxobjectReference, m_IsGxobjectDefault);
			SaveAttribute(element, "caption", m_Caption, m_IsCaptionDefault);
			SaveAttribute(element, "condition", m_Condition, m_IsConditionDefault);
			SaveAttribute(element, "target", m_Target, m_IsTargetDefault);
			SaveAttribute(element, "popUpAutoresize", m_PopUpAutoresize, m_IsPopUpAutoresizeDefault);
			SaveAttribute(element, "popUpHeight", m_PopUpHeight, m_IsPopUpHeightDefault);
			SaveAttribute(element, "popUpWidth", m_PopUpWidth, m_IsPopUpWidthDefault);
			SaveAttribute(element, "rowSelection", m_RowSelection, m_IsRowSelectionDefault);
			SaveAttribute(element, "rowSelectionScope", m_RowSelectionScope, m_IsRowSelectionScopeDefault);
			SaveAttribute(element, "clearSelectionAfterActionExecution", m_ClearSelectionAfterActionExecution, m_IsClearSelectionAfterActionExecutionDefault);
			SaveAttribute(element, "errorNotSelectedLines", m_ErrorNotSelectedLines, m_IsErrorNotSelectedLinesDefault);
			SaveAttribute(element, "errorMessage", m_ErrorMessage, m_IsErrorMessageDefault);
			SaveAttribute(element, "showActionOnlyIfAvailable", m_ShowActionOnlyIfAvailable, m_IsShowActionOnlyIfAvailableDefault);
			SaveAttribute(element, "EventBeginCode", m_EventBeginCode, m_IsEventBeginCodeDefault);
			SaveAttribute(element, "EventEndCode", m_EventEndCode, m_IsEventEndCodeDefault);
			SaveAttribute(element, "entityName", m_EntityName, m_IsEntityNameDefault);
			SaveAttribute(element, "transactionName", m_TransactionName, m_IsTransactionNameDefault);
			SaveAttribute(element, "standardActivityType", m_StandardActivityType, m_IsStandardActivityTypeDefault);
			SaveAttribute(element, "activityName", m_ActivityName, m_IsActivityNameDefault);
			SaveAttribute(element, "refreshGrid", m_RefreshGrid, m_IsRefreshGridDefault);
			if(m_Arguments != null)
			{
				// A fresh "arguments" child is added only when arguments exist, so an action
				// without arguments saves no child at all.
				PatternInstanceElement child = element.Children.AddNewElement("arguments");
				m_Arguments.SaveTo(child);
			}
			InternalPath = element.InternalPath;
			// Resets the flag raised at the start of the save, so the element no longer reports
			// that it is serializing.
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		#endregion
		}
		
		/// <summary>
		/// Writes an attribute only when it has a value and is not marked default, so defaulted
		/// properties stay unset in the element and reload through the element's own defaults
		/// rather than as stored copies.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if(attValue != null && !isAttDefault)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}
		#endregion
		
		/// <summary>
		/// Copies through the public setters, so every property of the clone is marked non-default
		/// and a later save writes all values explicitly. Parent and InternalPath are not copied.
		/// </summary>
		public ActionInComboElement Clone()
		{
		#region Generated
			ActionInComboElement elem = new ActionInComboElement();
			elem.Name = Name;
			// Reading Gxobject resolves the reference against this element's instance model, so
			// this element needs a parent when it holds an unresolved reference.
			elem.Gxobject = Gxobject;
			elem.Caption = Caption;
			elem.Condition = Condition;
			elem.Target = Target;
			elem.PopUpAutoresize = PopUpAutoresize;
			elem.PopUpHeight = PopUpHeight;
			elem.PopUpWidth = PopUpWidth;
			elem.RowSelection = RowSelection;
			elem.RowSelectionScope = RowSelectionScope;
			elem.ClearSelectionAfterActionExecution = ClearSelectionAfterActionExecution;
			elem.ErrorNotSelectedLines = ErrorNotSelectedLines;
			elem.ErrorMessage = ErrorMessage;
			elem.ShowActionOnlyIfAvailable = ShowActionOnlyIfAvailable;
			elem.EventBeginCode = EventBeginCode;
			elem.EventEndCode = EventEndCode;
			elem.EntityName = EntityName;
			elem.TransactionName = TransactionName;
			elem.StandardActivityType = StandardActivityType;
			elem.ActivityName = ActivityName;
			elem.RefreshGrid = RefreshGrid;
			if(Arguments != null)
			{
				// Arguments are cloned rather than shared, and the setter makes the clone their
				// parent.
				elem.Arguments = Arguments.Clone();
			}
			return elem;
			#endregion
		}
		
		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return this.Clone();
		}
		
		/// <summary>
		/// Consumes the path list in place: each level removes its first segment before passing the
		/// rest down. An empty path returns this element.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			#region Generated
			if (path.Count == 0)
				return this;

			string childName;
			int childIndex;

			GarroTixInstance.ParseChildPath(path[0], out childName, out childIndex);
			path.RemoveAt(0);
			if(childName == "arguments")
			{
				// A valid "arguments" segment on an action with no arguments yields null instead
				// of an exception.
				return Arguments == null ? null : Arguments.GetElement(path);
			}
			// Any child name other than "arguments" is rejected.
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, this.GetType()));
			#endregion
		}
		
		#region Misc.

		public override string ToString()
		{
		    #region Default
			// The action name is used as the display text; an unnamed action shows an empty
			// string.
			return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}", Name);
			#endregion
		}

		#endregion
	}
	
}
