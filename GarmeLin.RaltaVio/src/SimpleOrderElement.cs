// An order of the prompt's grid on one attribute ("simpleOrder"), over
// 008's CommonSimpleOrder, like its sibling in 009.
using System.Collections.Generic;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.ElementInterfaces;

namespace GarmeLin.RaltaVio
{
	public class SimpleOrderElement : CommonSimpleOrder, IRaltaVioInstanceElement, IK2BInstanceElement
	{
		private readonly ElementValues V = new ElementValues("SimpleOrder");

		public OrdersElement Parent { get; internal set; }
		public RaltaVioInstance Instance => Parent.Instance;
		IK2BInstance IK2BInstanceElement.Instance => ((IK2BInstanceElement)Parent)?.Instance;
		public TData GetInstance<TData>() where TData : class => Instance as TData;
		IRaltaVioInstanceElement IRaltaVioInstanceElement.Parent => Parent;
		IK2BInstanceElement IK2BInstanceElement.Parent => Parent;
		IRaltaVioInstanceElement IRaltaVioInstanceElement.Clone() => Clone();
		IK2BInstanceElement IK2BInstanceElement.Clone() => Clone();
		public string InternalPath => V.InternalPath;

		public Attribute Attribute { get => V.GetObject<Attribute>("attribute", Parent?.Instance.Model); set => V.SetObject("attribute", value); }
		public string Direction { get => V.Get("direction", "Both"); set => V.Set("direction", value); }

		public override Attribute GetAttribute() => Attribute;
		public override Transaction BaseTrnObject => Parent?.Parent?.Parent?.Transaction;
		public override string GetDirection() => Direction;
		public override string GetAscendingCaption() => V.Get("ascendingCaption", "");
		public override string GetDescendingCaption() => V.Get("descendingCaption", "");
		public override string GetDefaultDirection() => V.Get("defaultDirection", "Ascending");

		internal void LoadFrom(PatternInstanceElement element) => V.LoadFrom(element, this);
		internal void SaveTo(PatternInstanceElement element) => V.SaveTo(element, this);

		public SimpleOrderElement Clone()
		{
			SimpleOrderElement clone = new SimpleOrderElement();
			V.CopyTo(clone.V);
			return clone;
		}

		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", path[0], GetType()));
		}

		public override string ToString() => string.Format("Simple Order (Att:{0}, Direction:{1})", Attribute?.Name, Direction);
	}
}
