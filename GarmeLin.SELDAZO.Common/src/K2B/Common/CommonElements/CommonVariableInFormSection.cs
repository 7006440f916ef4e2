/*
 * Describes one variable placed in a form section and turns it into web form markup, layout markup
 * and generated event code. Subclasses supply every setting through the abstract getters, and the
 * rest of the class reads them on demand rather than caching them. HtmlValue and
 * AbstractLayoutValue both build their control properties through GetPropertiesAndThemeForControl,
 * then hand them to the form writers. The start, refresh, load and control-info methods append
 * source lines to a caller's StringBuilder. Subroutine, event and variable names are all derived
 * from GetName, so the pieces emitted by separate methods refer to each other consistently.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.Helpers.Attribute_Variable;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using Artech.Packages.Patterns;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Item;
using GarmeLin.SELDAZO.Common.PropertyDefinitions.Pills;
using CommonLink = Jalnora.SELDAZO.Common.CommonLink;
using CommonControlInfo = GarmeLin.SELDAZO.Common.CommonElements.CommonControlInfo;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
	/// <summary>
	/// Implements the form-item, data-item, control-info and pills interfaces on top of
	/// BaseVariableElement; most interface members only forward to the abstract getters or to name
	/// builders below.
	/// </summary>
	public abstract class CommonVariableInFormSection : BaseVariableElement, IElementRelativePositionItem, IBaseItem, IDataItem, IVariableInWebForm, IDataItemWithControlInfo, IDataItemWithPills
	{
		#region Abstract Methods
		public abstract ITypedObject GetTypeInfo();
		public abstract string GetDescription();
		public abstract string GetThemeClass();
		public abstract string GetFormat();
		public abstract string GetContextualHelpValue();
		public abstract CommonLink GetLink();
		public abstract CommonPopOver GetPopOver();
		public abstract string GetLeftText();
		public abstract string GetRightText();
		public abstract bool IsRequired();
		public abstract Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum GetElementRelativePosition();
		public abstract string GetName();
		public abstract KBObject GetBasedOn();
		public abstract string GetBasedOnName();
		public abstract bool GetReadOnly();
		public abstract string GetDescriptionThemeClass();
		public abstract string GetOnStartValue();
		public abstract string GetOnRefreshValue();
		public abstract string GetOnLoadValue();
		public abstract bool GetDatePicker();
		public abstract bool GetDisplayFlat();
		public abstract CommonPromptInItem GetPrompt();
		public abstract string GetTooltip();
		public abstract string GetAlternateText();
		public abstract string GetInviteMessage();
        public abstract int GetMaxNumberOfLines();
		public abstract Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue DescriptionLayout();
		#endregion Abstract Methods

		/// <summary>
		/// Exposes the subclass's based-on object through the base class property, so base logic
		/// sees the same object as GetBasedOn.
		/// </summary>
		public override KBObject K2BBasedOn
		{
			get
			{
				return GetBasedOn();
			}
		}

		/// <summary>
		/// Same name as GetName; the collection-related names below (ControlName, iterator and
		/// match-count variables) are built from this value.
		/// </summary>
		public override string K2BItemName
		{
			get
			{
				return GetName();
			}
		}

		#region Element Methods

		/// <summary>
		/// Explicit interface implementation that forwards to the inherited GetControlInfo, so
		/// callers holding the interface get the same control info as the rest of this class.
		/// </summary>
		IControlInfoProperties IDataItemWithControlInfo.GetControlInfo()
		{
			return GetControlInfo();
		}

		public string GetId()
		{
			return Artech.Genexus.Common.Helpers.Variables.VariableId(GetName());
		}

		public string GetBaseItemName()
		{
			return this.VariableName;
		}

		/// <summary>
		/// Returns a plain label "Variable: " followed by the id from GetId; the model argument is
		/// not used.
		/// </summary>
		public string GetResponsiveSizesDescription(KBModel model)
		{
			string id = string.Format("Variable: {0}", GetId());
			return id;
		}

		public bool GetIsVariable()
		{
			return true;
		}

		/// <summary>
		/// Collections get their description generated separately by default; subclasses may
		/// override.
		/// </summary>
		public virtual bool ForceGenerateSeparateDescription()
		{
			return this.IsCollection;
		}

		#endregion Element Methods


		/// <summary>
		/// Reaches the owning pattern instance through the element interface; callers assume the
		/// instance implements IGetItemHelper and call straight through the result without a null
		/// check.
		/// </summary>
		protected IGetItemHelper GetIGetItemHelper()
		{
			return (this as IK2BInstanceElement).Instance as IGetItemHelper;
		}

		#region  Pills

		public Jalnora.SELDAZO.Common.PropertyDefinitions.Pills.ConditionalPills ConditionalPills { get; protected set; }

		public KBObjectReference PillProvider { get; protected set; }

		public ObjectParametersType PillProviderParameters { get; protected set; }

		public bool ShowPillsOnly { get; protected set; }

		/// <summary>
		/// Copies the four pill settings from the element's attributes into the properties below;
		/// until this runs they keep their defaults (null or false).
		/// </summary>
		protected void LoadPropertiesFromElement(PatternInstanceElement element)
		{
			this.ConditionalPills = ConditionalPillsProperty.Instance.GetValue(element.Attributes);
			this.PillProvider = PillProviderProperty.Instance.GetValue(element.Attributes);
			this.PillProviderParameters = PillProviderParametersProperty.Instance.GetValue(element.Attributes);
			this.ShowPillsOnly = ShowPillsOnlyProperty.Instance.GetValue(element.Attributes);
		}

		#endregion Pills

		#region IVariableInWebForm

		/// <summary>
		/// Builds the HTML form control for the variable, optionally wrapped by left and right text
		/// blocks. For example, name "Amount" with left text "$" and no right text yields TextBlock
		/// "AmountLeftText" followed by the variable control.
		/// </summary>
		public virtual string HtmlValue(Dictionary<string, object> properties)
		{
			ITabularSectionThemeHelper helper = GetIGetItemHelper().GetItemHelper(this as IK2BInstanceElement);

			string themeClass;
			Dictionary<string, object> intProp;
			GetPropertiesAndThemeForControl(helper, properties, out themeClass, out intProp);

			// These checks only add the keys when GetPropertiesAndThemeForControl left them
			// absent.
			if (!intProp.ContainsKey("USE_DATEPICKER"))
				intProp.Add("USE_DATEPICKER", GetDatePicker());
			if (GetDatePicker() && !intProp.ContainsKey("FLAT_DATEPICKER"))
				intProp.Add("FLAT_DATEPICKER", GetDisplayFlat());


			// The wrapper path is taken when either side text is set; otherwise the bare variable
			// control is returned.
			if (!string.IsNullOrEmpty(GetRightText()) || !string.IsNullOrEmpty(GetLeftText()))
			{
				string attAlias = GetName();

				StringBuilder sb = new StringBuilder();
				if (!string.IsNullOrEmpty(GetLeftText()))
					sb.Append(WebForm.TextBlock(string.Format("{0}LeftText", attAlias), CommonAttribute.GetLeftTextClasses(helper, this), GetLeftText()));
				// The variable control here merges the element's own theme class with the computed
				// one before writing.
				sb.Append(WebForm.Variable(GetName(), Helper.MergeProperty(GetThemeClass(), themeClass), null, intProp));
				if (!string.IsNullOrEmpty(GetRightText()))
					sb.Append(WebForm.TextBlock(string.Format("{0}RightText", attAlias), CommonAttribute.GetRightTextClasses(helper, this), GetRightText()));
				return sb.ToString();
			}

			return WebForm.Variable(GetName(), themeClass, null, intProp);
		}

		/// <summary>
		/// Builds the responsive layout entry. Collections are written entirely by the
		/// extended-controls helper; other variables get the computed properties, a theme class
		/// adjusted for the required flag, and their description passed as the label.
		/// </summary>
		public virtual string AbstractLayoutValue(
			Dictionary<string, object> properties
		)
		{
			if (this.IsCollection)
			{
                StringBuilder sb = new StringBuilder();
                LanviRaExtendedControlsHelper.AppendCollectionVariableWebForm(this, sb);
				return sb.ToString();
			}

			ITabularSectionThemeHelper helper =
				GetIGetItemHelper().GetItemHelper(this as IK2BInstanceElement);

			string themeClass;
			Dictionary<string, object> intProp;
			GetPropertiesAndThemeForControl(helper, properties, out themeClass, out intProp);
            TabularWebFormHelper.GenerateRequiredDescriptionAndTheme(IsRequired(), ref themeClass);

            return WebLayoutHelper.Variable(GetName(), themeClass, GetDescription(), null,
							 intProp
						 );
		}

		/// <summary>
		/// Both control-id builders put the variable name between "FormVar_" and the side suffix,
		/// e.g. "FormVar_Amount_RightText".
		/// </summary>
		private static string GetRightTextControlId(string variableName)
		{
			return string.Format("FormVar_{0}_RightText", variableName);
		}

		private static string GetLeftTextControlId(string variableName)
		{
			return string.Format("FormVar_{0}_LeftText", variableName);
		}

		/// <summary>
		/// Produces the theme class and a property dictionary for a variable control from the
		/// caller's properties and this element's settings. The dictionary is copied first, so the
		/// caller's instance is not changed. The keys "GxFormat", "alt", "inviteMessage" and
		/// "MaxTextNumberLines" are added with Add, so the incoming dictionary must not already
		/// hold them or Dictionary.Add throws.
		/// </summary>
		protected void GetPropertiesAndThemeForControl(
			ITabularSectionThemeHelper itemHelper,
			Dictionary<string, object> properties,
			out string themeClass, out Dictionary<string, object> intProp)
		{
			intProp = new Dictionary<string, object>(properties);

            /* Theme class */
			if (intProp.ContainsKey("ThemeClass"))
			{
				// A caller-supplied "ThemeClass" wins over the helper's standard class and is
				// removed so it is not also written as a control property.
				themeClass = intProp["ThemeClass"].ToString();
				intProp.Remove("ThemeClass");
			}
			else
			{
				themeClass = itemHelper.StandardThemeClass(new Dictionary<string, object>(), this);
			}
			// Whichever class was chosen is then merged with the element's own theme class.
			themeClass = Helper.MergeProperty(GetThemeClass(), themeClass);

			/* ReadOnly */
			if (!intProp.ContainsKey("readonly"))
				intProp.Add("readonly", GetReadOnly());

			/* Format */
			if (this.GetFormat() != "<default>")
			{
				intProp.Add("GxFormat", Array.IndexOf<string>(Helper.ItemHelper.FormatValues, GetFormat()));
			}


			// Control info properties are applied after readonly and format, so the helper sees
			// those keys and the final theme class.
			CommonControlInfo cinfo = this.GetControlInfo();
			if (cinfo != null)
				ControlInfoPropertiesHelper.ControlInfoProperties(cinfo, intProp, themeClass);


			if (!intProp.ContainsKey("USE_DATEPICKER"))
				intProp.Add("USE_DATEPICKER", GetDatePicker());
			if (GetDatePicker() && !intProp.ContainsKey("FLAT_DATEPICKER"))
				intProp.Add("FLAT_DATEPICKER", GetDisplayFlat());


			// The tooltip only fills "title" when the caller gave none; quotes in the text are
			// passed through Helper.ParseQuotesInText first.
			if (!string.IsNullOrEmpty(GetTooltip()) && !intProp.ContainsKey("title"))
				intProp["title"] = Helper.ParseQuotesInText(GetTooltip());

			// An empty description overwrites any caller "labelPosition" with "None", so no empty
			// label is shown.
			if (string.IsNullOrEmpty(GetDescription()))
				intProp["labelPosition"] = "None";

			if (!string.IsNullOrEmpty(GetAlternateText()))
				intProp.Add("alt", GetAlternateText());

			// add Invite Message
			if (!string.IsNullOrWhiteSpace(GetInviteMessage()))
				intProp.Add("inviteMessage", GetInviteMessage());

			// Zero or negative line counts add nothing, leaving the control's own default.
			if (GetMaxNumberOfLines() > 0)
				intProp.Add("MaxTextNumberLines", GetMaxNumberOfLines());
		}

		/// <summary>
		/// The suffix argument is not used; variables have no attribute alias to suffix.
		/// </summary>
		public string AbstractLayoutVariableValue(Dictionary<string, object> properties, string suffixAttAsVarName)
		{
			return AbstractLayoutValue(properties);
		}

		public string HtmlVariableValue(Dictionary<string, object> properties, string suffixAttAsVarName)
		{
			return HtmlValue(properties);
		}

		/// <summary>
		/// Writes the description as a TextBlock whose id is "TextBlock" plus the name, classed by
		/// the element's description class merged with the helper's standard one.
		/// </summary>
		public virtual string HtmlDescription(Dictionary<string, object> properties)
		{
			string label = this.GetIGetItemHelper().GetItemHelper(this as IK2BInstanceElement).StandardDescriptionThemeClass(new Dictionary<string, object>(), this);
			return Artech.Genexus.Common.Helpers.WebForm.TextBlock("TextBlock" + GetName(), Helper.MergeProperty(GetDescriptionThemeClass(), label), GetDescription(), properties);
		}

		#endregion IVariableInWebForm

		#region K2BItem

		/// <summary>
		/// Appends code hiding the control when the item is not visible; nothing is written for
		/// visible items. With useInRule each line ends in ";". In responsive output the container
		/// table is hidden instead of the variable, when the item sits in a container and
		/// ShouldHideItem returns false for that container.
		/// </summary>
		public void VisibilityCode(StringBuilder sb, bool useInRule)
		{
			string semicolon = string.Empty;
			if (useInRule)
				semicolon = ";";

			if (!this.GetVisible())
			{
				if (!this.GetIK2BInstance().IsGeneratingResponsive)
				{
					sb.AppendLine(this.GetBaseItemName() + ".Visible = False" + semicolon);
				}
				else
				{
					IK2BInstanceElementContainer parentCont = (this as IK2BInstanceElement).Parent as IK2BInstanceElementContainer;
					if (parentCont != null && !TabularWebFormHelper.ShouldHideItem(this, parentCont))
					{
						sb.AppendLine(this.GetTableContainerControlName() + ".Visible = False" + semicolon);
					}
					else
					{
						sb.AppendLine(this.GetBaseItemName() + ".Visible = False" + semicolon);
					}
				}
			}
		}

		/// <summary>
		/// Order matters: visibility comes first, then the on-start assignment, then contextual
		/// help (only for visible items), then the extended-control initialization that calls the
		/// set-values subroutine.
		/// </summary>
		public void ItemStartCode(StringBuilder sb)
		{
			VisibilityCode(sb, false);

			if (!string.IsNullOrEmpty(this.GetOnStartValue()))
				sb.AppendLine(string.Format("{0} = {1}", VariableName, this.GetOnStartValue()));

			//UDMFRAMEWORK: this IF is to show the icon of contextual help
			if (!string.IsNullOrEmpty(this.GetContextualHelpValue()) && this.GetVisible())
				AppendContextualHelpValueStartCode(sb);

			AppendDynamicComboboxLanviRaInitialization(sb);			
        }

        /// <summary>
        /// Collections are addressed through the item name (their collection control), single
        /// variables through VariableName; create-item events and initialization use this name.
        /// </summary>
        public string ControlName
        {
            get
            {
                if (IsCollection)
                    return this.K2BItemName;
                else
                    return this.VariableName;
            }
        }

        /// <summary>
        /// Writes startup code only when control info exists. The four combo-like types share one
        /// initialization that names the set-values subroutine and the combo texts; image region,
        /// color picker, slider and split datepicker each get their own setup; other control types
        /// add nothing.
        /// </summary>
        private void AppendDynamicComboboxLanviRaInitialization(StringBuilder sb)
        {
            CommonControlInfo controlInfo = GetControlInfo();
            if (controlInfo != null)
            {
                switch (controlInfo.ControlType)
                {
                    case LanviRaControlType_Enum.ComboBox:
                    case LanviRaControlType_Enum.SelectList:
                    case LanviRaControlType_Enum.SearchSelect:
                    case LanviRaControlType_Enum.AutoComplete:
                        {
                            string setValuesSubroutineName = GetSetValuesSubroutineName();
                            string emptyItemText = controlInfo.EmptyItemText;
                            string noResultsFoundText = controlInfo.NoResultsFoundText;
                            string addItemCaption = controlInfo.AddItemCaption;
                            string searchFieldInviteMessage = controlInfo.SearchFieldInviteMessage;
                            LanviRaExtendedControlsHelper.AppendLanviRaExtendedControlInitialization(sb, controlInfo.ControlType, setValuesSubroutineName, ControlName, 
                                                                               emptyItemText, noResultsFoundText, addItemCaption, searchFieldInviteMessage);                            
                            break;
                        }
                    case LanviRaControlType_Enum.ImageRegionSelectorLanviRa:
                        LanviRaExtendedControlsHelper.AppendImageRegionSelectorInitialization(sb, VariableName, ControlInfoPropertiesHelper.GetImageRegionsDefinitionDataprovider(controlInfo), 
                                                                                               ((ParseableString)controlInfo.ImageRegionsDefinitionDataproviderParameters)?.Data);
                        break;
                    case LanviRaControlType_Enum.ColorOptionPickerLanviRa:
                        LanviRaExtendedControlsHelper.AppendColorOptionPickerInitialization(sb, VariableName, ControlInfoPropertiesHelper.GetColorOptionPickerDataprovider(controlInfo),
                                                                                             ((ParseableString)controlInfo.ColorOptionPickerDataproviderParameters)?.Data);
                        break;
                    case LanviRaControlType_Enum.NumericSliderLanviRa:
                        LanviRaExtendedControlsHelper.AppendNumericSliderInitialization(sb, VariableName, controlInfo.NumericControlTypeMinValue, controlInfo.NumericControlTypeMaxValue, 
                                                                                         controlInfo.NumericControlTypeStep, controlInfo.NumericSliderNumberVisible, controlInfo.NumericSliderNumberReadonly);
                        break;
                    case LanviRaControlType_Enum.SplitDatepickerLanviRa:
                        LanviRaExtendedControlsHelper.AppendSplitDatepickerInitialization(sb, VariableName, controlInfo);
                        break;
                }
            }
        }

        /// <summary>
        /// These name builders append fixed suffixes to GetName; for name "Country" this gives
        /// "Country_DomainElement", "Country_DynamicComboValue" and so on, and generated code
        /// relies on all callers using the same builders.
        /// </summary>
        public string GetDomainElementVariableName()
        {
            return this.GetName() + "_DomainElement";
        }

        private string GetK2BDynamicComboValueVariableName()
        {
            return this.GetName() + "_DynamicComboValue";
        }

        private string GetK2BDynamicComboCategoryValueVariableName()
        {
            return this.GetName() + "_DynamicComboCategoryValue";
        }

        private string GetK2BDynamicComboValuesVariableName()
        {
            return this.GetName() + "_DynamicComboValues";
        }

        /// <summary>
        /// The subroutine name includes its single quotes, e.g. "'Country_SetValues'", so it can be
        /// pasted directly after "Sub" or "Do".
        /// </summary>
        public string GetSetValuesSubroutineName()
        {
            return "'" + this.GetName() + "_SetValues'";
        }

        public string GetControlName()
        {
            return VariableName;
        }

        public string GetDataProviderItemVariableName()
        {
            return this.GetName() + "_DataProviderItem";
        }


        /// <summary>
        /// Decides where combo values come from, only for items the helper treats as dynamic
        /// control info with description. With control info, its DataSourceFrom is used unless the
        /// control is an Edit whose input type is not Read; with no control info, the based-on
        /// object's "DataSourceFrom" property is parsed. Every other case, including an editable
        /// Edit control, falls back to Values.
        /// </summary>
        public ControlDataSourceFrom_Enum GetDataSourceFrom()
        {
            if (Helper.ItemHelper.IsDynamicControlInfoWithDescription(this))
            {
                CommonControlInfo controlInfo = this.GetControlInfo();
                if (controlInfo != null)
                {
                    if (controlInfo.ControlType != LanviRaControlType_Enum.Edit || controlInfo.InputType == Artech.Genexus.Common.Properties.ATT.InputType_Enum.Read)
                        return controlInfo.DataSourceFrom;
                }
                else if (this.GetBasedOn() != null)
                {
                    return DatasourceFromProperty.GetDataSourceFrom(this.GetBasedOn().GetPropertyValue<string>("DataSourceFrom"));
                }
            }
            return ControlDataSourceFrom_Enum.Values;
        }

        /// <summary>
        /// Follows the same branches as GetDataSourceFrom but returns the data provider: from the
        /// control info, or the based-on object's DataProvider reference resolved in the instance
        /// model; other cases return null.
        /// </summary>
        public DataProvider GetValuesDataProvider()
        {
            if (Helper.ItemHelper.IsDynamicControlInfoWithDescription(this))
            {
                CommonControlInfo controlInfo = this.GetControlInfo();
                if (controlInfo != null)
                {
                    if (controlInfo.ControlType != LanviRaControlType_Enum.Edit || controlInfo.InputType == Artech.Genexus.Common.Properties.ATT.InputType_Enum.Read)
                        return ControlInfoPropertiesHelper.GetDataProvider(controlInfo);
                }
                else if (this.GetBasedOn() != null)
                {
                    return (this.GetBasedOn().GetPropertyValue<KBObjectReference>(nameof(DataProvider))).GetKBObject(this.GetIK2BInstance().Model) as DataProvider;
                }
            }
            return null;
        }

        /// <summary>
        /// For combo-like controls, emits the set-values subroutine, a SeekSuggestValues event for
        /// SearchSelect, and a CreateItem event when adding items is enabled. For name "Country" as
        /// a SearchSelect, the event body is "Do 'Country_SetValues'". Other control types emit
        /// nothing.
        /// </summary>
        public void AppendControlInfoRelatedMethods(StringBuilder sb)
        {
            if ((GetControlInfo()?.ControlType == LanviRaControlType_Enum.ComboBox) ||
                (GetControlInfo()?.ControlType == LanviRaControlType_Enum.AutoComplete) ||
                (GetControlInfo()?.ControlType == LanviRaControlType_Enum.SelectList) ||
                (GetControlInfo()?.ControlType == LanviRaControlType_Enum.SearchSelect))
            {
                CommonControlInfo controlInfo = GetControlInfo();

                string valuesVariableName = this.GetK2BDynamicComboValuesVariableName();
                string categoryValueVariableName = this.GetK2BDynamicComboCategoryValueVariableName();
                string valueVariableName = this.GetK2BDynamicComboValueVariableName();
                string suggestedValuesVariableName = this.GetSuggestPendingValuesVariableName();
                string dynamicComboSourceDataProviderItemVariableName =
                    ((IDataItemWithControlInfo)this).GetK2BDynamicComboSourceDataProviderItemVariableName();
                // Based-on objects that are not typed pass null to the subroutine writer.
                ITypedObject typedObj = this.GetBasedOn() as ITypedObject;

                sb.AppendLine($"Sub {this.GetSetValuesSubroutineName()}");
                LanviRaExtendedControlsHelper.AppendSetValuesSubroutine(sb, this.Model, this.GetDataSourceFrom(), controlInfo, 
                                                                        valuesVariableName, categoryValueVariableName, valueVariableName, suggestedValuesVariableName, 
                                                                        dynamicComboSourceDataProviderItemVariableName, this.ControlName, 
                                                                        this.IsCollection, typedObj, this.GetDomainElementVariableName(), 
                                                                        this.GetCollectionItemVariableName(), this.GetMatchCountVariableName(), 
                                                                        this.GetIteratorVariableName());
                sb.AppendLine("EndSub");
                sb.AppendLine();

                if (this.GetControlInfo()?.ControlType == LanviRaControlType_Enum.SearchSelect)
                {
                    sb.AppendLine($"Event {ControlName}.SeekSuggestValues");
                    sb.AppendLine($"Do {this.GetSetValuesSubroutineName()}");
                    sb.AppendLine("EndEvent");
                }

                if (ControlInfoPropertiesHelper.GetEnableAddItemEffectiveValue(this.GetControlInfo()))
                {
                    // The create-item code opens the add-item component in the shared K2BT modal
                    // window, records this variable as the modal origin and uses the control's
                    // Prefix as the contextual value expression.
                    sb.AppendLine($"Event {ControlName}.CreateItem");

                    CommonControlInfo addItemControlInfo = GetControlInfo();
                    LanviRaExtendedControlsHelper.CreateItemCodeParameters createItemParameters = new LanviRaExtendedControlsHelper.CreateItemCodeParameters();
                    createItemParameters.createItemOriginValue = VariableName;
                    createItemParameters.createItemOriginVariableName = "ModalWindowOrigin";
                    createItemParameters.modalWindowControlName = "K2BT_ModalWindow";
                    createItemParameters.modalWebComponentControlName = "K2BT_ModalWindowComponent";
                    createItemParameters.ModalWindowTitle = addItemControlInfo.AddItemComponentTitle;
                    createItemParameters.WebComponent = addItemControlInfo.AddItemComponent?.GetKBObject(this.Model);
                    createItemParameters.WebComponentParameters = ((ParseableString)addItemControlInfo.AddItemParameters)?.Data;
                    createItemParameters.SetAsContextualDefaultForAttribute = addItemControlInfo.SetAsContextualDefaultForAttribute;
                    createItemParameters.ContextualValueExpression = $"{ControlName}.Prefix";
                    LanviRaExtendedControlsHelper.AppendCreateItemCode(createItemParameters, sb);

                    sb.AppendLine("EndEvent");
                    sb.AppendLine();
                }
            }                        
        }

        /// <summary>
        /// Iterator and match-count names are built from the item name and fed into the set-values
        /// subroutine for collection handling.
        /// </summary>
        public string GetIteratorVariableName()
        {
            return this.K2BItemName + "_Iterator";
        }

        public string GetMatchCountVariableName()
        {
            return this.K2BItemName + "_MatchCount";
        }

        /// <summary>
        /// Only controls with a create-item option get modal-confirmed code; it uses the same modal
        /// window names and origin variable as the CreateItem event above, so both must stay in
        /// sync.
        /// </summary>
        public void AppendModalConfirmedCode(StringBuilder sb)
        {
            if (this.IsLanviRaControlWithCreateItemOption())
            {
                CommonControlInfo controlInfo = GetControlInfo();
                LanviRaExtendedControlsHelper.AppendModalConfirmedCode(sb, controlInfo.ControlType, 
                                                                        this.IsCollection, "ModalEventProgramName", "ModalEventReturnValues", "ModalWindowOrigin", 
                                                                        controlInfo.AddItemComponent?.GetKBObject(Model), this.GetSetValuesSubroutineName(), "K2BT_ModalWindow", "K2BT_ModalWindowComponent", 
                                                                        this.VariableName, this.CollectionItemVariableName, this.ControlName, this.VariableName);
            }
        }
       
        /// <summary>
        /// Non-responsive output adds an entry to the controls list attached to the variable's
        /// internal name, placed "up" for dynamic control info or for control info of the enum's
        /// default type. Responsive output instead sets the tooltip of the contextual help image
        /// control.
        /// </summary>
        private void AppendContextualHelpValueStartCode(StringBuilder sb)
        {
            if (!this.GetIK2BInstance().IsGeneratingResponsive)
            {
                sb.AppendLine("&ControlsListItem = new K2BControlsList.ControlsListItem()");
                sb.AppendLine($"&ControlsListItem.AttachedControl = {VariableName}.InternalName");
                sb.AppendLine($"&ControlsListItem.Html = {GetContextualHelpValue()}");
                if (Helper.ItemHelper.IsDynamicControlInfo(this) || Helper.ItemHelper.IsControlInfo(this, (int)default(LanviRaControlType_Enum)))
                    sb.AppendLine($"&ControlsListItem.Position = \"up\"");
                sb.AppendLine("&ControlsList.Add(&ControlsListItem)");
            }
            else
            {
                sb.AppendLine(GetContextualHelpImageControlName() + ".TooltipText = " + GetContextualHelpValue());
            }
        }

        /// <summary>
        /// Refresh only reassigns the variable when an on-refresh expression is set.
        /// </summary>
        public void ItemRefreshCode(StringBuilder sb)
        {
            if (!string.IsNullOrEmpty(this.GetOnRefreshValue()))
                sb.AppendLine(string.Format("{0} = {1}", VariableName, this.GetOnRefreshValue()));
        }

        /// <summary>
        /// Unlike ItemStartCode, load code emits contextual help without checking visibility.
        /// </summary>
        public void ItemLoadCode(StringBuilder sb)
        {
            if (!string.IsNullOrEmpty(this.GetOnLoadValue()))
                sb.AppendLine(this.VariableName + " = " + this.GetOnLoadValue());

            //UDMFRAMEWORK: this IF is to show the icon of contextual help
            if (!string.IsNullOrEmpty(this.GetContextualHelpValue()))
                AppendContextualHelpValueStartCode(sb);

        }

        public bool ShouldBeIncludedInForm()
        {
            return true;
        }

        /// <summary>
        /// Same class computation as HtmlDescription, exposed for callers that write the
        /// description themselves.
        /// </summary>
        public string GetDescriptionTheme()
        {
            string itemHelperClasses = this.GetIGetItemHelper().GetItemHelper(this as IK2BInstanceElement).StandardDescriptionThemeClass(new Dictionary<string, object>(), this);
            return Helper.MergeProperty(this.GetDescriptionThemeClass(), itemHelperClasses);
        }

        public string GetTableContainerControlName()
        {
            return LanviRa.Utils.Constants.ControlPrefix.VariableContainerTable + this.GetName();
        }

        /// <summary>
        /// Left and right text names come from the "FormVar_" builders above, so they can differ
        /// from the ids HtmlValue gives its text blocks.
        /// </summary>
        public string GetLabelControlName()
        {
            return TabularWebFormHelper.GetDescriptionTextBlockControlId(this.GetName());
        }

        public string GetLeftTextControlName()
        {
            return GetLeftTextControlId(this.GetName());
        }

        public string GetLeftTextTheme()
        {
            return CommonAttribute.GetLeftTextClasses(this.GetIGetItemHelper().GetItemHelper(this as IK2BInstanceElement), this);
        }

        public string GetRightTextControlName()
        {
            return GetRightTextControlId(this.GetName());
        }

        public string GetRightTextTheme()
        {
            return CommonAttribute.GetRightTextClasses(this.GetIGetItemHelper().GetItemHelper(this as IK2BInstanceElement), this);
        }


        /// <summary>
        /// Used by the responsive contextual help code; for name "Country" this is
        /// "Var_Country_ContextualHelpImage".
        /// </summary>
        public string GetContextualHelpImageControlName()
        {
            return "Var_" + this.GetName() + "_ContextualHelpImage";
        }

        #endregion K2BItem

        #region IDataItem

        /// <summary>
        /// Form variables never take part in reports: no report use, width zero and no default or
        /// multiline column.
        /// </summary>
        public bool IsUseInReport
        {
            get
            {
                return false;
            }
        }


        public int GetReportWidth()
        {
            return 0;
        }

        public bool IsDefaultReportWidth
        {
            get
            {
                return false;
            }
        }

        public bool IsMultilineReportColumn
        {
            get
            {
                return false;
            }
        }

        public bool IsVisible
        {
            get
            {
                return GetVisible();
            }
        }

        /// <summary>
        /// Assigns the on-start expression through ValueExpression ("&amp;" plus the name), whereas
        /// ItemStartCode writes through VariableName.
        /// </summary>
        public void AppendAssignmentValueCode(StringBuilder sb)
        {
            if (this.GetOnStartValue() != string.Empty)
                sb.AppendLine(this.ValueExpression + " = " + this.GetOnStartValue());
        }

        public bool GetHasRunTimeColumnSelection()
        {
            return false;
        }

        public void AppendGetColumnSelectionVisibilityCode(StringBuilder sb)
        {
            //Not needed by now
        }

        /// <summary>
        /// Form variables are not grid columns, so this always throws NotSupportedException.
        /// </summary>
        public string GetGridColumnControlName(bool shouldGenerateGridWithoutBaseTable)
        {
            throw new NotSupportedException();
        }

        public string FieldName
        {
            get
            {
                return this.GetName();
            }
        }

        /// <summary>
        /// Both the value expression and the control name are "&amp;" plus the name, e.g.
        /// "&amp;Country".
        /// </summary>
        public string ValueExpression
        {
            get
            {
                return "&" + this.GetName();
            }
        }

        public string DataItemControlName
        {
            get
            {
                return "&" + this.GetName();
            }
        }

        string IDataItem.Description
        {
            get
            {
                return this.GetDescription();
            }
        }

        public bool IsVariable
        {
            get
            {
                return true;
            }
        }

        #endregion IDataItem

        #region IVariableInWebForm

        public bool HasDefinedControlType
        {
            get { return (this.GetControlInfo() != null); }
        }

        /// <summary>
        /// Assumes control info exists; check HasDefinedControlType first, since a missing control
        /// info makes this dereference null.
        /// </summary>
        public LanviRaControlType_Enum DefinedControlType
        {
            get { return this.GetControlInfo().ControlType; }
        }

        /// <summary>
        /// Without control info the control type is reported as Edit.
        /// </summary>
        LanviRaControlType_Enum IDataItemWithControlInfo.ControlType
        {
            get { return GetControlInfo()?.ControlType ?? LanviRaControlType_Enum.Edit; }
        }

		KBObject IVariableInWebForm.BasedOn { get { return this.GetBasedOn(); } }
		string IVariableInWebForm.Description { get { return this.GetDescription(); } }
		KBModel IVariableInWebForm.Model { get { return this.GetIK2BInstance().Model; } }
		string IVariableInWebForm.Name { get { return this.GetName(); } }
		bool IVariableInWebForm.Readonly { get { return this.GetReadOnly(); } }
		bool IVariableInWebForm.Visible { get { return this.GetVisible(); } }

		string IVariableInWebForm.CollectionUserControlName { get { return this.K2BItemName; } }

		string IVariableInWebForm.InviteMessage { get { return this.GetInviteMessage(); } }

		IControlInfo IVariableInWebForm.ControlInfo { get { return this.GetControlInfo(); } }


		/// <summary>
		/// Assumes the based-on object is an ITypedObject and reads its type directly.
		/// </summary>
		eDBType IVariableInWebForm.GetEDBType()
		{
			return (this.GetBasedOn() as ITypedObject).Type;
		}

		/// <summary>
		/// Merges the element's theme class with the helper's standard class, then applies the
		/// required marker; unlike GetPropertiesAndThemeForControl it ignores any caller
		/// "ThemeClass".
		/// </summary>
		string GetEffectiveThemeClass()
		{
			ITabularSectionThemeHelper helperThemeClass = GetIGetItemHelper().GetItemHelper(this as IK2BInstanceElement);
			string themeClass = Helper.MergeProperty(this.GetThemeClass(),
				helperThemeClass.StandardThemeClass(new Dictionary<string, object>(), this));

			TabularWebFormHelper.GenerateRequiredDescriptionAndTheme(IsRequired(), ref themeClass);
			return themeClass;
		}
		string IVariableInWebForm.Class { get { return this.GetEffectiveThemeClass(); } }

        #endregion IVariableInWebForm

        #region IDataItemWithControlInfo
        String IDataItemWithControlInfo.GetSetValuesSubroutineName()
        {
            return this.GetSetValuesSubroutineName();
        }

        string IDataItemWithControlInfo.GetControlName()
        {
            return this.VariableName;
        }

        String IDataItemWithControlInfo.GetK2BDynamicComboValuesVariableName()
        {
            return this.GetK2BDynamicComboValuesVariableName();
        }

        ControlDataSourceFrom_Enum IDataItemWithControlInfo.GetDataSourceFrom()
        {
            return GetDataSourceFrom();
        }

        String IDataItemWithControlInfo.GetK2BDynamicComboCategoryValueVariableName()
        {
            return this.GetK2BDynamicComboCategoryValueVariableName();
        }

        String IDataItemWithControlInfo.GetK2BDynamicComboValueVariableName()
        {
            return this.GetK2BDynamicComboValueVariableName();
        }

        String IDataItemWithControlInfo.GetDomainElementVariableName()
        {
            return this.GetDomainElementVariableName();
        }

        DataProvider IDataItemWithControlInfo.GetValuesDataProvider()
        {
            return GetValuesDataProvider();
        }

        /// <summary>
        /// The data-provider item variable name is prefix-based, e.g.
        /// "K2BDynCombo_DPValue_Var_Country", unlike the suffix-based names above.
        /// </summary>
        String IDataItemWithControlInfo.GetK2BDynamicComboSourceDataProviderItemVariableName()
        {
            return "K2BDynCombo_DPValue_Var_" + this.GetName();
        }

        /// <summary>
        /// Returns null when there is no control info or no category attribute.
        /// </summary>
        String IDataItemWithControlInfo.GetControlInfoItemCategory()
        {
            CommonControlInfo controlInfo = GetControlInfo();

            return controlInfo == null ? null : ControlInfoPropertiesHelper.GetItemCategoryAttribute(controlInfo)?.Name;
        }

        Boolean IDataItemWithControlInfo.GetControlInfoEnableAddItem()
        {
            CommonControlInfo controlInfo = GetControlInfo();
            return controlInfo != null ? ControlInfoPropertiesHelper.GetEnableAddItemEffectiveValue(controlInfo) : false;
        }

        KBObject IDataItemWithControlInfo.GetControlInfoNewItemComponent()
        {
            return GetControlInfo()?.AddItemComponent?.GetKBObject(this.Model);
        }

        /// <summary>
        /// The helper's boolean result is ignored; whatever it writes to the domain out parameter
        /// is returned, so non-enumerated cases yield whatever value that helper leaves there.
        /// </summary>
        Domain IDataItemWithControlInfo.GetEnumeratedBasedOnDomain()
        {
            EDBTypeHelper.IsBasedOnEnumeratedDomain(this.GetBasedOn() as ITypedObject, out Domain domain);
            return domain;
        }

        public string GetFieldName()
        {
            return this.VariableName;
        }

        public string GetCollectionItemVariableName()
        {
            return this.CollectionItemVariableName;
        }

        IControlInfoProperties IVariableInWebForm.GetControlInfoProperties() { return ((IDataItemWithControlInfo)this).GetControlInfo(); }

        #endregion IDataItemWithControlInfo

        #region IDataItemWithPills

        /// <summary>
        /// Pills names all embed GetName; for "Tags" the user control is "Tags_var_Pills" and the
        /// load subroutine is "'&amp;Tags_LoadPills'" with its quotes included.
        /// </summary>
        public string UserControlControlName { get { return this.GetName() + "_var_Pills"; } }

        public string LoadCollectionSubroutineName
        {
            get { return "'&" + this.GetName() + "_LoadPills'"; }
        }

        /// <summary>
        /// Form variables are never placed in a standard grid context.
        /// </summary>
        public bool IsInStandardGridContext
        {
            get { return false; }
        }

        /// <summary>
        /// For "Tags" these give "PillColumn_var_Tags", "Pill_var_Tags" and
        /// "PillCollection_var_Tags"; the id properties return the same strings as the names.
        /// </summary>
        public string PillsColumnVariableName { get { return string.Format("PillColumn_var_{0}", GetName()); } }
        public string PillVariableName { get { return string.Format("Pill_var_{0}", GetName()); } }
        public string PillCollectionVariableName { get { return string.Format("PillCollection_var_{0}", GetName()); } }
        public string PillVariableId { get { return this.PillVariableName; } }
        public string PillCollectionVariableId { get { return this.PillCollectionVariableName; } }
        public string PillColumnVariableId { get { return this.PillsColumnVariableName; } }

        #endregion IDataItemWithPills
    }
}
