// A filter of the prompt's grid ("filterAttribute"), over 008's
// CommonFilterAttribute, like its sibling in 009: its values with their defaults, its control info and prompt,
// the filter it is in.
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Item;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Resolvers;
using Artech.Genexus.Common;
using CommonControlInfo = GarmeLin.SELDAZO.Common.CommonElements.CommonControlInfo;

namespace GarmeLin.RaltaVio
{
	public class FilterAttributeElement : CommonFilterAttribute, IRaltaVioInstanceElement, IK2BInstanceElement
	{
		private readonly ElementValues V = new ElementValues("FilterAttribute");
		private ControlInfoElement m_ControlInfo;
		private PromptInItemElement m_Prompt;

		public FilterAttributeElement() { }

		public FilterAttributeElement(string name)
		{
			Name = name;
		}

		public IRaltaVioInstanceElement Parent { get; internal set; }
		public RaltaVioInstance Instance => Parent.Instance;
		IK2BInstance IK2BInstanceElement.Instance => ((IK2BInstanceElement)Parent)?.Instance;
		public TData GetInstance<TData>() where TData : class => Instance as TData;
		IRaltaVioInstanceElement IRaltaVioInstanceElement.Parent => Parent;
		IK2BInstanceElement IK2BInstanceElement.Parent => Parent;
		IRaltaVioInstanceElement IRaltaVioInstanceElement.Clone() => Clone();
		IK2BInstanceElement IK2BInstanceElement.Clone() => Clone();
		public string InternalPath => V.InternalPath;

		public string Name { get => V.Get("name", ""); set => V.Set("name", value); }
		public KBObject BasedOn { get => V.GetObject<KBObject>("basedOn", Parent == null ? null : Instance.Model); set => V.SetObject("basedOn", value); }
		public string Description { get => V.Get("description", ""); set => V.Set("description", value); }
		public string FilterType { get => V.Get("filterType", "Standard"); set => V.Set("filterType", value); }
		public string Default { get => V.Get("default", ""); set => V.Set("default", value); }
		public bool AllValue { get => V.Get("allValue", false); set => V.Set("allValue", value); }
		public bool Visible { get => V.Get("visible", true); set => V.Set("visible", value); }
		public string Condition { get => V.Get("condition", ""); set => V.Set("condition", value); }

		public ControlInfoElement ControlInfo
		{
			get => m_ControlInfo;
			set { m_ControlInfo = value; if (value != null) value.Parent = this; }
		}

		public PromptInItemElement Prompt
		{
			get => m_Prompt;
			set { m_Prompt = value; if (value != null) value.Parent = this; }
		}

		public override string K2BItemName => Name;
		public override KBObject K2BBasedOn => BasedOn;
		public override KBObject BasedOnAttDom => BasedOn;
		public override CommonControlInfo GetControlInfo() => ControlInfo;
		public override string GetName() => Name;
		public override KBObject GetBasedOn() => BasedOn;
		public override string GetBasedOnName() => BasedOn?.Name;
		public override bool GetVisible() => Visible;
		public override bool GetReadOnly() => V.Get("readOnly", false);
		public override string GetDescriptionThemeClass() => V.Get("descriptionThemeClass", "");
		public override string GetDefault() => Default;
		public override bool GetAllValue() => AllValue;
		public override bool GetSaveState() => V.Get("saveState", true);
		public override CommonPromptInItem GetPrompt() => Prompt;
		public override bool GetDatePicker() => V.Get("datePicker", false);
		public override bool GetDisplayFlat() => V.Get("displayFlat", false);
		public override string GetInviteMessage() => V.Get("inviteMessage", "");
		public override int GetMaxNumberOfLines() => V.Get("maxNumbersOfLines", 0);
		public override string GetTooltip() => V.Get("tooltip", "");
		public override string GetCondition() => Condition;
		public override string GetLeftText() => V.Get("leftText", "");
		public override string GetRightText() => V.Get("rightText", "");
		public override string GetId() => Id;
		public override string GetBaseItemName() => BaseItemName;
		public override ITypedObject GetTypeInfo() => TypeInfo;
		public override string GetDescription() => Description;
		public override string GetThemeClass() => V.Get("themeClass", "");
		public override string GetContextualHelpValue() => V.Get("contextualHelpValue", "");
		public override ElementRelativePositionEnum GetElementRelativePosition() => ElementRelativePosition;
		public override DescriptionLayoutValue DescriptionLayout() => Helper.ToDescriptionLayoutValue(Jalnora.SELDAZO.Common.Helpers.Helpers.ValidValue((GetRelatedFilterContainer() as FilterElement)?.DescriptionsLayout, SELDAZOGeneralSettings.Get(Instance.Model).GetPropertyValue<string>("FiltersDescriptionsLayout")));
		public override IK2BInstanceElementContainer GetElementContainer() => Parent as IK2BInstanceElementContainer;

		public override CommonFilter GetRelatedFilterContainer()
		{
			IRaltaVioInstanceElement parent = Parent;
			while (parent != null && !(parent is FilterElement))
				parent = parent.Parent;
			return parent as CommonFilter;
		}

