// The actions of the prompt ("actions"), over 008's CommonActions,
// like its sibling in 009: its actions and combo actions in the order they were added (action groups, which no
// 011 file reads, are kept as stored); what it asks of the grid comes from the prompt.
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Item;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;

namespace GarmeLin.RaltaVio
{
	public class ActionsElement : CommonActions, IRaltaVioInstanceElement, IK2BInstanceElement
	{
		private readonly ElementValues V = new ElementValues("Actions");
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

		public IBaseCollection<IRaltaVioInstanceElement> Items => m_Items;

		public void Add(IRaltaVioInstanceElement item)
		{
			if (item is ActionElement action)
				action.Parent = this;
			else if (item is ComboActionElement combo)
				combo.Parent = this;
			m_Items.Add(item);
		}

		public override IBaseCollection<CommonAction> GetActions() => new BaseCollection<CommonAction>(m_Items.OfType<CommonAction>());
		public override IBaseCollection<CommonActionGroup> GetActionGroups() => new BaseCollection<CommonActionGroup>();
		public override IEnumerable<IGenericGridItem> GetAssociatedGridAttributes() => Parent.GetGridGenerationHelper().GetGridItems();
		public override bool GetGenerateAnyActionSecurity() => GenerateAnyActionSecurity;
		protected override LayoutObject GetParentLayoutObject() => Parent.GetLayoutObject();
		public override IK2BInstance GetInstance() => Instance;
		public override KBModel GetKBModel() => Instance.Model;

		internal void LoadFrom(PatternInstanceElement element)
		{
			V.LoadFrom(element, this);
			m_Items.Clear();
			foreach (PatternInstanceElement child in element.Children)
			{
				if (child.Name == "action")
				{
					ActionElement action = new ActionElement();
					action.LoadFrom(child);
					Add(action);
				}
				else if (child.Name == "comboAction")
				{
					ComboActionElement combo = new ComboActionElement();
					combo.LoadFrom(child);
					Add(combo);
				}
				else
					V.Keep(child);
			}
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			V.SaveTo(element, this);
			foreach (IRaltaVioInstanceElement item in m_Items)
			{
				if (item is ActionElement action)
					action.SaveTo(element.Children.AddNewElement("action"));
				else if (item is ComboActionElement combo)
					combo.SaveTo(element.Children.AddNewElement("comboAction"));
			}
		}

		public ActionsElement Clone()
		{
			ActionsElement clone = new ActionsElement();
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
			if (childName == "action")
				return m_Items.OfType<ActionElement>().ElementAtOrDefault(index)?.GetElement(path);
			if (childName == "comboAction")
				return m_Items.OfType<ComboActionElement>().ElementAtOrDefault(index)?.GetElement(path);
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, GetType()));
		}

		public override string ToString() => "Actions";
	}
}
