// The pop-over of an attribute or variable of the prompt ("popOver"),
// over 008's CommonPopOver, like its sibling in 009: the web component it shows, its condition and arguments.
using System.Collections.Generic;
using System.Linq;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.RaltaVio
{
	public class PopOverElement : CommonPopOver, IRaltaVioInstanceElement, IK2BInstanceElement
	{
		private readonly ElementValues V = new ElementValues("PopOver");
		private ArgumentsElement m_Arguments;

		public IRaltaVioInstanceElement Parent { get; internal set; }
		public RaltaVioInstance Instance => Parent.Instance;
		IK2BInstance IK2BInstanceElement.Instance => ((IK2BInstanceElement)Parent)?.Instance;
		public TData GetInstance<TData>() where TData : class => Instance as TData;
		IRaltaVioInstanceElement IRaltaVioInstanceElement.Parent => Parent;
		IK2BInstanceElement IK2BInstanceElement.Parent => Parent;
		IRaltaVioInstanceElement IRaltaVioInstanceElement.Clone() => Clone();
		IK2BInstanceElement IK2BInstanceElement.Clone() => Clone();
		public string InternalPath => V.InternalPath;

		public WebPanel WebComponent { get => V.GetObject<WebPanel>("webComponent", Parent == null ? null : Instance.Model); set => V.SetObject("webComponent", value); }
		public string Condition { get => V.Get("condition", ""); set => V.Set("condition", value); }

		public ArgumentsElement Arguments
		{
			get => m_Arguments;
			set { m_Arguments = value; if (value != null) value.Parent = this; }
		}

		// The control is the grid column of an attribute of the prompt's grid, else the attribute or variable.
		public override string GetControl()
		{
			if (Parent is AttributeElement attribute)
				return attribute.Parent is AttributesElement grid ? attribute.GetGridColumnControlName(grid.Parent.ShouldGenerateGridWithoutBaseTable()) : attribute.AttributeName;
			return (Parent as VariableElement)?.Name;
		}

		public override string GetUrl() => string.Format("{0}.Link({1})", WebComponent.QualifiedName, string.Join(",", Arguments?.Arguments.Select(a => a.Value) ?? Enumerable.Empty<string>()));
		public override string GetCondition() => Condition;
		public override WebPanel GetWebPanel() => WebComponent;
		public override void SetWebPanel(WebPanel webPanel) => WebComponent = webPanel;
		public override CommonArguments GetArugments() => Arguments;

		public override void AddArgument(string argument)
		{
			if (Arguments == null)
				Arguments = new ArgumentsElement();
			Arguments.AddArgument().Value = argument;
		}

		internal void LoadFrom(PatternInstanceElement element)
		{
			V.LoadFrom(element, this);
			Arguments = null;
			foreach (PatternInstanceElement child in element.Children.Where(c => c.Name == "arguments"))
			{
				Arguments = new ArgumentsElement();
				Arguments.LoadFrom(child);
			}
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			V.SaveTo(element, this);
			Arguments?.SaveTo(element.Children.AddNewElement("arguments"));
		}

		public PopOverElement Clone()
		{
			PopOverElement clone = new PopOverElement { Arguments = Arguments?.Clone() };
			V.CopyTo(clone.V);
			return clone;
		}

		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;
			RaltaVioInstance.ParseChildPath(path[0], out string childName, out int index);
			path.RemoveAt(0);
			if (childName == "arguments")
				return Arguments?.GetElement(path);
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, GetType()));
		}

		public override string ToString() => string.Format("PopOver ({0})", WebComponent?.Name);
	}
}
