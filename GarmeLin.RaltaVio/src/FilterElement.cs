// The filters of the prompt's grid ("filter"), over 008's CommonFilter,
// like its sibling in 009: its filter attributes (the other children it names are kept as stored), its
// generic filter and summary values; what it asks of the grid comes from the prompt.
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;

namespace GarmeLin.RaltaVio
{
	public class FilterElement : CommonFilter, IRaltaVioInstanceElement, IK2BInstanceElement
	{
		private readonly ElementValues V = new ElementValues("Filter");
		private readonly BaseCollection<FilterAttributeElement> m_FilterAttributes = new BaseCollection<FilterAttributeElement>();

		public PromptElement Parent { get; internal set; }
		public RaltaVioInstance Instance => Parent.Instance;
		IK2BInstance IK2BInstanceElement.Instance => ((IK2BInstanceElement)Parent)?.Instance;
		public TData GetInstance<TData>() where TData : class => Instance as TData;
		IRaltaVioInstanceElement IRaltaVioInstanceElement.Parent => Parent;
		IK2BInstanceElement IK2BInstanceElement.Parent => Parent;
		IRaltaVioInstanceElement IRaltaVioInstanceElement.Clone() => Clone();
		IK2BInstanceElement IK2BInstanceElement.Clone() => Clone();
		public string InternalPath => V.InternalPath;

		public string DescriptionsLayout { get => V.Get("descriptionsLayout", "<default>"); set => V.Set("descriptionsLayout", value); }
		public IBaseCollection<FilterAttributeElement> FilterAttributes => m_FilterAttributes;

		public void Add(FilterAttributeElement filterAttribute)
		{
			filterAttribute.Parent = this;
			m_FilterAttributes.Add(filterAttribute);
		}

		public override LanviRaResponsiveSizes GetLanviRaResponsiveSizes() => new LanviRaResponsiveSizes();
		public override CommonAdvancedFilters GetAdvancedFilters() => null;
		public override bool GetGenerateSearchButton() => !Parent.ValueAutomaticRefresh || !SELDAZOGeneralSettings.Get(Instance.Model).GetPropertyValue<bool>("HideSearchButton");
		public override IBusinessAnalysisView GetRelatedBusinessAnalysisView() => null;
		public override bool HasAutomaticRefresh() => Parent.ValueAutomaticRefresh;
		public override bool LayoutSupportsFilterSummary() => GetLayoutObject().HasFilterSummary;
		public override bool LayoutSupportsGenericFilter() => GetLayoutObject().SupportsGenericFilters;
		public override LayoutObject GetLayoutObject() => Parent.GetLayoutObject();
		public override IBaseCollection<IK2BInstanceElement> IItems => new BaseCollection<IK2BInstanceElement>(m_FilterAttributes.Cast<IK2BInstanceElement>());
		public override Procedure GetSummaryGenerator() => V.GetObject<Procedure>("summaryGenerator", Instance.Model);
		public override string GetSummaryEmptyStateMessage() => V.Get("summaryEmptyStateMessage", "");
		public override bool GetIncludeGenericFilter() => V.Get("includeGenericFilter", false);
		public override string GridName => Parent.ObjectName;
		public override AttributeReferenceList GetGenericFilterConditionAttributes() => V.Get<AttributeReferenceList>("genericFilterConditionAttributes");
		public override string GetGenericFilterCondition() => V.Get("genericFilterCondition", "");
		public override string GetGenericFilterInviteMessage() => V.Get("genericFilterInviteMessage", "");
		public override bool GetGenericFilterSaveState() => V.Get("genericFilterSaveState", true);
		public override bool GetIncludeCleanFiltersAction() => V.Get("includeCleanFiltersAction", false);
		public override CommonGridGenerationHelper GetRelatedGrid() => Parent.GetGridGenerationHelper();

		internal void LoadFrom(PatternInstanceElement element)
		{
			V.LoadFrom(element, this);
			m_FilterAttributes.Clear();
			foreach (PatternInstanceElement child in element.Children)
			{
				if (child.Name == "filterAttribute")
				{
					FilterAttributeElement filterAttribute = new FilterAttributeElement();
					filterAttribute.LoadFrom(child);
					Add(filterAttribute);
				}
				else
					V.Keep(child);
			}
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			V.SaveTo(element, this);
			foreach (FilterAttributeElement filterAttribute in m_FilterAttributes)
				filterAttribute.SaveTo(element.Children.AddNewElement("filterAttribute"));
		}

		public FilterElement Clone()
		{
			FilterElement clone = new FilterElement();
			V.CopyTo(clone.V);
			foreach (FilterAttributeElement filterAttribute in m_FilterAttributes)
				clone.Add(filterAttribute.Clone());
			return clone;
		}

		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;
			RaltaVioInstance.ParseChildPath(path[0], out string childName, out int index);
			path.RemoveAt(0);
			if (childName == "filterAttribute" && index < m_FilterAttributes.Count)
				return m_FilterAttributes[index].GetElement(path);
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, GetType()));
		}

		public override string ToString() => "Filters";
	}
}