		public override bool IsAdvancedFilter => false;
		public override FilterType GetFilterType() => V.Get("filterType", Jalnora.SELDAZO.Common.FilterType.Standard);
		public override MultipleFilterType GetMultipleFilterType() => V.Get("multipleFilterType", MultipleFilterType.MultipleCombo);
		public override bool GetMultipleFiltersComboAllowSearchInList() => V.Get("multipleFiltersComboAllowSearchInList", false);
		public override bool GetMultipleFiltersComboGenerateClearSelectionAction() => V.Get("multipleFiltersComboGenerateClearSelectionAction", false);
		public override string GetMultipleFiltersComboSearchInListInviteMessage() => V.Get("multipleFiltersComboSearchInListInviteMessage", "");
		public override string GetMultipleFiltersComboSearchInListCondition() => V.Get("multipleFiltersComboSearchInListCondition", "");
		public override string GetMultipleFiltersNoItemsSelectedLabel() => V.Get("multipleFiltersNoItemsSelectedLabel", "GX_AllItems");
		public override int GetMultipleFiltersComboSummaryMaxVisibleItems() => V.Get("multipleFiltersComboSummaryMaxVisibleItems", 0);
		public override DateRangeType_Enum GetDateRangeType() => V.Get("dateRangeType", DateRangeType_Enum.Manual);
		public override bool GetIncludeManualOption() => V.Get("includeManualOption", false);
		public override string GetDateRangeDefaultDateFrom() => V.Get("dateRangeDefaultDateFrom", "");
		public override string GetDateRangeDefaultDateTo() => V.Get("dateRangeDefaultDateTo", "");
		public override bool GetDateRangeEmptyItem() => V.Get("dateRangeEmptyItem", false);
		public override string GetDateRangeEmptyItemText() => V.Get("dateRangeEmptyItemText", "GX_AllItems");
		public override string GetMultipleFilterDefaultValue() => V.Get("multipleFilterDefaultValue", "");
		public override Procedure GetMultipleFilterDefaultProvider() => V.GetObject<Procedure>("multipleFilterDefaultProvider", Instance.Model);
		public override DateTimeFilterGranularity_Enum GetDateTimeFilterGranularity() => V.Get("dateTimeFilterGranularity", DateTimeFilterGranularity_Enum.DateTime);
		public override NumericRangeType_Enum GetNumericRangeType() => V.Get("numericRangeType", NumericRangeType_Enum.Manual);
		public override DataProvider GetNumericRangeSetProvider() => V.GetObject<DataProvider>("numericRangeSetProvider", Instance.Model);
		public override bool GetNumericRangeIncludeManualOption() => V.Get("numericRangeIncludeManualOption", true);
		public override bool GetNumericRangeIncludeEmptyItem() => V.Get("numericRangeIncludeEmptyItem", true);
		public override string GetNumericRangeEmptyItemText() => V.Get("numericRangeEmptyItemText", "GX_AllItems");
		public override string GetNumericRangeDefaultFrom() => V.Get("numericRangeDefaultFrom", "");
		public override string GetNumericRangeDefaultTo() => V.Get("numericRangeDefaultTo", "");
		public override ManualInputType_Enum GetNumericRangeManualInputType() => V.Get("numericRangeManualInputType", ManualInputType_Enum.TwoFields);
		public override DateRangeManualInputType_Enum GetDateRangeManualInputType() => V.Get("dateRangeManualInputType", DateRangeManualInputType_Enum.OneField);
		public override string GetNumericRangeSliderMinimum() => V.Get("numericRangeSliderMinimum", "");
		public override string GetNumericRangeSliderMaximum() => V.Get("numericRangeSliderMaximum", "");
		public override string GetNumericRangeSliderStep() => V.Get("numericRangeSliderStep", "");

		internal void LoadFrom(PatternInstanceElement element)
		{
			V.LoadFrom(element, this);
			ControlInfo = null;
			Prompt = null;
			foreach (PatternInstanceElement child in element.Children)
			{
				if (child.Name == "controlInfo")
				{
					ControlInfo = new ControlInfoElement();
					ControlInfo.LoadFrom(child);
				}
				else if (child.Name == "prompt")
				{
					Prompt = new PromptInItemElement();
					Prompt.LoadFrom(child);
				}
			}
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			V.SaveTo(element, this);
			ControlInfo?.SaveTo(element.Children.AddNewElement("controlInfo"));
			Prompt?.SaveTo(element.Children.AddNewElement("prompt"));
		}

		public FilterAttributeElement Clone()
		{
			FilterAttributeElement clone = new FilterAttributeElement { ControlInfo = ControlInfo?.Clone(), Prompt = Prompt?.Clone() };
			V.CopyTo(clone.V);
			return clone;
		}

		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;
			RaltaVioInstance.ParseChildPath(path[0], out string childName, out int index);
			path.RemoveAt(0);
			if (childName == "controlInfo")
				return ControlInfo?.GetElement(path);
			if (childName == "prompt")
				return Prompt?.GetElement(path);
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, GetType()));
		}

		public override string ToString() => Name;
	}
}
