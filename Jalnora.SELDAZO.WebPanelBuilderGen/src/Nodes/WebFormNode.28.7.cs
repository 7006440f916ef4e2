/*
 * Acts as the root designer node for a web panel form and feeds its layout, rules, signatures and
 * variables to the generators. Class attributes declare the methods, variables and controls that
 * generation adds to the panel. At run time the node resolves a layout object from the panel's
 * settings, choosing the responsive or the standard one. It classifies the form type from that
 * object's kind or base pattern and reports unusable layouts through the error owner. It lazily
 * builds one XML update manager per node and rebuilds auxiliary controls whenever that manager
 * reloads a layout part. State shared across calls includes the cached form type, the reference
 * collection, the update manager and a static index counter. StartUpdateXML must run before the
 * parameterless CreateAllAuxiliaryControls, because that overload reads the stored manager.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Variables;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.ObjectPropertyDescriptions;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Hints;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Rules;
using Jalnora.SELDAZO.Common.Config;

#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each MethodDef, VariableDef and ControlDef attribute pairs a designer name with a kind, a
	// visibility and the name used in generated code. Names such as
	// K2BFilterValuesSDT_{InternalName} and MultipleFilterItem_{InternalName} carry an
	// {InternalName} placeholder, unlike the fixed names around them. ActivityLogProperty and
	// ActivityLogProperties are declared by name only.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("Start", MethodType_Enum.Sub, MethodVisibilityType_Enum.Server, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Sub, MethodVisibilityType_Enum.Server, "Refresh", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Sub, MethodVisibilityType_Enum.Client, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Sub, MethodVisibilityType_Enum.Client, "'ConfirmYes'", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.User, "'U_RefreshPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.User, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.User, "'U_OpenPage'", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.User, "'U_WizardConfirm'", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Sub, MethodVisibilityType_Enum.Server, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Sub, MethodVisibilityType_Enum.Server, "PopOver_UC.ActivateComponent", true)]	
	[MethodDef("PopOverClearComponent", MethodType_Enum.Sub, MethodVisibilityType_Enum.Server, "PopOver_UC.ClearComponent", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Sub, MethodVisibilityType_Enum.Server, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Sub, MethodVisibilityType_Enum.Server, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Sub, MethodVisibilityType_Enum.Client, "GlobalEvents.K2B_WizardConfirm", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Server, "HttpRequest", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Server, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Server, "Message", false)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Server, "CurrentColumn", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Server, "GridColumn", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Server, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Server, "TrnContext", false)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Server, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Server, "ServerDateVariable", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Server, "WizardStepCompleted", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Server, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Server, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Client, "ConfirmationSubId", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Server, "GridColumns", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Server, "GridConfiguration", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Server, "ColumnTitle", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Server, "AttributeName", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Server, "GridColumnSelectedByDefault", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Server, "FoundColumn", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Client, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Client, "ActivityListItem", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Server, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Server, "PopOverControlsItem", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Server, "SavedGridView", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Server, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Server, "WizardData", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Server, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Server, "WizardItemInCollection", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Client, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Server, "ControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Client, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Server, "LineSeparatorControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Client, "MultiRowCurrentIndex", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Server, "ModalEventReturnValues", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Server, "PopOverSelectedUrl", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Server, "ModalEventProgramName", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]	
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Server, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Server, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Server, "ModalWindowOrigin", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Server, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Client, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Server, "GridStateFilterValue", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Client, "InCollection", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Server, "MultipleFilterItem_{InternalName}", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Client, "K2BT_ModalWindowComponent", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Client, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Client, "PopOver_WC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Client, "PopOver_Section", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Client, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Client, "LineSeparatorUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Client, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ModalWindow", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Client, "K2BT_ModalWindow", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Client, "TableConditionalConfirm", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Client, "I_ButtonConfirmNo", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Client, "I_ButtonConfirmYes", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Client, "Section_CondConf_Dialog", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Client, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Client, "Section_CondConf_Dialog_Inner", true)]
	public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
	{
		// Stores two defaults before base construction runs: the security level and an activity
		// log value. The activity log value sets DefaultValue to PerPanelSetting, ties it to the
		// designer's KB object, and writes the caption as "PanelId=<caption>". FormDesignerPart
		// and its Site must already be set. The direct cast throws if Site is not a BaseDesigner.
		public override void  AfterConstruction()
		{
            this.SetPropertyValue(WebFormNode.SecurityLevelPropName, SecurityLevel.SecurityGroupLevel);
            this.SetPropertyValue(ActivityLogProperty.ActivityLogPropertyName, new LanviRa.Utils.ActivityLogValue {
                DefaultValue = (int)LanviRa.Utils.ActivityLogValue.ActivityLogDefaultValue.PerPanelSetting,
                Object = ((Jalnora.SELDAZO.ObjectDesigner.BaseDesigner)this.FormDesignerPart.Site).KBObject,
                ObjectData = string.Format("PanelId={0}", this.Caption)
            });


			// Base construction runs only after both defaults have been stored.
			base.AfterConstruction();
		}
		
        // Returns null when there is no form designer part. Otherwise the property bag of the
        // designer model decides which object is returned: the responsive layout object or the
        // standard one. Either branch expects the site's KB object to be a WebPanel, because the
        // result of the as cast is dereferenced without a check.
        public Jalnora.Architecture.Common.Objects.KBObject LayoutObject
        {
            get
            {
                if (this.FormDesignerPart != null)
                {
                    IPropertyBag resolverPropBag = this.FormDesignerPart.Model as IPropertyBag;
                    if (LanviRa.Utils.PropertiesDefinition.WebFormDefaultsProperty.IsResponsive(resolverPropBag))
                    {
                        return (((Jalnora.SELDAZO.ObjectDesigner.BaseDesigner)this.FormDesignerPart.Site).KBObject as WebPanel).Settings.ResponsiveLayoutObject;
					}
					else
					{
                        return (((Jalnora.SELDAZO.ObjectDesigner.BaseDesigner)this.FormDesignerPart.Site).KBObject as WebPanel).Settings.LayoutObject;
                    }
                }
                return null;
            }
        }
    
		// Has no null guard, so FormDesignerPart, its Site and a WebPanel KB object must all be
		// present when it is read.
		public WebPanelDesignerSettings Settings
		{
			get
			{
                return (((Jalnora.SELDAZO.ObjectDesigner.BaseDesigner)this.FormDesignerPart.Site).KBObject as WebPanel).Settings;
			}
		}
		
        public bool SetMasterPage
        {
            get
            {
				return this.Settings.SetMasterPage;
            }
        }
        
		// Reads the responsive layout object straight from the settings, without the IsResponsive
		// check that LayoutObject applies.
		public Jalnora.Architecture.Common.Objects.KBObject MasterPage
		{
			get
			{
                return this.Settings.ResponsiveLayoutObject;
			}
        }

		// The assertion runs only in debug builds and accepts the web panel DefaultValue and
		// VisibleValue resolver names. The method returns null when no form designer part is
		// attached.
		public override object GetResolverApplicableModel(string resolverName)
		{
			System.Diagnostics.Debug.Assert(resolverName == WebPanelResolvers.DefaultValue ||  resolverName == WebPanelResolvers.VisibleValue);
			if (FormDesignerPart != null)
			{
                return Jalnora.Genexus.Common.Resolvers.ResolverHelper.GetModel(this.FormDesignerPart.Model as IPropertyBag);
			}
			return null;
		}

        // Only the activity log property has a default. Unlike AfterConstruction, the owning
        // object here is this.Model as KBObject, which is null when the model is of another type.
        // Every other property gets null.
        public object GetPropertyDefaultValue(PropertyDescriptor property)
        {
            if (property.Name == ActivityLogProperty.ActivityLogPropertyName)
            {
                return new LanviRa.Utils.ActivityLogValue
                {
                    DefaultValue = (int)LanviRa.Utils.ActivityLogValue.ActivityLogDefaultValue.PerPanelSetting,
                    Object = this.Model as KBObject,
                    ObjectData = string.Format("PanelId={0}", this.Caption)
                };
            }
            return null;
        }
        
		// The activity log property is visible only when the model is a KBModel and the activity
		// log settings say it should be shown. All other properties go to the shared visible-value
		// rule.
		public bool IsVisibleProperty(PropertyDescriptor property)
		{
            if (property.Name == ActivityLogProperty.ActivityLogPropertyName)
            {
                KBModel model = this.Model as KBModel;
                return (model != null) && LanviRa.Utils.ActivityLog.GetActivityLogSettingsVisible(model);
            }
            return this.GetPropertyVisibleValue(property);
		}

        // Reads Settings.LayoutObject, not the responsiveness-aware LayoutObject. When that object
        // is null, it returns DicNF.O9 without touching any children. Otherwise it calls EO with
        // the file, null and a DicNF.O9 value. The Default generator calls it on the form part's
        // direct children. The Resolver generator calls it on the children of the first child, so
        // that path needs at least one child.
        public IDicNF ProcessHTMLBlock(IMth file, IElements storage)
        {
            KBObject layoutObject = this.Settings.LayoutObject;
			
            IDicNF output = DicNF.O9;
            
            if (layoutObject == null)
                return output;

			IDicNF visited = DicNF.O9;
            return ((this.WebFormGenerator == WebFormGenerators_Enum.Default ? this.FormDesignerPart.Children : this.FormDesignerPart.Children[0].Children)).EO(file, null, visited);
        }

        // Backing field for the explicit ExportKey property, which exposes it read-only through
        // IWebFormGenerator.
        string _controlName;
        string IWebFormGenerator.ExportKey
        {
            get { return this._controlName; }
        }

        // Backing field for the explicit MacroGenerationReference property, read-only through the
        // interface.
        string _macroRef;
        string IWebFormGenerator.MacroGenerationReference
        {
            get { return this._macroRef; }
        }

        // Recomputed on every read: Default when the resolver helper says the default WebForm
        // resolver applies to DesignerDomain, otherwise Resolver. ProcessHTMLBlock uses it to pick
        // which children to process. GetRuleContent uses it to decide whether to report a rule
        // error.
        private WebFormGenerators_Enum WebFormGenerator
        {
            get
            {
                return ResolverHelper.ShouldUseDefaultResolver(DesignerDomain, WebFormResolvers.DefaultValue) ?  WebFormGenerators_Enum.Default : WebFormGenerators_Enum.Resolver;
            }
        }

        // Collects every variable passed through VariableDef, in call order.
        List<IVariable> variables = new List<IVariable>();
        // Returns null, so callers get no name list from this generator, whatever variables has
        // collected.
        List<string> IVariablesGenerator.Variables
        {
            get
            {
                return null;
            }
        }

        // Appends the variable before returning its text form. The List does not check for
        // duplicates, so the same variable passed twice is stored twice.
        string IVariablesDefinitionGenerator.VariableDef(IVariable var)
        {
            this.variables.Add(var);
            return var.ToString();
        }

        VariableDescription IVariablesDefinitionGenerator.VariableDescriptionDef(IVariable var)
        {
            return null;
        }

		// Comes straight from the form designer part's event signatures, so it reflects that
		// part's current state on every read.
		List<ISignature> IMethodsGenerator.Signatures
		{
			get
			{
				return this.FormDesignerPart.EventSignatures;
			}
		}

		public string GetRuleComment( )
		{
			Rules rules = (((BaseDesigner)this.FormDesignerPart.Site).KBObject as WebPanel).Rules;
			return GeneratorsHelper.GetGeneratedGXRuleContent(rules);
		}
		
		// Uses the DefinitionInfo text of the panel's rules when it is non-empty. Otherwise it
		// builds the rules content through the cache helper. Under the Resolver generator, text
		// longer than three lines is reported as an error. The error hint has the form
		// "RelativePath:DefaultValue", which points at the form part's default resolver. The text
		// is returned either way.
		public string GetRuleContent( )
		{
			Rules rules = (((BaseDesigner)this.FormDesignerPart.Site).KBObject as WebPanel).Rules;
			string result = rules.GetPropertyValueString(WebPanel_Properties.DefinitionInfo)==string.Empty?GeneratorsHelper.GetRulesContentForCache(rules, true,null):rules.GetPropertyValueString(WebPanel_Properties.DefinitionInfo);
			// Counts lines by splitting on '\n'. For example, "a\nb\nc\nd" splits into 4 pieces,
			// and so does "a\nb\nc\n" with its trailing newline; both exceed 3. Carriage returns
			// are not split on, so "\r\n" endings still count one line each.
			int lineCount = result.Split(new char[]{'\n'}).Length;
			
			if (this.WebFormGenerator == WebFormGenerators_Enum.Resolver && lineCount > 3)
			{
				Jalnora.Common.Diagnostics.Error err = new Jalnora.Common.Diagnostics.Error(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, WebFormNode.Captions.Default, WebFormNode.Captions.Resolver);
				err.Hint = string.Format("{0}:{1}", this.FormDesignerPart.RelativePath, WebFormResolvers.DefaultValue);
                // The error is only recorded through BeginErrorsCatch. Execution continues and the
                // content is still returned.
                this.BeginErrorsCatch(this, err, 0);
			}
			
			return result;
		}

        public bool IsVisibleRule()
        {
            return true;
        }
        
		// Builds nine commands in a fixed order. First come three Add layout commands: basic,
		// work-with and select. The work-with command differs only in passing true as its first
		// flag. Next come Delete, Copy, Go to object, Clear cache and Change CSS layout commands.
		// Last is the open-referenced-object command.
		public Commands GetCommands( )
		{
			return new Commands(new Command [ ] { 
				new Command(UIServices.CommandType.Add, new LayoutCommand(Jalnora.SELDAZO.WebPanelBuilderGen.PELRETECResources.AddLayoutCaption, Jalnora.SELDAZO.WebPanelBuilderGen.PELRETECResources.AddLayoutDescription, Jalnora.SELDAZO.WebPanelBuilderGen.PELRETECResources.AddLayoutIcon, false, true, Jalnora.SELDAZO.WebPanelBuilderGen.PELRETECResources.AddLayoutHint, Jalnora.SELDAZO.WebPanelBuilderGen.PELRETECResources.AddLayoutMenu, LayoutCommand.CommandType.Add)), 
				new Command(UIServices.CommandType.Add, new LayoutCommand(Jalnora.SELDAZO.WebPanelBuilderGen.PELRETECResources.AddWorkWithLayoutCaption, Jalnora.SELDAZO.WebPanelBuilderGen.PELRETECResources.AddWorkWithLayoutDescription, Jalnora.SELDAZO.WebPanelBuilderGen.PELRETECResources.AddWorkWithLayoutIcon, true, true, Jalnora.SELDAZO.WebPanelBuilderGen.PELRETECResources.AddWorkWithLayoutHint, Jalnora.SELDAZO.WebPanelBuilderGen.PELRETECResources.AddWorkWithLayoutMenu, LayoutCommand.CommandType.Add)), 
				new Command(UIServices.CommandType.Add, new LayoutCommand(Jalnora.SELDAZO.WebPanelBuilderGen.PELRETECResources.AddSelectLayoutCaption, Jalnora.SELDAZO.WebPanelBuilderGen.PELRETECResources.AddSelectLayoutDescription, Jalnora.SELDAZO.WebPanelBuilderGen.PELRETECResources.AddSelectLayoutIcon, false, true, Jalnora.SELDAZO.WebPanelBuilderGen.PELRETECResources.AddSelectLayoutHint, Jalnora.SELDAZO.WebPanelBuilderGen.PELRETECResources.AddSelectLayoutMenu, LayoutCommand.CommandType.Add)), 
				new Command(Jalnora.SELDAZO.WebPanelBuilderGen.PELRETECResources.DeleteLayoutCommand, new LayoutCommand(Jalnora.SELDAZO.WebPanelBuilderGen.PELRETECResources.DeleteLayoutDescription, null, false, true, Jalnora.SELDAZO.WebPanelBuilderGen.PELRETECResources.DeleteLayoutHint, Jalnora.SELDAZO.WebPanelBuilderGen.PELRETECResources.DeleteLayoutMenu, LayoutCommand.CommandType.Delete)), 
				new Command(Jalnora.SELDAZO.WebPanelBuilderGen.PELRETECResources.CopyLayoutCommand, new LayoutCommand(Jalnora.SELDAZO.WebPanelBuilderGen.PELRETECResources.CopyLayoutDescription, null, false, true, Jalnora.SELDAZO.WebPanelBuilderGen.PELRETECResources.CopyLayoutHint, Jalnora.SELDAZO.WebPanelBuilderGen.PELRETECResources.CopyLayoutMenu, LayoutCommand.CommandType.Copy)), 
				new Command(Jalnora.SELDAZO.WebPanelBuilderGen.PELRETECResources.MenuLayoutGotoObjectCommand, new LayoutCommand(Jalnora.SELDAZO.WebPanelBuilderGen.PELRETECResources.MenuLayoutGotoObjectDescription, null, false, true, Jalnora.SELDAZO.WebPanelBuilderGen.PELRETECResources.MenuLayoutGotoObjectHint, Jalnora.SELDAZO.WebPanelBuilderGen.PELRETECResources.MenuLayoutGotoObjectMenu, LayoutCommand.CommandType.GoToObject)), 
				new Command(Jalnora.SELDAZO.WebPanelBuilderGen.PELRETECResources.MenuClearLayoutCacheCommand, new LayoutCommand(Jalnora.SELDAZO.WebPanelBuilderGen.PELRETECResources.MenuClearLayoutCacheDescription, null, false, true, Jalnora.SELDAZO.WebPanelBuilderGen.PELRETECResources.MenuClearLayoutCacheHint, Jalnora.SELDAZO.WebPanelBuilderGen.PELRETECResources.MenuClearLayoutCacheMenu, LayoutCommand.CommandType.ClearCache)), 
				new Command(Jalnora.SELDAZO.WebPanelBuilderGen.PELRETECResources.LayoutChangeCSSMenuCommand, new LayoutCommand(Jalnora.SELDAZO.WebPanelBuilderGen.PELRETECResources.LayoutChangeCSSMenuDescription, null, false, true, Jalnora.SELDAZO.WebPanelBuilderGen.PELRETECResources.LayoutChangeCSSMenuHint, Jalnora.SELDAZO.WebPanelBuilderGen.PELRETECResources.LayoutChangeCSSMenu, LayoutCommand.CommandType.ChangeCSS)), 
				new Command(LanviRa.Resources.Captions.FormOpenReferencedOject, KBObjects.FormOpenReferencedOject) });
		}
		
		// Passes true to the layout UI parts' signature lookup. LibrarySignatures returns this
		// same set.
		Signatures IWebFormGenerator.Signatures
		{
			get
			{
				return this.LayoutUIParts.GetSignatures(true);
			}
		}

		// Decides on the first UserInterfacePart found among the KB object's parts; any later UI
		// part is never examined. The result is true only for the two smooth UX post back modes.
		// It is false for any other mode, or when no UI part exists.
		public bool HasSmoothUX()
		{
			foreach (KBObjectPart part in this.FormDesignerPart.KBObject.Parts)
			{
				if (part is Webpanel.UserInterfacePart)
				{
					Webpanel.UserInterfacePart postBackMode = part as Webpanel.UserInterfacePart;
					if ((Webpanel.SmoothMode_Enum)postBackMode.PostBackMode == Webpanel.SmoothMode_Enum.SmoothUXEnabled 
						|| (Webpanel.SmoothMode_Enum)postBackMode.PostBackMode == Webpanel.SmoothMode_Enum.SmoothUXEnabledAndOldUXNoSueUI)
						return true;
					else
						return false;
				}
			}
			return false;
		}

		Signatures IWebFormGenerator.ProcedureSignatures
		{
			// Builds a new, empty Signatures on every read.
			get { return new Signatures(); }
		}

		Signatures IWebFormGenerator.LibrarySignatures
		{
            get { return (this as IWebFormGenerator).Signatures; }
		}

		List<ISignature> IVariablesGenerator.SignaturesParameters
		{
			get
			{
				// Turns the form designer part's signature variables into a list each time it is
				// read.
				return this.FormDesignerPart.SigVariables.ToVariablesList();
			}
		}

        // Ignores onlyTrnAttributes and reads the current web form instance from
        // GenerationContext. It, Variables and ReferencedObjects all depend on a generation being
        // in progress with a current instance set.
        IGXFormAttributes IWebFormGenerator.Attributes(bool onlyTrnAttributes)
        {
            return GenerationContext.CurrentWebFormInstance.Attributes;
        }

        // Ignores onlyOutput the same way Attributes ignores its flag.
        IGXFormVariables IWebFormGenerator.Variables(bool onlyOutput)
        {
            return GenerationContext.CurrentWebFormInstance.Variables;
        }

        IGXFormObjects IWebFormGenerator.ReferencedObjects
        {
            get
            {
                return GenerationContext.CurrentWebFormInstance.ReferencedObjects;
            }
        }
        // Created on first read and reused afterwards, so every caller shares one collection per
        // node.
        Jalnora.Udm.Framework.References.ReferenceCollection _references;
        Jalnora.Udm.Framework.References.ReferenceCollection IWebFormGenerator.References
        {
            get
            {
                if(this._references == null)
                    this._references = new Jalnora.Udm.Framework.References.ReferenceCollection();
                return this._references;
            }
        }

        // Shows the layout object's cached icon when there is one, and falls back to the base icon
        // otherwise. LayoutObject is computed again on each of the two reads.
        public override Image Icon
        {
            get
            {
                if (LayoutObject == null)
                    return base.Icon;

                return ObjectIconCache.GetObjectIcon(LayoutObject, false, false);
            }
        }

        // Returns null without a layout object; otherwise it returns the generators handler's
        // compile error key.
        public override string ErrorImageKey
        {
            get
            {
                if (LayoutObject == null)
                    return null;
                else
                    return Jalnora.SELDAZO.ObjectDesigner.Generator.GeneratorsHandler.Instance.MsCompileErrorKey;
            }
        }
        // Wraps the static indexCounter field, so every WebFormNode instance reads and writes the
        // same value. Neither the property nor the field synchronizes access.
        public static int IndexCounter
        {
            get
            {
            	return indexCounter ;
            }
            set
            {
            	indexCounter = value;
            }
        }

        // Resolution order: a non-empty value from the setter wins, then a multirow layout gives
        // Multirow. A missing model or KB object gives Dynamic, and so does a missing standard
        // layout object. A WorkWithForWeb object gives WorkWith and a WebPanel gives Dynamic. A
        // WorkWith object is reported and gives Dynamic. A known base pattern maps to its own
        // type, and any other pattern is reported and gives Dynamic. For example, a layout object
        // whose base pattern is the chart pattern yields Chart.
        string IWebFormGenerator.WebFormType
        {
            get
            {
                if (!string.IsNullOrEmpty(this._webFormType))
                    return this._webFormType;

                // The multirow test comes before any layout object lookup, so a multirow form is
                // classified as Multirow whatever its layout object is.
                if (this.LayoutUIParts.HasMultirow)
                    return UIWebFormTypes.Multirow;

                if (null == this.Model || null == ((BaseDesigner)this.FormDesignerPart.Site).KBObject)
                    return UIWebFormTypes.Dynamic;

                // Uses the standard LayoutObject from the settings, even when the panel is
                // responsive.
                KBObject layoutObject = (((BaseDesigner)this.FormDesignerPart.Site).KBObject as WebPanel).Settings.LayoutObject;

                if (null == layoutObject)
                    return UIWebFormTypes.Dynamic;

                // This test comes before the WorkWith branch below, so an object matching both
                // types is classified as WorkWith without an error.
                if (layoutObject is WorkWithForWeb)
                    return UIWebFormTypes.WorkWith;

                if (layoutObject is WebPanel)
                    return UIWebFormTypes.Dynamic;

                if (layoutObject is Jalnora.Genexus.Common.Objects.WorkWith)
                {
                    IErrorOwner errors = this.FormDesignerPart as IErrorOwner;
                    // The error names the layout object and expects a basic layout. The form still
                    // falls back to Dynamic, so generation keeps going.
                    errors.BeginErrorsCatch(this, new Error(LanviRa.Resources.Messages.ObjectIsNotBasicLayout, layoutObject.Name, "BasicLayout"), 0);
                    return UIWebFormTypes.Dynamic;
                }

                // The as cast is dereferenced directly, so reaching this switch requires the
                // layout object to implement IStandardPattern.
                switch ((layoutObject as Jalnora.Genexus.Common.Objects.IStandardPattern).BasePattern)
                {
                    case Jalnora.Genexus.Common.Objects.Patterns.SelectGXpattern.PatternGuid:
                        return UIWebFormTypes.Select;
                    case Jalnora.Genexus.Common.Objects.Patterns.PromptWizardPattern.PatternGuid:
                        return UIWebFormTypes.Prompt;
                    case Jalnora.Genexus.Common.Objects.Patterns.DynamicSearchWebPattern.PatternGuid:
                        return UIWebFormTypes.DynamicSearch;
                    case Jalnora.Genexus.Common.Objects.Patterns.CalendarPattern.PatternGuid:
                        return UIWebFormTypes.Calendar;
                    case Jalnora.Genexus.Common.Objects.Patterns.ChartPattern.PatternGuid:
                        return UIWebFormTypes.Chart;
                    case Jalnora.Genexus.Common.Objects.Patterns.LoginPattern.PatternGuid:
                        return UIWebFormTypes.Login;
					case Jalnora.Genexus.Common.Objects.Patterns.ESPPattern.PatternGuid:
                        return UIWebFormTypes.ESPattern;
                    case Jalnora.Genexus.Common.Objects.Patterns.SplitLayoutPattern.PatternGuid:
                        return UIWebFormTypes.SplitLayout;
                }

                IErrorOwner owner =(IErrorOwner) this.FormDesignerPart;
                // A pattern that matches none of the cases is reported as unfit for web panels and
                // treated as Dynamic.
                owner.BeginErrorsCatch(this, new Error(LanviRa.Resources.Messages.ObjectLayoutIsNotForPELRETEC, layoutObject.Name, "WebPanel"), 0);

                return UIWebFormTypes.Dynamic;
            }
            // Any non-empty value stored here short-circuits the getter. Setting null or an empty
            // string brings back the computed classification.
            set
            {
                this._webFormType = value;
            }
        }

        // When the name may change, child names are updated first. The version in the hash
        // collection is then increased before the base handler runs.
        protected override void OnChangedSelf(bool mayChangeName)
        {
            if (mayChangeName)
            {
                UpdateChildrenNames(null);
            }
            this.IncreaseVersionInHashCollection();
            base.OnChangedSelf(mayChangeName);
        }

        // For a WorkWith layout object, the result comes from calling Of on DicNF.O9 with a key
        // pair whose key and forced name are both "PropTree0". For any other layout object, no
        // layout object, or an exception while evaluating, which is swallowed, it returns
        // DicNF.O9.
        IDicNF IDynamicVariablesGenerator.GetDynamicVariables()
        {
			try
			{
				if (LayoutObject != null && LayoutObject is WorkWith)
				{
                    IDicNF output = DicNF.O9;
                    return output.Of(new VariablesDictionaryKeyPair { Key = "PropTree0", ForceedName = "PropTree0" });
				}
			}
			catch
			{
			}
            return DicNF.O9;
        }

        // First records layout-level check errors, using the web form properties read from the
        // layout object. Then, for a web panel layout, it validates the grid's preferred
        // container. Use of the deprecated multirow is reported through the panel-specific
        // message, against this node's path.
        protected override void CheckLayoutImplementation(System.Collections.Generic.IDictionary<Jalnora.Architecture.Common.Objects.KBObjectKey, Jalnora.Common.Diagnostics.BaseMessage> messages, Jalnora.SELDAZO.ObjectDesigner.UDM.AssertKBObjectProcessedData procData)
        {
            KBObject layoutObject = LayoutObject;
            WebFormProperties webProps = WebFormProperties.GetWebFormProperties(layoutObject);
            addCheckLayoutErrorOnLayout(layoutObject, webProps, messages);

            if (LayoutObject is Webpanel || LayoutObject is Jalnora.Genexus.Common.Objects.WebPanel)
            {
                Webpanel.UserInterfacePart uipartObject = ((Webpanel)LayoutObject).UserInterfaceData;

                if (LayoutObject != null)
                    BaseDesignerNode.ValidateLayoutWebFormMultirow(uipartObject.Grid1PreferedContainer, messages, procData, this.Path, LanviRa.Resources.Messages.PELRETECPanelUsesDeprecatedMultirow, (WebPanel)this.Model);
            }
        }

        // Rules flagged as form rule exits belong to the client control container; all other rules
        // belong to the form control container.
        protected override ControlContainer GetCurrentControlContainer(Jalnora.SELDAZO.ObjectDesigner.UDM.Rules.RuleDefinitionItem rule)
        {
			if (rule.IsFormRuleExit)
				return ControlContainer.ClientControlContainer;
            else
                return ControlContainer.FormControlContainer;
        }

        public override bool AllowPlaceUnderRoot(KBObject source)
        {
            return source.TypeDescriptor.Id != Guid.Empty || base.AllowPlaceUnderRoot(source);
        }

        #region ILanviRaPreview.CreatePreviewStructure

        // A wizard-step panel without smooth UX gets a disabled preview whose title explains that
        // wizard steps need smooth mode. Every other panel gets a default preview structure.
        public LanviRaPreviewStructure CreatePreviewStructure()
        {
			if (this.Settings.WizardStep && !this.HasSmoothUX())
			{
				return new LanviRaPreviewStructure()
				{
					Enabled = false,
					Title = LanviRa.Resources.Messages.WebPanelWizardStepOnlySmooth
				};
			}
			else
			{
				return new LanviRaPreviewStructure();
			}
        }
        #endregion

		// Set by StartUpdateXML and read back by it and by the parameterless
		// CreateAllAuxiliaryControls.
		XMLWPMUpdateMngr IForm.UpdateMngr { get; set; }
		MainProgramConfiguration IForm.ProgramConfiguration { get; set; }
        // Returns an empty collection when the model has no UI part. Otherwise it lists the type
        // name of each pattern instance, skipping the instance whose name equals the core split
        // layout instance guid. The model is cast directly, so it must be a WebPanel.
        PatternPropertyCollection IForm.PatternInstances
        {
            get
            {
                if (((Jalnora.Genexus.Common.Objects.WebPanel)this.Model).AssertPart(Jalnora.Genexus.Common.Objects.WebPanel.UserInterfacePart.PARTTYPE_GUID) == false)
                    return new PatternPropertyCollection();

                Jalnora.Genexus.Common.Objects.WebPanel.UserInterfacePart uipart = ((Jalnora.Genexus.Common.Objects.WebPanel)this.Model).UserInterfaceData;
                PatternPropertyCollection propColl = new PatternPropertyCollection();
                foreach (Jalnora.Genexus.Common.Objects.Patterns.PatternInstance pattern in uipart.PatternInstances)
                {
                    if (pattern.Name != Jalnora.Genexus.Common.Objects.Patterns.CoreSplitLayoutPattern.PatternInstanceGuid)
                        propColl.Add(pattern.Type.Name);
                }
                return propColl;
            }
        }

        // Delegates the type check to the layout UI parts. It then clears _webFormGen, so later
        // use has to build that generator again.
        bool IForm.IsWebFormPELRETECType(out string message, Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormType type)
        {
            bool res = this.LayoutUIParts.IsType(out message, type);
            this._webFormGen = null;
            return res;
        }

        ILayoutPart IWebFormGenerator.GetLayoutPart(ILayoutPartCreator creator, bool actAsWorkWithGenerator)
        {
            return _factory.CreateUIPart(creator, this, actAsWorkWithGenerator);
        }

        // Returns the stored manager when one exists, so repeated calls neither create a second
        // manager nor attach the reload handler twice. A new manager is stored before its reload
        // handler is attached. That order matters because the handler's overload reads UpdateMngr.
        // Auxiliary controls are then created once right away for the new manager's UI parts.
        XMLWPMUpdateMngr IForm.StartUpdateXML()
        {
            if (((IForm)this).UpdateMngr != null)
                return ((IForm)this).UpdateMngr;

            XMLWPMUpdateMngr res = new XMLWPMUpdateMngr(PanelGeneratorFactory.Instance.MainXMLGenerator, new XMLLayoutPartConnector(PanelGeneratorFactory.Instance.MainXMLGenerator, this, true), ModelUpdateMngr.Instance);
            ((IForm)this).UpdateMngr = res;
            res.K2bLayoutPartReloaded += (argsT1, argsT2) => this.CreateAllAuxiliaryControls();
            CreateAllAuxiliaryControls(res.UIParts);
            return res;
        }

        // Reads UpdateMngr without a null check, so it may only run after StartUpdateXML has
        // stored a manager.
        private void CreateAllAuxiliaryControls() =>
            CreateAllAuxiliaryControls(((IForm)this).UpdateMngr.UIParts);

        private void CreateAllAuxiliaryControls(UIPartManager mngr)
        {
            mngr.CreateAllAuxiliaryControls();
        }


        protected override void InitializeNode()
        {
            base.InitializeNode();
        }

        // Returns the same constant for every instance, independent of node state.
        public override string CloneID
        {
            get
            {
                return "B1C1F1E9-88D5-4DE6-803F-FB4431AB9913";
            }
        }

        // Public and static, so code can use either it or IndexCounter; both share one value
        // across all nodes.
        public static int indexCounter = 0;
        // Optional override for the WebFormType getter, written only by its setter.
        string _webFormType;

        // Adds two dependencies to the base list. The first is the layout object, which is null
        // when there is no form designer part. The second is the site's model as a KB object,
        // which is null unless the model, the form designer part and its site are all present.
        public override List<DependencyBase> GetDependencies(Jalnora.SELDAZO.ObjectDesigner.UDM.Rules.DependencyFinderParams parameters)
        {
            List<DependencyBase> result = base.GetDependencies(parameters);

            result.Add(new DependencyBase(this.LayoutObject, this));
            result.Add(new DependencyBase((this.Model != null && this.FormDesignerPart != null && this.FormDesignerPart.Site != null) ? ((Jalnora.Architecture.Common.Objects.KBObject)((Jalnora.SELDAZO.ObjectDesigner.BaseDesigner)this.FormDesignerPart.Site).Model) : null, this));

            return result;
        }
    }
}
