// The variables the prompt defines ("variables") and each of them, over
// 008's CommonVariablesDefinition and CommonVariableDefinition, like their siblings in 009; the SDT, business
// component and SDT item definitions it names, which no 011 file reads, are kept as stored.
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;

namespace GarmeLin.RaltaVio
{
	public class VariablesDefinitionElement : CommonVariablesDefinition, IRaltaVioInstanceElement, IK2BInstanceElement
	{
		private readonly ElementValues V = new ElementValues("VariablesDefinition");
		private readonly BaseCollection<VariableDefinitionElement> m_Variables = new BaseCollection<VariableDefinitionElement>();

		public PromptElement Parent { get; internal set; }
		public RaltaVioInstance Instance => Parent.Instance;
		IK2BInstance IK2BInstanceElement.Instance => ((IK2BInstanceElement)Parent)?.Instance;
		public TData GetInstance<TData>() where TData : class => Instance as TData;
		IRaltaVioInstanceElement IRaltaVioInstanceElement.Parent => Parent;
		IK2BInstanceElement IK2BInstanceElement.Parent => Parent;
		IRaltaVioInstanceElement IRaltaVioInstanceElement.Clone() => Clone();
		IK2BInstanceElement IK2BInstanceElement.Clone() => Clone();
		public string InternalPath => V.InternalPath;

		public IBaseCollection<VariableDefinitionElement> Variables => m_Variables;

		public void Add(VariableDefinitionElement variable)
		{
			variable.Parent = this;
			m_Variables.Add(variable);
		}

		public override IBaseCollection<CommonVariableDefinition> GetVariables() => new BaseCollection<CommonVariableDefinition>(m_Variables.Cast<CommonVariableDefinition>());
		public override IBaseCollection<CommonSDTDefinition> GetSdts() => new BaseCollection<CommonSDTDefinition>();
		public override IBaseCollection<CommonBusinessComponentDefinition> GetBusinessComponents() => new BaseCollection<CommonBusinessComponentDefinition>();
		public override IBaseCollection<SDTItemDefinition> GetSDTItems() => new BaseCollection<SDTItemDefinition>();

		internal void LoadFrom(PatternInstanceElement element)
		{
			V.LoadFrom(element, this);
			m_Variables.Clear();
			foreach (PatternInstanceElement child in element.Children)
			{
				if (child.Name == "variable")
				{
					VariableDefinitionElement variable = new VariableDefinitionElement();
					variable.LoadFrom(child);
					Add(variable);
				}
				else
					V.Keep(child);
			}
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			V.SaveTo(element, this);
			foreach (VariableDefinitionElement variable in m_Variables)
				variable.SaveTo(element.Children.AddNewElement("variable"));
		}

		public VariablesDefinitionElement Clone()
		{
			VariablesDefinitionElement clone = new VariablesDefinitionElement();
			V.CopyTo(clone.V);
			foreach (VariableDefinitionElement variable in m_Variables)
				clone.Add(variable.Clone());
			return clone;
		}

		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;
			RaltaVioInstance.ParseChildPath(path[0], out string childName, out int index);
			path.RemoveAt(0);
			if (childName == "variable" && index < m_Variables.Count)
				return m_Variables[index];
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, GetType()));
		}

		public override string ToString() => "Variables";
	}

	public class VariableDefinitionElement : CommonVariableDefinition, IRaltaVioInstanceElement, IK2BInstanceElement
	{
		private readonly ElementValues V = new ElementValues("VariableDefinition");

		public VariablesDefinitionElement Parent { get; internal set; }
		public RaltaVioInstance Instance => Parent.Instance;
		IK2BInstance IK2BInstanceElement.Instance => ((IK2BInstanceElement)Parent)?.Instance;
		public TData GetInstance<TData>() where TData : class => Instance as TData;
		IRaltaVioInstanceElement IRaltaVioInstanceElement.Parent => Parent;
		IK2BInstanceElement IK2BInstanceElement.Parent => Parent;
		IRaltaVioInstanceElement IRaltaVioInstanceElement.Clone() => Clone();
		IK2BInstanceElement IK2BInstanceElement.Clone() => Clone();
		public string InternalPath => V.InternalPath;

		public string Name { get => V.Get("name", ""); set => V.Set("name", value); }
		public KBObject BasedOn { get => V.GetObject<KBObject>("basedOn", Parent?.Instance.Model); set => V.SetObject("basedOn", value); }

		public override string GetName() => Name;
		public override KBObject GetBasedOn() => BasedOn;
		public override string GetBasedOnName() => BasedOn?.Name;
		public override string GetOnStartValue() => V.Get("onStartValue", "");
		public override string GetOnRefreshValue() => V.Get("onRefreshValue", "");
		public override string GetOnLoadValue() => V.Get("onLoadValue", "");
		public override bool GetVisible() => false;

		internal void LoadFrom(PatternInstanceElement element) => V.LoadFrom(element, this);
		internal void SaveTo(PatternInstanceElement element) => V.SaveTo(element, this);

		public VariableDefinitionElement Clone()
		{
			VariableDefinitionElement clone = new VariableDefinitionElement();
			V.CopyTo(clone.V);
			return clone;
		}

		public override string ToString() => Name;
	}
}
