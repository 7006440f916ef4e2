// The prompt's form section ("formSection") and its attributes sections,
// over 008's CommonFormSection and CommonAttributesSection, like their siblings in 009; the web components it
// names, which no 011 file reads, are kept as stored.
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Collections;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;

namespace GarmeLin.RaltaVio
{
	public class FormSectionElement : CommonFormSection, IRaltaVioInstanceElement, IK2BInstanceElement
	{
		private readonly ElementValues V = new ElementValues("FormSection");
		private readonly BaseCollection<AttributesSectionElement> m_AttributesSections = new BaseCollection<AttributesSectionElement>();

		public PromptElement Parent { get; internal set; }
		public RaltaVioInstance Instance => Parent.Instance;
		IK2BInstance IK2BInstanceElement.Instance => ((IK2BInstanceElement)Parent)?.Instance;
		public TData GetInstance<TData>() where TData : class => Instance as TData;
		IRaltaVioInstanceElement IRaltaVioInstanceElement.Parent => Parent;
		IK2BInstanceElement IK2BInstanceElement.Parent => Parent;
		IRaltaVioInstanceElement IRaltaVioInstanceElement.Clone() => Clone();
		IK2BInstanceElement IK2BInstanceElement.Clone() => Clone();
		public string InternalPath => V.InternalPath;

		public IBaseCollection<AttributesSectionElement> AttributesSections => m_AttributesSections;

		public void Add(AttributesSectionElement section)
		{
			section.Parent = this;
			m_AttributesSections.Add(section);
		}

		public override IBaseCollection<CommonWebComponent> GetWebComponents() => new BaseCollection<CommonWebComponent>();
		public override IBaseCollection<CommonAttributesSection> GetAttributesSections() => new BaseCollection<CommonAttributesSection>(m_AttributesSections.Cast<CommonAttributesSection>());
		public override IBaseCollection<IK2BInstanceElement> IItems => new BaseCollection<IK2BInstanceElement>(m_AttributesSections.Cast<IK2BInstanceElement>());

		internal void LoadFrom(PatternInstanceElement element)
		{
			V.LoadFrom(element, this);
			m_AttributesSections.Clear();
			foreach (PatternInstanceElement child in element.Children)
			{
				if (child.Name == "attributesSection")
				{
					AttributesSectionElement section = new AttributesSectionElement();
					section.LoadFrom(child);
					Add(section);
				}
				else
					V.Keep(child);
			}
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			V.SaveTo(element, this);
			foreach (AttributesSectionElement section in m_AttributesSections)
				section.SaveTo(element.Children.AddNewElement("attributesSection"));
		}

		public FormSectionElement Clone()
		{
			FormSectionElement clone = new FormSectionElement();
			V.CopyTo(clone.V);
			foreach (AttributesSectionElement section in m_AttributesSections)
				clone.Add(section.Clone());
			return clone;
		}

		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;
			RaltaVioInstance.ParseChildPath(path[0], out string childName, out int index);
			path.RemoveAt(0);
			if (childName == "attributesSection" && index < m_AttributesSections.Count)
				return m_AttributesSections[index].GetElement(path);
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, GetType()));
		}

		public override string ToString() => "Form Section";
	}

	public class AttributesSectionElement : CommonAttributesSection, IRaltaVioInstanceElement, IK2BInstanceElement
	{
		private readonly ElementValues V = new ElementValues("AttributesSection");
		private AttributesInFormSectionElement m_Attributes = new AttributesInFormSectionElement();

		public AttributesSectionElement()
		{
			m_Attributes.Parent = this;
		}

		public FormSectionElement Parent { get; internal set; }
		public RaltaVioInstance Instance => Parent.Instance;
		IK2BInstance IK2BInstanceElement.Instance => ((IK2BInstanceElement)Parent)?.Instance;
		public TData GetInstance<TData>() where TData : class => Instance as TData;
		IRaltaVioInstanceElement IRaltaVioInstanceElement.Parent => Parent;
		IK2BInstanceElement IK2BInstanceElement.Parent => Parent;
		IRaltaVioInstanceElement IRaltaVioInstanceElement.Clone() => Clone();
		IK2BInstanceElement IK2BInstanceElement.Clone() => Clone();
		public string InternalPath => V.InternalPath;

		public AttributesInFormSectionElement Attributes
		{
			get => m_Attributes;
			set { m_Attributes = value; m_Attributes.Parent = this; }
		}

		public string Layout { get => V.Get("layout", CommonFormSection.LayoutValue.Bottom); set => V.Set("layout", value); }

		public override string GetAlign() => V.Get("align", "Left");
		public override string GetDefinitionType() => V.Get("type", "");
		public override string GetLayout() => Layout;
		public override CommonAttributesInFormSection GetAttributes() => Attributes;

		internal void LoadFrom(PatternInstanceElement element)
		{
			V.LoadFrom(element, this);
			Attributes = new AttributesInFormSectionElement();
			foreach (PatternInstanceElement child in element.Children.Where(c => c.Name == "attributes"))
				Attributes.LoadFrom(child);
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			V.SaveTo(element, this);
			Attributes.SaveTo(element.Children["attributes"]);
		}

		public AttributesSectionElement Clone()
		{
			AttributesSectionElement clone = new AttributesSectionElement { Attributes = Attributes.Clone() };
			V.CopyTo(clone.V);
			return clone;
		}

		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;
			RaltaVioInstance.ParseChildPath(path[0], out string childName, out int index);
			path.RemoveAt(0);
			if (childName == "attributes")
				return Attributes.GetElement(path);
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, GetType()));
		}
	}
}
