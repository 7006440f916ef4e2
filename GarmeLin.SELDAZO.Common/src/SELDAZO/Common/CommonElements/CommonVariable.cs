using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Report;
using GarmeLin.SELDAZO.Common.Item;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Pills;
using GarmeLin.SELDAZO.Common.PropertyDefinitions.Pills;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes;
using GarmeLin.SELDAZO.Common.Helpers.Attribute_Variable;
using Artech.Common.Collections;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using WebForm = Artech.Genexus.Common.Helpers.WebForm;
using ConditionalPillsProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.Pills.ConditionalPillsProperty;
using PillProviderProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.Pills.PillProviderProperty;
using PillProviderParametersProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.Pills.PillProviderParametersProperty;
using ShowPillsOnlyProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.Pills.ShowPillsOnlyProperty;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
	/// <summary>
	/// Base for a variable placed on a generated screen, grid or report. It builds control and
	/// grid-column property dictionaries, pill names and the generated code for cell classes and
	/// initial values. Subclasses supply the property values through the abstract getters.
	/// </summary>
	public abstract class CommonVariable : BaseVariableElement, IStandardGridItem, IBaseItem, IGenericGridItem, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IDataItemWithPills
	{
		#region Abstract Methods

		public abstract string GetName();

		public abstract KBObject GetBasedOn();

		public abstract string GetBasedOnName();

		public abstract bool GetReadOnly();

		public abstract string GetDescriptionThemeClass();

		public abstract string GetValue();

		public abstract string GetHorizontalAlignment();

		public abstract bool GetDatePicker();

		public abstract bool GetDisplayFlat();

		public abstract string GetInviteMessage();

		public abstract string GetTooltip();

		public abstract string GetAlternateText();

		/// <summary>A grid variable has no side texts and is never required (IBaseItem asks these of every item).</summary>
		public string GetLeftText()
		{
			return null;
		}

		public string GetRightText()
		{
			return null;
		}

		public bool IsRequired()
		{
			return false;
		}

		public abstract bool GetShowInExtraSmall();

		public abstract bool GetShowInSmall();

		public abstract bool GetShowInMedium();

		public abstract bool GetShowInLarge();

        public abstract ITypedObject GetTypeInfo();

        public abstract string GetDescription();

        public abstract string GetThemeClass();
        public abstract string GetFormat();
        public abstract string GetContextualHelpValue();

		public abstract CommonLink GetLink();

		public abstract CommonPopOver GetPopOver();

		public abstract CommonPromptInItem GetPrompt();

		public abstract bool IsUsedInWebPanelGrid();

		public abstract bool IsUsedInReport { get; }

		public abstract bool IsUsedInExport();

		public abstract bool IsUsedInCSVImportExport();

		public abstract bool GetIsSelectedKey();

		public abstract bool GetHasRunTimeColumnSelection();

		public abstract bool ShouldGenerateRuntimeColumnSelection();

		public abstract bool ShouldBeSelectedByDefault();
        
        public string GetId()
        {
            // The id is derived from GetName(), so every name built from it changes when the name
            // changes, including the multi-row member "var" + id.
            return Artech.Genexus.Common.Helpers.Variables.VariableId(GetName());
        }

		public string GetColumnName()
		{
			return GetBaseItemName();
		}

		public string GetBaseItemName()
		{
			return VariableName;
		}

		public string GetBaseItemBasedOn()
		{
			// With no based-on object, the name must match an attribute in the model. If no
			// attribute has that name, an ArgumentException is thrown rather than returning a
			// partial string.
			KBObject executeBasedOn = GetBasedOn();

			if (executeBasedOn == null)
			{
				Attribute attr = Artech.Genexus.Common.Objects.Attribute.Get(GetIK2BInstance().Model, GetName())
					?? throw new ArgumentException(LanviRa.Resources.Messages.NoAttributeNamedAsVariableExistsExceptionMessage);
				return string.Format("Attribute:{0}", attr.Name);
			}
			
			// The result is "Domain:Name" for a domain or "Attribute:Name" for an attribute, for
			// example "Attribute:CustomerId". Any other kind of based-on object throws.
			if (executeBasedOn is Artech.Genexus.Common.Objects.Domain)
			{
				return "Domain:" + (executeBasedOn as Artech.Genexus.Common.Objects.Domain).Name;
			}
			
			if (executeBasedOn is Artech.Genexus.Common.Objects.Attribute)
			{
				return string.Format("Attribute:{0}", (executeBasedOn as Artech.Genexus.Common.Objects.Attribute).Name);
			}

			throw new Exception(LanviRa.Resources.Messages.BasedOnAttributeExceptionMessage);
		}

		public bool GetIsVariable()
		{
			return true;
		}

		/// <summary>
		/// Zero together with IsDefaultReportWidth being true means no explicit width. Subclasses
		/// override both together.
		/// </summary>
		public virtual int GetReportWidth()
		{
			return 0;
		}

		public virtual bool IsDefaultReportWidth
		{
			get
			{
				return true;
			}
		}

		public virtual bool IsMultilineReportColumn
		{
			get
			{
				return false;
			}
		}


		public bool AutoResize { get; set; }
		public string Width { get; protected set; }

		public string Height { get; protected set; }

		public ConditionalThemeClasses ConditionalCellClasses { get; protected set; }

		#endregion Abstract Methods

		#region Public Methods

		// Return null to indicate no attribute
		public Attribute GetAttribute()
		{
			// Variables never map to an attribute, so callers must handle null here.
			return null;
		}

		private IGetItemHelper GetIGetItemHelper()
		{
			// This only works when the owning instance implements IGetItemHelper. Otherwise the
			// result is null and the theme-class lookups that call it fail.
			return ((this as IK2BInstanceElement).Instance as IGetItemHelper);
		}

		#endregion Public Methods

		#region Methods inherited from BaseVariableElement

		public override string K2BItemName
		{
			get
			{
				return GetName();
			}
		}

		/// <summary>
		/// This will provide the functionality to the Structure to get the Attribute Name or
		/// Domain Name across the Structure
		/// </summary>
		public override KBObject K2BBasedOn
		{
			get
			{
				return GetBasedOn();
			}
		}

		public override bool IsCollection { get { return false; } }
		#endregion Methods inherited from BaseVariableElement

        #region Methods inherited from IDataItemWithPills

        /// <summary>
        /// Gets or sets the conditional pills.
        /// </summary>
        /// <value>
        /// The conditional pills.
        /// </value>
        public ConditionalPills ConditionalPills { get; protected set; }

        /// <summary>
        /// Gets or sets the pill provider.
        /// </summary>
        /// <value>
        /// The pill provider.
        /// </value>
        public KBObjectReference PillProvider { get; protected set; }

        /// <summary>
        /// Gets or sets the pill provider parameters.
        /// </summary>
        /// <value>
        /// The pill provider parameters.
        /// </value>
        public ObjectParametersType PillProviderParameters { get; protected set; }

        /// <summary>
        /// Gets or sets a value indicating whether only the pills are shown.
        /// </summary>
        /// <value>
        /// <c>true</c> if only the pills are shown; otherwise, <c>false</c>.
        /// </value>
        public bool ShowPillsOnly { get; protected set; }

        #endregion

        #region HTML generation methods

        /// <summary>
        /// Loads properties from element class.
        /// </summary>
        /// <param name="element">The pattern instance element.</param>
        protected void LoadPropertiesFromElement(PatternInstanceElement element)
        {
            // Reads the cell-class and pill settings from the element's attributes. Until this
            // runs, ConditionalCellClasses and the pill properties stay at their defaults, and the
            // cell-class code treats a null ConditionalCellClasses as having no conditions.
            ConditionalCellClasses = element.Attributes.GetPropertyValue<ConditionalThemeClasses>("conditionalCellClasses");
            ConditionalPills = ConditionalPillsProperty.Instance.GetValue(element.Attributes);
            PillProvider = PillProviderProperty.Instance.GetValue(element.Attributes);
            PillProviderParameters = PillProviderParametersProperty.Instance.GetValue(element.Attributes);
            ShowPillsOnly = ShowPillsOnlyProperty.Instance.GetValue(element.Attributes);
		}


        /// <summary>
        /// Generate HTML for standard layout
        /// </summary>
        /// <param name="properties"></param>
        /// <returns></returns>
        public string HtmlValue(Dictionary<string, object> properties)
        {
            string themeClass;
            GetPropertiesAndThemeForControl(properties, out themeClass);
            // The invite message is always written, even when empty, and it overwrites any value
            // the caller passed.
            properties["inviteMessage"] = GetInviteMessage().ParseQuotesInText();

			return WebForm.Variable(GetName(), themeClass, null, properties);
        }

		public string AbstractLayoutValue(Dictionary<string, object> properties)
		{
			string themeClass;
			GetPropertiesAndThemeForControl(properties, out themeClass);
			// Unlike HtmlValue, the invite message is set only when it is non-blank, so a
			// caller-supplied value survives otherwise.
			if (!String.IsNullOrWhiteSpace(GetInviteMessage()))
			{
				properties["inviteMessage"] = GetInviteMessage().ParseQuotesInText();
			}

			return WebLayoutHelper.Variable(GetName(), themeClass, null, null, properties);
		}

        /// <summary>
        /// Returns all properties needed for the variable control
        /// </summary>
        /// <param name="properties">Summarized dictionary with all properties of the form {propertyName, propertyValue}</param>
        /// <param name="themeClass">Theme style</param>
        private void GetPropertiesAndThemeForControl(Dictionary<string, object> properties, out string themeClass)
        {
            // A caller-supplied "ThemeClass" wins over the standard class. It is removed from the
            // dictionary so it is not also emitted as a plain property.
            if (properties.ContainsKey("ThemeClass"))
            {
                themeClass = properties["ThemeClass"].ToString();
                properties.Remove("ThemeClass");
            }
            else
            {
				themeClass = GetIGetItemHelper().GetItemHelper(this as IK2BInstanceElement).StandardThemeClass(new Dictionary<string, object>(), this);
            }

            // The variable's own theme class is merged with the class chosen above, so both apply.
            themeClass = Helper.MergeProperty(GetThemeClass(), themeClass);

			// This uses Add, so a caller dictionary that already holds "readonly" throws
			// ArgumentException. The same applies to "GxFormat" below.
			properties.Add("readonly", GetReadOnly());
            
			// "<default>" means no explicit format. Otherwise the index in FormatValues is stored,
			// and a value not in the list gives -1.
			if (GetFormat() != "<default>")
			{
				properties.Add("GxFormat", Array.IndexOf<string>(Helper.ItemHelper.FormatValues, GetFormat()));
			}

			// Caller-supplied datepicker settings take precedence. FLAT_DATEPICKER is added only
			// when the datepicker is on.
			if (!properties.ContainsKey("USE_DATEPICKER"))
			{
				properties.Add("USE_DATEPICKER", GetDatePicker());
			}

			if (GetDatePicker() && !properties.ContainsKey("FLAT_DATEPICKER"))
			{
				properties.Add("FLAT_DATEPICKER", GetDisplayFlat());
			}

			if (!string.IsNullOrEmpty(GetTooltip()) && !properties.ContainsKey("title"))
			{
				properties["title"] = GetTooltip().ParseQuotesInText();
			}

			// Control-info properties are applied after the tooltip and datepicker settings, using
			// the merged theme class.
			CommonControlInfo control = GetControlInfo();
			if (control != null)
			{
				ControlInfoPropertiesHelper.ControlInfoProperties(control, properties, themeClass);
            }

			if (!string.IsNullOrEmpty(GetAlternateText()))
			{
				if (!properties.ContainsKey("alt"))
				{
					properties["alt"] = GetAlternateText();
                }
			}
		}

		/// <param name="properties">The properties.</param>
        /// <returns>
        /// Returns the generated html for the description web component
        /// </returns>
        public string HtmlDescription(Dictionary<string, object> properties)
		{
			string textBlockThemeClass = GetIGetItemHelper().GetItemHelper(this as IK2BInstanceElement).StandardDescriptionThemeClass(new Dictionary<string, object>(), this);

            // The control name is "TextBlockVariable" plus the variable name, so it stays unique
            // per variable.
            return WebForm.TextBlock("TextBlockVariable" + GetName(), Helper.MergeProperty(GetThemeClass(), textBlockThemeClass), GetDescription(), properties);
		}

        /// <summary>
        /// Returns the HTML for variable column in a grid from using a standard layout
        /// </summary>
        public string GridColumn
        {
            get
            {
                Dictionary<string, object> properties;
                string themeClass;

                GetPropertiesForColumn(out properties, out themeClass);

                return WebForm.GridVariable(VariableName, themeClass, GetDescription(), GetVisible(), null, properties);
            }
        }

		/// <summary>
		/// Get the abstract form for the grid column.
		/// </summary>
		/// <returns>The abstract form.</returns>
		public string GetAbstractFormForGridColumn(bool shouldGenerateGridWithoutBaseTable)
        {
			Dictionary<string, object> properties;
            string themeClass;

			GetPropertiesForColumn(out properties, out themeClass);
			
			// The responsive classes come from the four screen-size flags, and ColVisible carries
			// the visibility separately.
			properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, GetShowInExtraSmall(), GetShowInSmall(), GetShowInMedium(), GetShowInLarge()));
            properties["ColVisible"] = GetVisible();

            StringBuilder sb = new StringBuilder();
			sb.Append(WebLayoutHelper.SimpleGridVariable(VariableName, themeClass, GetDescription(), null, properties));
			
			// This appends the auxiliary pill column right after the variable column, when the
			// pill settings call for it.
			DataItemWithPillsHelper.AppendAttributePillStandardGridAuxiliaryColumn(this, sb);

			return sb.ToString();
		}

		/// <summary>
		/// Returns all properties needed for the grid column
		/// </summary>
        /// <param name="properties">Summarized dictionary with all properties of the form {propertyName, propertyValue}</param>
        /// <param name="themeClass">Theme style</param>
		private void GetPropertiesForColumn(out Dictionary<string, object> properties, out string themeClass)
        {
			IK2BInstanceElement containerStructure;
            properties = new Dictionary<string, object>();
            try
            {
                // Casting and reading Parent can fail when the element is not part of an instance.
                // That failure is rethrown as a PatternApplicationException with the original
                // message.
                containerStructure = (this as IK2BInstanceElement).Parent;
            }
            catch (Exception ex)
            {
                throw new Artech.Packages.Patterns.PatternApplicationException(Common.Resources.Messages.TypeError + " : " + ex.Message);
            }

            themeClass = Helper.MergeProperty(GetThemeClass(), GetIGetItemHelper().GetItemHelper(this as IK2BInstanceElement).StandardThemeClass(null, this));

            // Width and Height are emitted only when auto-resize is off. When it is on, explicit
            // sizes are ignored.
            properties.Add("ColAutoResize", AutoResize);
            if (!AutoResize)
            {
                if (!String.IsNullOrEmpty(Width))
                {
                    properties.Add("ColWidth", Width);
                }
                if (!String.IsNullOrEmpty(Height))
                {
                    properties.Add("Height", Height);
                }
            }
			properties.Add("ColReadOnly", GetReadOnly());
			// Unlike the form control, GxFormat is always added here. "<default>" is not among
			// FormatValues, so it gives -1.
			properties.Add("GxFormat", Array.IndexOf<string>(Helper.ItemHelper.FormatValues, GetFormat()));
			if (GetHorizontalAlignment() != "<default>")
			{
				properties.Add("HorizontalAlignment", GetHorizontalAlignment());
			}


			// The subclass hook runs before the tooltip and control-info steps. It can pre-set
			// "title", and that value is then kept.
			GridColumnThemplateProperties(properties);
			if (!string.IsNullOrEmpty(GetTooltip()) && !properties.ContainsKey("title"))
			{
				properties["title"] = GetTooltip().ParseQuotesInText();
			}

			// A read-only variable with no control info gets its control properties from the item
			// helper. Otherwise any defined control info is applied.
			if (GetControlInfo() == null && GetReadOnly())
			{
				Helper.ItemHelper.GetControlInfo(this, properties); // we set it to label for readonly
			}
			else
			{
				CommonControlInfo control = GetControlInfo();
				if (control != null)
				{
					ControlInfoPropertiesHelper.ControlInfoProperties(control, properties, themeClass);
				}
			}

			if (!string.IsNullOrEmpty(GetInviteMessage()))
			{
				// These use Add, so a subclass hook or the control-info step that already set
				// "invitemsg" or "alt" makes this throw.
				properties.Add("invitemsg", GetInviteMessage());
			}

			if (!string.IsNullOrEmpty(GetAlternateText()))
			{
				properties.Add("alt", GetAlternateText());
			}

			if (!properties.ContainsKey("USE_DATEPICKER"))
			{
				properties.Add("USE_DATEPICKER", GetDatePicker());
			}

			if (GetDatePicker() && !properties.ContainsKey("FLAT_DATEPICKER"))
			{
				properties.Add("FLAT_DATEPICKER", GetDisplayFlat());
			}
		}

		protected virtual void GridColumnThemplateProperties(Dictionary<string, object> properties)
		{}
		#endregion HTML generation methods

		#region Multi Row Grid

		/// <summary>
		/// Returns the variable name for Multi Row Grid.
		/// </summary>
		/// <returns></returns>
		public string GetMultiRowSdtMemberName()
		{
			return "var" + GetId();
		}

		#endregion Multi Row Grid

		#region Abstract Layout generation methods

		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			List<string> classes;

			if (GetIK2BInstance().IsGeneratingResponsive)
				classes = WebLayoutHelper.GetResponsiveColumnClasses(hasFilter: false, hasOrder: false, showInExtraSmall: GetShowInExtraSmall(), showInSmall: GetShowInSmall(), showInMedium: GetShowInMedium(), showInLarge: GetShowInLarge());
			else
				classes = WebLayoutHelper.GetHTMLColumnClasses(false);

			// This builds a generated-code expression that joins classes with a space, for example
			// StyleClass:a + !" " + StyleClass:b.
			string gridClasses = string.Join(" + !\" \" + ", ((from s in classes select "StyleClass:" + s).ToArray()));
			
			sb.AppendLine(VariableName + ".ColumnHeaderClass = " + gridClasses);
		}

		/// <summary>
		/// Emits code that sets the column class, either as a single assignment or as a Do Case
		/// over the conditional classes. The row class is added only in the non-conditional path
		/// and in Otherwise, not in the Case branches.
		/// </summary>
		internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass, bool isEditable)
		{
			List<string> classes;

			if (GetIK2BInstance().IsGeneratingResponsive)
				classes = WebLayoutHelper.GetResponsiveColumnClasses(hasFilter: false, hasOrder: false, showInExtraSmall: GetShowInExtraSmall(), showInSmall: GetShowInSmall(), showInMedium: GetShowInMedium(), showInLarge: GetShowInLarge());
			else
				classes = WebLayoutHelper.GetHTMLColumnClasses(false);

			string cellClass;
			// With no conditions, a single unconditional assignment is emitted and the method
			// returns early.
			if (ConditionalCellClasses == null || ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				if (!string.IsNullOrEmpty(rowClass))
					classes.Add(rowClass);

				cellClass = string.Join(" + !\" \" + ", ((from s in classes select "StyleClass:" + s).ToArray()));
				sb.AppendLine(VariableName + ".ColumnClass = " + cellClass);
				return;
			}

			// Set Default as first valid condition
			// There was a problem when the Default class was applied only the first time the variable was used 
			// not on later Do Case procedures, because the DefaultString has concatenated strings
			//This is safer but because of the above problem, the default will not always return the default.
			//In any case, the default will at least not contain an error.
			string defaultValue = string.Join(" + !\" \" + ", ((from s in classes select "StyleClass:" + s).ToArray()));

			sb.AppendLine("Do Case");

			// The conditions are emitted in list order, so the first matching condition wins at
			// run time.
			foreach (ConditionalThemeClass c in ConditionalCellClasses.ConditionalClasses)
			{
				sb.AppendLine("Case " + c.Condition);
				sb.AppendLine(VariableName + ".ColumnClass = " + defaultValue + " + !\" \" + StyleClass:" + c.ClassName);
			}

			sb.AppendLine("Otherwise");

			// Only the Otherwise branch includes the row class. Note that this mutates the classes
			// list obtained above.
			if (!string.IsNullOrEmpty(rowClass))
				classes.Add(rowClass);
			defaultValue = string.Join(" + !\" \" + ", ((from s in classes select "StyleClass:" + s).ToArray()));
			sb.AppendLine(VariableName + ".ColumnClass = " + defaultValue);

			sb.AppendLine("EndCase");
		}

		#endregion Abstract Layout methods

		#region ISDTItem Members


		/// <summary>
		/// Called at we start a procedure
		/// </summary>
		public void ItemStartCode(StringBuilder sb)
		{
		}

		/// <summary>
		/// CALLED BEFORE HTML file is opened to be loaded
		/// </summary>
		public void ItemLoadCode(StringBuilder sb)
		{
            // An empty value emits no assignment, so the variable keeps its prior value.
            if (!string.IsNullOrEmpty(GetValue()))
			{
                sb.AppendLine(VariableName + " = " + GetValue());
			}

            // Contextual help code is emitted only for non-responsive generation.
            if (!string.IsNullOrEmpty(GetContextualHelpValue()) && !GetIK2BInstance().IsGeneratingResponsive)
            {
                AppendContextualHelpValueStartCode(sb);
            }            
        }

        private void AppendContextualHelpValueStartCode(StringBuilder sb)
        {
            sb.AppendLine("&ControlsListItem = new SELDAZOControlsList.ControlsListItem()");
            // Attaches the help item to the control by its runtime internal name and appends it to
            // &ControlsList.
            sb.AppendLine($"&ControlsListItem.AttachedControl = {VariableName}.InternalName");
            sb.AppendLine($"&ControlsListItem.Html = {GetContextualHelpValue()}");
            // For dynamic control info, or control info at index 0, the help is positioned "up".
            if(Helper.ItemHelper.IsDynamicControlInfo(this) || Helper.ItemHelper.IsControlInfo(this, 0))
            {
                sb.AppendLine("&ControlsListItem.Position = \"up\"");
            }
            sb.AppendLine("&ControlsList.Add(&ControlsListItem)");
        }

        #endregion

        #region IReport members

        #region IDataItem Members

        public bool IsUseInReport
        {
            get
            {
                return IsUsedInReport;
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
        /// Appends the assignment value code.
        /// </summary>
        /// <param name="sb">The sb.</param>
        public void AppendAssignmentValueCode(StringBuilder sb)
        {
            // Unlike ItemLoadCode, this checks only for the empty string. A null value passes this
            // check and would emit an assignment with nothing on the right-hand side.
            if (GetValue() != string.Empty)
            {
                sb.AppendLine(ValueExpression + " = " + GetValue());
            }
        }

        /// <summary>
        /// Appends code that returns the value whether the column selection is visible in Grid.
        /// </summary>
        /// <param name="sb">The sb.</param>
        public void AppendGetColumnSelectionVisibilityCode(StringBuilder sb)
        {
        }

        /// <summary>
        /// Gets the value expression in report context.
        /// </summary>
        public string ValueExpression
        {
            get
            {
                return "&" + GetName();
            }
        }

        /// <summary>
        /// Gets the variable name used for design time control generation in report context.
        /// Actually it returns the concatenated text of "&amp;" and Name
        /// </summary>
        public string DataItemControlName
        {
            get
            {
                return "&" + GetName();
            }
        }

        /// <summary>
        /// Gets the name of the item to be used by the caller to generate field access code (mapping functionality).
        /// Actually it just returns Name
        /// </summary>
        public string FieldName
        {
            get
            {
                return GetName();
            }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        string IDataItem.Description
        {
            get
            {
                return GetDescription();
            }
        }

        public bool IsVariable
        {
            get
            {
                return true;
            }
        }
        #endregion
        #endregion IReport members

		#region ICustomizableColumn members

		#region ITableInput Members

		string ICustomizableColumn.Description
		{
			get
			{
				return GetDescription();
			}
		}

		/// <summary>
		/// This is the name of the visibility variable, for example "Var_Total_Visible" for the
		/// name Total.
		/// </summary>
		string ICustomizableColumn.IsVisibleColumnVariableName { get { return GetIsVisibleVariableNameForVariable(GetName()); } }

		public static string GetIsVisibleVariableNameForVariable(string variableName)
		{
			return "Var_" + variableName + "_Visible";
		}

		#region GridSettingsAttribute

		string ICustomizableColumn.GridSettingsAttributeContainerControlName
		{
			get
			{
				return GetName() + "_GridSettingsContainer";
			}
		}

		/// <summary>
		/// Returns the grid column control name.
		/// Gets the variable name used for Gridcolumn
		/// </summary>
		/// <returns></returns>
		public string GetGridColumnControlName(bool shouldGenerateGridWithoutBaseTable)
		{
			return GetBaseItemName();
		}
		#endregion

		public bool HasDefinedControlType { get { return GetControlInfo() != null; } }
		/// <summary>
		/// This throws when no control info is defined, so callers must check HasDefinedControlType
		/// first.
		/// </summary>
		public LanviRaControlType_Enum DefinedControlType { get { return GetControlInfo().ControlType; } }

		/// <summary>
		/// Returns null because the variables don't have a default generation.
		/// </summary>
		public string GetColumnFiltersSectionControlName()
		{
			return null;
		}
		#endregion
        #endregion ICustomizableColumn members

		#region IGridStandardDataColumn members
		bool IStandardGridDataColumn.IsBasedOnAttribute()
		{
			return false;
		}

		string IStandardGridDataColumn.GetName()
		{
			return GetName();
		}

		string IStandardGridDataColumn.GetColumnType()
		{
			return "var";
		}

		string IStandardGridDataColumn.AggregationVariableName
		{
			get
			{
				return null;
			}
		}

		IncludeAggregation_Enum IStandardGridDataColumn.IncludeAggregation
		{
			get
			{
				return IncludeAggregation_Enum.False;
			}
		}

		public Attribute AggregateBy
		{
			get { return null; }
		}

		public string AggregationCollectionVariableName
		{
			get { return null; }
		}

		public string AggregationRelatedAttribute
		{
			get { return null; }
		}
		#endregion IGridStandardDataColumn members

        #region IDataItemWithPills Members

        /// <summary>
        /// Gets the name of the user control control.
        /// </summary>
        /// <value>
        /// The name of the user control control.
        /// </value>
        public string UserControlControlName { get { return GetName() + "_var_Pills"; } }
        
        /// <summary>
        /// Gets the name of the Load Collection Subroutine.
        /// </summary>
        /// <value>
        /// The load collection subroutine name.
        /// </value>
        public string LoadCollectionSubroutineName { get { return "'&" + GetName() + "_LoadPills'"; } }

        /// <summary>
        /// Gets a value indicating whether this data item appears in grids.
        /// </summary>
        /// <value>
        /// <c>true</c> if this data item appears in grids; otherwise, <c>false</c>.
        /// </value>
        public bool IsInStandardGridContext { get { return true; } }

        /// <summary>
        /// Gets the name of the pills column variable.
        /// </summary>
        /// <value>
        /// The name of the pills column variable.
        /// </value>
        public string PillsColumnVariableName { get { return "PillColumn_var_" + GetName(); } }

        /// <summary>
        /// Gets the name of the pill variable.
        /// </summary>
        /// <value>
        /// The name of the pill variable.
        /// </value>
        public string PillVariableName { get { return "Pill_var_" + GetName(); } }

        /// <summary>
        /// Gets the name of the pill collection variable.
        /// </summary>
        /// <value>
        /// The name of the pill collection variable.
        /// </value>
        public string PillCollectionVariableName { get { return "PillCollection_var_" + GetName(); } }

        /// <summary>
        /// Gets the pill variable identifier.
        /// </summary>
        /// <value>
        /// The pill variable identifier.
        /// </value>
        public string PillVariableId { get { return PillVariableName; } }

        /// <summary>
        /// Gets the pill collection variable identifier.
        /// </summary>
        /// <value>
        /// The pill collection variable identifier.
        /// </value>
        public string PillCollectionVariableId { get { return PillCollectionVariableName; } }

        /// <summary>
        /// Gets the pills column variable identifier.
        /// </summary>
        /// <value>
        /// The pills column variable identifier.
        /// </value>
        public string PillColumnVariableId { get { return PillsColumnVariableName; } }

        #endregion

        #region Static Members

        #region CommonVariable Apply PlaceValue Types

        /// <summary>
        /// These are the phase names under which a placed value can be applied.
        /// </summary>
        public static class ApplyPlaceValue
        {
            public const string Start = "Start";
            public const string Refresh = "Refresh";
            public const string Load = "Load";
            public const string Rules = "Rules";
            public const string Other = "Other";
        }

        #endregion
        #endregion
    }
}
