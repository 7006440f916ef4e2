/*
 * Holds one attributes-section node of a pattern instance tree in memory and converts it to and
 * from a PatternInstanceElement of type AttributesSection. Type, layout and align each carry a
 * flag saying whether the value is still the default: the setters clear it, LoadFrom copies it
 * from the element, and SaveTo writes a value only when its flag is cleared. The single attributes
 * child belongs to this section, and its Parent is pointed back here whenever it is replaced.
 * Instance lookups go up through the owning FormSectionElement, and path navigation goes down into
 * the attributes child.
 */
using Artech.Common;
using Artech.Common.Exceptions;
using Artech.Common.Properties;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using System;

namespace GarmeLin.GarroTix
{
	public class AttributesSectionElement : CommonAttributesSection, IGarroTixInstanceElement
	{
		/// <summary>
		/// Allowed strings for Align; Initialize starts at Center.
		/// </summary>
		public static class AlignValue
		{
			public const string Left = "Left";

			public const string Center = "Center";

			public const string Right = "Right";
		}

		/// <summary>
		/// Allowed strings for Layout; Initialize starts at Bottom.
		/// </summary>
		public static class LayoutValue
		{
			public const string Bottom = "Bottom";

			public const string Top = "Top";

			public const string Right = "Right";

			public const string Left = "Left";
		}

		/// <summary>
		/// Allowed strings for Type; Initialize starts at Attributes.
		/// </summary>
		public static class TypeValue
		{
			public const string Attributes = "Attributes";

			public const string FreeStyleGrid = "FreeStyleGrid";
		}

		protected string m_ElementName;
		private string m_Type;
		private bool m_IsTypeDefault;
		private string m_Layout;
		private bool m_IsLayoutDefault;
		private string m_Align;
		private bool m_IsAlignDefault;
		private AttributesInFormSectionElement m_Attributes;
		private FormSectionElement m_Parent;
		private string m_InternalPath;

		public AttributesSectionElement()
		{
			Initialize();
		}

		/// <summary>
		/// Resets every field to its default and creates a fresh, empty attributes child owned by
		/// this section. LoadFrom calls it, so state from an earlier load does not survive a
		/// reload.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_Type = "Attributes";
			m_IsTypeDefault = true;
			m_Layout = "Bottom";
			m_IsLayoutDefault = true;
			m_Align = "Center";
			m_IsAlignDefault = true;
			m_Attributes = new AttributesInFormSectionElement();
			m_Attributes.Parent = this;
		}

		/// <summary>
		/// Resolves through Parent, so it throws NullReferenceException before the section is added
		/// to a FormSectionElement; the explicit interface version below yields null instead.
		/// </summary>
		public GarroTixInstance Instance => Parent.Instance;

		IK2BInstance IK2BInstanceElement.Instance => ((IK2BInstanceElement)Parent)?.Instance;

		public TData GetInstance<TData>() where TData : class
		{
			// The cast goes through object so any class type compiles; a TData that does not match
			// the instance fails at run time with InvalidCastException.
			return (TData)(object)Instance;
		}

		public FormSectionElement Parent
		{
			get
			{
				return m_Parent;
			}
			// Internal so that the owning FormSectionElement sets it, which it does from its
			// item-added handler.
			internal set
			{
				m_Parent = value;
			}
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Parent => Parent;

		IK2BInstanceElement IK2BInstanceElement.Parent => Parent;

		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			return Clone();
		}

		internal string ElementName => m_ElementName;

		public string Type
		{
			get
			{
				return m_Type;
			}
			set
			{
				m_Type = value;
				m_IsTypeDefault = false;
			}
		}

		public string Layout
		{
			get
			{
				return m_Layout;
			}
			set
			{
				m_Layout = value;
				m_IsLayoutDefault = false;
			}
		}

		public string Align
		{
			get
			{
				return m_Align;
			}
			set
			{
				m_Align = value;
				m_IsAlignDefault = false;
			}
		}

		public AttributesInFormSectionElement Attributes
		{
			get
			{
				return m_Attributes;
			}
			set
			{
				// Rejecting null lets GetAttributes, Clone and GetElement assume a child is
				// present.
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				m_Attributes = value;
				// Re-points the child's parent so that lookups starting from the attributes walk
				// up to this section.
				m_Attributes.Parent = this;
			}
		}

