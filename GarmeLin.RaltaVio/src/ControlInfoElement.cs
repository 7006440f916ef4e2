// The control of an attribute, variable or filter of the prompt
// ("controlInfo"), over 008's CommonControlInfo, like its sibling in 009: the base reads its values from the
// stored element, and they are saved back as loaded.
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;

namespace GarmeLin.RaltaVio
{
	public class ControlInfoElement : CommonControlInfo, IRaltaVioInstanceElement, IK2BInstanceElement
	{
		private readonly ElementValues V = new ElementValues("ControlInfo");

		public IRaltaVioInstanceElement Parent { get; internal set; }
		public RaltaVioInstance Instance => Parent.Instance;
		IK2BInstance IK2BInstanceElement.Instance => ((IK2BInstanceElement)Parent)?.Instance;
		public TData GetInstance<TData>() where TData : class => Instance as TData;
		IRaltaVioInstanceElement IRaltaVioInstanceElement.Parent => Parent;
		IK2BInstanceElement IK2BInstanceElement.Parent => Parent;
		IRaltaVioInstanceElement IRaltaVioInstanceElement.Clone() => Clone();
		IK2BInstanceElement IK2BInstanceElement.Clone() => Clone();
		public string InternalPath => V.InternalPath;

		public override KBModel Model => Instance.Model;

		public override ITypedObject GetTypedObject()
		{
			if (Parent is AttributeElement attribute)
				return attribute.Attribute;
			if (Parent is VariableElement variable)
				return variable.BasedOn as ITypedObject;
			return (Parent as FilterAttributeElement)?.BasedOn as ITypedObject;
		}

		public override string GetAttributeClass()
		{
			if (Parent is AttributeElement attribute)
				return attribute.ThemeClass;
			if (Parent is VariableElement variable)
				return variable.ThemeClass;
			return (Parent as FilterAttributeElement)?.GetThemeClass();
		}

		// An attribute is never edited; a variable or a filter is unless read-only.
		public override bool FieldIsEditable
		{
			get
			{
				if (Parent is VariableElement variable)
					return !variable.ReadOnly;
				return Parent is FilterAttributeElement filter && !filter.GetReadOnly();
			}
		}

		internal void LoadFrom(PatternInstanceElement element)
		{
			V.LoadFrom(element, this);
			foreach (PatternInstanceElement child in element.Children)
				V.Keep(child);
			LoadPropertiesFromPatternElement(element);
		}

		internal void SaveTo(PatternInstanceElement element) => V.SaveTo(element, this);

		public ControlInfoElement Clone()
		{
			ControlInfoElement clone = new ControlInfoElement();
			V.CopyTo(clone.V);
			return clone;
		}

		internal object GetElement(List<string> path) => path.Count == 0 ? this : throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", path[0], GetType()));

		public override string ToString() => V.ElementName;
	}
}
