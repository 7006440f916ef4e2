/*
 * Models one pattern argument as a string value plus a flag that records whether the value is
 * still the default. The element reads and writes this from a PatternInstanceElement of type
 * "Argument". LoadFrom reads the name, the "value" attribute and its default state. SaveTo writes
 * "value" back only when it was set explicitly and is not null. An argument has no children and
 * reaches its instance only through the ArgumentsElement parent, which assigns itself when the
 * argument is added to its collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using System.Globalization;

using Artech.Architecture.Common.Objects;
using GarmeLin.SELDAZO.Common;
using Artech.Common.Diagnostics;

namespace GarmeLin.ValriRex
{
    public class ArgumentElement : CommonArgument, IValriRexInstanceElement
    {
		#region Data members and properties

        /// <summary>
        /// Taken from the pattern element by LoadFrom and "&lt;Unknown&gt;" before that; SaveTo
        /// never writes it back.
        /// </summary>
        protected string m_ElementName;
		private string m_Value;
		/// <summary>
		/// True until the value is assigned through the setter or loaded as non-default; while
		/// true, SaveTo skips the "value" attribute.
		/// </summary>
		private bool m_IsValueDefault;
		private ArgumentsElement m_Parent;
		private string m_InternalPath;


		/// <summary>
		/// Resets only name, value and flag, leaving Parent and InternalPath alone, so LoadFrom can
		/// record the path before calling it.
		/// </summary>
		public void Initialize()
		{
            m_ElementName = "<Unknown>";
			m_Value = "";
			m_IsValueDefault = true;
		}

		#endregion



		public ValriRexInstance Instance
        {
            get
            {
				// With no parent assigned this throws NullReferenceException, whereas the explicit
				// IK2BInstanceElement implementation below returns null.
				return ((IValriRexInstanceElement)Parent).Instance;
            }
        }

        IK2BInstance IK2BInstanceElement.Instance { get { return ((IK2BInstanceElement)Parent)?.Instance; } }

        public TData GetInstance<TData>() where TData : class
        {
            // Casting through object means a class type the instance is not throws
            // InvalidCastException, while a null instance yields null.
            return (TData)(object)Instance;
        }

        public ArgumentsElement Parent
        {
            get { return m_Parent; }
            // Assigned by the ItemAdded handler of ArgumentsElement whenever this argument joins
            // its Arguments collection.
            internal set { m_Parent = value; }
        }

        public ArgumentElement()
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


        #region Value

        public string Value
		{
			get
			{
				return m_Value;
			}
			set
			{
				m_Value = value;
				// Any assignment, even of an empty string, marks the value explicit, so SaveTo
				// will write it.
				m_IsValueDefault = false;
			}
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
		
			if (element.Type != "Argument")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "Argument")); 

			Initialize();

            m_ElementName = element.Name; 
			m_Value = element.Attributes.GetPropertyValue<String>("value"); 
			// Keeping the default state means a load followed by a save writes "value" only if it
			// was stored explicitly.
			m_IsValueDefault = element.Attributes.IsPropertyDefault("value"); 
		}


		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
		
			if (element.Type != "Argument")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "Argument")); 

			element.Initialize();
            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

            SaveAttribute(element, "value", m_Value, m_IsValueDefault); 


			// The path is read back from the target after writing, so this object takes on the
			// saved element's path.
			InternalPath = element.InternalPath; 

			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault) 
		{
			// Example: a never-assigned value is skipped, while Value = "" set explicitly is
			// written as an empty string.
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}


        public ArgumentElement Clone()
        {
            ArgumentElement cloned = new ArgumentElement();
			// Only the value is carried over, so the copy has no parent, path or name. Because the
			// setter is used, its value counts as explicit even when the original's was default.
			cloned.Value = this.Value; 

			return cloned;
        }

        IValriRexInstanceElement IValriRexInstanceElement.Clone()
        {
            return Clone();
        }

        internal object GetElement(List<string> path)
        {
            // An empty path selects this element; any remaining segment throws, because an
            // argument has no children.
            if (path.Count == 0)
                return this;

			string childName = path.First();

            throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, this.GetType()));
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "{0}", Value);
        }

        #region Implementación IArgumentRow

        public override string GetValue()
        {
            return Value;
        }

        #endregion
    }
}
