// A compound order of the prompt's grid ("order") and its attributes,
// over 008's CommonOrder and CommonOrderAttribute, like their siblings in 009.
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;

namespace GarmeLin.RaltaVio
{
	public class OrderElement : CommonOrder, IRaltaVioInstanceElement, IK2BInstanceElement
	{
		private readonly ElementValues V = new ElementValues("Order");
		private readonly BaseCollection<OrderAttributeElement> m_Attributes = new BaseCollection<OrderAttributeElement>();

		public OrdersElement Parent { get; internal set; }
		public RaltaVioInstance Instance => Parent.Instance;
		IK2BInstance IK2BInstanceElement.Instance => ((IK2BInstanceElement)Parent)?.Instance;
		public TData GetInstance<TData>() where TData : class => Instance as TData;
		IRaltaVioInstanceElement IRaltaVioInstanceElement.Parent => Parent;
		IK2BInstanceElement IK2BInstanceElement.Parent => Parent;
		IRaltaVioInstanceElement IRaltaVioInstanceElement.Clone() => Clone();
		IK2BInstanceElement IK2BInstanceElement.Clone() => Clone();
		public string InternalPath => V.InternalPath;

		public string Name { get => V.Get("name", ""); set => V.Set("name", value); }
		public IBaseCollection<OrderAttributeElement> Attributes => m_Attributes;

		public OrderAttributeElement AddOrderAttribute()
		{
			OrderAttributeElement attribute = new OrderAttributeElement { Parent = this };
			m_Attributes.Add(attribute);
			return attribute;
		}

		public override string GetName() => Name;
		protected override IBaseCollection<CommonOrderAttribute> GetAttributes() => new BaseCollection<CommonOrderAttribute>(m_Attributes.Cast<CommonOrderAttribute>());

		internal void LoadFrom(PatternInstanceElement element)
		{
			V.LoadFrom(element, this);
			m_Attributes.Clear();
			foreach (PatternInstanceElement child in element.Children.Where(c => c.Name == "attribute"))
				AddOrderAttribute().LoadFrom(child);
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			V.SaveTo(element, this);
			foreach (OrderAttributeElement attribute in m_Attributes)
				attribute.SaveTo(element.Children.AddNewElement("attribute"));
		}

		public OrderElement Clone()
		{
			OrderElement clone = new OrderElement();
			V.CopyTo(clone.V);
			foreach (OrderAttributeElement attribute in m_Attributes)
				clone.AddOrderAttribute().CopyFrom(attribute);
			return clone;
		}

		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;
			RaltaVioInstance.ParseChildPath(path[0], out string childName, out int index);
			path.RemoveAt(0);
			if (childName == "attribute" && index < m_Attributes.Count)
				return m_Attributes[index].GetElement(path);
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, GetType()));
		}

		public override string ToString() => Name;
	}

	public class OrderAttributeElement : CommonOrderAttribute, IRaltaVioInstanceElement, IK2BInstanceElement
	{
		private readonly ElementValues V = new ElementValues("OrderAttribute");

		public OrderElement Parent { get; internal set; }
		public RaltaVioInstance Instance => Parent.Instance;
		IK2BInstance IK2BInstanceElement.Instance => ((IK2BInstanceElement)Parent)?.Instance;
		public TData GetInstance<TData>() where TData : class => Instance as TData;
		IRaltaVioInstanceElement IRaltaVioInstanceElement.Parent => Parent;
		IK2BInstanceElement IK2BInstanceElement.Parent => Parent;
		IRaltaVioInstanceElement IRaltaVioInstanceElement.Clone() => Clone();
		IK2BInstanceElement IK2BInstanceElement.Clone() => Clone();
		public string InternalPath => V.InternalPath;

		public Attribute Attribute { get => V.GetObject<Attribute>("attribute", Parent?.Parent?.Instance.Model); set => V.SetObject("attribute", value); }
		public string Description { get => V.Get("description", ""); set => V.Set("description", value); }
		public bool Ascending { get => V.Get("ascending", true); set => V.Set("ascending", value); }

		public override Attribute GetAttribute() => Attribute;
		public override string GetAttributeName() => Attribute?.Name;
		public override string GetDescription() => Description;
		public override bool GetAscending() => Ascending;
		public override bool GetVisible() => true;
		public override ITypedObject TypeInfo => Attribute;
		public override KBObject BasedOnAttDom => Attribute;

		internal void LoadFrom(PatternInstanceElement element) => V.LoadFrom(element, this);
		internal void SaveTo(PatternInstanceElement element) => V.SaveTo(element, this);
		internal void CopyFrom(OrderAttributeElement other) => other.V.CopyTo(V);

		public OrderAttributeElement Clone()
		{
			OrderAttributeElement clone = new OrderAttributeElement();
			V.CopyTo(clone.V);
			return clone;
		}

		internal object GetElement(List<string> path) => path.Count == 0 ? this : throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", path[0], GetType()));

		public override string ToString() => GetAttributeName();
	}
}
