using System;
using System.Globalization;
using System.Collections.Generic;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Collections;
using Artech.Common.Exceptions;
using Artech.Common.Properties;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Definition;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Diagnostics;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Entities;
using GarmeLin.SELDAZO.Common;
using ActivityLogValue = LanviRa.Utils.ActivityLogValue;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Genexus.Common;
using GarmeLin.SELDAZO.Common.Helpers.Actions;
using GarmeLin.SELDAZO.Common.Item;
using Artech.Udm.Framework;
using System.Linq;
using GarmeLin.SELDAZO.Common.Helpers;

using GarmeLin.GarroTix.Helpers;
using GarmeLin.GarroTix.Helpers.Parameters_Arguments;
using GarmeLin.SELDAZO.Common.Helpers.Arg_Par;

namespace GarmeLin.GarroTix
{
	public partial class ParalelTransactionElement :
		AbstractComponentElement,
		IGetSettingsThemeElement,
		IGarroTixInstanceElement,
		IK2BInstanceElement,
        ITabularElement,
        IK2BESComponent, 
        IGetParmArgHelper,
        IGetRelatedTransactionElement,
        IGetParameters,
        IStandardActionsSecurity,
        ISetProperties,
        IGetHelper<GeneralObject>,
        IRulesCode,
        ISecurity
	{
		#region Structure constants

		
		#region ParalelTransaction
		
		#endregion

		#endregion

		#region Constructors

		public ParalelTransactionElement()
		{
			Initialize();
		}

		public ParalelTransactionElement(string code)
		{
			Initialize();
			this.Code = code;
		}

		#endregion

		#region Internal methods

		public void Initialize()
		{
			this.m_ElementName = "<Unknown>";
			
            
            this.m_Name = "";
            
            this.m_IsNameDefault = true;
            
            
            
            this.m_Code = "";
            
            this.m_IsCodeDefault = true;
            
            
            
            this.m_Description = "";
            
            this.m_IsDescriptionDefault = true;
            
            
            
            this.m_TitleAtt = null;
            this.m_TitleAttReference = null;
            
            this.m_IsTitleAttDefault = true;
            
            
            
            this.m_TitleValue = "";
            
            this.m_IsTitleValueDefault = true;
            
            
            
            this.m_Icon = null;
            this.m_IconReference = null;
            
            this.m_IsIconDefault = true;
            
            
            
            this.m_RelatedTransaction = null;
            this.m_RelatedTransactionReference = null;
            
            this.m_IsRelatedTransactionDefault = true;
            
            
            
            this.m_LayoutObject = null;
            this.m_LayoutObjectReference = null;
            
            this.m_IsLayoutObjectDefault = true;
            
            
            
            this.m_ResponsiveLayoutObject = null;
            this.m_ResponsiveLayoutObjectReference = null;
            
            this.m_IsResponsiveLayoutObjectDefault = true;
            
            
            
            this.m_Condition = "";
            
            this.m_IsConditionDefault = true;
            
            
            
            this.m_CheckConditionInForEach = true;
            
            this.m_IsCheckConditionInForEachDefault = true;
            
            
            
            this.m_PatternInstance = "NotSet";
            
            this.m_IsPatternInstanceDefault = true;
            
            
            
            this.m_ContentWebComponent = null;
            this.m_ContentWebComponentReference = null;
            
            this.m_IsContentWebComponentDefault = true;
            
            
            
            this.m_ContentInDisplayMode = "Transaction";
            
            this.m_IsContentInDisplayModeDefault = true;
            
            
            
            this.m_ContentInEditModes = "Transaction";
            
            this.m_IsContentInEditModesDefault = true;
            
            
            
            this.m_Collapsible = false;
            
            this.m_IsCollapsibleDefault = true;
            
            
            
            this.m_StartCollapsed = false;
            
            this.m_IsStartCollapsedDefault = true;
            
            

			this.m_Modes = new TabularModesElement();
			this.m_Modes.Parent = this;
			
			this.m_Parameters = null;
			this.m_Attributes = null;
			this.m_Actions = null;
			this.m_Variables = null;
			this.m_FormSection = null;
			this.m_Rules = null;
			this.m_Events = null;
            
			this.m_GeneXus90ErrorToFixInConversion = null;
			this.m_GeneXus90WaringInConversion = null;
            
		}

		#region IGarroTixInstanceElement Members

		public GarroTixInstance Instance
		{
			get { return this.Parent.Instance; }
		}

		IK2BInstance IK2BInstanceElement.Instance
		{
			get { return this.Parent?.Instance; }
		}

		public TData GetInstance<TData>() where TData : class
		{
			return (TData)(object)this.Instance;
		}

		public ComponentsElement Parent
		{
			get { return this.m_Parent; }
			internal set { this.m_Parent = value; }
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Parent
		{
			get { return this.Parent; }
		}

		IK2BInstanceElement IK2BInstanceElement.Parent
		{
			get { return this.Parent; }
		}

		#endregion

		#region IK2BInstanceElement

		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			return this.Clone();
		}

		#endregion

		#endregion

		#region Internal Members

		internal string ElementName
		{
			get { return this.m_ElementName; }
		}

		public string Name
        {
            get { return this.m_Name; }
            set
            {
                this.m_Name = value;
                this.m_IsNameDefault = false;
            }
        }

		public string Code
        {
            get { return this.m_Code; }
            set
            {
                this.m_Code = value;
                this.m_IsCodeDefault = false;
            }
        }

		public string Description
        {
            get { return this.m_Description; }
            set
            {
                this.m_Description = value;
                this.m_IsDescriptionDefault = false;
            }
        }

		public Artech.Genexus.Common.Objects.Attribute TitleAtt
        {
            get {
				if (this.m_TitleAtt == null && m_TitleAttReference != null)
					this.m_TitleAtt = (Artech.Genexus.Common.Objects.Attribute)this.m_TitleAttReference.GetKBObject(this.Instance.Model);

				return this.m_TitleAtt;
			}
            set
            {
                this.m_TitleAtt = value;
				this.m_TitleAttReference = value != null ? new KBObjectReference(value) : null;
                this.m_IsTitleAttDefault = false;
            }
        }

		public string TitleAttName
        {
			get { return this.TitleAtt != null ? this.TitleAtt.Name : null; }
		}

		public string TitleValue
        {
            get { return this.m_TitleValue; }
            set
            {
                this.m_TitleValue = value;
                this.m_IsTitleValueDefault = false;
            }
        }

		public Artech.Genexus.Common.Objects.Image Icon
        {
            get {
				if (this.m_Icon == null && m_IconReference != null)
					this.m_Icon = (Artech.Genexus.Common.Objects.Image)this.m_IconReference.GetKBObject(this.Instance.Model);

				return this.m_Icon;
			}
            set
            {
                this.m_Icon = value;
				this.m_IconReference = value != null ? new KBObjectReference(value) : null;
                this.m_IsIconDefault = false;
            }
        }

		public string IconName
        {
			get { return this.Icon != null ? this.Icon.Name : null; }
		}

		public Artech.Genexus.Common.Objects.Transaction RelatedTransaction
        {
            get {
				if (this.m_RelatedTransaction == null && m_RelatedTransactionReference != null)
					this.m_RelatedTransaction = (Artech.Genexus.Common.Objects.Transaction)this.m_RelatedTransactionReference.GetKBObject(this.Instance.Model);

				return this.m_RelatedTransaction;
			}
            set
            {
                this.m_RelatedTransaction = value;
				this.m_RelatedTransactionReference = value != null ? new KBObjectReference(value) : null;
                this.m_IsRelatedTransactionDefault = false;
            }
        }

		public string RelatedTransactionName
        {
			get { return this.RelatedTransaction != null ? this.RelatedTransaction.Name : null; }
		}

		public Artech.Genexus.Common.Objects.WebPanel LayoutObject
        {
            get {
				if (this.m_LayoutObject == null && m_LayoutObjectReference != null)
					this.m_LayoutObject = (Artech.Genexus.Common.Objects.WebPanel)this.m_LayoutObjectReference.GetKBObject(this.Instance.Model);

				return this.m_LayoutObject;
			}
            set
            {
                this.m_LayoutObject = value;
				this.m_LayoutObjectReference = value != null ? new KBObjectReference(value) : null;
                this.m_IsLayoutObjectDefault = false;
            }
        }

		public string LayoutObjectName
        {
			get { return this.LayoutObject != null ? this.LayoutObject.Name : null; }
		}

		public Artech.Genexus.Common.Objects.WebPanel ResponsiveLayoutObject
        {
            get {
				if (this.m_ResponsiveLayoutObject == null && m_ResponsiveLayoutObjectReference != null)
					this.m_ResponsiveLayoutObject = (Artech.Genexus.Common.Objects.WebPanel)this.m_ResponsiveLayoutObjectReference.GetKBObject(this.Instance.Model);

				return this.m_ResponsiveLayoutObject;
			}
            set
            {
                this.m_ResponsiveLayoutObject = value;
				this.m_ResponsiveLayoutObjectReference = value != null ? new KBObjectReference(value) : null;
                this.m_IsResponsiveLayoutObjectDefault = false;
            }
        }

		public string ResponsiveLayoutObjectName
        {
			get { return this.ResponsiveLayoutObject != null ? this.ResponsiveLayoutObject.Name : null; }
		}

		public string Condition
        {
            get { return this.m_Condition; }
            set
            {
                this.m_Condition = value;
                this.m_IsConditionDefault = false;
            }
        }

		public bool CheckConditionInForEach
        {
            get { return this.m_CheckConditionInForEach; }
            set
            {
                this.m_CheckConditionInForEach = value;
                this.m_IsCheckConditionInForEachDefault = false;
            }
        }

		public string PatternInstance
        {
            get { return this.m_PatternInstance; }
            set
            {
                this.m_PatternInstance = value;
                this.m_IsPatternInstanceDefault = false;
            }
        }

		public Artech.Genexus.Common.Objects.WebPanel ContentWebComponent
        {
            get {
				if (this.m_ContentWebComponent == null && m_ContentWebComponentReference != null)
					this.m_ContentWebComponent = (Artech.Genexus.Common.Objects.WebPanel)this.m_ContentWebComponentReference.GetKBObject(this.Instance.Model);

				return this.m_ContentWebComponent;
			}
            set
            {
                this.m_ContentWebComponent = value;
				this.m_ContentWebComponentReference = value != null ? new KBObjectReference(value) : null;
                this.m_IsContentWebComponentDefault = false;
            }
        }

		public string ContentWebComponentName
        {
			get { return this.ContentWebComponent != null ? this.ContentWebComponent.Name : null; }
		}

		public string ContentInDisplayMode
        {
            get { return this.m_ContentInDisplayMode; }
            set
            {
                this.m_ContentInDisplayMode = value;
                this.m_IsContentInDisplayModeDefault = false;
            }
        }

		public string ContentInEditModes
        {
            get { return this.m_ContentInEditModes; }
            set
            {
                this.m_ContentInEditModes = value;
                this.m_IsContentInEditModesDefault = false;
            }
        }

		public bool Collapsible
        {
            get { return this.m_Collapsible; }
            set
            {
                this.m_Collapsible = value;
                this.m_IsCollapsibleDefault = false;
            }
        }

		public bool StartCollapsed
        {
            get { return this.m_StartCollapsed; }
            set
            {
                this.m_StartCollapsed = value;
                this.m_IsStartCollapsedDefault = false;
            }
        }

		public TabularModesElement Modes
		{
			get { return this.m_Modes; }
			set {
				if (value == null)
					throw new ArgumentNullException("value");

				this.m_Modes = value;
				this.m_Modes.Parent = this;
			}
		}

		public ParametersElement Parameters
		{
			get { return this.m_Parameters; }
			set
			{
				this.m_Parameters = value;
				if (this.m_Parameters != null)
					this.m_Parameters.Parent = this;
			}
		}

		public AttributesInFormSectionElement Attributes
		{
			get { return this.m_Attributes; }
			set
			{
				this.m_Attributes = value;
				if (this.m_Attributes != null)
					this.m_Attributes.Parent = this;
			}
		}

		public ActionsElement Actions
		{
			get { return this.m_Actions; }
			set
			{
				this.m_Actions = value;
				if (this.m_Actions != null)
					this.m_Actions.Parent = this;
			}
		}

		public VariablesDefinitionElement Variables
		{
			get { return this.m_Variables; }
			set
			{
				this.m_Variables = value;
				if (this.m_Variables != null)
					this.m_Variables.Parent = this;
			}
		}

		public FormSectionElement FormSection
		{
			get { return this.m_FormSection; }
			set
			{
				this.m_FormSection = value;
				if (this.m_FormSection != null)
					this.m_FormSection.Parent = this;
			}
		}

		public RulesElement Rules
		{
			get { return this.m_Rules; }
			set
			{
				this.m_Rules = value;
				if (this.m_Rules != null)
					this.m_Rules.Parent = this;
			}
		}

		public EventsElement Events
		{
			get { return this.m_Events; }
			set
			{
				this.m_Events = value;
				if (this.m_Events != null)
					this.m_Events.Parent = this;
			}
		}

		public GeneXus90ErrorToFixInConversionElement GeneXus90ErrorToFixInConversion
		{
			get { return this.m_GeneXus90ErrorToFixInConversion; }
			set
			{
				this.m_GeneXus90ErrorToFixInConversion = value;
				if (this.m_GeneXus90ErrorToFixInConversion != null)
					this.m_GeneXus90ErrorToFixInConversion.Parent = this;
			}
		}

		public GeneXus90WaringInConversionElement GeneXus90WaringInConversion
		{
			get { return this.m_GeneXus90WaringInConversion; }
			set
			{
				this.m_GeneXus90WaringInConversion = value;
				if (this.m_GeneXus90WaringInConversion != null)
					this.m_GeneXus90WaringInConversion.Parent = this;
			}
		}

		public string InternalPath
		{
			get { return this.m_InternalPath; }
			internal set { this.m_InternalPath = value; }
		}

		internal void LoadFrom(PatternInstanceElement element)
		{
			this.InternalPath = element.InternalPath;
			
			if (element == null)
				throw new ArgumentNullException("element");

			if (element.Type != "ParalelTransaction")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "ParalelTransaction"));
			
