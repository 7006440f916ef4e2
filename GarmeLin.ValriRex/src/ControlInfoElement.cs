/*
 * Represents a control-info node owned by an attribute or variable element, with its properties
 * held and loaded by the base class. LoadFrom checks for type "ControlInfo", records the name and
 * hands the element to the base loader. SaveTo checks the type, initializes the target and records
 * its path. The overrides at the end answer the base class by inspecting the parent: the typed
 * object, theme class and editability come from whichever of AttributeElement, VariableElement or
 * VariableInFormSectionElement owns the node. Model comes from the instance, so a parent must be
 * set before these members are used.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;

using Artech.Architecture.Common.Objects;
using GarmeLin.SELDAZO.Common;
using Artech.Common.Diagnostics;
using GarmeLin.SELDAZO.Common.CommonElements;

namespace GarmeLin.ValriRex
{
	public class ControlInfoElement : CommonControlInfo , IValriRexInstanceElement
	{
		#region Data members and properties
		
		/// <summary>
		/// Returned by ToString; holds "&lt;Unknown&gt;" until LoadFrom runs.
		/// </summary>
		protected string m_ElementName;
		private IValriRexInstanceElement m_Parent;
		private string m_InternalPath;
		
		
		/// <summary>
		/// Resets only the name; properties held by the base class keep their values.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
		}

		#endregion
		
		
		
		public ValriRexInstance Instance
		{
			get
			{
				return Parent.Instance;
			}
		}
		
		IK2BInstance IK2BInstanceElement.Instance { get { return ((IK2BInstanceElement)Parent)?.Instance; } }
		
		public TData GetInstance<TData>() where TData : class
		{
			return (TData)(object)Instance;
		}
		
		public IValriRexInstanceElement Parent
		{
			get { return m_Parent; }
			internal set { m_Parent = value; }
		}
		
		public ControlInfoElement()
		{
			Initialize();
		}
		
		IValriRexInstanceElement IValriRexInstanceElement.Parent { get { return Parent; } }
		
		IK2BInstanceElement IK2BInstanceElement.Parent { get { return Parent; } }
		
		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			return Clone();
		}
		
		#region Element Name
		
		internal string ElementName
		{
			get { return m_ElementName; }
		}
		
		#endregion
		
		
		#region InternalPath
		
		public string InternalPath 
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; } 
		}
		
		#endregion
		
		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			
			if (element == null)
				throw new ArgumentNullException("element"); 
			
			// The type check comes before Initialize, so a rejected element leaves the name
			// unchanged.
			if (element.Type != "ControlInfo")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "ControlInfo")); 
			
			Initialize();
			
			m_ElementName = element.Name; 
			OnLoadedFrom(element);
		}
		
		private void OnLoadedFrom(PatternInstanceElement element)
		{
			// Load base element properties
			base.LoadPropertiesFromPatternElement(element);
		}
		
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			
			if (element.Type != "ControlInfo")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "ControlInfo")); 

			element.Initialize();

			InternalPath = element.InternalPath; 
			
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}
		
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault) 
		{
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}
		
		
		/// <summary>
		/// The copy carries the same properties, name, path and parent.
		/// </summary>
		public ControlInfoElement Clone()
		{
			// MemberwiseClone is shallow, so reference-typed fields, including those declared in
			// the base class, are shared with the original rather than duplicated.
			ControlInfoElement cloned = (ControlInfoElement)this.MemberwiseClone();

			return cloned;
		}
		
		IValriRexInstanceElement IValriRexInstanceElement.Clone()
		{
			return Clone();
		}
		
		internal object GetElement(List<string> path)
		{
			// An empty path selects this node; any further segment throws, because a control info
			// has no children.
			if (path.Count == 0)
				return this;
			
			string childName = path.First();
			
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, this.GetType()));
		}

		public override string ToString()
		{
			// A node built with the constructor, such as one the generator attaches to a key
			// attribute, prints as "<Unknown>".
			return this.ElementName;
		}

        #region Implementación IDynamicLoadSaver

		public override KBModel Model
		{
			get
			{
				// Reaches the model through Parent.Instance, so a node without a parent throws
				// here.
				return this.Instance.Model;
			}
		}

		public override Artech.Genexus.Common.ITypedObject GetTypedObject()
		{
			// Parent types are tested in this order and the first match wins; any other parent, or
			// none, yields null. For variables, BasedOn is cast with as, so a value that is not an
			// ITypedObject also gives null.
			if (this.Parent is AttributeElement)
				return ((AttributeElement)Parent).Attribute;
			
			if (this.Parent is VariableElement)
				return ((VariableElement)this.Parent).BasedOn as Artech.Genexus.Common.ITypedObject;
			
			if (this.Parent is VariableInFormSectionElement)
				return ((VariableInFormSectionElement)this.Parent).BasedOn as Artech.Genexus.Common.ITypedObject;

            return null;
		}

		public override string GetAttributeClass()
		{
            // Uses the same dispatch as GetTypedObject but returns the parent's ThemeClass.
            if (this.Parent is AttributeElement)
				return ((AttributeElement)this.Parent).ThemeClass;

			if (this.Parent is VariableElement)
				return ((VariableElement)this.Parent).ThemeClass;
			
			if (this.Parent is VariableInFormSectionElement)
				return ((VariableInFormSectionElement)this.Parent).ThemeClass;

			return null;
		}

		public override  bool FieldIsEditable 
		{
			get
			{
				// Editability is the inverse of the parent's ReadOnly, so an AttributeElement with
				// ReadOnly false is editable. Unknown or missing parents count as not editable.
				if (this.Parent is AttributeElement)
					return !((AttributeElement)this.Parent).ReadOnly;
				
				if (this.Parent is VariableElement)
					return !((VariableElement)this.Parent).ReadOnly;

				if (this.Parent is VariableInFormSectionElement)
					return !((VariableInFormSectionElement)this.Parent).ReadOnly; 

                return false;
			}
		}
		#endregion
	}
}
