// The orders of the prompt's grid ("orders"), over 008's CommonOrders,
// like its sibling in 009: its simple orders and compound orders, in the order they were added.
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Collections;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.ElementInterfaces;

namespace GarmeLin.RaltaVio
{
	public class OrdersElement : CommonOrders, IRaltaVioInstanceElement, IK2BInstanceElement
	{
		private readonly ElementValues V = new ElementValues("Orders");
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
		public IEnumerable<SimpleOrderElement> SimpleOrders => m_Items.OfType<SimpleOrderElement>();
		public IBaseCollection<OrderElement> Orders => new BaseCollection<OrderElement>(m_Items.OfType<OrderElement>());

		public void Add(IRaltaVioInstanceElement item)
		{
			if (item is SimpleOrderElement simpleOrder)
				simpleOrder.Parent = this;
			else if (item is OrderElement order)
				order.Parent = this;
			m_Items.Add(item);
		}

		protected override IEnumerable<IOrderOptionProvider> GetOrderProviders() => m_Items.OfType<IOrderOptionProvider>();
		protected override CommonGridGenerationHelper GetGridHelper() => Parent.GetGridGenerationHelper();

		internal void LoadFrom(PatternInstanceElement element)
		{
			V.LoadFrom(element, this);
			m_Items.Clear();
			foreach (PatternInstanceElement child in element.Children)
			{
				if (child.Name == "simpleOrder")
				{
					SimpleOrderElement simpleOrder = new SimpleOrderElement();
					simpleOrder.LoadFrom(child);
					Add(simpleOrder);
				}
				else if (child.Name == "order")
				{
					OrderElement order = new OrderElement();
					order.LoadFrom(child);
					Add(order);
				}
			}
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			V.SaveTo(element, this);
			foreach (IRaltaVioInstanceElement item in m_Items)
			{
				if (item is SimpleOrderElement simpleOrder)
					simpleOrder.SaveTo(element.Children.AddNewElement("simpleOrder"));
				else if (item is OrderElement order)
					order.SaveTo(element.Children.AddNewElement("order"));
			}
		}

		public OrdersElement Clone()
		{
			OrdersElement clone = new OrdersElement();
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
			if (childName == "simpleOrder")
				return SimpleOrders.ElementAtOrDefault(index)?.GetElement(path);
			if (childName == "order")
				return Orders.ElementAtOrDefault(index)?.GetElement(path);
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, GetType()));
		}

		public override string ToString() => "Orders";
	}
}
