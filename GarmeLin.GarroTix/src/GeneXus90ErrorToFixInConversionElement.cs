/*
 * Keeps one errorMessage setting for an element of type GeneXus90ErrorToFixInConversion and moves
 * it to and from a PatternInstanceElement. A default flag sits beside the value. Initialize sets
 * the flag, the public setter clears it, LoadFrom reads it from the stored attributes, and SaveTo
 * writes the value only while the flag is clear. The internal Parent setter supplies the link that
 * Instance follows up to the owning GarroTixInstance. The element has no children, so a path
 * lookup stops here.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Representation of the object 'GeneXus90ErrorToFixInConversion'.
	/// </summary>
	public class GeneXus90ErrorToFixInConversionElement : IGarroTixInstanceElement
	{
		#region Properties

		/// <summary>
		/// Filled from the stored element's name in LoadFrom. Objects built in code keep
		/// "&lt;Unknown&gt;", and Clone does not copy it.
		/// </summary>
		protected string m_ElementName;

		private string m_ErrorMessage;
		/// <summary>
		/// Stays true until errorMessage is assigned through the property, or when the loaded
		/// element held it as default. While it is true, SaveTo leaves the attribute out.
		/// </summary>
		private bool m_IsErrorMessageDefault;

		#endregion
		#region Constructors

		public GeneXus90ErrorToFixInConversionElement()
		{
			Initialize();
		}

		/// <summary>
		/// LoadFrom calls this before reading, so no value or flag from an earlier load survives.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";


			m_ErrorMessage = "";
			m_IsErrorMessageDefault = true;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Needs Parent to be set. The explicit IK2BInstanceElement version below returns null
		/// instead when there is no parent.
		/// </summary>
		public GarroTixInstance Instance
		{
			get
			{
				return Parent.Instance;
			}
		}

		IK2BInstance IK2BInstanceElement.Instance
		{
			get
			{
				return ((IK2BInstanceElement) Parent)?.Instance;
			}
		}

		/// <summary>
		/// With no owning instance the result is null. A TData the instance cannot be cast to
		/// throws InvalidCastException.
		/// </summary>
		public TData GetInstance<TData>()
			where TData : class
		{
			return (TData) (object) Instance;
		}

		private IGarroTixInstanceElement m_Parent;

		public IGarroTixInstanceElement Parent
		{
			get { return m_Parent; }
			internal set { m_Parent = value; }
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Parent
		{
			get { return Parent; }
		}

		IK2BInstanceElement IK2BInstanceElement.Parent
		{
			get { return Parent; }
		}

		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			return Clone();
		}

		internal string ElementName
		{
			get { return m_ElementName; }
		}

		#endregion

		#region Public Properties

		/// <summary>
		 /// Gets or sets the property 'errorMessage'.    
		 /// </summary>
		public string ErrorMessage
		{
			get { return m_ErrorMessage; }
			// Any assignment, even of the empty string, marks the value as set, so SaveTo will
			// write it.
			set
			{
				m_ErrorMessage = value;
				m_IsErrorMessageDefault = false;
			}
		}

		#endregion

		#region Private Methods

		private string m_InternalPath;

		public string InternalPath
		{
			get
			{
				return m_InternalPath;
			}
			internal set
			{
				m_InternalPath = value ;
			}
		}


		/// <summary>
		/// Rejects elements of any other type. Then it re-initializes and copies the name, the
		/// value and its default flag from the element's attributes.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;

			if (element == null)
			{
				throw new ArgumentNullException("element");
			}

			if (element.Type != "GeneXus90ErrorToFixInConversion")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "GeneXus90ErrorToFixInConversion"));
			}

			Initialize();

			m_ElementName = element.Name;

			m_ErrorMessage = element.Attributes.GetPropertyValue<string>("errorMessage");
			m_IsErrorMessageDefault = element.Attributes.IsPropertyDefault("errorMessage");
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}

			if (element.Type != "GeneXus90ErrorToFixInConversion")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "GeneXus90ErrorToFixInConversion"));
			}

			// Clears the target first, so only the attributes written below remain on it.
			element.Initialize();

			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

			SaveAttribute(element, "errorMessage", m_ErrorMessage, m_IsErrorMessageDefault);

			InternalPath = element.InternalPath;

			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Writes only values that are set and non-null. For example, a loaded default errorMessage
		/// stays absent from the saved element.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}

		/// <summary>
		/// Copying through the setter makes the clone's errorMessage count as set, even when the
		/// source still held the default. Parent and InternalPath are left unset.
		/// </summary>
		public GeneXus90ErrorToFixInConversionElement Clone()
		{
			GeneXus90ErrorToFixInConversionElement obj = new GeneXus90ErrorToFixInConversionElement();
			obj.ErrorMessage = this.ErrorMessage;
			return obj;
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// An empty path resolves to this element. Any remaining segment throws, because the
		/// element has no children.
		/// </summary>
		internal object GetElement(System.Collections.Generic.List<string> path)
		{
			if (path.Count == 0)
				return this;

			string elemName = path[0];

			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", elemName, base.GetType()));
		}
		#endregion

		public override string ToString()
		{
			return "GeneXus90ErrorToFix(Use Only in 9.0 Instance Convertion)";
		}
	} 
}
