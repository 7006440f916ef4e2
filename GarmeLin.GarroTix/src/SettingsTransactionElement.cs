/*
 * Holds the per-transaction settings of the GarroTix pattern, reads them from a pattern instance
 * element and writes them back to one. Each setting is a pair of fields: the value and a flag that
 * says whether the value is still the default. Initialize sets every pair to its default value
 * with the flag true. LoadFrom takes both parts of each pair from the element's attributes. The
 * public setters clear the flag. SaveTo writes an attribute only when its flag is false. A
 * collection of automatic rule template children is kept alongside: each added child gets this
 * object as its Parent, and the children are loaded, saved, cloned and located by path together
 * with the parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Properties;
using Artech.Common.Collections;
using Artech.Packages.Patterns;

namespace GarmeLin.GarroTix
{
	#region Subelement Transaction

	/// <summary>
	/// Settings node of type "Transaction" under a GarroTixSettings parent. Defaults appear twice,
	/// in the field initializers and again in Initialize, so a change to any default must be made
	/// in both places to stay consistent.
	/// </summary>
	public class SettingsTransactionElement : IGarroTixSettingsElement
	{
		#region "Fields"

		/// <summary>
		/// Name taken from the loaded element. It is "&lt;Unknown&gt;" until LoadFrom runs and is
		/// never written by SaveTo.
		/// </summary>
		protected string m_ElementName;

		/// <summary>
		/// From here on, each setting field is followed by an m_Is...Default flag. While the flag
		/// is true, SaveTo skips that attribute, so the stored element keeps no explicit value for
		/// it.
		/// </summary>
		bool m_EnableUniversalSearch = false;
		bool m_IsEnableUniversalSearchDefault = true;
		bool m_Searchable = false;
		bool m_IsSearchableDefault = true;
		string m_UpdateTransaction = "Apply ES Style";
		bool m_IsUpdateTransactionDefault = true;
		string m_AfterInsertAction = "EntityManager";
		bool m_IsAfterInsertActionDefault = true;
		string m_AfterUpdateAction = "Return to Caller";
		bool m_IsAfterUpdateActionDefault = true;
		string m_AfterDeleteAction = "Return to Caller";
		bool m_IsAfterDeleteActionDefault = true;
		bool m_ForceNextTabOnParalelTransaction = true;
		bool m_IsForceNextTabOnParalelTransactionDefault = true;
		bool m_AllowNextTabOnUpdate = true;
		bool m_IsAllowNextTabOnUpdateDefault = true;
		bool m_GenerateSlotsForFK = true;
		bool m_IsGenerateSlotsForFKDefault = true;
		bool m_GenerateFixedSlotForParm = false;
		bool m_IsGenerateFixedSlotForParmDefault = true;
		bool m_GenerateFixedSlotForKey = true;
		bool m_IsGenerateFixedSlotForKeyDefault = true;
		bool m_GenerateFixedSlotForCancelEvent = true;
		bool m_IsGenerateFixedSlotForCancelEventDefault = true;
		bool m_GenerateGetContextForBC = false;
		bool m_IsGenerateGetContextForBCDefault = true;
		bool m_GenerateCheckButton = false;
		bool m_IsGenerateCheckButtonDefault = true;
		bool m_GenerateGxRemoveVariableInWebForm = false;
		bool m_IsGenerateGxRemoveVariableInWebFormDefault = true;
		bool m_CheckSecurityInBC = false;
		bool m_IsCheckSecurityInBCDefault = true;
		string m_NotAuthorizedInBCErrorMessage = "K2BT_NotAuthorizedTransaction";
		bool m_IsNotAuthorizedInBCErrorMessageDefault = true;
		bool m_GenerateAfterTrnMessages = false;
		bool m_IsGenerateAfterTrnMessagesDefault = true;
		string m_AfterInsertMessage = "";
		bool m_IsAfterInsertMessageDefault = true;
		string m_AfterUpdateMessage = "";
		bool m_IsAfterUpdateMessageDefault = true;
		string m_AfterDeleteMessage = "";
		bool m_IsAfterDeleteMessageDefault = true;
		string m_DefaultEditMode = "Standard";
		bool m_IsDefaultEditModeDefault = true;
		string m_DefaultDisplayTitle = "";
		bool m_IsDefaultDisplayTitleDefault = true;
		string m_DefaultInsertTitle = "K2BT_InsertTransactionTitle";
		bool m_IsDefaultInsertTitleDefault = true;
		string m_DefaultUpdateTitle = "K2BT_UpdateTransactionTitle";
		bool m_IsDefaultUpdateTitleDefault = true;
		string m_DefaultDeleteTitle = "K2BT_DeleteTransactionTitle";
		bool m_IsDefaultDeleteTitleDefault = true;
		bool m_DefaultPopUpAutoresize = true;
		bool m_IsDefaultPopUpAutoresizeDefault = true;
		int m_DefaultPopUpWidth = 650;
		bool m_IsDefaultPopUpWidthDefault = true;
		int m_DefaultPopUpHeight = 430;
		bool m_IsDefaultPopUpHeightDefault = true;
		bool m_IncludeMoreInformationAction = true;
		bool m_IsIncludeMoreInformationActionDefault = true;
		string m_MoreInformationActionCaption = "K2BT_MoreInformation";
		bool m_IsMoreInformationActionCaptionDefault = true;
		string m_NoItemSelectedDefaultCaption = "K2BT_SelectARecord";
		bool m_IsNoItemSelectedDefaultCaptionDefault = true;
		string m_DisplayActionInPopUp = "OnlyIfEntityManagerDoesNotExist";
		bool m_IsDisplayActionInPopUpDefault = true;
		string m_UseComponentInDisplayAction = "Always";
		bool m_IsUseComponentInDisplayActionDefault = true;
		bool m_GenerateErrorViewerClassRules = false;
		bool m_IsGenerateErrorViewerClassRulesDefault = true;
		bool m_GeneratePromptRules = true;
		bool m_IsGeneratePromptRulesDefault = true;
		bool m_AllowEventSubscription = false;
		bool m_IsAllowEventSubscriptionDefault = true;
		bool m_AllowUserComments = false;
		bool m_IsAllowUserCommentsDefault = true;
		bool m_HideCancelButtonInDisplayMode = true;
		bool m_IsHideCancelButtonInDisplayModeDefault = true;
		/// <summary>
		/// Child templates. The collection is created in Initialize and its ItemAdded event is
		/// hooked there, so every add path sets the child's Parent.
		/// </summary>
		BaseCollection<SettingsAutomaticRuleTemplateElement> m_AutomaticRuleTemplates;
		/// <summary>
		/// Owning settings object. Only internal code assigns it, and Initialize does not reset it.
		/// </summary>
		GarroTixSettings m_Parent;
		/// <summary>
		/// Copied from the element on every LoadFrom and SaveTo call, and used to identify where
		/// this node lives inside the pattern instance.
		/// </summary>
		string m_InternalPath;

		#endregion "Fields"

		#region "Constructors"

		/// <summary>
		/// Runs Initialize, so a new instance holds all defaults, an empty template collection and
		/// the name "&lt;Unknown&gt;".
		/// </summary>
		public SettingsTransactionElement()
		{
			Initialize();
		}

		#endregion "Constructors"

		#region "Public methods"

		/// <summary>
		/// Restores every setting and flag to its default and replaces the template collection with
		/// a new, empty one. Templates added before the call are dropped, not cleared in place.
		/// LoadFrom relies on this, so loading twice into the same object does not accumulate
		/// children. Parent and InternalPath are left untouched.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_EnableUniversalSearch = false;
			m_IsEnableUniversalSearchDefault = true;
			m_Searchable = false;
			m_IsSearchableDefault = true;
			m_UpdateTransaction = "Apply ES Style";
			m_IsUpdateTransactionDefault = true;
			m_AfterInsertAction = "EntityManager";
			m_IsAfterInsertActionDefault = true;
			m_AfterUpdateAction = "Return to Caller";
			m_IsAfterUpdateActionDefault = true;
			m_AfterDeleteAction = "Return to Caller";
			m_IsAfterDeleteActionDefault = true;
			m_ForceNextTabOnParalelTransaction = true;
			m_IsForceNextTabOnParalelTransactionDefault = true;
			m_AllowNextTabOnUpdate = true;
			m_IsAllowNextTabOnUpdateDefault = true;
			m_GenerateSlotsForFK = true;
			m_IsGenerateSlotsForFKDefault = true;
			m_GenerateFixedSlotForParm = false;
			m_IsGenerateFixedSlotForParmDefault = true;
			m_GenerateFixedSlotForKey = true;
			m_IsGenerateFixedSlotForKeyDefault = true;
			m_GenerateFixedSlotForCancelEvent = true;
			m_IsGenerateFixedSlotForCancelEventDefault = true;
			m_GenerateGetContextForBC = false;
			m_IsGenerateGetContextForBCDefault = true;
			m_GenerateCheckButton = false;
			m_IsGenerateCheckButtonDefault = true;
			m_GenerateGxRemoveVariableInWebForm = false;
			m_IsGenerateGxRemoveVariableInWebFormDefault = true;
			m_CheckSecurityInBC = false;
			m_IsCheckSecurityInBCDefault = true;
			m_NotAuthorizedInBCErrorMessage = "K2BT_NotAuthorizedTransaction";
			m_IsNotAuthorizedInBCErrorMessageDefault = true;
			m_GenerateAfterTrnMessages = false;
			m_IsGenerateAfterTrnMessagesDefault = true;
			m_AfterInsertMessage = "";
			m_IsAfterInsertMessageDefault = true;
			m_AfterUpdateMessage = "";
			m_IsAfterUpdateMessageDefault = true;
			m_AfterDeleteMessage = "";
			m_IsAfterDeleteMessageDefault = true;
			m_DefaultEditMode = "Standard";
			m_IsDefaultEditModeDefault = true;
			m_DefaultDisplayTitle = "";
			m_IsDefaultDisplayTitleDefault = true;
			m_DefaultInsertTitle = "K2BT_InsertTransactionTitle";
			m_IsDefaultInsertTitleDefault = true;
			m_DefaultUpdateTitle = "K2BT_UpdateTransactionTitle";
			m_IsDefaultUpdateTitleDefault = true;
			m_DefaultDeleteTitle = "K2BT_DeleteTransactionTitle";
			m_IsDefaultDeleteTitleDefault = true;
			m_DefaultPopUpAutoresize = true;
			m_IsDefaultPopUpAutoresizeDefault = true;
			m_DefaultPopUpWidth = 650;
			m_IsDefaultPopUpWidthDefault = true;
			m_DefaultPopUpHeight = 430;
			m_IsDefaultPopUpHeightDefault = true;
			m_IncludeMoreInformationAction = true;
			m_IsIncludeMoreInformationActionDefault = true;
			m_MoreInformationActionCaption = "K2BT_MoreInformation";
			m_IsMoreInformationActionCaptionDefault = true;
			m_NoItemSelectedDefaultCaption = "K2BT_SelectARecord";
			m_IsNoItemSelectedDefaultCaptionDefault = true;
			m_DisplayActionInPopUp = "OnlyIfEntityManagerDoesNotExist";
			m_IsDisplayActionInPopUpDefault = true;
			m_UseComponentInDisplayAction = "Always";
			m_IsUseComponentInDisplayActionDefault = true;
			m_GenerateErrorViewerClassRules = false;
			m_IsGenerateErrorViewerClassRulesDefault = true;
			m_GeneratePromptRules = true;
			m_IsGeneratePromptRulesDefault = true;
			m_AllowEventSubscription = false;
			m_IsAllowEventSubscriptionDefault = true;
			m_AllowUserComments = false;
			m_IsAllowUserCommentsDefault = true;
			m_HideCancelButtonInDisplayMode = true;
			m_IsHideCancelButtonInDisplayModeDefault = true;
			// A fresh collection is created on every call. The handler must be attached to each
			// new instance, or templates added later would have no Parent.
			m_AutomaticRuleTemplates = new BaseCollection<SettingsAutomaticRuleTemplateElement>();
			m_AutomaticRuleTemplates.ItemAdded += AutomaticRuleTemplates_ItemAdded;
		}

		#endregion "Public methods"

		#region "Public properties"

		/// <summary>
		/// Reaches the root settings through the parent's interface implementation. When Parent is
		/// null the member access throws NullReferenceException, so this is usable only after the
		/// parent link has been assigned.
		/// </summary>
		public GarroTixSettings Settings
		{
			get { return ((IGarroTixSettingsElement)Parent).Settings; }
		}

		public GarroTixSettings Parent
		{
			get { return m_Parent; }
			// Assigned only from within the assembly, normally by the owning settings object when
			// it adopts this element.
			internal set { m_Parent = value; }
		}

		#endregion "Public properties"

		#region "Internal properties"

		/// <summary>
		/// Explicit interface form that exposes the typed parent as the general element interface,
		/// so generic code can walk upward.
		/// </summary>
		IGarroTixSettingsElement IGarroTixSettingsElement.Parent
		{
			get { return Parent; }
		}

		/// <summary>
		/// Internal read-only access to the name captured by LoadFrom.
		/// </summary>
		internal string ElementName
		{
			get { return m_ElementName; }
		}

		#endregion "Internal properties"

		#region "Settings: Properties"

		/// <summary>
		/// Every setter below follows the same rule. Any assignment clears the default flag, even
		/// if the new value equals the default. For example, setting EnableUniversalSearch = false,
		/// which is already the default, still makes SaveTo write enableUniversalSearch = false.
		/// </summary>
		public bool EnableUniversalSearch
		{
			get { return m_EnableUniversalSearch; }
			set
			{
				m_EnableUniversalSearch = value;
				m_IsEnableUniversalSearchDefault = false;
			}
		}

		public bool Searchable
		{
			get { return m_Searchable; }
			set
			{
				m_Searchable = value;
				m_IsSearchableDefault = false;
			}
		}

		/// <summary>
		/// Expected values are the strings in UpdateTransactionValue, and the default is
		/// ApplyESStyle. The setter accepts any string without checking it.
		/// </summary>
		public string UpdateTransaction
		{
			get { return m_UpdateTransaction; }
			set
			{
				m_UpdateTransaction = value;
				m_IsUpdateTransactionDefault = false;
			}
		}

		/// <summary>
		/// Values come from AfterInsertActionValue. The default "EntityManager" differs from the
		/// update and delete defaults, which are "Return to Caller".
		/// </summary>
		public string AfterInsertAction
		{
			get { return m_AfterInsertAction; }
			set
			{
				m_AfterInsertAction = value;
				m_IsAfterInsertActionDefault = false;
			}
		}

		public string AfterUpdateAction
		{
			get { return m_AfterUpdateAction; }
			set
			{
				m_AfterUpdateAction = value;
				m_IsAfterUpdateActionDefault = false;
			}
		}

		/// <summary>
		/// AfterDeleteActionValue offers only None and ReturnToCaller. It has no EntityManager
		/// entry, unlike the insert and update variants.
		/// </summary>
		public string AfterDeleteAction
		{
			get { return m_AfterDeleteAction; }
			set
			{
				m_AfterDeleteAction = value;
				m_IsAfterDeleteActionDefault = false;
			}
		}

		public bool ForceNextTabOnParalelTransaction
		{
			get { return m_ForceNextTabOnParalelTransaction; }
			set
			{
				m_ForceNextTabOnParalelTransaction = value;
				m_IsForceNextTabOnParalelTransactionDefault = false;
			}
		}

		public bool AllowNextTabOnUpdate
		{
			get { return m_AllowNextTabOnUpdate; }
			set
			{
				m_AllowNextTabOnUpdate = value;
				m_IsAllowNextTabOnUpdateDefault = false;
			}
		}

		public bool GenerateSlotsForFK
		{
			get { return m_GenerateSlotsForFK; }
			set
			{
				m_GenerateSlotsForFK = value;
				m_IsGenerateSlotsForFKDefault = false;
			}
		}

		public bool GenerateFixedSlotForParm
		{
			get { return m_GenerateFixedSlotForParm; }
			set
			{
				m_GenerateFixedSlotForParm = value;
				m_IsGenerateFixedSlotForParmDefault = false;
			}
		}

		public bool GenerateFixedSlotForKey
		{
			get { return m_GenerateFixedSlotForKey; }
			set
			{
				m_GenerateFixedSlotForKey = value;
				m_IsGenerateFixedSlotForKeyDefault = false;
			}
		}

		public bool GenerateFixedSlotForCancelEvent
		{
			get { return m_GenerateFixedSlotForCancelEvent; }
			set
			{
				m_GenerateFixedSlotForCancelEvent = value;
				m_IsGenerateFixedSlotForCancelEventDefault = false;
			}
		}

		public bool GenerateGetContextForBC
		{
			get { return m_GenerateGetContextForBC; }
			set
			{
				m_GenerateGetContextForBC = value;
				m_IsGenerateGetContextForBCDefault = false;
			}
		}

		public bool GenerateCheckButton
		{
			get { return m_GenerateCheckButton; }
			set
			{
				m_GenerateCheckButton = value;
				m_IsGenerateCheckButtonDefault = false;
			}
		}

		public bool GenerateGxRemoveVariableInWebForm
		{
			get { return m_GenerateGxRemoveVariableInWebForm; }
			set
			{
				m_GenerateGxRemoveVariableInWebForm = value;
				m_IsGenerateGxRemoveVariableInWebFormDefault = false;
			}
		}

		/// <summary>
		/// Paired with NotAuthorizedInBCErrorMessage below. The two are stored independently, and
		/// nothing here ties one to the other.
		/// </summary>
		public bool CheckSecurityInBC
		{
			get { return m_CheckSecurityInBC; }
			set
			{
				m_CheckSecurityInBC = value;
				m_IsCheckSecurityInBCDefault = false;
			}
		}

		public string NotAuthorizedInBCErrorMessage
		{
			get { return m_NotAuthorizedInBCErrorMessage; }
			set
			{
				m_NotAuthorizedInBCErrorMessage = value;
				m_IsNotAuthorizedInBCErrorMessageDefault = false;
			}
		}

		public bool GenerateAfterTrnMessages
		{
			get { return m_GenerateAfterTrnMessages; }
			set
			{
				m_GenerateAfterTrnMessages = value;
				m_IsGenerateAfterTrnMessagesDefault = false;
			}
		}

		/// <summary>
		/// The three message strings default to empty. An explicitly set empty string is still
		/// written by SaveTo, because SaveAttribute skips only null values.
		/// </summary>
		public string AfterInsertMessage
		{
			get { return m_AfterInsertMessage; }
			set
			{
				m_AfterInsertMessage = value;
				m_IsAfterInsertMessageDefault = false;
			}
		}

		public string AfterUpdateMessage
		{
			get { return m_AfterUpdateMessage; }
			set
			{
				m_AfterUpdateMessage = value;
				m_IsAfterUpdateMessageDefault = false;
			}
		}

		public string AfterDeleteMessage
		{
			get { return m_AfterDeleteMessage; }
			set
			{
				m_AfterDeleteMessage = value;
				m_IsAfterDeleteMessageDefault = false;
			}
		}

		/// <summary>
		/// Expected values are the DefaultEditModeValue constants. Note that "Master Detail"
		/// contains a space, so comparisons must use the constant rather than a hand-typed name.
		/// </summary>
		public string DefaultEditMode
		{
			get { return m_DefaultEditMode; }
			set
			{
				m_DefaultEditMode = value;
				m_IsDefaultEditModeDefault = false;
			}
		}

		public string DefaultDisplayTitle
		{
			get { return m_DefaultDisplayTitle; }
			set
			{
				m_DefaultDisplayTitle = value;
				m_IsDefaultDisplayTitleDefault = false;
			}
		}

		public string DefaultInsertTitle
		{
			get { return m_DefaultInsertTitle; }
			set
			{
				m_DefaultInsertTitle = value;
				m_IsDefaultInsertTitleDefault = false;
			}
		}

		public string DefaultUpdateTitle
		{
			get { return m_DefaultUpdateTitle; }
			set
			{
				m_DefaultUpdateTitle = value;
				m_IsDefaultUpdateTitleDefault = false;
			}
		}

		public string DefaultDeleteTitle
		{
			get { return m_DefaultDeleteTitle; }
			set
			{
				m_DefaultDeleteTitle = value;
				m_IsDefaultDeleteTitleDefault = false;
			}
		}

		public bool DefaultPopUpAutoresize
		{
			get { return m_DefaultPopUpAutoresize; }
			set
			{
				m_DefaultPopUpAutoresize = value;
				m_IsDefaultPopUpAutoresizeDefault = false;
			}
		}

		/// <summary>
		/// Stored as a plain int with no range check. Zero or negative values are accepted and
		/// saved as given. The default is 650, with height 430.
		/// </summary>
		public int DefaultPopUpWidth
		{
			get { return m_DefaultPopUpWidth; }
			set
			{
				m_DefaultPopUpWidth = value;
				m_IsDefaultPopUpWidthDefault = false;
			}
		}

		public int DefaultPopUpHeight
		{
			get { return m_DefaultPopUpHeight; }
			set
			{
				m_DefaultPopUpHeight = value;
				m_IsDefaultPopUpHeightDefault = false;
			}
		}

		public bool IncludeMoreInformationAction
		{
			get { return m_IncludeMoreInformationAction; }
			set
			{
				m_IncludeMoreInformationAction = value;
				m_IsIncludeMoreInformationActionDefault = false;
			}
		}

		public string MoreInformationActionCaption
		{
			get { return m_MoreInformationActionCaption; }
			set
			{
				m_MoreInformationActionCaption = value;
				m_IsMoreInformationActionCaptionDefault = false;
			}
		}

		public string NoItemSelectedDefaultCaption
		{
			get { return m_NoItemSelectedDefaultCaption; }
			set
			{
				m_NoItemSelectedDefaultCaption = value;
				m_IsNoItemSelectedDefaultCaptionDefault = false;
			}
		}

		/// <summary>
		/// Values come from DisplayActionInPopUpValue, and the default is
		/// "OnlyIfEntityManagerDoesNotExist". UseComponentInDisplayAction shares the same value set
		/// but defaults to "Always".
		/// </summary>
		public string DisplayActionInPopUp
		{
			get { return m_DisplayActionInPopUp; }
			set
			{
				m_DisplayActionInPopUp = value;
				m_IsDisplayActionInPopUpDefault = false;
			}
		}

		public string UseComponentInDisplayAction
		{
			get { return m_UseComponentInDisplayAction; }
			set
			{
				m_UseComponentInDisplayAction = value;
				m_IsUseComponentInDisplayActionDefault = false;
			}
		}

		public bool GenerateErrorViewerClassRules
		{
			get { return m_GenerateErrorViewerClassRules; }
			set
			{
				m_GenerateErrorViewerClassRules = value;
				m_IsGenerateErrorViewerClassRulesDefault = false;
			}
		}

		public bool GeneratePromptRules
		{
			get { return m_GeneratePromptRules; }
			set
			{
				m_GeneratePromptRules = value;
				m_IsGeneratePromptRulesDefault = false;
			}
		}

		public bool AllowEventSubscription
		{
			get { return m_AllowEventSubscription; }
			set
			{
				m_AllowEventSubscription = value;
				m_IsAllowEventSubscriptionDefault = false;
			}
		}

		public bool AllowUserComments
		{
			get { return m_AllowUserComments; }
			set
			{
				m_AllowUserComments = value;
				m_IsAllowUserCommentsDefault = false;
			}
		}

		public bool HideCancelButtonInDisplayMode
		{
			get { return m_HideCancelButtonInDisplayMode; }
			set
			{
				m_HideCancelButtonInDisplayMode = value;
				m_IsHideCancelButtonInDisplayModeDefault = false;
			}
		}

		/// <summary>
		/// Returns the live collection rather than a copy. Items added through it also raise
		/// ItemAdded and get this element as their Parent.
		/// </summary>
		public IBaseCollection<SettingsAutomaticRuleTemplateElement> AutomaticRuleTemplates
		{
			get { return m_AutomaticRuleTemplates; }
		}

		/// <summary>
		/// Creates an unnamed template and adds it. The ItemAdded handler sets its Parent before
		/// the method returns it.
		/// </summary>
		public SettingsAutomaticRuleTemplateElement AddAutomaticRuleTemplate()
		{
			SettingsAutomaticRuleTemplateElement newSettingsAutomaticRuleTemplateElement = new SettingsAutomaticRuleTemplateElement();
			m_AutomaticRuleTemplates.Add(newSettingsAutomaticRuleTemplateElement);
			return newSettingsAutomaticRuleTemplateElement;
		}

		/// <summary>
		/// Same as the parameterless overload but passes the name to the template's constructor. No
		/// check is made for an existing template with that name, so duplicates can be added.
		/// </summary>
		public SettingsAutomaticRuleTemplateElement AddAutomaticRuleTemplate(string name)
		{
			SettingsAutomaticRuleTemplateElement newSettingsAutomaticRuleTemplateElement = new SettingsAutomaticRuleTemplateElement(name);
			m_AutomaticRuleTemplates.Add(newSettingsAutomaticRuleTemplateElement);
			return newSettingsAutomaticRuleTemplateElement;
		}

		/// <summary>
		/// Searches the templates with a case-sensitive string equality on Name. A null name
		/// matches templates whose Name is null.
		/// </summary>
		public SettingsAutomaticRuleTemplateElement FindAutomaticRuleTemplate(string name)
		{
			return AutomaticRuleTemplates.Find(delegate(SettingsAutomaticRuleTemplateElement automaticRuleTemplateElement)
			{
				return automaticRuleTemplateElement.Name == name;
			});
		}
		/// <summary>
		/// Runs for every addition to the current collection, including those made by LoadFrom and
		/// Clone, and links the new child back to this element.
		/// </summary>
		private void AutomaticRuleTemplates_ItemAdded(object sender, CollectionItemEventArgs<SettingsAutomaticRuleTemplateElement> e)
		{
			e.Data.Parent = this;
		}

		#endregion "Settings: Properties"

		#region "Internal properties"

		/// <summary>
		/// Public to read, internal to write. It is refreshed by LoadFrom and SaveTo.
		/// </summary>
		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}
		#endregion "Internal properties"

		#region "Load and Save"

		/// <summary>
		/// Rebuilds this object from a pattern element of type "Transaction". A null element throws
		/// ArgumentNullException, and a wrong type throws PatternInstanceException. Otherwise every
		/// setting is reset and then read back from the element's attributes.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			// This is assigned before the type check, so a rejected element still leaves its
			// InternalPath on this object.
			InternalPath = element.InternalPath;

			if (element.Type != "Transaction")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "Transaction"));
			}
			// Resetting first means that settings and children from a previous load never leak
			// into this one. It also resets m_ElementName, which the next line overwrites.
			Initialize();
			m_ElementName = element.Name;

			// Each setting reads its value and its default flag from the same attribute key. The
			// keys must match those used in SaveTo exactly, including case: some start lowercase
			// ("enableUniversalSearch", "searchable", "afterInsertAction") and some uppercase
			// ("UpdateTransaction").
			m_EnableUniversalSearch = element.Attributes.GetPropertyValue<bool>("enableUniversalSearch");
			m_IsEnableUniversalSearchDefault = element.Attributes.IsPropertyDefault("enableUniversalSearch");

			m_Searchable = element.Attributes.GetPropertyValue<bool>("searchable");
			m_IsSearchableDefault = element.Attributes.IsPropertyDefault("searchable");

			m_UpdateTransaction = element.Attributes.GetPropertyValue<string>("UpdateTransaction");
			m_IsUpdateTransactionDefault = element.Attributes.IsPropertyDefault("UpdateTransaction");

			m_AfterInsertAction = element.Attributes.GetPropertyValue<string>("afterInsertAction");
			m_IsAfterInsertActionDefault = element.Attributes.IsPropertyDefault("afterInsertAction");

			m_AfterUpdateAction = element.Attributes.GetPropertyValue<string>("afterUpdateAction");
			m_IsAfterUpdateActionDefault = element.Attributes.IsPropertyDefault("afterUpdateAction");

			m_AfterDeleteAction = element.Attributes.GetPropertyValue<string>("afterDeleteAction");
			m_IsAfterDeleteActionDefault = element.Attributes.IsPropertyDefault("afterDeleteAction");

			m_ForceNextTabOnParalelTransaction = element.Attributes.GetPropertyValue<bool>("ForceNextTabOnParalelTransaction");
			m_IsForceNextTabOnParalelTransactionDefault = element.Attributes.IsPropertyDefault("ForceNextTabOnParalelTransaction");

			m_AllowNextTabOnUpdate = element.Attributes.GetPropertyValue<bool>("AllowNextTabOnUpdate");
			m_IsAllowNextTabOnUpdateDefault = element.Attributes.IsPropertyDefault("AllowNextTabOnUpdate");

			m_GenerateSlotsForFK = element.Attributes.GetPropertyValue<bool>("GenerateSlotsForFK");
			m_IsGenerateSlotsForFKDefault = element.Attributes.IsPropertyDefault("GenerateSlotsForFK");

			m_GenerateFixedSlotForParm = element.Attributes.GetPropertyValue<bool>("GenerateFixedSlotForParm");
			m_IsGenerateFixedSlotForParmDefault = element.Attributes.IsPropertyDefault("GenerateFixedSlotForParm");

			m_GenerateFixedSlotForKey = element.Attributes.GetPropertyValue<bool>("GenerateFixedSlotForKey");
			m_IsGenerateFixedSlotForKeyDefault = element.Attributes.IsPropertyDefault("GenerateFixedSlotForKey");

			m_GenerateFixedSlotForCancelEvent = element.Attributes.GetPropertyValue<bool>("GenerateFixedSlotForCancelEvent");
			m_IsGenerateFixedSlotForCancelEventDefault = element.Attributes.IsPropertyDefault("GenerateFixedSlotForCancelEvent");

			m_GenerateGetContextForBC = element.Attributes.GetPropertyValue<bool>("GenerateGetContextForBC");
			m_IsGenerateGetContextForBCDefault = element.Attributes.IsPropertyDefault("GenerateGetContextForBC");

			m_GenerateCheckButton = element.Attributes.GetPropertyValue<bool>("GenerateCheckButton");
			m_IsGenerateCheckButtonDefault = element.Attributes.IsPropertyDefault("GenerateCheckButton");

			m_GenerateGxRemoveVariableInWebForm = element.Attributes.GetPropertyValue<bool>("GenerateGxRemoveVariableInWebForm");
			m_IsGenerateGxRemoveVariableInWebFormDefault = element.Attributes.IsPropertyDefault("GenerateGxRemoveVariableInWebForm");

			m_CheckSecurityInBC = element.Attributes.GetPropertyValue<bool>("CheckSecurityInBC");
			m_IsCheckSecurityInBCDefault = element.Attributes.IsPropertyDefault("CheckSecurityInBC");

			m_NotAuthorizedInBCErrorMessage = element.Attributes.GetPropertyValue<string>("NotAuthorizedInBCErrorMessage");
			m_IsNotAuthorizedInBCErrorMessageDefault = element.Attributes.IsPropertyDefault("NotAuthorizedInBCErrorMessage");

			m_GenerateAfterTrnMessages = element.Attributes.GetPropertyValue<bool>("GenerateAfterTrnMessages");
			m_IsGenerateAfterTrnMessagesDefault = element.Attributes.IsPropertyDefault("GenerateAfterTrnMessages");

			m_AfterInsertMessage = element.Attributes.GetPropertyValue<string>("AfterInsertMessage");
			m_IsAfterInsertMessageDefault = element.Attributes.IsPropertyDefault("AfterInsertMessage");

			m_AfterUpdateMessage = element.Attributes.GetPropertyValue<string>("AfterUpdateMessage");
			m_IsAfterUpdateMessageDefault = element.Attributes.IsPropertyDefault("AfterUpdateMessage");

			m_AfterDeleteMessage = element.Attributes.GetPropertyValue<string>("AfterDeleteMessage");
			m_IsAfterDeleteMessageDefault = element.Attributes.IsPropertyDefault("AfterDeleteMessage");

			m_DefaultEditMode = element.Attributes.GetPropertyValue<string>("DefaultEditMode");
			m_IsDefaultEditModeDefault = element.Attributes.IsPropertyDefault("DefaultEditMode");

			m_DefaultDisplayTitle = element.Attributes.GetPropertyValue<string>("DefaultDisplayTitle");
			m_IsDefaultDisplayTitleDefault = element.Attributes.IsPropertyDefault("DefaultDisplayTitle");

			m_DefaultInsertTitle = element.Attributes.GetPropertyValue<string>("DefaultInsertTitle");
			m_IsDefaultInsertTitleDefault = element.Attributes.IsPropertyDefault("DefaultInsertTitle");

			m_DefaultUpdateTitle = element.Attributes.GetPropertyValue<string>("DefaultUpdateTitle");
			m_IsDefaultUpdateTitleDefault = element.Attributes.IsPropertyDefault("DefaultUpdateTitle");

			m_DefaultDeleteTitle = element.Attributes.GetPropertyValue<string>("DefaultDeleteTitle");
			m_IsDefaultDeleteTitleDefault = element.Attributes.IsPropertyDefault("DefaultDeleteTitle");

			m_DefaultPopUpAutoresize = element.Attributes.GetPropertyValue<bool>("DefaultPopUpAutoresize");
			m_IsDefaultPopUpAutoresizeDefault = element.Attributes.IsPropertyDefault("DefaultPopUpAutoresize");

			// Width and height are read as int, matching their field types. The other pairs are
			// read as bool or string.
			m_DefaultPopUpWidth = element.Attributes.GetPropertyValue<int>("DefaultPopUpWidth");
			m_IsDefaultPopUpWidthDefault = element.Attributes.IsPropertyDefault("DefaultPopUpWidth");

			m_DefaultPopUpHeight = element.Attributes.GetPropertyValue<int>("DefaultPopUpHeight");
			m_IsDefaultPopUpHeightDefault = element.Attributes.IsPropertyDefault("DefaultPopUpHeight");

			m_IncludeMoreInformationAction = element.Attributes.GetPropertyValue<bool>("IncludeMoreInformationAction");
			m_IsIncludeMoreInformationActionDefault = element.Attributes.IsPropertyDefault("IncludeMoreInformationAction");

			m_MoreInformationActionCaption = element.Attributes.GetPropertyValue<string>("MoreInformationActionCaption");
			m_IsMoreInformationActionCaptionDefault = element.Attributes.IsPropertyDefault("MoreInformationActionCaption");

			m_NoItemSelectedDefaultCaption = element.Attributes.GetPropertyValue<string>("NoItemSelectedDefaultCaption");
			m_IsNoItemSelectedDefaultCaptionDefault = element.Attributes.IsPropertyDefault("NoItemSelectedDefaultCaption");

			m_DisplayActionInPopUp = element.Attributes.GetPropertyValue<string>("DisplayActionInPopUp");
			m_IsDisplayActionInPopUpDefault = element.Attributes.IsPropertyDefault("DisplayActionInPopUp");

			m_UseComponentInDisplayAction = element.Attributes.GetPropertyValue<string>("UseComponentInDisplayAction");
			m_IsUseComponentInDisplayActionDefault = element.Attributes.IsPropertyDefault("UseComponentInDisplayAction");

			m_GenerateErrorViewerClassRules = element.Attributes.GetPropertyValue<bool>("GenerateErrorViewerClassRules");
			m_IsGenerateErrorViewerClassRulesDefault = element.Attributes.IsPropertyDefault("GenerateErrorViewerClassRules");

			m_GeneratePromptRules = element.Attributes.GetPropertyValue<bool>("GeneratePromptRules");
			m_IsGeneratePromptRulesDefault = element.Attributes.IsPropertyDefault("GeneratePromptRules");

			// These three keys are lowercase-first, like the first few. SaveTo writes them with
			// the same spelling.
			m_AllowEventSubscription = element.Attributes.GetPropertyValue<bool>("allowEventSubscription");
			m_IsAllowEventSubscriptionDefault = element.Attributes.IsPropertyDefault("allowEventSubscription");

			m_AllowUserComments = element.Attributes.GetPropertyValue<bool>("allowUserComments");
			m_IsAllowUserCommentsDefault = element.Attributes.IsPropertyDefault("allowUserComments");

			m_HideCancelButtonInDisplayMode = element.Attributes.GetPropertyValue<bool>("hideCancelButtonInDisplayMode");
			m_IsHideCancelButtonInDisplayModeDefault = element.Attributes.IsPropertyDefault("hideCancelButtonInDisplayMode");

			// Only children named "AutomaticRuleTemplate" become templates, and any other child is
			// ignored. Each template is loaded before being added, so it is complete when the
			// ItemAdded handler assigns its Parent. Collection order follows child order.
			foreach (PatternInstanceElement child in element.Children)
			{
				if (child.Name == "AutomaticRuleTemplate")
				{
					SettingsAutomaticRuleTemplateElement settingsAutomaticRuleTemplateElement = new SettingsAutomaticRuleTemplateElement();
					settingsAutomaticRuleTemplateElement.LoadFrom(child);
					AutomaticRuleTemplates.Add(settingsAutomaticRuleTemplateElement);
				}
			}
		}

		/// <summary>
		/// Writes this object into a "Transaction" element, rejecting null or wrongly typed targets
		/// just as LoadFrom does. The order is: reinitialize the target, raise a serializing
		/// marker, write non-default attributes, append template children, record the path, then
		/// clear the marker.
		/// </summary>
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}

			if (element.Type != "Transaction")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "Transaction"));
			}

			// The target is reinitialized before any attribute is written, so the writes that
			// follow are applied to a reset element.
			element.Initialize();
			// Marks the element as being serialized for the duration of the writes and is paired
			// with the reset at the end. Both calls use the silent variants, as do all attribute
			// writes here.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

			// Only changed settings reach the element. For example, after Initialize and then
			// DefaultPopUpWidth = 800, only DefaultPopUpWidth is written. Every other attribute
			// remains absent, and on reload IsPropertyDefault reports it as default.
			SaveAttribute(element, "enableUniversalSearch", m_EnableUniversalSearch, m_IsEnableUniversalSearchDefault);
			SaveAttribute(element, "searchable", m_Searchable, m_IsSearchableDefault);
			SaveAttribute(element, "UpdateTransaction", m_UpdateTransaction, m_IsUpdateTransactionDefault);
			SaveAttribute(element, "afterInsertAction", m_AfterInsertAction, m_IsAfterInsertActionDefault);
			SaveAttribute(element, "afterUpdateAction", m_AfterUpdateAction, m_IsAfterUpdateActionDefault);
			SaveAttribute(element, "afterDeleteAction", m_AfterDeleteAction, m_IsAfterDeleteActionDefault);
			SaveAttribute(element, "ForceNextTabOnParalelTransaction", m_ForceNextTabOnParalelTransaction, m_IsForceNextTabOnParalelTransactionDefault);
			SaveAttribute(element, "AllowNextTabOnUpdate", m_AllowNextTabOnUpdate, m_IsAllowNextTabOnUpdateDefault);
			SaveAttribute(element, "GenerateSlotsForFK", m_GenerateSlotsForFK, m_IsGenerateSlotsForFKDefault);
			SaveAttribute(element, "GenerateFixedSlotForParm", m_GenerateFixedSlotForParm, m_IsGenerateFixedSlotForParmDefault);
			SaveAttribute(element, "GenerateFixedSlotForKey", m_GenerateFixedSlotForKey, m_IsGenerateFixedSlotForKeyDefault);
			SaveAttribute(element, "GenerateFixedSlotForCancelEvent", m_GenerateFixedSlotForCancelEvent, m_IsGenerateFixedSlotForCancelEventDefault);
			SaveAttribute(element, "GenerateGetContextForBC", m_GenerateGetContextForBC, m_IsGenerateGetContextForBCDefault);
			SaveAttribute(element, "GenerateCheckButton", m_GenerateCheckButton, m_IsGenerateCheckButtonDefault);
			SaveAttribute(element, "GenerateGxRemoveVariableInWebForm", m_GenerateGxRemoveVariableInWebForm, m_IsGenerateGxRemoveVariableInWebFormDefault);
			SaveAttribute(element, "CheckSecurityInBC", m_CheckSecurityInBC, m_IsCheckSecurityInBCDefault);
			SaveAttribute(element, "NotAuthorizedInBCErrorMessage", m_NotAuthorizedInBCErrorMessage, m_IsNotAuthorizedInBCErrorMessageDefault);
			SaveAttribute(element, "GenerateAfterTrnMessages", m_GenerateAfterTrnMessages, m_IsGenerateAfterTrnMessagesDefault);
			SaveAttribute(element, "AfterInsertMessage", m_AfterInsertMessage, m_IsAfterInsertMessageDefault);
			SaveAttribute(element, "AfterUpdateMessage", m_AfterUpdateMessage, m_IsAfterUpdateMessageDefault);
			SaveAttribute(element, "AfterDeleteMessage", m_AfterDeleteMessage, m_IsAfterDeleteMessageDefault);
			SaveAttribute(element, "DefaultEditMode", m_DefaultEditMode, m_IsDefaultEditModeDefault);
			SaveAttribute(element, "DefaultDisplayTitle", m_DefaultDisplayTitle, m_IsDefaultDisplayTitleDefault);
			SaveAttribute(element, "DefaultInsertTitle", m_DefaultInsertTitle, m_IsDefaultInsertTitleDefault);
			SaveAttribute(element, "DefaultUpdateTitle", m_DefaultUpdateTitle, m_IsDefaultUpdateTitleDefault);
			SaveAttribute(element, "DefaultDeleteTitle", m_DefaultDeleteTitle, m_IsDefaultDeleteTitleDefault);
			SaveAttribute(element, "DefaultPopUpAutoresize", m_DefaultPopUpAutoresize, m_IsDefaultPopUpAutoresizeDefault);
			SaveAttribute(element, "DefaultPopUpWidth", m_DefaultPopUpWidth, m_IsDefaultPopUpWidthDefault);
			SaveAttribute(element, "DefaultPopUpHeight", m_DefaultPopUpHeight, m_IsDefaultPopUpHeightDefault);
			SaveAttribute(element, "IncludeMoreInformationAction", m_IncludeMoreInformationAction, m_IsIncludeMoreInformationActionDefault);
			SaveAttribute(element, "MoreInformationActionCaption", m_MoreInformationActionCaption, m_IsMoreInformationActionCaptionDefault);
			SaveAttribute(element, "NoItemSelectedDefaultCaption", m_NoItemSelectedDefaultCaption, m_IsNoItemSelectedDefaultCaptionDefault);
			SaveAttribute(element, "DisplayActionInPopUp", m_DisplayActionInPopUp, m_IsDisplayActionInPopUpDefault);
			SaveAttribute(element, "UseComponentInDisplayAction", m_UseComponentInDisplayAction, m_IsUseComponentInDisplayActionDefault);
			SaveAttribute(element, "GenerateErrorViewerClassRules", m_GenerateErrorViewerClassRules, m_IsGenerateErrorViewerClassRulesDefault);
			SaveAttribute(element, "GeneratePromptRules", m_GeneratePromptRules, m_IsGeneratePromptRulesDefault);
			SaveAttribute(element, "allowEventSubscription", m_AllowEventSubscription, m_IsAllowEventSubscriptionDefault);
			SaveAttribute(element, "allowUserComments", m_AllowUserComments, m_IsAllowUserCommentsDefault);
			SaveAttribute(element, "hideCancelButtonInDisplayMode", m_HideCancelButtonInDisplayMode, m_IsHideCancelButtonInDisplayModeDefault);
			// After Initialize the collection is never null, so this check only guards states this
			// class does not itself create.
			if (m_AutomaticRuleTemplates != null)
			{
				foreach (SettingsAutomaticRuleTemplateElement settingsAutomaticRuleTemplateElement in AutomaticRuleTemplates)
				{
					// One new child element is created per template, in collection order. Each
					// template then serializes itself into that child, which LoadFrom later reads
					// back by the same child name.
					PatternInstanceElement xmlNewChild = element.Children.AddNewElement("AutomaticRuleTemplate");
					settingsAutomaticRuleTemplateElement.SaveTo(xmlNewChild);
				}
			}

			// Picks up the target element's path after writing, so this object points at where it
			// was last saved.
			InternalPath = element.InternalPath;

			// Clears the serializing marker set at the start. Any code that later reads that
			// property sees it as reset once saving completes.
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Writes a single attribute only when it has been changed from its default and the value
		/// is not null. Value types arrive boxed as object, so the null test matters only for the
		/// string settings.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}
		#endregion "Load and Save"

		#region "Clone"

		/// <summary>
		/// Copies every setting through the public setters, so every default flag on the copy ends
		/// up false. Saving a clone therefore writes all attributes, even those the source left at
		/// their defaults. ElementName, Parent and InternalPath are not copied: the clone starts as
		/// "&lt;Unknown&gt;" with no parent.
		/// </summary>
		public SettingsTransactionElement Clone()
		{
			SettingsTransactionElement newSettingsTransactionElement = new SettingsTransactionElement();

			newSettingsTransactionElement.EnableUniversalSearch = EnableUniversalSearch;
			newSettingsTransactionElement.Searchable = Searchable;
			newSettingsTransactionElement.UpdateTransaction = UpdateTransaction;
			newSettingsTransactionElement.AfterInsertAction = AfterInsertAction;
			newSettingsTransactionElement.AfterUpdateAction = AfterUpdateAction;
			newSettingsTransactionElement.AfterDeleteAction = AfterDeleteAction;
			newSettingsTransactionElement.ForceNextTabOnParalelTransaction = ForceNextTabOnParalelTransaction;
			newSettingsTransactionElement.AllowNextTabOnUpdate = AllowNextTabOnUpdate;
			newSettingsTransactionElement.GenerateSlotsForFK = GenerateSlotsForFK;
			newSettingsTransactionElement.GenerateFixedSlotForParm = GenerateFixedSlotForParm;
			newSettingsTransactionElement.GenerateFixedSlotForKey = GenerateFixedSlotForKey;
			newSettingsTransactionElement.GenerateFixedSlotForCancelEvent = GenerateFixedSlotForCancelEvent;
			newSettingsTransactionElement.GenerateGetContextForBC = GenerateGetContextForBC;
			newSettingsTransactionElement.GenerateCheckButton = GenerateCheckButton;
			newSettingsTransactionElement.GenerateGxRemoveVariableInWebForm = GenerateGxRemoveVariableInWebForm;
			newSettingsTransactionElement.CheckSecurityInBC = CheckSecurityInBC;
			newSettingsTransactionElement.NotAuthorizedInBCErrorMessage = NotAuthorizedInBCErrorMessage;
			newSettingsTransactionElement.GenerateAfterTrnMessages = GenerateAfterTrnMessages;
			newSettingsTransactionElement.AfterInsertMessage = AfterInsertMessage;
			newSettingsTransactionElement.AfterUpdateMessage = AfterUpdateMessage;
			newSettingsTransactionElement.AfterDeleteMessage = AfterDeleteMessage;
			newSettingsTransactionElement.DefaultEditMode = DefaultEditMode;
			newSettingsTransactionElement.DefaultDisplayTitle = DefaultDisplayTitle;
			newSettingsTransactionElement.DefaultInsertTitle = DefaultInsertTitle;
			newSettingsTransactionElement.DefaultUpdateTitle = DefaultUpdateTitle;
			newSettingsTransactionElement.DefaultDeleteTitle = DefaultDeleteTitle;
			newSettingsTransactionElement.DefaultPopUpAutoresize = DefaultPopUpAutoresize;
			newSettingsTransactionElement.DefaultPopUpWidth = DefaultPopUpWidth;
			newSettingsTransactionElement.DefaultPopUpHeight = DefaultPopUpHeight;
			newSettingsTransactionElement.IncludeMoreInformationAction = IncludeMoreInformationAction;
			newSettingsTransactionElement.MoreInformationActionCaption = MoreInformationActionCaption;
			newSettingsTransactionElement.NoItemSelectedDefaultCaption = NoItemSelectedDefaultCaption;
			newSettingsTransactionElement.DisplayActionInPopUp = DisplayActionInPopUp;
			newSettingsTransactionElement.UseComponentInDisplayAction = UseComponentInDisplayAction;
			newSettingsTransactionElement.GenerateErrorViewerClassRules = GenerateErrorViewerClassRules;
			newSettingsTransactionElement.GeneratePromptRules = GeneratePromptRules;
			newSettingsTransactionElement.AllowEventSubscription = AllowEventSubscription;
			newSettingsTransactionElement.AllowUserComments = AllowUserComments;
			newSettingsTransactionElement.HideCancelButtonInDisplayMode = HideCancelButtonInDisplayMode;
			// Templates are cloned one by one and added to the copy's collection. Its ItemAdded
			// handler makes the copy, not this object, the parent of each cloned template.
			foreach (SettingsAutomaticRuleTemplateElement tempSettingsAutomaticRuleTemplateElementChild in AutomaticRuleTemplates)
			{
				SettingsAutomaticRuleTemplateElement settingsAutomaticRuleTemplateElementChild = tempSettingsAutomaticRuleTemplateElementChild.Clone();
				newSettingsTransactionElement.AutomaticRuleTemplates.Add(settingsAutomaticRuleTemplateElementChild);
			}

			return newSettingsTransactionElement;
		}

		/// <summary>
		/// Interface form that returns the typed clone, so generic callers can copy any settings
		/// element.
		/// </summary>
		IGarroTixSettingsElement IGarroTixSettingsElement.Clone()
		{
			return Clone();
		}
		#endregion "Clone"

		#region "Internal methods"

		/// <summary>
		/// Resolves a path of child segments starting at this element, and returns this element
		/// when the path is empty. It consumes the caller's list: the first segment is parsed and
		/// removed, and the rest is passed to the chosen template.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
			{
				return this;
			}

			string childName;
			int index;

			GarroTixSettings.ParseChildPath(path[0], out childName, out index);
			// The list passed in is modified in place, so callers that need the path again must
			// pass a copy.
			path.RemoveAt(0);

			// An out-of-range index, including a negative one, returns null rather than throwing.
			// Any child name other than "AutomaticRuleTemplate" throws PatternInstanceException
			// instead.
			if (childName == "AutomaticRuleTemplate")
			{
				if (AutomaticRuleTemplates != null && index >= 0 && index < AutomaticRuleTemplates.Count)
				{
					return AutomaticRuleTemplates[index].GetElement(path);
				}
				return null;
			}

			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, this.GetType()));
		}
		#endregion "Internal methods"

		#region "Overriden methods"

		/// <summary>
		/// Always returns the fixed element type that LoadFrom and SaveTo require, not the element
		/// name.
		/// </summary>
		public override string ToString()
		{
			return "Transaction";
		}

		#endregion "Overriden methods"

		#region "Setting values according to constants"

		/// <summary>
		/// The static classes below list the accepted string values of the text settings. The
		/// stored value is the string itself, so renaming a constant's value changes what gets
		/// saved and breaks matching with previously saved data.
		/// </summary>
		public static class AfterDeleteActionValue
		{
			public const string None = "<None>";
			public const string ReturnToCaller = "Return to Caller";
		}

		public static class AfterInsertActionValue
		{
			public const string None = "<None>";
			public const string ReturnToCaller = "Return to Caller";
			public const string EntityManager = "EntityManager";
		}

		public static class AfterUpdateActionValue
		{
			public const string None = "<None>";
			public const string ReturnToCaller = "Return to Caller";
			public const string EntityManager = "EntityManager";
		}

		/// <summary>
		/// The field default "Standard" equals Standard here. PopUp corresponds to the DefaultPopUp
		/// width, height and autoresize settings.
		/// </summary>
		public static class DefaultEditModeValue
		{
			public const string Standard = "Standard";
			public const string PopUp = "PopUp";
			public const string MasterDetail = "Master Detail";
		}

		/// <summary>
		/// Same two values as UseComponentInDisplayActionValue. The two settings differ only in
		/// their defaults.
		/// </summary>
		public static class DisplayActionInPopUpValue
		{
			public const string Always = "Always";
			public const string OnlyIfEntityManagerDoesNotExist = "OnlyIfEntityManagerDoesNotExist";
		}

		/// <summary>
		/// The field default "Apply ES Style" equals ApplyESStyle. The other three values are
		/// accepted only if assigned explicitly.
		/// </summary>
		public static class UpdateTransactionValue
		{
			public const string DoNotUpdate = "Do not update";
			public const string OnlyRulesAndEvents = "Only rules and events";
			public const string ApplyESStyle = "Apply ES Style";
			public const string CreateDefault = "Create default";
		}

		/// <summary>
		/// Holds the values for UseComponentInDisplayAction, whose field default is Always.
		/// </summary>
		public static class UseComponentInDisplayActionValue
		{
			public const string Always = "Always";
			public const string OnlyIfEntityManagerDoesNotExist = "OnlyIfEntityManagerDoesNotExist";
		}

		#endregion "Setting values according to constants"
	}

	#endregion Subelement Transaction
}
