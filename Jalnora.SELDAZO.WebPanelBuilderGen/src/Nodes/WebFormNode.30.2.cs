/*
 * Defines part of the designer node registered by NodeDefinition as WebForm. Class attributes
 * declare the controls, variables and event or sub methods the node contributes, and the body adds
 * small static helpers. Each helper takes loosely typed object arguments, casts them to the
 * concrete type it expects, and makes a single call into the XML DOM, the WebForm and
 * WebFormHelper builders, designer settings, message resources or the output service, returning
 * any result typed as object. The helpers hold no state of their own, and a wrong argument type
 * surfaces as an InvalidCastException at the cast. A nested resolver serves activity-log choices
 * to a property editor by forwarding to LanviRa.Utils.ActivityLog.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using LanviRa.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, VariableDef and MethodDef attribute gives a first argument, a kind, a
	// visibility, a generated name and a boolean, and the first argument can differ from the
	// generated name, as in SelectedByDefault versus GridColumnSelectedByDefault. Sub entries use
	// quoted names like 'U_StartPage', though 'ConfirmYes' and 'ConfirmNo' are also quoted yet
	// declared as event properties. Dotted names such as K2BT_ConfirmDialog.OnOKClicked or
	// GlobalEvents.K2BT_ModalConfirmed point at a control or event group. Several variable names
	// carry the literal token {InternalName}, and entries such as OutFile, Session and Guid give
	// only the first argument.
	[ControlDefAttribute("ModalWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden,
		   "K2BT_ModalWindowComponent", true)]
	[ControlDefAttribute("ModalWindow", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden,
		"K2BT_ModalWindow", true)]
	[ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden,
	"Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDefAttribute("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden,
		   "ContextHelpUserControl", true)]
	[ControlDefAttribute("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden,
		   "LineSeparatorUserControl", true)]
	[ControlDefAttribute("PopOverWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden,
		   "PopOver_WC", true)]
	[ControlDefAttribute("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden,
		"PopOver_UC", true)]
	[ControlDefAttribute("PopOverSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden, 
		"PopOver_Section", true)]
	[VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.EventProperty, "GridColumnSelectedByDefault", true)]
	[VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.EventProperty, "GridColumn", true)]
	[VariableDefAttribute("K2BFilterValuesSDT", VariableVisibilityType_Enum.EventProperty, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.EventProperty, "ColumnTitle", true)]
	[VariableDefAttribute("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.EventProperty, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.EventProperty, "MultipleFilterItem_{InternalName}", true)]
	[VariableDefAttribute("ModalWindowOrigin", VariableVisibilityType_Enum.EventProperty, "ModalWindowOrigin", true)]
	[MethodDefAttribute("Start", MethodType_Enum.EventProperty,
			MethodVisibilityType_Enum.ExtractionRequired,
			"Start", false)]
	[VariableDefAttribute("ModalEventProgramName", VariableVisibilityType_Enum.EventProperty, "ModalEventProgramName", true)]
	[VariableDefAttribute("ModalEventReturnValues", VariableVisibilityType_Enum.EventProperty, "ModalEventReturnValues", true)]
	[MethodDefAttribute("StartPage", MethodType_Enum.Sub,
		MethodVisibilityType_Enum.Hidden,
		"'U_StartPage'", false)]
	[MethodDefAttribute("OpenPage", MethodType_Enum.Sub,
		MethodVisibilityType_Enum.Hidden,
		"'U_OpenPage'", false)]
	[MethodDefAttribute("Refresh", MethodType_Enum.EventProperty,
	MethodVisibilityType_Enum.ExtractionRequired,
	"Refresh", false)]
	[NodeDefinition("WebForm", false, "WebPanel",
		InternalNameVisible=false, CaptionProperties = "Title")]
	[MethodDefAttribute("TransactionConfirmedGlobalEvent", MethodType_Enum.EventProperty,
		MethodVisibilityType_Enum.ExtractionRequired,
		"GlobalEvents.K2BT_ModalConfirmed",
	true)]
	[MethodDefAttribute("PopOverClearComponent", MethodType_Enum.EventProperty,
	MethodVisibilityType_Enum.ExtractionRequired, "PopOver_UC.ClearComponent",
	true)]
	[MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.EventProperty,
	MethodVisibilityType_Enum.ExtractionRequired, "PopOver_UC.ActivateComponent",
	true)]
	[ControlDefAttribute("ConditionalConfirmDialog", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden,
		"K2BT_ConfirmDialog", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.EventProperty,
	  MethodVisibilityType_Enum.ExtractionRequired,
	  "K2BT_ModalWindow.OnClose",
	  true)]
	[MethodDefAttribute("ModalCancelledGlobalEvent", MethodType_Enum.EventProperty,
		MethodVisibilityType_Enum.ExtractionRequired,
		"GlobalEvents.K2BT_ModalCancelled",
	true)]
	[MethodDefAttribute("UserWizardConfirm", MethodType_Enum.Sub,
		MethodVisibilityType_Enum.Hidden,
		"'U_WizardConfirm'", true)]
	[MethodDefAttribute("ConfirmDialogCancel", MethodType_Enum.EventProperty,
		MethodVisibilityType_Enum.Visible,
		"K2BT_ConfirmDialog.OnCancelClicked",
		true)]
	[MethodDefAttribute("ConfirmDialogOK", MethodType_Enum.EventProperty,
		MethodVisibilityType_Enum.Visible,
		"K2BT_ConfirmDialog.OnOKClicked",
		true)]
	[MethodDefAttribute("RefreshPage", MethodType_Enum.Sub,
			MethodVisibilityType_Enum.Hidden,
			"'U_RefreshPage'", false)]
	[MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.EventProperty,
			MethodVisibilityType_Enum.Visible,
			"GlobalEvents.K2B_WizardConfirm",
	true)]
	[MethodDefAttribute("ConfirmYes", MethodType_Enum.EventProperty,
			MethodVisibilityType_Enum.Visible,
			"'ConfirmYes'", true)]
	[MethodDefAttribute("ConfirmNo", MethodType_Enum.EventProperty,
			MethodVisibilityType_Enum.Visible,
			"'ConfirmNo'", true)]
	[VariableDefAttribute("TrnContextAtt", 
		VariableVisibilityType_Enum.EventProperty, "TrnContextAtt", false)]
	[VariableDefAttribute("TrnContext",
		VariableVisibilityType_Enum.EventProperty, "TrnContext", false)]
	[VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.EventProperty, "GridStateKey", true)]
	[VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.EventProperty, "GridStateFilterValue", true)]
	[VariableDefAttribute("GridState", VariableVisibilityType_Enum.Form, "GridState", true)]
	[VariableDefAttribute("OutFile")]
	[VariableDefAttribute("Session")]
	[VariableDefAttribute("Guid")]
	[VariableDefAttribute("Message", VariableVisibilityType_Enum.EventProperty, "Message", false)]
	[VariableDefAttribute("Window", VariableVisibilityType_Enum.EventProperty, "Window", false)]
	[VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.EventProperty, "ServerDateVariable", true)]
	[VariableDefAttribute("SavedGridView", VariableVisibilityType_Enum.EventProperty, "SavedGridView", true)]
	[VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.EventProperty, "WizardItemIndex", true)]
	[VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.Form, "ControlsList", true)]
	[VariableDefAttribute("ActivityLogProperty")]
	[VariableDefAttribute("ActivityLogProperties")]
	[VariableDefAttribute("WizardData", VariableVisibilityType_Enum.EventProperty, "WizardData", true)]
	[VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.EventProperty, "ServerNowVariable", true)]
	[VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.EventProperty, "WizardStepCompleted", true)]
	[VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.EventProperty, "WizardItemInCollection", true)]
	[VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.EventProperty, "WizardMainSDT", true)]
	[VariableDefAttribute("HttpRequest")]
	[VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.EventProperty, "ConfirmationRequired", true)]
	[VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.Form, "ActivityListItem", true)]
	[VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.EventProperty, "AttributeName", true)]
	[VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.EventProperty, "ControlsListItem", true)]
	[VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.EventProperty, "CurrentColumn", true)]
	[VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.Form, "MultiRowCurrentIndex", true)]
	[VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.EventProperty, "LineSeparatorControlsListItem", true)]
	[VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.Form, "LineSeparatorControlsList", true)]
	[VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.Form, "ActivityList", true)]
	[VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.EventProperty, "ConfirmMessage", true)]
	[VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.EventProperty, "PopOverControlsItem", true)]
	[VariableDefAttribute("InCollection", VariableVisibilityType_Enum.Form, "InCollection", true)]
	[VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.EventProperty, "PopOverSelectedUrl", true)]
	[VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.EventProperty, "FoundColumn", true)]
	[VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.Form, "ConfirmationSubId", true)]
	[VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.EventProperty, "PopOverControls", true)]
	[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.EventProperty, "GridColumns", true)]
	[VariableDefAttribute("GridConfiguration", VariableVisibilityType_Enum.EventProperty, "GridConfiguration", true)]
	public partial class WebFormNode : BaseDesignerRootNode,
		IMethodsGenerator,
		IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator,
		IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator,
		ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor,
		IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Returns whatever WebLayoutHelper.EndSection produces, untouched; like every helper below
		// it is marked NoInlining, so the JIT keeps it as a separate call.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object LayoutEndSection()
		{
			return WebLayoutHelper.EndSection();
		}
		// Casts both arguments to XmlNode and appends b under a, returning the appended node; in
		// the XML DOM a node already in a tree is moved rather than copied, and a node from
		// another XmlDocument makes AppendChild throw.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object AppendXmlChild(object a, object b)
		{
			return ((XmlNode)a).AppendChild((XmlNode)b);
		}
		// Returns the markup of a together with all its descendants; a null a fails with
		// NullReferenceException at the property access.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetOuterXml(object a)
		{
			return ((XmlNode)a).OuterXml;
		}
		// Reads the resource when called and hands it back typed as object, so the caller has to
		// cast it to use it.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetAbstractFormMessage()
		{
			return Messages.PELRETECLayoutObjectContainsAbstractForm;
		}
		// All three arguments must be strings or null; any other type throws InvalidCastException
		// before WebForm.TextBlock runs, and what each position means is decided by TextBlock.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CreateTextBlock(object a, object b, object c)
		{
			return WebForm.TextBlock((string)a, (string)b, (string)c);
		}
		// Forwards to the static AddNode with the three node arguments left uncast, so any type
		// checking happens inside AddNode; removeIdAttribute is the only strongly typed parameter.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InvokeAddNode(object a, object b, object c, bool removeIdAttribute)
		{
			AddNode(a, b, c, removeIdAttribute);
		}
		// Same cast-and-forward pattern with two strings, producing the element built by
		// WebForm.ErrorViewer.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CreateErrorViewer(object a, object b)
		{
			return WebForm.ErrorViewer((string)a, (string)b);
		}
		// CreateEndTable further down wraps the matching WebForm.EndTable.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CreateBeginTable(object a, object b)
		{
			return WebForm.BeginTable((string)a, (string)b);
		}
		// Uses WebFormHelper, not WebLayoutHelper as LayoutEndSection does, so its counterpart is
		// CreateEndSection; CreateDefaultBeginSection is the variant without arguments.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CreateBeginSection(object a, object b)
		{
			return WebFormHelper.BeginSection((string)a, (string)b);
		}
		// The four settings getters from here to GetConfirmCancel differ only in the property
		// read; each throws InvalidCastException if a is not a WebPanelDesignerSettings and
		// NullReferenceException if it is null.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetConfirmOKClass(object a)
		{
			return ((WebPanelDesignerSettings)a).ConfirmOKClass;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetConfirmOK(object a)
		{
			return ((WebPanelDesignerSettings)a).ConfirmOK;
		}
		// Every parameter is object, so swapping two of the four strings still compiles; their
		// order must match what WebForm.Button expects and has to be checked by hand.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CreateButton(object a, object b, object c, object d)
		{
			return WebForm.Button((string)a, (string)b, (string)c, (string)d);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetConfirmCancelClass(object a)
		{
			return ((WebPanelDesignerSettings)a).ConfirmCancelClass;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetConfirmCancel(object a)
		{
			return ((WebPanelDesignerSettings)a).ConfirmCancel;
		}
		// Counterpart to CreateBeginSection and CreateDefaultBeginSection, which also go through
		// WebFormHelper.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CreateEndSection()
		{
			return WebFormHelper.EndSection();
		}
		// Takes no arguments, like LayoutEndSection and CreateEndSection.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CreateEndTable()
		{
			return WebForm.EndTable();
		}
		// Like GetAbstractFormMessage, returns a Messages resource as object without formatting
		// it.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetMissingGridContainerMessage()
		{
			return Messages.PELRETECLayoutNotContainK2BSection_AllGridContainer;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CreateDefaultBeginSection()
		{
			return WebFormHelper.BeginSection();
		}
		// Dispatches through the IWebFormGenerator interface, which WebFormNode itself implements,
		// so a may be this node or any other generator; b must be a WebFormPart.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetGeneratorWebForm(object a, object b)
		{
			return ((IWebFormGenerator)a).GetWebForm((WebFormPart)b);
		}
		// Two strings go to WebFormHelper.ContextualHelpUserControl in the order given.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CreateContextualHelpUserControl(object a, object b)
		{
			return WebFormHelper.ContextualHelpUserControl((string)a, (string)b);
		}
		// string.Contains is an ordinal, case-sensitive test; a null a throws
		// NullReferenceException and a null b throws ArgumentNullException.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool StringContains(object a, object b)
		{
			return ((string)a).Contains((string)b);
		}
		// Returns the shared CommonServices.Output service; SelectOutputTarget below expects this
		// object as its first argument.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetOutputService()
		{
			return CommonServices.Output;
		}
		// Calls SelectOutput with the name b; ShowOutputTarget and AddOutputWarning take an
		// IOutputTarget instead, a different type from the IOutputService cast here.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SelectOutputTarget(object a, object b)
		{
			((IOutputService)a).SelectOutput((string)b);
		}
		// Only calls Show on the target; warning text is added separately through
		// AddOutputWarning.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ShowOutputTarget(object a)
		{
			((IOutputTarget)a).Show();
		}
		// Another argumentless resource getter returning the stored value typed as object.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetColumnsManagerNotFoundMessage()
		{
			return Messages.LayoutWarningRuntimeColumnsManagerNotFound;
		}
		// Appends b to the target as a warning line; b is cast to string, so a null passes the
		// cast and only a non-string value throws here.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddOutputWarning(object a, object b)
		{
			((IOutputTarget)a).AddWarningLine((string)b);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetElementNotFoundMessage()
		{
			return Messages.LayoutPELRETECErrorElementNotFound;
		}
		// Returns the XmlNodeList of a's children; that list is live, so appending or removing
		// children while walking it changes its count and indexes.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetXmlChildNodes(object a)
		{
			return ((XmlNode)a).ChildNodes;
		}
		// Removes attribute b from collection a and returns it; the XML DOM returns null when b is
		// not in the collection, so a missing attribute raises no exception here.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object RemoveXmlAttribute(object a, object b)
		{
			return ((XmlAttributeCollection)a).Remove((XmlAttribute)b);
		}
		// errorIfNotFound is passed to RemoveNode unchanged; how a missing node is handled is
		// decided there.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InvokeRemoveNode(object a, object b, bool errorIfNotFound)
		{
			RemoveNode(a, b, errorIfNotFound);
		}
		// Casts a to IPopOverGenerator, an interface this class implements, and b to KBModel, then
		// asks PopOverHelper for the abstract pop-over controls.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetAbstractPopOverControlsOf(object a, object b)
		{
			return PopOverHelper.GetAbstractPopOverControls((IPopOverGenerator)a, (KBModel)b);
		}
		// A node that is not a WizardMainNode throws InvalidCastException here rather than
		// yielding false.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool GetGenerateConfirmNoSubroutine(object a)
		{
			return ((WizardMainNode)a).GenerateConfirmNoSubroutine;
		}
		// The bag is cast to the IPropertyBag of Jalnora.Common.Properties, not the
		// Artech.Common.Properties namespace imported above, before WBP.GetAutomaticRefresh reads
		// it.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetAutomaticRefreshValue(object a)
		{
			return WBP.GetAutomaticRefresh((Jalnora.Common.Properties.IPropertyBag)a);
		}
		// a must be a KBObjectReference; its EntityKey comes back typed as object.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetReferenceEntityKey(object a)
		{
			return ((KBObjectReference)a).EntityKey;
		}
		// As with GetGenerateConfirmNoSubroutine, a must be a WizardMainNode; its SDT property
		// comes back typed as object.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetWizardSDT(object a)
		{
			return ((WizardMainNode)a).SDT;
		}

		// This resolver supplies the selectable activity-log options for a property editor. It
		// keeps no state and forwards every call to LanviRa.Utils.ActivityLog, so its behaviour
		// stays consistent with the rest of the activity-log handling.
		public class ActivityLogDefaultItemsResolver : IValuesResolver
		{
			/// <summary>
			/// Delegates to the static NonExclusiveValuesSupported, so the answer comes from
			/// ActivityLog, not from this instance.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool GetNonExclusiveValuesSupported()
			{
				return NonExclusiveValuesSupported();
			}

			/// <summary>
			/// The object returned by ActivityLog.GetNameFromValue is cast to string; null passes
			/// through, while a non-string result would throw InvalidCastException.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public string GetNameFromValue(object value)
			{
				return (string)NameFromValue(value);
			}

			/// <summary>
			/// Reverse of GetNameFromValue; ValueFromName casts the name back to string before
			/// calling ActivityLog.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public object GetValueFromName(string name)
			{
				return ValueFromName(name);
			}

			/// <summary>
			/// The properties argument is not read: the values always come from
			/// PropertiesOwner.CompanyDefaults, so every property bag receives the same list.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public IEnumerable<ValuesItem> GetValues(Jalnora.Common.Properties.IPropertyBag properties)
			{
				 return LanviRa.Utils.ActivityLog.GetValues(PropertiesOwner.CompanyDefaults);
			}

			/// <summary>
			/// Public parameterless constructor with no work to do, since the resolver has no
			/// fields.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public ActivityLogDefaultItemsResolver()
			{
			}

			/// <summary>
			/// Static core of GetNonExclusiveValuesSupported, returning ActivityLog's answer
			/// unchanged.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool NonExclusiveValuesSupported()
			{
				return LanviRa.Utils.ActivityLog.GetNonExclusiveValuesSupported();
			}

			/// <summary>
			/// Passes the value to ActivityLog uncast and returns its result as object; the string
			/// cast happens in GetNameFromValue.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object NameFromValue(object a)
			{
				return LanviRa.Utils.ActivityLog.GetNameFromValue(a);
			}

			/// <summary>
			/// The only cast here is of the name to string, so a null name reaches
			/// ActivityLog.GetValueFromName as null.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ValueFromName(object a)
			{
				return LanviRa.Utils.ActivityLog.GetValueFromName((string)a);
			}
		}
	}
}