			Initialize();
			this.m_ElementName = element.Name;

            this.m_Name = element.Attributes.GetPropertyValue<string>("name");
            this.m_IsNameDefault = element.Attributes.IsPropertyDefault("name");
            this.m_Code = element.Attributes.GetPropertyValue<string>("code");
            this.m_IsCodeDefault = element.Attributes.IsPropertyDefault("code");
            this.m_Description = element.Attributes.GetPropertyValue<string>("description");
            this.m_IsDescriptionDefault = element.Attributes.IsPropertyDefault("description");
            this.m_TitleAttReference = element.Attributes.GetPropertyValue<KBObjectReference>("titleAttReference");
            this.m_IsTitleAttDefault = element.Attributes.IsPropertyDefault("titleAtt");
            this.m_TitleValue = element.Attributes.GetPropertyValue<string>("titleValue");
            this.m_IsTitleValueDefault = element.Attributes.IsPropertyDefault("titleValue");
            this.m_IconReference = element.Attributes.GetPropertyValue<KBObjectReference>("iconReference");
            this.m_IsIconDefault = element.Attributes.IsPropertyDefault("icon");
            this.m_RelatedTransactionReference = element.Attributes.GetPropertyValue<KBObjectReference>("relatedTransactionReference");
            this.m_IsRelatedTransactionDefault = element.Attributes.IsPropertyDefault("relatedTransaction");
            this.m_LayoutObjectReference = element.Attributes.GetPropertyValue<KBObjectReference>("LayoutObjectReference");
            this.m_IsLayoutObjectDefault = element.Attributes.IsPropertyDefault("LayoutObject");
            this.m_ResponsiveLayoutObjectReference = element.Attributes.GetPropertyValue<KBObjectReference>("ResponsiveLayoutObjectReference");
            this.m_IsResponsiveLayoutObjectDefault = element.Attributes.IsPropertyDefault("ResponsiveLayoutObject");
            this.m_Condition = element.Attributes.GetPropertyValue<string>("condition");
            this.m_IsConditionDefault = element.Attributes.IsPropertyDefault("condition");
            this.m_CheckConditionInForEach = element.Attributes.GetPropertyValue<bool>("checkConditionInForEach");
            this.m_IsCheckConditionInForEachDefault = element.Attributes.IsPropertyDefault("checkConditionInForEach");
            this.m_PatternInstance = element.Attributes.GetPropertyValue<string>("patternInstance");
            this.m_IsPatternInstanceDefault = element.Attributes.IsPropertyDefault("patternInstance");
            this.m_ContentWebComponentReference = element.Attributes.GetPropertyValue<KBObjectReference>("contentWebComponentReference");
            this.m_IsContentWebComponentDefault = element.Attributes.IsPropertyDefault("contentWebComponent");
            this.m_ContentInDisplayMode = element.Attributes.GetPropertyValue<string>("contentInDisplayMode");
            this.m_IsContentInDisplayModeDefault = element.Attributes.IsPropertyDefault("contentInDisplayMode");
            this.m_ContentInEditModes = element.Attributes.GetPropertyValue<string>("contentInEditModes");
            this.m_IsContentInEditModesDefault = element.Attributes.IsPropertyDefault("contentInEditModes");
            this.m_Collapsible = element.Attributes.GetPropertyValue<bool>("collapsible");
            this.m_IsCollapsibleDefault = element.Attributes.IsPropertyDefault("collapsible");
            this.m_StartCollapsed = element.Attributes.GetPropertyValue<bool>("startCollapsed");
            this.m_IsStartCollapsedDefault = element.Attributes.IsPropertyDefault("startCollapsed");
            
