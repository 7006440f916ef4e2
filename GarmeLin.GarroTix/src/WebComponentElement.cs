/*
 * Holds one web-component node of a form section (its name, a referenced KBObject, layout, align
 * and an optional arguments child) and converts it to and from a PatternInstanceElement of type
 * WebComponent. The scalar fields carry default flags that the setters clear and LoadFrom reads
 * back, and SaveTo writes a value only when its flag is cleared and the value is not null. The
 * referenced object is kept as a KBObjectReference after loading and is resolved against the
 * owning instance's model when Gxobject is first read. The owning FormSectionElement sets Parent,
 * and an assigned arguments child is re-parented to this component.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Exceptions;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using System;
using System.Globalization;

namespace GarmeLin.GarroTix
{
	public class WebComponentElement : CommonWebComponent, IGarroTixInstanceElement
	{
		public static class AlignValue
		{
			public const string Left = "Left";

			public const string Center = "Center";

			public const string Right = "Right";
		}

		public static class LayoutValue
		{
			public const string Bottom = "Bottom";

			public const string Top = "Top";

			public const string Right = "Right";

			public const string Left = "Left";
		}

		protected string m_ElementName;
		private string m_Name;
		private bool m_IsNameDefault;
		/// <summary>
		/// Cache of the resolved object; null until it is assigned directly or resolved from
		/// m_GxobjectReference.
		/// </summary>
		private KBObject m_Gxobject;
		/// <summary>
		/// The persisted form of the object; LoadFrom and SaveTo read and write this, not
		/// m_Gxobject.
		/// </summary>
		private KBObjectReference m_GxobjectReference;
		private bool m_IsGxobjectDefault;
		private string m_Layout;
		private bool m_IsLayoutDefault;
		private string m_Align;
		private bool m_IsAlignDefault;
		private ArgumentsElement m_Arguments;
		private FormSectionElement m_Parent;
		private string m_InternalPath;

		public WebComponentElement()
		{
			Initialize();
		}

		/// <summary>
		/// Goes through the Name setter, so the name counts as explicitly set.
		/// </summary>
		public WebComponentElement(string name)
		{
			Initialize();
			Name = name;
		}

		/// <summary>
		/// Creates no arguments child, so Arguments stays null until it is assigned or loaded, and
		/// callers must check for null.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_Name = "";
			m_IsNameDefault = true;
			m_Gxobject = null;
			m_GxobjectReference = null;
			m_IsGxobjectDefault = true;
			m_Layout = "Bottom";
			m_IsLayoutDefault = true;
			m_Align = "Center";
			m_IsAlignDefault = true;
			m_Arguments = null;
		}

		public GarroTixInstance Instance => Parent.Instance;

		IK2BInstance IK2BInstanceElement.Instance => ((IK2BInstanceElement)Parent)?.Instance;

		public TData GetInstance<TData>() where TData : class
		{
			return (TData)(object)Instance;
		}

		public FormSectionElement Parent
		{
			get
			{
				return m_Parent;
			}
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

		public string Name
		{
			get
			{
				return m_Name;
			}
			set
			{
				m_Name = value;
				m_IsNameDefault = false;
			}
		}

		public KBObject Gxobject
		{
			get
			{
				// Resolves only when there is a reference and nothing is cached yet. Resolving
				// needs Instance, so an unattached component that has a reference throws
				// NullReferenceException through Parent; after that the object is cached.
				if (m_Gxobject == null && m_GxobjectReference != null)
				{
					m_Gxobject = m_GxobjectReference.GetKBObject(Instance.Model);
				}
				return m_Gxobject;
			}
			set
			{
				m_Gxobject = value;
				// Keeps the reference in step with the object so SaveTo persists the new value;
				// null clears both.
				m_GxobjectReference = ((value != null) ? new KBObjectReference(value) : null);
				m_IsGxobjectDefault = false;
			}
		}

		public string GxobjectName
		{
			get
			{
				// Yields null when there is no object; the second read of Gxobject uses the cached
				// value.
				if (!(Gxobject != null))
				{
					return null;
				}
				return Gxobject.Name;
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

		public ArgumentsElement Arguments
		{
			get
			{
				return m_Arguments;
			}
			set
			{
				// Null is accepted and means no arguments; only a non-null child is re-parented.
				m_Arguments = value;
				if (m_Arguments != null)
				{
					m_Arguments.Parent = this;
				}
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
			if (element.Type != "WebComponent")
			{
				throw new PatternInstanceException($"Objects of class '{GetType().FullName}' can only be loaded from elements of type 'WebComponent'");
			}
			Initialize();
			m_ElementName = element.Name;
			m_Name = element.Attributes.GetPropertyValue<string>("name");
			m_IsNameDefault = element.Attributes.IsPropertyDefault("name");
			// Only the reference is read here; m_Gxobject stays null from Initialize until
			// Gxobject is first accessed.
			m_GxobjectReference = element.Attributes.GetPropertyValue<KBObjectReference>("gxobjectReference");
			m_IsGxobjectDefault = element.Attributes.IsPropertyDefault("gxobject");
			m_Layout = element.Attributes.GetPropertyValue<string>("layout");
			m_IsLayoutDefault = element.Attributes.IsPropertyDefault("layout");
			m_Align = element.Attributes.GetPropertyValue<string>("align");
			m_IsAlignDefault = element.Attributes.IsPropertyDefault("align");
			// Each arguments child replaces the previous one, so the last wins; without one,
			// Arguments stays null.
			foreach (PatternInstanceElement child in element.Children)
			{
				if (child.Name == "arguments")
				{
					ArgumentsElement argumentsElement = new ArgumentsElement();
					argumentsElement.LoadFrom(child);
					Arguments = argumentsElement;
				}
			}
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "WebComponent")
			{
				throw new PatternInstanceException($"Objects of class '{GetType().FullName}' can only be saved to elements of type 'WebComponent'");
			}
			// Clears the target first; the serializing property stays set for the duration of the
			// writes.
			element.Initialize();
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			SaveAttribute(element, "name", m_Name, m_IsNameDefault);
			// The reference is saved, not the resolved object.
			SaveAttribute(element, "gxobjectReference", m_GxobjectReference, m_IsGxobjectDefault);
			SaveAttribute(element, "layout", m_Layout, m_IsLayoutDefault);
			SaveAttribute(element, "align", m_Align, m_IsAlignDefault);
			// An arguments child element is created only when arguments exist, so reloading a
			// component saved without them gives null Arguments again.
			if (m_Arguments != null)
			{
				PatternInstanceElement argumentsElement = element.Children.AddNewElement("arguments");
				m_Arguments.SaveTo(argumentsElement);
			}
			InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}

		/// <summary>
		/// Reading Gxobject here may resolve the reference through Instance. Every assigned value
		/// is flagged non-default in the copy, and Arguments is deep-copied only when present.
		/// </summary>
		public WebComponentElement Clone()
		{
			WebComponentElement webComponentElement = new WebComponentElement();
			webComponentElement.Name = Name;
			webComponentElement.Gxobject = Gxobject;
			webComponentElement.Layout = Layout;
			webComponentElement.Align = Align;
			if (Arguments != null)
			{
				webComponentElement.Arguments = Arguments.Clone();
			}
			return webComponentElement;
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Removes the first segment from the caller's list in place. Only arguments is accepted
		/// and its index is ignored; the result is null when there are no arguments, and any other
		/// name throws.
		/// </summary>
		internal object GetElement(System.Collections.Generic.List<string> path)
		{
			if (path.Count == 0)
			{
				return this;
			}
			GarroTixInstance.ParseChildPath(path[0], out string name, out int index);
			path.RemoveAt(0);
			if (name == "arguments")
			{
				if (Arguments != null)
				{
					return Arguments.GetElement(path);
				}
				return null;
			}
			throw new PatternInstanceException($"Child '{name}' not found in '{GetType()}'.");
		}

		public override string ToString()
		{
			// Uses the current culture; a component named Grid1 gives "WebComponent (Grid1)".
			return string.Format(CultureInfo.CurrentCulture, "WebComponent ({0})", Name);
		}

		public override string GetName()
		{
			return Name;
		}

		public override KBObject GetGxobject()
		{
			return Gxobject;
		}

		public override string GetGxobjectName()
		{
			return GxobjectName;
		}

		public override string GetAlign()
		{
			return Align;
		}

		public override string GetLayout()
		{
			return Layout;
		}

		/// <summary>
		/// Returns the field directly, so the result is null when no arguments are set.
		/// </summary>
		public override CommonArguments GetArguments()
		{
			return m_Arguments;
		}
	}
}
