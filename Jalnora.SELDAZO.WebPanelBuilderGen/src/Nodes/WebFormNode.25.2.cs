/*
 * Defines the root designer node for a web panel form: class-level attributes declare the
 * controls, variables and event methods the node works with, and the class implements a set of
 * generator and designer interfaces. The pop-over name properties resolve generated names from the
 * attribute keys. GetRules emits a parm rule only when the node sits inside a wizard, and
 * GetPreviewProvider hands the node to a preview provider. A static constructor fills an XPath
 * filter. The remaining internal static members are single-purpose wrappers that take object
 * arguments, cast them to a known type, and read one member or call one method.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Resources;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, VariableDef and MethodDef pairs a logical key, used by the Resolve calls
    // below, with a generated name and flags. For example, the PopOverUserControlName key lists
    // PopOver_UC. Three variable names carry an {InternalName} token, so they are not fixed text
    // like the others. NodeDefinition names the node WebForm, hides its internal name and takes
    // its caption from Title.
    [ControlDef("ModalWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindowComponent", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindow", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "PopOver_UC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "PopOver_Section", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.FormOnly, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.FormOnly, "GridColumn", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.FormOnly, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.FormOnly, "ColumnTitle", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.FormOnly, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.FormOnly, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.FormOnly, "ModalWindowOrigin", true)]
    [MethodDef("Start", MethodType_Enum.Condition, MethodVisibilityType_Enum.Hidden, "Start", false)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.FormOnly, "ModalEventProgramName", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.FormOnly, "ModalEventReturnValues", true)]
    [MethodDef("StartPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.UserMethod, "'U_StartPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.UserMethod, "'U_OpenPage'", false)]
    [MethodDef("Refresh", MethodType_Enum.Condition, MethodVisibilityType_Enum.Hidden, "Refresh", false)]
    [NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Condition, MethodVisibilityType_Enum.Hidden, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Condition, MethodVisibilityType_Enum.Hidden, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Condition, MethodVisibilityType_Enum.Hidden, "PopOver_UC.ActivateComponent", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "K2BT_ConfirmDialog", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Condition, MethodVisibilityType_Enum.Hidden, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Condition, MethodVisibilityType_Enum.Hidden, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.UserMethod, "'U_WizardConfirm'", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Condition, MethodVisibilityType_Enum.Visible, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Condition, MethodVisibilityType_Enum.Visible, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("RefreshPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.UserMethod, "'U_RefreshPage'", false)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Condition, MethodVisibilityType_Enum.Visible, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Condition, MethodVisibilityType_Enum.Visible, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Condition, MethodVisibilityType_Enum.Visible, "'ConfirmNo'", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.FormOnly, "TrnContextAtt", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.FormOnly, "TrnContext", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.FormOnly, "GridStateKey", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.FormOnly, "GridStateFilterValue", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Visible, "GridState", true)]
    [VariableDef("OutFile")]
    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("Message", VariableVisibilityType_Enum.FormOnly, "Message", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.FormOnly, "Window", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.FormOnly, "ServerDateVariable", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.FormOnly, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.FormOnly, "WizardItemIndex", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Visible, "ControlsList", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.FormOnly, "WizardData", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.FormOnly, "ServerNowVariable", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.FormOnly, "WizardStepCompleted", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.FormOnly, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.FormOnly, "WizardMainSDT", true)]
    [VariableDef("HttpRequest")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.FormOnly, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Visible, "ActivityListItem", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.FormOnly, "AttributeName", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.FormOnly, "ControlsListItem", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.FormOnly, "CurrentColumn", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Visible, "MultiRowCurrentIndex", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.FormOnly, "LineSeparatorControlsListItem", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Visible, "LineSeparatorControlsList", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Visible, "ActivityList", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.FormOnly, "ConfirmMessage", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.FormOnly, "PopOverControlsItem", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Visible, "InCollection", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.FormOnly, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.FormOnly, "FoundColumn", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Visible, "ConfirmationSubId", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.FormOnly, "PopOverControls", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.FormOnly, "GridColumns", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.FormOnly, "GridConfiguration", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, PopOver.IPopOverGenerator, IForm
    {
        // Each pop-over property passes a logical key from the attributes above and casts the
        // resolved object to string. A non-string result throws InvalidCastException, while a null
        // result stays null.
        public string PopOverUCName => (string)ResolveControlName(this, "PopOverUserControlName");
        public string PopOverWebComponentName => (string)ResolveControlName(this, "PopOverWebComponent");
        public string PopOverSectionName => (string)ResolveControlName(this, "PopOverSection");
        public string PopOverControlsSDT => (string)ResolveVariableName(this, "PopOverControlsSDT");
        public string PopOverControlsSDTITem => (string)ResolveVariableName(this, "PopOverControlsSDTItem");
        public string PopOverSelectedUrl => (string)ResolveVariableName(this, "PopOverSelectedUrl");
        // As the designer root, the node reports no parent, whatever its state.
        public bool HasParent
        {
            get
            {
                return false;
            }
        }
        // Returns the same fixed id for every instance, independent of node state or settings.
        public override int GetHelpPageId()
        {
            return 19947;
        }
        // Yields a rule only for a node inside a wizard. If WizardData resolves to the name
        // WizardData, the result is parm(In:&WizardData);. Outside a wizard it returns null rather
        // than an empty string, so any caller must handle null.
        public string GetRules()
        {
            if (IsInsideWizard())
            {
                return (string)ConcatStrings("parm(In:&", ResolveVariableName(this, "WizardData"), ");");
            }
            return null;
        }
        // Builds a new provider on each call, bound to this node, so nothing is cached from one
        // preview to the next.
        public LanviRaPreviewProvider GetPreviewProvider()
        {
            return new WebPanelDesignerPreviewProvider(this);
        }
		
		// Selects every descendant element of the context node whose element name is not row, cell
		// or table. It is readonly, so the static constructor is its only assignment.
		internal static readonly string NON_TABLE_XPATH_EXPRESSION;
		// Runs once before the type is first used, so the expression is set before any member can
		// read it.
		static WebFormNode()
		{
			NON_TABLE_XPATH_EXPRESSION = ".//*[not(self::row or self::cell or self::table)]";
		}

		// Static, so one list is shared by every instance of this node type and across threads. It
		// starts empty.
		private static List<string> _ndt = new List<string>();
        // Explicit interface implementation, so Model is reachable only through an IForm
        // reference. The cast throws InvalidCastException if the node model is not a KBModel.
        KBModel IForm.Model
        {
            get
            {
                return (KBModel)GetNodeModel(this);
            }
        }
        // Constant predicates that return the same value on every call, for use wherever a
        // bool-returning check is expected.
        internal static bool AlwaysTrue()
        {
            return true;
        }
        internal static bool AlwaysFalse()
        {
            return false;
        }
        // This and the member readers below cast their object argument to the stated type before
        // reading one member. A wrong type throws InvalidCastException, and a null argument throws
        // NullReferenceException at the member access.
        internal static object GetFormDesignerPart(object a)
        {
            return ((BaseDesignerNode)a).FormDesignerPart;
        }
        internal static object GetPartKBObject(object a)
        {
            return ((KBObjectPart)a).KBObject;
        }
        internal static object GetQualifiedNameString(object a)
        {
            return ((KBObject)a).QualifiedNameString;
        }
        // Unlike the member readers, this accepts null: both null and an empty string give true. A
        // non-string argument still throws on the cast.
        internal static bool IsNullOrEmptyString(object a)
        {
            return string.IsNullOrEmpty((string)a);
        }
        internal static object GetInternalCaption(object a)
        {
            return ((BaseDesignerNode)a).InternalCaption;
        }
        // The second argument is cast to string and used as the property name, while the value is
        // passed through uncast, so any object type can be stored.
        internal static void SetNodePropertyValue(object a, object b, object c)
        {
            ((BaseDesignerNode)a).SetPropertyValue((string)b, c);
        }
        internal static object GetNodeAttributes(object a)
        {
            return ((BaseDesignerNode)a).Attributes;
        }
        // These three take no arguments and return each property type's Instance member typed as
        // object.
        internal static object GetEntitySecurityNameProperty()
        {
            return EntitySecurityNameProperty.Instance;
        }
        internal static object GetStandardActivityTypeProperty()
        {
            return StandardActivityTypeProperty.Instance;
        }
        internal static object GetActivityLogClassProperty()
        {
            return WebFormNodeActivityLogClassProperty.Instance;
        }
        // Compares by value with ordinal rules, and two nulls compare equal. For example, Title
        // and title differ, and null against an empty string gives false.
        internal static bool StringsEqual(object a, object b)
        {
            return (string)a == (string)b;
        }
        internal static object GetPartModel(object a)
        {
            return ((KBObjectPart)a).Model;
        }
        // Casts to IPropertyBag, so any property bag is accepted, not only a node.
        internal static bool IsResponsiveForm(object a)
        {
            return WebFormDefaultsProperty.IsResponsive((IPropertyBag)a);
        }
        // These three readers require a WebPanelDesignerSettings argument and return one setting
        // each.
        internal static object GetLayoutObject(object a)
        {
            return ((WebPanelDesignerSettings)a).LayoutObject;
        }
        internal static bool GetSetMasterPage(object a)
        {
            return ((WebPanelDesignerSettings)a).SetMasterPage;
        }
        internal static object GetResponsiveLayoutObject(object a)
        {
            return ((WebPanelDesignerSettings)a).ResponsiveLayoutObject;
        }
        internal static object GetWebPanelRules(object a)
        {
            return ((WebPanel)a).Rules;
        }
        // Counts through ICollection<Signature>, so a collection of another element type fails the
        // cast even if it has a Count.
        internal static int GetSignatureCount(object a)
        {
            return ((ICollection<Signature>)a).Count;
        }
        internal static object GetActivityLogProperty()
        {
            return ActivityLogProperty.Instance;
        }
        // Both message helpers return a resource value typed as object, so callers must cast it
        // back themselves.
        internal static object GetNoDefaultResolverMessage()
        {
            return Messages.PELRETECNoDefaultResolverImplemented;
        }
        internal static object GetNodePath(object a)
        {
            return ((BaseDesignerNode)a).Path;
        }
        // Formats with exactly two arguments. A format string that references {2} or beyond throws
        // FormatException, and a null format throws ArgumentNullException.
        internal static object FormatString(object a, object b, object c)
        {
            return string.Format((string)a, b, c);
        }
        internal static object GetRootElement(object a)
        {
            return ((FormDesignerPart)a).RootElement;
        }
        // Casts back to this node type to read its generator setting, so only WebFormNode
        // instances are valid here.
        internal static WebFormGenerators_Enum GetWebFormGenerator(object a)
        {
            return ((WebFormNode)a).WebFormGenerator;
        }
        // The != used is the one declared for KBObjectReference, resolved from the cast types.
        // Without an overload it is reference inequality, so two distinct instances with equal
        // content would count as different.
        internal static bool ReferencesDiffer(object a, object b)
        {
            return (KBObjectReference)a != (KBObjectReference)b;
        }
        // Takes any property bag and hands it to ResolverHelper.GetModel, returning the result
        // typed as object.
        internal static object GetResolverModel(object a)
        {
            return ResolverHelper.GetModel((IPropertyBag)a);
        }
        // Requires a KBModel argument and returns whether activity log settings should show for
        // that model.
        internal static bool IsActivityLogSettingsVisible(object a)
        {
            return ActivityLog.GetActivityLogSettingsVisible((KBModel)a);
        }
        // The only helper here with a typed parameter, so no cast is needed and the value goes
        // straight through.
        internal static bool IsActivityLogDefaultItemsVisible(ActivityLogValue a)
        {
            return ActivityLog.GetActivityLogDefaultItemsVisible(a);
        }
        internal static object GetNoVisibleResolverMessage()
        {
            return Messages.PELRETECNoVisibleResolverImplemented;
        }
        // Resolves the reference against the given model, so the second argument must be a KBModel
        // and the first a KBObjectReference.
        internal static object GetReferencedKBObject(object a, object b)
        {
            return ((KBObjectReference)a).GetKBObject((KBModel)b);
        }
        // Follows the same rule as ReferencesDiffer, applied to KBObject: it uses the operator
        // declared for that type, or reference inequality if none exists.
        internal static bool ObjectsDiffer(object a, object b)
        {
            return (KBObject)a != (KBObject)b;
        }
    }
}
