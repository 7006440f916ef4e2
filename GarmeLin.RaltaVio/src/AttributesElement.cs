// The prompt's grid ("attributes"), its attributes and variables, over
// 008's CommonAttributes, like its siblings in 009 and 012; what the grid asks of its parent comes from the
// prompt (its orders, filter, actions, data selector and settings). It generates the pop-overs of the grid's
// attributes and variables, under the prompt's (PromptElement.GetPopOverGenerators).
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Collections;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace GarmeLin.RaltaVio
{
	public class AttributesElement : CommonAttributes, IPopOverGenerator, IRaltaVioInstanceElement, IK2BInstanceElement
	{
		private readonly ElementValues V = new ElementValues("Attributes");
		private readonly BaseCollection<IRaltaVioInstanceElement> m_Items = new BaseCollection<IRaltaVioInstanceElement>();

		public PromptElement Parent { get; internal set; }
		public RaltaVioInstance Instance => Parent.Instance;
		IK2BInstance IK2BInstanceElement.Instance => ((IK2BInstanceElement)Parent)?.Instance;
		public TData GetInstance<TData>() where TData : class => Instance as TData;
		IRaltaVioInstanceElement IRaltaVioInstanceElement.Parent => Parent;
		IK2BInstanceElement IK2BInstanceElement.Parent => Parent;
		IRaltaVioInstanceElement IRaltaVioInstanceElement.Clone() => Clone();
		IK2BInstanceElement IK2BInstanceElement.Clone() => Clone();
		public string InternalPath => V.InternalPath;

		public int Page { get => V.IsDefault("page") ? Instance.Settings.Grid.PromptGrid.Page : V.Get<int>("page"); set => V.Set("page", value); }
		public string PagingMode { get => V.Get("pagingMode", "<default>"); set => V.Set("pagingMode", value); }
		public string ScrollBar { get => V.Get("scrollBar", "<default>"); set => V.Set("scrollBar", value); }
		public string PageOptions { get => V.Get("pageOptions", ""); set => V.Set("pageOptions", value); }
		public string CustomRender { get => V.Get("customRender", ""); set => V.Set("customRender", value); }
		public bool AllowRuntimeColumnSelection { get => V.Get("AllowRuntimeColumnSelection", false); set => V.Set("AllowRuntimeColumnSelection", value); }
		public string Scroll { get => V.Get("scroll", "<default>"); set => V.Set("scroll", value); }
		public string Height { get => V.Get("height", "<default>"); set => V.Set("height", value); }
		public string Width { get => V.Get("width", "<default>"); set => V.Set("width", value); }

		public BaseCollection<IRaltaVioInstanceElement> Items => m_Items;
		public IBaseCollection<AttributeElement> Attributes => new BaseCollection<AttributeElement>(m_Items.OfType<AttributeElement>());
		public IBaseCollection<VariableElement> Variables => new BaseCollection<VariableElement>(m_Items.OfType<VariableElement>());

		public void Add(IRaltaVioInstanceElement item)
		{
			if (item is AttributeElement attribute)
				attribute.Parent = this;
			else if (item is VariableElement variable)
				variable.Parent = this;
			m_Items.Add(item);
		}

		public AttributeElement AddAttribute(Artech.Genexus.Common.Objects.Attribute attribute)
		{
			AttributeElement item = new AttributeElement(attribute);
			Add(item);
			return item;
		}

		public VariableElement AddVariable(string name)
		{
			VariableElement item = new VariableElement(name);
			Add(item);
			return item;
		}

		// What the grid asks of its parent is the prompt's.
		protected override IGridObjectElement GetGridObjectElement() => Parent;
		public override IBaseCollection<CommonVariable> GetVariables() => new BaseCollection<CommonVariable>(Variables.Cast<CommonVariable>());
		public override IBaseCollection<CommonAttribute> GetAttributes() => new BaseCollection<CommonAttribute>(Attributes.Cast<CommonAttribute>());
		public override IBaseCollection<IK2BInstanceElement> IItems => new BaseCollection<IK2BInstanceElement>(m_Items.Cast<IK2BInstanceElement>());
		public override string GetScroll() => Scroll;
		public override string GetHeight() => Height;
		public override string GetWidth() => Width;
		public override string GetPageOptions() => PageOptions;
		public override string GetPagingMode() => PagingMode;
		public override string GetScrollBar() => ScrollBar;
		public override FreezeColumnTitlesEnum GetFreezeColumnTitles() => FreezeColumnTitlesEnum.Never;
		public override HorizontalScrollEnum GetHorizontalScroll() => HorizontalScrollEnum.Unset;
		public override bool GetAllowRuntimeColumnSelection() => AllowRuntimeColumnSelection;
		public override bool GetShouldGenerateNoResultsLabel() => true;
		protected override string FormOrdersCondition => string.Empty;
		public override string[] DataSelectorParameterValues => Parent.DataSelector?.Arguments?.Arguments.Select(a => a.Value).ToArray();
		public override DataSelector FormDataSelector => Parent.DataSelector?.DataSelectorObject;
		protected override string FormCustomRender => CustomRender;
		public override string BaseTrn => Parent.ShouldUseBaseTrn() ? Parent.GetBaseTrn()?.QualifiedName.ToString() : string.Empty;
		public override string GetCode() => Parent.ControlName; // the grid's name, as the grid helper writes it in the events
		public override bool GenerateConditionsInConditionsPart() => false; // the grid holds its conditions, as 009's grid does
		public override IEnumerable<string> GetAllContextConditions() => Parent.AllContextConditions;
		public override UniqueType GetUnique() => Parent.GetUnique();
		public override ConditionalThemeClasses GetConditionalRowClasses() => null;
		public override CommonActions GetRelatedActionsNode() => Parent.Actions;
		public override CommonOrders GetRelatedOrders() => Parent.Orders;
		public override CommonFilter GetRelatedFilter() => Parent.Filter;
		public override int GetPageSize() => Page;
		public override bool ShouldGenerateOrderByUserControl() => Parent.ShouldGenerateOrderByUserControl();
		public override bool GetValueAutomaticRefresh() => Parent.ValueAutomaticRefresh;
		public override bool GetGenerateGridSettings() => Parent.GetGenerateGridSettings();

		public string PopOverUCName => "PopOver_Grid_UC";
		public string PopOverWebComponentName => "PopOver_Grid_WC";
		public string PopOverSectionName => "PopOver_Grid_Section";
		public string PopOverControlsSDT => "PopOver_Grid_Controls";
		public string PopOverControlsSDTITem => "PopOver_Grid_ControlsItem";
		public string PopOverSelectedUrl => "PopOver_Grid_SelectedURL";
		public bool HasParent => true;
		public IEnumerable<IPopOverGenerator> GetPopOverGenerators() => null;
		public IEnumerable<IPopOverNode> GetPopOverDirectElements() => Attributes.Select(a => a.GetPopOver()).Concat(Variables.Select(v => v.GetPopOver())).Where(p => p != null);

		internal void LoadFrom(PatternInstanceElement element)
		{
			V.LoadFrom(element, this);
			m_Items.Clear();
			foreach (PatternInstanceElement child in element.Children)
			{
				if (child.Name == "attribute")
				{
					AttributeElement attribute = new AttributeElement();
					attribute.LoadFrom(child);
					Add(attribute);
				}
				else if (child.Name == "variable")
				{
					VariableElement variable = new VariableElement();
					variable.LoadFrom(child);
					Add(variable);
				}
			}
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			V.SaveTo(element, this);
			foreach (IRaltaVioInstanceElement item in m_Items)
			{
				if (item is AttributeElement attribute)
					attribute.SaveTo(element.Children.AddNewElement("attribute"));
				else if (item is VariableElement variable)
					variable.SaveTo(element.Children.AddNewElement("variable"));
			}
		}

		public AttributesElement Clone()
		{
			AttributesElement clone = new AttributesElement();
			V.CopyTo(clone.V);
			foreach (IRaltaVioInstanceElement item in m_Items)
				clone.Add(item.Clone());
			return clone;
		}

		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;
			RaltaVioInstance.ParseChildPath(path[0], out string childName, out int index);
			path.RemoveAt(0);
			IRaltaVioInstanceElement item = m_Items.Where(i => childName == (i is AttributeElement ? "attribute" : "variable")).ElementAtOrDefault(index);
			if (item is AttributeElement attribute)
				return attribute.GetElement(path);
			if (item is VariableElement variable)
				return variable.GetElement(path);
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, GetType()));
		}

		public override string ToString() => "Attributes";
	}
}
