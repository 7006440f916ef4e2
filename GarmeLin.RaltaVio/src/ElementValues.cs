// The attribute values of the prompt's instance elements that are not generated
// (AttributesElement, FilterElement, OrdersElement, ActionsElement, ...). As the generated elements
// keep a value and its "is default" flag per attribute, a value read before it is set is the element's
// default; loading takes the stored element's attributes, saving writes only those set, and a KB object is
// kept as a reference to it (the attribute name + "Reference", as the instance stores it).
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.RaltaVio
{
	internal class ElementValues
	{
		private readonly PropertiesObject m_Values = new PropertiesObject();
		private readonly Dictionary<string, KBObject> m_Objects = new Dictionary<string, KBObject>();
		private readonly List<PatternInstanceElement> m_Kept = new List<PatternInstanceElement>();

		public ElementValues(string type)
		{
			Type = type;
		}

		public string Type { get; }
		public string ElementName { get; private set; } = "<Unknown>";
		public string InternalPath { get; private set; }

		public T Get<T>(string name, T defaultValue = default(T)) => m_Values.IsPropertyDefault(name) ? defaultValue : m_Values.GetPropertyValue<T>(name);

		public void Set(string name, object value)
		{
			if (value == null)
				m_Values.SilentResetProperty(name);
			else
				m_Values.SilentSetPropertyValue(name, value);
		}

		public PropertiesObject Properties => m_Values;

		public bool IsDefault(string name) => m_Values.IsPropertyDefault(name);

		public T GetObject<T>(string name, KBModel model) where T : KBObject
		{
			if (m_Objects.TryGetValue(name, out KBObject obj))
				return obj as T;
			if (m_Values.GetPropertyValue(name) is KBObject stored)
				return stored as T;
			KBObjectReference reference = Get<KBObjectReference>(name + "Reference");
			return model == null ? null : reference?.GetKBObject(model) as T;
		}

		public void SetObject(string name, KBObject value)
		{
			m_Objects[name] = value;
			Set(name + "Reference", value == null ? null : new KBObjectReference(value));
		}

		public void LoadFrom(PatternInstanceElement element, object owner)
		{
			InternalPath = element.InternalPath;
			CheckType(element, owner, "loaded from");
			ElementName = element.Name;
			m_Values.Reset();
			m_Objects.Clear();
			m_Kept.Clear();
			foreach (string name in element.Attributes.SetPropertyNames)
				m_Values.SilentSetPropertyValue(name, element.Attributes.GetPropertyValue(name));
		}

		public void SaveTo(PatternInstanceElement element, object owner)
		{
			CheckType(element, owner, "saved to");
			element.Initialize();
			foreach (string name in m_Values.SetPropertyNames)
				element.Attributes.SilentSetPropertyValue(name, m_Values.GetPropertyValue(name));
			foreach (PatternInstanceElement child in m_Kept)
				element.Children.Add(child.CreateClone(element));
			InternalPath = element.InternalPath;
		}

		/// <summary>A child the element does not hold (of a kind no 011 file reads) is kept as stored and saved back.</summary>
		public void Keep(PatternInstanceElement child) => m_Kept.Add(child.CreateClone(null));

		public void CopyTo(ElementValues clone)
		{
			foreach (string name in m_Values.SetPropertyNames)
				clone.m_Values.SilentSetPropertyValue(name, m_Values.GetPropertyValue(name));
			foreach (KeyValuePair<string, KBObject> pair in m_Objects)
				clone.m_Objects[pair.Key] = pair.Value;
			clone.m_Kept.AddRange(m_Kept);
		}

		private void CheckType(PatternInstanceElement element, object owner, string verb)
		{
			if (element.Type != Type)
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be {1} elements of type '{2}'", owner.GetType().FullName, verb, Type));
		}
	}
}
