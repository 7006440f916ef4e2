// The prompt's fixed data (the attributes shown above the grid), over
// 008's CommonFixedData, and its "attributes" section over CommonAttributesInFormSection, like their siblings
// in 009; the section holds the prompt's attribute elements (other children it names are kept as stored).
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;

namespace GarmeLin.RaltaVio
{
	public class FixedDataElement : CommonFixedData, IRaltaVioInstanceElement, IK2BInstanceElement
	{
		private readonly ElementValues V = new ElementValues("FixedData");
		private AttributesInFormSectionElement m_Attributes;

		public FixedDataElement()
		{
			Attributes = new AttributesInFormSectionElement();
		}

		public PromptElement Parent { get; internal set; }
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

		public FixedDataElement Clone() => new FixedDataElement { Attributes = Attributes.Clone() };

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

		public override string ToString() => "Fixed Data";
	}

	public class AttributesInFormSectionElement : CommonAttributesInFormSection, IRaltaVioInstanceElement, IK2BInstanceElement
	{
		private readonly ElementValues V = new ElementValues("AttributesInFormSection");
		private readonly BaseCollection<AttributeElement> m_Attributes = new BaseCollection<AttributeElement>();

		public IRaltaVioInstanceElement Parent { get; internal set; }
		public RaltaVioInstance Instance => Parent.Instance;
		IK2BInstance IK2BInstanceElement.Instance => ((IK2BInstanceElement)Parent)?.Instance;
		public TData GetInstance<TData>() where TData : class => Instance as TData;
		IRaltaVioInstanceElement IRaltaVioInstanceElement.Parent => Parent;
		IK2BInstanceElement IK2BInstanceElement.Parent => Parent;
		IRaltaVioInstanceElement IRaltaVioInstanceElement.Clone() => Clone();
		IK2BInstanceElement IK2BInstanceElement.Clone() => Clone();
		public string InternalPath => V.InternalPath;

		public IBaseCollection<AttributeElement> Attributes => m_Attributes;
		public IBaseCollection<AttributeElement> Items => m_Attributes;
		public string DescriptionsLayout { get => V.Get("descriptionsLayout", "<default>"); set => V.Set("descriptionsLayout", value); }

		public AttributeElement AddAttribute(Artech.Genexus.Common.Objects.Attribute attribute)
		{
			AttributeElement item = new AttributeElement(attribute) { Parent = this };
			m_Attributes.Add(item);
			return item;
		}

		public override IBaseCollection<CommonAttribute> GetAttributes() => new BaseCollection<CommonAttribute>(m_Attributes.Cast<CommonAttribute>());
		public override IBaseCollection<CommonGroup> GetGroups() => new BaseCollection<CommonGroup>();
		public override string GetUniqueName() => "FixedData";
		public override LanviRaResponsiveSizes GetLanviRaResponsiveSizes() => new LanviRaResponsiveSizes();
		public override IBaseCollection<IK2BInstanceElement> IItems => new BaseCollection<IK2BInstanceElement>(m_Attributes.Cast<IK2BInstanceElement>());
		protected override KBModel GetModel() => Instance.Model;

		internal void LoadFrom(PatternInstanceElement element)
		{
			V.LoadFrom(element, this);
			m_Attributes.Clear();
			foreach (PatternInstanceElement child in element.Children)
			{
				if (child.Name == "attribute")
				{
					AttributeElement attribute = new AttributeElement { Parent = this };
					attribute.LoadFrom(child);
					m_Attributes.Add(attribute);
				}
				else
					V.Keep(child);
			}
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			V.SaveTo(element, this);
			foreach (AttributeElement attribute in m_Attributes)
				attribute.SaveTo(element.Children.AddNewElement("attribute"));
		}

		public AttributesInFormSectionElement Clone()
		{
			AttributesInFormSectionElement clone = new AttributesInFormSectionElement();
			V.CopyTo(clone.V);
			foreach (AttributeElement attribute in m_Attributes)
			{
				AttributeElement item = attribute.Clone();
				item.Parent = clone;
				clone.m_Attributes.Add(item);
			}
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
	}
}