			// Test children names
			foreach (PatternInstanceElement childElement in element.Children)
			{
				switch (childElement.Name)
				{
					
					case "modes":
						TabularModesElement newModes = new TabularModesElement();
						newModes.LoadFrom(childElement);
						this.Modes = newModes;
						break;
					
					case "parameters":
						ParametersElement newParameters = new ParametersElement();
						newParameters.LoadFrom(childElement);
						this.Parameters = newParameters;
						break;
					
					case "attributes":
						AttributesInFormSectionElement newAttributes = new AttributesInFormSectionElement();
						newAttributes.LoadFrom(childElement);
						this.Attributes = newAttributes;
						break;
					
					case "actions":
						ActionsElement newActions = new ActionsElement();
						newActions.LoadFrom(childElement);
						this.Actions = newActions;
						break;
					
					case "variables":
						VariablesDefinitionElement newVariables = new VariablesDefinitionElement();
						newVariables.LoadFrom(childElement);
						this.Variables = newVariables;
						break;
					
					case "formSection":
						FormSectionElement newFormSection = new FormSectionElement();
						newFormSection.LoadFrom(childElement);
						this.FormSection = newFormSection;
						break;
					
					case "rules":
						RulesElement newRules = new RulesElement();
						newRules.LoadFrom(childElement);
						this.Rules = newRules;
						break;
					
					case "events":
						EventsElement newEvents = new EventsElement();
						newEvents.LoadFrom(childElement);
						this.Events = newEvents;
						break;
					
					case "GeneXus90ErrorToFixInConversion":
						GeneXus90ErrorToFixInConversionElement newGeneXus90ErrorToFixInConversion = new GeneXus90ErrorToFixInConversionElement();
						newGeneXus90ErrorToFixInConversion.LoadFrom(childElement);
						this.GeneXus90ErrorToFixInConversion = newGeneXus90ErrorToFixInConversion;
						break;
					
					case "GeneXus90WaringInConversion":
						GeneXus90WaringInConversionElement newGeneXus90WaringInConversion = new GeneXus90WaringInConversionElement();
						newGeneXus90WaringInConversion.LoadFrom(childElement);
						this.GeneXus90WaringInConversion = newGeneXus90WaringInConversion;
						break;
					
					default:
						break;
				}
			}

