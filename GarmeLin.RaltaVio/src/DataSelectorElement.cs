// The data selector of the prompt's grid ("dataSelector"), like its
// sibling in 009: the data selector object and its arguments.
using System.Collections.Generic;
using System.Linq;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;

namespace GarmeLin.RaltaVio
{
	public class DataSelectorElement : IRaltaVioInstanceElement, IK2BInstanceElement
	{
		private readonly ElementValues V = new ElementValues("DataSelector");
		private ArgumentsElement m_Arguments;

		public PromptElement Parent { get; internal set; }
		public RaltaVioInstance Instance => Parent.Instance;
		IK2BInstance IK2BInstanceElement.Instance => ((IK2BInstanceElement)Parent)?.Instance;
		public TData GetInstance<TData>() where TData : class => Instance as TData;
		IRaltaVioInstanceElement IRaltaVioInstanceElement.Parent => Parent;
		IK2BInstanceElement IK2BInstanceElement.Parent => Parent;
		IRaltaVioInstanceElement IRaltaVioInstanceElement.Clone() => Clone();
		IK2BInstanceElement IK2BInstanceElement.Clone() => Clone();
		public string InternalPath => V.InternalPath;

		public DataSelector DataSelectorObject { get => V.GetObject<DataSelector>("dataSelectorObject", Parent?.Instance.Model); set => V.SetObject("dataSelectorObject", value); }

		public ArgumentsElement Arguments
		{
			get => m_Arguments;
			set { m_Arguments = value; if (value != null) value.Parent = this; }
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

		public DataSelectorElement Clone()
		{
			DataSelectorElement clone = new DataSelectorElement { Arguments = Arguments?.Clone() };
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

		public override string ToString() => "Data Selector";
	}
}
