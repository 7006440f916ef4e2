/*
 * Represents a pattern element of type "ControlInfo" that hangs under a parent element and gets
 * its control settings from the base class loader. LoadFrom checks the element type, resets the
 * name, copies the name and internal path, then passes the element to the base class. The typed
 * object, theme class and editability come from the parent's kind: attribute, variable, variable
 * in form section or filter attribute. Instance and Model are reached through the parent, so
 * Parent must be set before they are read.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;

namespace GarmeLin.GarroTix
{
	public class ControlInfoElement : CommonControlInfo, IGarroTixInstanceElement, IK2BInstanceElement
	{
		#region Fields

		/// <summary>
		/// Holds "&lt;Unknown&gt;" until LoadFrom copies the element's name, and ToString returns
		/// it as is.
		/// </summary>
		protected string m_ElementName;

		private IGarroTixInstanceElement m_Parent;
		private string m_InternalPath;

		#endregion

		#region Constructor

		public ControlInfoElement()
		{
			Initialize();
		}

		public void Initialize()
		{
			m_ElementName = "<Unknown>";
		}

		#endregion

		#region Public Properties

		public GarroTixInstance Instance
		{
			get
			{
				return Parent.Instance;
			}
		}

		/// <summary>
		/// Unlike the public Instance, a null Parent gives null here instead of throwing, but a
		/// parent that does not implement IK2BInstanceElement makes the cast throw
		/// InvalidCastException.
		/// </summary>
		IK2BInstance IK2BInstanceElement.Instance
		{
			get
			{
				return ((IK2BInstanceElement)Parent)?.Instance;
			}
		}

		/// <summary>
		/// The cast goes through object without "as", so a TData that the instance is not gives
		/// InvalidCastException, not null.
		/// </summary>
		public TData GetInstance<TData>() where TData : class
		{
			return (TData)(object)Instance;
		}

		#endregion

		#region Public Hierachy Access

		public IGarroTixInstanceElement Parent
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

		IGarroTixInstanceElement IGarroTixInstanceElement.Parent
		{
			get
			{
				return Parent;
			}
		}
		IK2BInstanceElement IK2BInstanceElement.Parent
		{
			get
			{
				return Parent;
			}
		}
		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			return Clone();
		}


		#endregion

		#region Public Serialize Access

		internal string ElementName
		{
			get
			{
				return this.m_ElementName;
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

		#endregion

		#region Serialize implementation

		internal void LoadFrom(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			// we need it for error messages
			this.InternalPath = element.InternalPath;

			if (element.Type !=  "ControlInfo")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "ControlInfo"));

			// The name is reset before it is assigned, so no value from an earlier load survives a
			// reload.
			Initialize();
			m_ElementName = element.Name;

			OnLoadedFrom(element);
		}

		private void OnLoadedFrom(PatternInstanceElement element)
		{
			base.LoadPropertiesFromPatternElement(element);
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "ControlInfo")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "ControlInfo"));

			// The target is initialized first and this object's InternalPath is then read back
			// from it, so the path follows the element it was last saved to.
			element.Initialize();
			InternalPath = element.InternalPath;

			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}

		#endregion

		#region Clone

		public ControlInfoElement Clone()
		{
			ControlInfoElement ctrl = new ControlInfoElement();
			return ctrl;
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return Clone();
		}

		#endregion

		#region Get element for path value

		/// <summary>
		/// An empty path resolves to this element, and any other path throws because nothing is
		/// searched, naming only the first segment; for example ["Grid", "Col"] fails with "Child
		/// 'Grid' not found".
		/// </summary>
		internal object GetElement(System.Collections.Generic.List<string> path)
		{
			if (path.Count == 0)
				return this;

			string name = path[0];

			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", name, this.GetType()));
		}

		#endregion

		public override string ToString()
		{
			return ElementName;
		}

		/// <summary>
		/// Reads through Instance and thus Parent, so it throws a NullReferenceException when no
		/// parent is set.
		/// </summary>
		public override KBModel Model { get { return Instance.Model; } }

		/// <summary>
		/// Checks run in order and the first matching parent kind wins; apart from an attribute,
		/// BasedOn is cast with "as", so a value that is not an ITypedObject yields null.
		/// </summary>
		public override ITypedObject GetTypedObject()
		{
			if (Parent is AttributeElement)
				return (Parent as AttributeElement).Attribute;
			if (Parent is VariableElement)
				return (Parent as VariableElement).BasedOn as ITypedObject;
			if (Parent is VariableInFormSectionElement)
				return (Parent as VariableInFormSectionElement).BasedOn as ITypedObject;
			if (Parent is FilterAttributeElement)
				return (Parent as FilterAttributeElement).BasedOn as ITypedObject;
			return null;
		}

		public override string GetAttributeClass()
		{
			if (Parent is AttributeElement)
				return (Parent as AttributeElement).ThemeClass;
			if (Parent is VariableElement)
				return (Parent as VariableElement).ThemeClass;
			if (Parent is VariableInFormSectionElement)
				return (Parent as VariableInFormSectionElement).ThemeClass;
			if (Parent is FilterAttributeElement)
				return (Parent as FilterAttributeElement).ThemeClass;
			return null;
		}

		/// <summary>
		/// Attribute parents are never editable, variable and filter parents are editable unless
		/// ReadOnly, and any other parent, including none, is not editable.
		/// </summary>
		public override bool FieldIsEditable
		{
			get
			{
				if (Parent is AttributeElement)
					return false;
				if (Parent is VariableElement)
					return !(Parent as VariableElement).ReadOnly;
				if (Parent is VariableInFormSectionElement)
					return !(Parent as VariableInFormSectionElement).ReadOnly;
				if (Parent is FilterAttributeElement)
					return !(Parent as FilterAttributeElement).ReadOnly;
				return false;
			}
		}

	}
}