			OnLoadedFrom(element);
		}

		private void OnLoadedFrom(PatternInstanceElement element)
		{
			this.m_element = element;
			ComponentPosition = ComponentPositionProperty.Instance.GetValue(element.Attributes);
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			
			if (element == null)
				throw new ArgumentNullException("element");

			if (element.Type != "ParalelTransaction")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "ParalelTransaction"));

			element.Initialize();
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

            SaveAttribute(element, "name", this.m_Name, this.m_IsNameDefault);
            SaveAttribute(element, "code", this.m_Code, this.m_IsCodeDefault);
            SaveAttribute(element, "description", this.m_Description, this.m_IsDescriptionDefault);
            SaveAttribute(element, "titleAttReference", this.m_TitleAttReference, this.m_IsTitleAttDefault);
            SaveAttribute(element, "titleValue", this.m_TitleValue, this.m_IsTitleValueDefault);
            SaveAttribute(element, "iconReference", this.m_IconReference, this.m_IsIconDefault);
            SaveAttribute(element, "relatedTransactionReference", this.m_RelatedTransactionReference, this.m_IsRelatedTransactionDefault);
            SaveAttribute(element, "LayoutObjectReference", this.m_LayoutObjectReference, this.m_IsLayoutObjectDefault);
            SaveAttribute(element, "ResponsiveLayoutObjectReference", this.m_ResponsiveLayoutObjectReference, this.m_IsResponsiveLayoutObjectDefault);
            SaveAttribute(element, "condition", this.m_Condition, this.m_IsConditionDefault);
            SaveAttribute(element, "checkConditionInForEach", this.m_CheckConditionInForEach, this.m_IsCheckConditionInForEachDefault);
            SaveAttribute(element, "patternInstance", this.m_PatternInstance, this.m_IsPatternInstanceDefault);
            SaveAttribute(element, "contentWebComponentReference", this.m_ContentWebComponentReference, this.m_IsContentWebComponentDefault);
            SaveAttribute(element, "contentInDisplayMode", this.m_ContentInDisplayMode, this.m_IsContentInDisplayModeDefault);
            SaveAttribute(element, "contentInEditModes", this.m_ContentInEditModes, this.m_IsContentInEditModesDefault);
            SaveAttribute(element, "collapsible", this.m_Collapsible, this.m_IsCollapsibleDefault);
            SaveAttribute(element, "startCollapsed", this.m_StartCollapsed, this.m_IsStartCollapsedDefault);
            
			if (this.m_Modes != null)
			{
				PatternInstanceElement element0 = element.Children["modes"];
				this.m_Modes.SaveTo(element0);
			}
			
			if (this.m_Parameters != null)
			{
				PatternInstanceElement element1 = element.Children.AddNewElement("parameters");
				this.m_Parameters.SaveTo(element1);
			}
			
			if (this.m_Attributes != null)
			{
				PatternInstanceElement element2 = element.Children.AddNewElement("attributes");
				this.m_Attributes.SaveTo(element2);
			}
			
			if (this.m_Actions != null)
			{
				PatternInstanceElement element3 = element.Children.AddNewElement("actions");
				this.m_Actions.SaveTo(element3);
			}
			
			if (this.m_Variables != null)
			{
				PatternInstanceElement element4 = element.Children.AddNewElement("variables");
				this.m_Variables.SaveTo(element4);
			}
			
			if (this.m_FormSection != null)
			{
				PatternInstanceElement element5 = element.Children.AddNewElement("formSection");
				this.m_FormSection.SaveTo(element5);
			}
			
			if (this.m_Rules != null)
			{
				PatternInstanceElement element6 = element.Children.AddNewElement("rules");
				this.m_Rules.SaveTo(element6);
			}
			
			if (this.m_Events != null)
			{
				PatternInstanceElement element7 = element.Children.AddNewElement("events");
				this.m_Events.SaveTo(element7);
			}
			
			if (this.m_GeneXus90ErrorToFixInConversion != null)
			{
				PatternInstanceElement element8 = element.Children.AddNewElement("GeneXus90ErrorToFixInConversion");
				this.m_GeneXus90ErrorToFixInConversion.SaveTo(element8);
			}
			
			if (this.m_GeneXus90WaringInConversion != null)
			{
				PatternInstanceElement element9 = element.Children.AddNewElement("GeneXus90WaringInConversion");
				this.m_GeneXus90WaringInConversion.SaveTo(element9);
			}
			
			this.InternalPath = element.InternalPath;

			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}

		public ParalelTransactionElement Clone()
		{
			ParalelTransactionElement clone = new ParalelTransactionElement();
			
            clone.Name = this.Name;
            
            clone.Code = this.Code;
            
            clone.Description = this.Description;
            
            clone.TitleAtt = this.TitleAtt;
            
            clone.TitleValue = this.TitleValue;
            
            clone.Icon = this.Icon;
            
            clone.RelatedTransaction = this.RelatedTransaction;
            
            clone.LayoutObject = this.LayoutObject;
            
            clone.ResponsiveLayoutObject = this.ResponsiveLayoutObject;
            
            clone.Condition = this.Condition;
            
            clone.CheckConditionInForEach = this.CheckConditionInForEach;
            
            clone.PatternInstance = this.PatternInstance;
            
            clone.ContentWebComponent = this.ContentWebComponent;
            
            clone.ContentInDisplayMode = this.ContentInDisplayMode;
            
            clone.ContentInEditModes = this.ContentInEditModes;
            
            clone.Collapsible = this.Collapsible;
            
            clone.StartCollapsed = this.StartCollapsed;
            

			clone.Modes = this.Modes.Clone();
			
			if (this.Parameters != null)
				clone.Parameters = this.Parameters.Clone();
				
			if (this.Attributes != null)
				clone.Attributes = this.Attributes.Clone();
				
			if (this.Actions != null)
				clone.Actions = this.Actions.Clone();
				
			if (this.Variables != null)
				clone.Variables = this.Variables.Clone();
				
			if (this.FormSection != null)
				clone.FormSection = this.FormSection.Clone();
				
			if (this.Rules != null)
				clone.Rules = this.Rules.Clone();
				
			if (this.Events != null)
				clone.Events = this.Events.Clone();
						
			if (this.GeneXus90ErrorToFixInConversion != null)
				clone.GeneXus90ErrorToFixInConversion = this.GeneXus90ErrorToFixInConversion.Clone();
				
			if (this.GeneXus90WaringInConversion != null)
				clone.GeneXus90WaringInConversion = this.GeneXus90WaringInConversion.Clone();
						 
			return clone;
		}

		#region IGarroTixInstanceElement

		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return this.Clone();
		}

		#endregion

		#endregion

		#region Command and Query support

		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;

			string childType;
			int childIndex;

			GarroTixInstance.ParseChildPath(path[0], out childType, out childIndex);
			path.RemoveAt(0);

			switch (childType)
			{
				
				case "modes":
					return this.Modes != null ? this.Modes.GetElement(path) : null;
					
				case "parameters":
					return this.Parameters != null ? this.Parameters.GetElement(path) : null;
					
				case "attributes":
					return this.Attributes != null ? this.Attributes.GetElement(path) : null;
					
				case "actions":
					return this.Actions != null ? this.Actions.GetElement(path) : null;
					
				case "variables":
					return this.Variables != null ? this.Variables.GetElement(path) : null;
					
				case "formSection":
					return this.FormSection != null ? this.FormSection.GetElement(path) : null;
					
				case "rules":
					return this.Rules != null ? this.Rules.GetElement(path) : null;
					
				case "events":
					return this.Events != null ? this.Events.GetElement(path) : null;
					
				case "GeneXus90ErrorToFixInConversion":
					return this.GeneXus90ErrorToFixInConversion != null ? this.GeneXus90ErrorToFixInConversion.GetElement(path) : null;
					
				case "GeneXus90WaringInConversion":
					return this.GeneXus90WaringInConversion != null ? this.GeneXus90WaringInConversion.GetElement(path) : null;
					
				default:
					break;

			}

			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childType, GetType()));
		}

		#endregion

		#region ToString Support

		public override string ToString()
		{
			return string.Format(CultureInfo.CurrentCulture, "Parallel ({0})", Description);
		}

		#endregion

	}
}