		public string InternalPath
		{
			get
			{
				return m_InternalPath;
			}
			internal set
			{
				m_InternalPath = value;
			}
		}

		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "AttributesSection")
			{
				throw new PatternInstanceException($"Objects of class '{GetType().FullName}' can only be loaded from elements of type 'AttributesSection'");
			}
			// Runs after the checks so a previous attributes child is dropped; if the element has
			// no attributes child, the empty one created here remains.
			Initialize();
			m_ElementName = element.Name;
			m_Type = element.Attributes.GetPropertyValue<string>("type");
			m_IsTypeDefault = element.Attributes.IsPropertyDefault("type");
			m_Layout = element.Attributes.GetPropertyValue<string>("layout");
			m_IsLayoutDefault = element.Attributes.IsPropertyDefault("layout");
			m_Align = element.Attributes.GetPropertyValue<string>("align");
			m_IsAlignDefault = element.Attributes.IsPropertyDefault("align");
			// Each child named attributes replaces the current one, so if several appear the last
			// one wins.
			foreach (PatternInstanceElement child in element.Children)
			{
				if (child.Name == "attributes")
				{
					AttributesInFormSectionElement attributesInFormSectionElement = new AttributesInFormSectionElement();
					attributesInFormSectionElement.LoadFrom(child);
					Attributes = attributesInFormSectionElement;
				}
			}
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "AttributesSection")
			{
				throw new PatternInstanceException($"Objects of class '{GetType().FullName}' can only be saved to elements of type 'AttributesSection'");
			}
			// Clears the target first so it holds only what this object writes; the serializing
			// property stays set for the duration of the writes and is reset at the end.
			element.Initialize();
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			SaveAttribute(element, "type", m_Type, m_IsTypeDefault);
			SaveAttribute(element, "layout", m_Layout, m_IsLayoutDefault);
			SaveAttribute(element, "align", m_Align, m_IsAlignDefault);
			if (m_Attributes != null)
			{
				// Takes the child through the Children indexer by the name attributes instead of
				// adding a new one, unlike the arguments child in WebComponentElement.
				PatternInstanceElement attributesElement = element.Children["attributes"];
				m_Attributes.SaveTo(attributesElement);
			}
			// Read after writing so the path reflects the element this section was just saved to.
			InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Writes only a value that was explicitly set and is not null. For example, if Layout was
		/// never assigned, m_IsLayoutDefault stays true and no layout property is written.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}

		/// <summary>
		/// The property setters mark Type, Layout and Align as non-default in the copy even when
		/// they were defaults here. The copy's element name, parent and internal path keep their
		/// initial values.
		/// </summary>
		public AttributesSectionElement Clone()
		{
			return new AttributesSectionElement
			{
				Type = Type,
				Layout = Layout,
				Align = Align,
				Attributes = Attributes.Clone()
			};
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Consumes the caller's list in place: the first segment is removed before recursing. Only
		/// the name attributes is accepted and its parsed index is ignored, so ["attributes", ...]
		/// passes the rest to the attributes child; any other name throws.
		/// </summary>
		internal object GetElement(System.Collections.Generic.List<string> path)
		{
			if (path.Count == 0)
			{
				return this;
			}
			GarroTixInstance.ParseChildPath(path[0], out string name, out int index);
			path.RemoveAt(0);
			if (name == "attributes")
			{
				if (Attributes != null)
				{
					return Attributes.GetElement(path);
				}
				return null;
			}
			throw new PatternInstanceException($"Child '{name}' not found in '{GetType()}'.");
		}

		public override string ToString()
		{
			return "AttributesSection";
		}

		/// <summary>
		/// These overrides expose the section's values to code that works against the
		/// CommonAttributesSection base; GetDefinitionType returns Type.
		/// </summary>
		public override string GetAlign()
		{
			return Align;
		}

		public override string GetDefinitionType()
		{
			return Type;
		}

		public override string GetLayout()
		{
			return Layout;
		}

		public override CommonAttributesInFormSection GetAttributes()
		{
			return Attributes;
		}
	}
}
