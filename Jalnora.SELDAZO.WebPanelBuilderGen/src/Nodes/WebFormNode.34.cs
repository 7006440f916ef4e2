/*
 * Declares a web-form designer node that answers a code generator's questions through many
 * interfaces: how each variable's name is qualified and where it is defined, which events and
 * rules are emitted, which style sheets the page gets, and a set of fixed form flags. Most members
 * return constants. The rest read the designer part (`FormDesignerPart`), the `ISel` selector
 * flags or the node's own variable list. `FormVariables` is the shared state: the dynamic-variable
 * iterator reads it on each pass, while `IVariablesGenerator.Variables` copies it once on first
 * read and then keeps that copy. So the list must be complete before that first read, or later
 * additions are never seen.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

using Artech.Architecture.Common.Objects;
using Artech.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exceptions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers.WorkWithWeb;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Parts;
using LanviRa = LanviRa;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attribute list registers the node as "WebForm" under "WebPanel", hides its internal name
    // and takes its caption from the "Title" property. It also declares the variables, controls
    // and events the generated panel relies on, each with the name it gets in the output. Renaming
    // any output name here changes generated code that may refer to it by that name.
    [NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("Guid")]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("HttpRequest")]
    [VariableDef("OutFile")]
    [VariableDef("Session")]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh")]
    [MethodDef("OpenPage", MethodType_Enum.Web, MethodVisibilityType_Enum.Web, "'U_OpenPage'")]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("StartPage", MethodType_Enum.Web, MethodVisibilityType_Enum.Web, "'U_StartPage'")]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Web, MethodVisibilityType_Enum.Web, "'U_RefreshPage'")]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Web, MethodVisibilityType_Enum.Web, "'U_WizardConfirm'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start")]
    public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator,
                               IWebFormGenerator, IRulesGenerator,
                               IVariablesDefinitionGenerator, IVariablesGenerator,
                               INodeGetDefaultValue, IAbstractWebFormGenerator,
                               ISelectWebFormGenerator, INodeIsVisibleProperty,
                               ILanviRaPreview, IHTMLFormProcessor,
                               IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {


        // Supplies one `FormVariable` per entry of `FormVariables`. Entries are produced lazily,
        // so the list is read again on every enumeration rather than snapshotted.
        IEnumerable<FormVariable> IDynamicVariablesGenerator.Variables
        {
            get
            {
                // The `foreach` casts each element to `KBObjectPart`, and the `as` casts pass null
                // for any interface the part does not implement. The data type is parsed from the
                // part's own object, model and name, and the final argument is always `false`.
                foreach (KBObjectPart varPart in FormVariables)
                    yield return new FormVariable(varPart.KBObject, varPart as IVariableContainer, DataType.ParseInto(varPart.KBObject.Model, varPart.KBObject.Name, varPart as ITypedObject), false);
                yield break;
            }
        }

        #region public information

        // Maps the requested visibility kind to the expression the generator writes for the
        // variable. Some kinds also define the variable on a structured type as a side effect. For
        // example, `Shared` returns the bare name unchanged, while every other kind returns a name
        // qualified by `NodeInCollection` and `InCollection`.
        string IVariablesGenerator.VariableDefinitionVisibility(Variable vble, string visibility)
        {
            string localVisibility;
            switch (visibility)
            {
                // Defines the variable by name on the transaction design part's model, passing a
                // default description. Only then does it return the qualified name.
                case Section_VariablesGeneration_VariableType_Class.SDT:
                    VariableDefinitionHelper.DefineVariableOnSDTLevelByName(vble, this.FormDesignerPart.TransactionDesignPart.Model, vble.Name, LanviRa.Utils.Variables.SetDefaultDescription(vble));
                    return WebFormGeneratorHelper.GetQualitatedObject(vble.Name, NodeInCollection, InCollection);

                // Defines the variable on the transaction base object part. After that call it
                // forces the type to `GX_SDT_COLLECTION` and assigns the default description.
                case Section_VariablesGeneration_VariableType_Class.SDT_Level_Collection:
                    VariableDefinitionHelper.DefineVariableOnSDTOrBCLevel(vble, this.FormDesignerPart.TransactionDesignPart.TransactionBaseObjectPart, InternalName);
                    vble.Type = eDBType.GX_SDT_COLLECTION;
                    vble.Description = LanviRa.Utils.Variables.SetDefaultDescription(vble);

                    return WebFormGeneratorHelper.GetQualitatedObject(vble.Name, NodeInCollection, InCollection);

                // Defines the variable against the transaction base object itself rather than its
                // part, which is what the collection case uses.
                case Section_VariablesGeneration_VariableType_Class.SDT_Level_Item:
                    VariableDefinitionHelper.DefineVariableOnSDTOrBCLevel(vble, this.FormDesignerPart.TransactionDesignPart.TransactionBaseObject, InternalName);
                    return WebFormGeneratorHelper.GetQualitatedObject(vble.Name, NodeInCollection, InCollection);

                // The `FormDesignWebComponents` flag selects the branch. With it set, the name is
                // qualified through the data view. Without it, the name is qualified normally and
                // the last data view's last-line SD variables are generated for this node as well.
                case Section_VariablesGeneration_VariableType_Class.SD:
                    if (ISel.FormDesignWebComponents)
                        localVisibility = WebFormGeneratorHelper.GetDataViewVariableQualified(vble.Name, NodeInCollection, InCollection);
                    else
                    {
                        localVisibility = WebFormGeneratorHelper.GetQualitatedObject(vble.Name, NodeInCollection, InCollection);
                        WebFormGeneratorHelper.GenerateLastDataViewLastLineSDVariables(this, vble);
                    }
                    return localVisibility;

                // Shared variables skip both qualification and definition, so the plain name
                // reaches the output.
                case Section_VariablesGeneration_VariableType_Class.Shared:
                    return vble.Name;

                default:
                    return WebFormGeneratorHelper.GetQualitatedObject(vble.Name, NodeInCollection, InCollection);
            }
        }

        // Treats a variable as belonging in the description cell when its part is an attribute
        // base part, or when that part is a variable container holding a parm rule. Any other part
        // type yields `false`.
        bool IVariablesGenerator.IsVariableInDescriptionCell(Variable variable)
        {
            return variable.Part is AttributeBaseObjectPart ||
                   (variable.Part is IBaseVariableContainer && (variable.Part as IBaseVariableContainer).ContainsParmRule);
        }

        // Fixed to `false`. Whether web components are used for the form is decided by
        // `ISel.FormDesignWebComponents` instead, as in the SD case above.
        bool IWebFormGenerator.WebComponents
        {
            get { return false; }
        }

        EnumKBObjectCommonProperties IFormPartGenerator.Category
        {
            get { return EnumKBObjectCommonProperties.WebPanel; }
        }

        // Builds the style-sheet list from the pop-over styles of the main document, keeping the
        // first occurrence of each entry. For example, styles [A, B, A] give [A, B]. Because the
        // list starts empty, only repeats inside the pop-over styles are dropped.
        IList<Object> IWebFormGenerator.StyleSheets
        {
            get
            {
                List<Object> list = new List<object>();
                List<object> popOversStyles = this.GetMainDocumentPopOverStyles();
                foreach (object style in popOversStyles)
                    if (!list.Contains(style))
                        list.Add(style);
                return list;
            }
        }

        bool IWebFormGenerator.GenerateNavigationStatement
        {
            get { return true; }
        }

        // Collects every parm rule of the designer part. Each rule is then handed with this node
        // to `RuleGenerator.Process`, one at a time in list order.
        void IRulesGenerator.ProcessRules()
        {
            List<ParmRule> rules = this.FormDesignerPart.Rules.GetAllRules();
            foreach (ParmRule rule in rules)
                RuleGenerator.Process(rule, this);

        }

        // Yields no items, so no global variables are reported through this interface.
        IEnumerable<Variable> IVariablesGenerator.GlobalVariableList
        {
            get { yield break; }
        }

        // Yields nothing either; the variables actually generated come from `Variables` further
        // below.
        IEnumerable<Variable> IVariablesGenerator.VariableList
        {
            get { yield break; }

        }

        // Reads the generator language from the designer part's generator properties.
        // `IForm.OutputLanguage` reads the same source.
        KnowledgeBase.Language.LanguageCode IVariablesGenerator.Language
        {
            get { return FormDesignerPart.GeneratorProperties.GeneratorLanguage; }
        }

        #endregion

        #region Private functions

        // Cached copy of `FormVariables`, filled on the first read of
        // `IVariablesGenerator.Variables`. Nothing in this code clears it, so it stays fixed after
        // that first read.
        private List<Variable> _AuxVariableList;

        #endregion

        #region Genexus API

        // Runs only when the ILanviRaPreview selector flag is set. Otherwise generation does
        // nothing here.
        public void Generate()
        {
            if (ISel.ILanviRaPreview)
                ((ILanviRaPreview)this).Preview();
        }

        // Whether the designer part has a cache part decides which event names are accepted. With
        // a cache part, only the nine `Cache.*` events return their short name. For instance,
        // ("Cache", "AfterUpdate") returns "AfterUpdate", and every other pair, including Start,
        // returns null. Without a cache part, "Start" is accepted only when a filter part exists,
        // and all else returns null.
        string IMethodsGenerator.ProcessEvent(string groupName, string name)
        {
            if (this.FormDesignerPart.CachePart != null)
            {
                // Group and event name are joined with a dot, so the case labels must match the
                // full "Group.Event" text.
                switch (groupName + "." + name)
                {
                    case "Cache.BeforeUpdate":
                    case "Cache.AfterUpdate":
                    case "Cache.BeforeCreate":
                    case "Cache.AfterCreate":
                    case "Cache.BeforeDelete":
                    case "Cache.AfterDelete":
                    case "Cache.AfterLevel":
                    case "Cache.BeforeLevel":
                    case "Cache.NewFilter":
                        return name;
                    default:
                        return null;
                }
            }
            // Only the event name is tested here, so "Start" from any group is accepted. This
            // check is reached only when no cache part exists.
            if (this.FormDesignerPart.FilterPart != null && name == "Start")
                return name;
            return null;
        }

        #endregion

        #region Private Functions

        // Backing store for `FormVariables`. It is created empty on the first get and replaced
        // wholesale by the setter.
        private List<Variable> _FormVariables;
        // Returns the cached copy when one exists. Otherwise it copies `FormVariables` element by
        // element into a new list, caches it and returns it. Entries added to `FormVariables`
        // after this first call are not reflected.
        IEnumerable<Variable> IVariablesGenerator.Variables
        {
            get
            {
                if (_AuxVariableList != null)
                    return _AuxVariableList;

                _AuxVariableList = new List<Variable>();
                foreach (Variable vble in FormVariables)
                {
                    _AuxVariableList.Add(vble);
                }

                return _AuxVariableList;
            }
        }

        // Never returns null. If the field is null, because it was never set or was set to null,
        // the getter creates and stores a new empty list.
        public List<Variable> FormVariables
        {
            get
            {
                if (_FormVariables != null)
                    return _FormVariables;

                _FormVariables = new List<Variable>();
                return _FormVariables;
            }
            // Replacing the list here does not refresh `_AuxVariableList`, so the generator's
            // `Variables` may still return the earlier contents.
            set
            {
                _FormVariables = value;
            }
        }

        #endregion


        List<string> _remoteFile = null;
        List<string> _localFile = null;

        bool IAbstractWebFormGenerator.GenerateEmptyAction
        {
            get { return false; }
        }

        // Returns the stored list reference itself rather than a copy, so callers that modify it
        // change the node's state.
        public List<string> GetRemoteFiles()
        {
            return _remoteFile;
        }
        // Same as `GetRemoteFiles`, but returns the local-file list.
        public List<string> GetLocalFiles()
        {
            return _localFile;
        }

        bool ISelectWebFormGenerator.InitializeFormInStart
        {
            get { return false; }
        }

        // Turns off the smart-device layout section for this form.
        Section_WebLayout_SmartDevices_Class ISelectWebFormGenerator.GenerateLayoutSection
        {
            get { return Section_WebLayout_SmartDevices_Class.NotGenerate; }
        }


        // Turns off the Windows form section as well, so only the web form is produced.
        Section_WindowsForm_Class ISelectWebFormGenerator.GenerateWindowFormSection
        {
            get { return Section_WindowsForm_Class.NotGenerate; }
        }

        // Null rather than an empty list, so callers get no extra default skins and must handle
        // null.
        List<string> ISelectWebFormGenerator.AdditionalDefaultSkins
        {
            get { return null; }
        }

        // The two master-page properties are shown only when the model targets the .NET or .NET VB
        // generator. Every other property is always visible.
        bool INodeIsVisibleProperty.IsVisible(string propertyName)
        {
            if (propertyName == WebFormPart.MasterPageProperty.PROPERTY_NAME || propertyName == MasterPageInheritedObjectProperty.PROPERTY_NAME)
                return (Model.TargetGenerator == KBModelTargetGeneratorDefault.NET_VB || Model.TargetGenerator == KBModelTargetGeneratorDefault.NET);
            return true;
        }

        // Cache statements are allowed exactly when the designer part has a cache part. The same
        // condition enables the `Cache.*` events in `IMethodsGenerator.ProcessEvent`.
        bool IForm.AllowCacheStatements
        {
            get { return FormDesignerPart.CachePart != null; }
        }

        Part IForm.TheForm
        {
            get { return FormDesignerPart; }
        }
        // Follows the same case-by-case logic, with the same side effects, as
        // `IVariablesGenerator.VariableDefinitionVisibility`. A change to one mapping needs the
        // matching change in the other, or the two interfaces will qualify the same variable
        // differently.
        string IForm.VariableDefinitionVisibility(Variable vble, string visibility)
        {
            string localVisibility;
            switch (visibility)
            {
                case Section_VariablesGeneration_VariableType_Class.SDT:
                    VariableDefinitionHelper.DefineVariableOnSDTLevelByName(vble, this.FormDesignerPart.TransactionDesignPart.Model, vble.Name, LanviRa.Utils.Variables.SetDefaultDescription(vble));
                    return WebFormGeneratorHelper.GetQualitatedObject(vble.Name, NodeInCollection, InCollection);

                case Section_VariablesGeneration_VariableType_Class.SDT_Level_Collection:
                    VariableDefinitionHelper.DefineVariableOnSDTOrBCLevel(vble, this.FormDesignerPart.TransactionDesignPart.TransactionBaseObjectPart, InternalName);
                    vble.Type = eDBType.GX_SDT_COLLECTION;
                    vble.Description = LanviRa.Utils.Variables.SetDefaultDescription(vble);

                    return WebFormGeneratorHelper.GetQualitatedObject(vble.Name, NodeInCollection, InCollection);

                case Section_VariablesGeneration_VariableType_Class.SDT_Level_Item:
                    VariableDefinitionHelper.DefineVariableOnSDTOrBCLevel(vble, this.FormDesignerPart.TransactionDesignPart.TransactionBaseObject, InternalName);
                    return WebFormGeneratorHelper.GetQualitatedObject(vble.Name, NodeInCollection, InCollection);

                case Section_VariablesGeneration_VariableType_Class.SD:
                    if (ISel.FormDesignWebComponents)
                        localVisibility = WebFormGeneratorHelper.GetDataViewVariableQualified(vble.Name, NodeInCollection, InCollection);
                    else
                    {
                        localVisibility = WebFormGeneratorHelper.GetQualitatedObject(vble.Name, NodeInCollection, InCollection);
                        WebFormGeneratorHelper.GenerateLastDataViewLastLineSDVariables(this, vble);
                    }
                    return localVisibility;

                case Section_VariablesGeneration_VariableType_Class.Shared:
                    return vble.Name;

                default:
                    return WebFormGeneratorHelper.GetQualitatedObject(vble.Name, NodeInCollection, InCollection);
            }
        }
        bool IForm.SupportEnterKeyMap
        {
            get { return false; }
        }
        string IForm.OutputLanguage
        {
            get { return this.FormDesignerPart.GeneratorProperties.GeneratorLanguage; }
        }
        // Delegates to `OutputLanguage` through the interface, so both properties always return
        // the same language.
        string IForm.LanguageName
        {
            get { return (this as IForm).OutputLanguage; }
        }

        bool IForm.SupportsBeforeStart
        {
            get
            {
                return false;
            }
        }

        bool IForm.GenerateGridOrderFriendlyName
        {
            get
            {
                return false;
            }
        }

        eQuestionClass IForm.OutputType
        {
            get
            {
                return eQuestionClass.WorkPanel;
            }
        }

        // Follows the `FormDesignWebComponents` selector flag, the same flag that chooses
        // data-view qualification for SD variables.
        bool IForm.ExecAllFormStatements
        {
            get
            {
                return this.ISel.FormDesignWebComponents;
            }
        }

        bool IForm.InitializeFormInStart
        {
            get
            {
                return false;
            }
        }

        eUploadRestriction IForm.UploadRestriction
        {
            get
            {
                return eUploadRestriction.ONLY_IMAGEBMP;
            }
        }

        bool IForm.GenerateClosingMainTable
        {
            get { return true; }
        }

        // An empty prefix, so variable names are emitted without anything added in front.
        string IForm.VariablePrefix
        {
            get
            {
                return "";
            }
        }

        // Unlike the `IMethodsGenerator` version, this accepts no event at all: it returns null
        // for every group and name.
        string IForm.ProcessEvent(string groupName, string name)
        {
            return null;
        }


        // Ignores both arguments and always reports an error result, so no property of this node
        // gets a computed default value.
        EvaluationResult INodeGetDefaultValue.GetDefaultValue(object enumValue, KBObject alternateModel = null)
        {
            return EvaluationResult.Error("Default value not supported");
        }
    }
}
