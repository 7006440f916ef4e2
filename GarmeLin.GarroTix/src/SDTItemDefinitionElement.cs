/*
 * Represents one SDT item definition inside a VariablesDefinitionElement: a name, an sdtItem value
 * and a collection flag, loaded from and saved to a PatternInstanceElement of type
 * "SDTItemDefinition". Each of the three values has a companion default flag. LoadFrom copies that
 * flag from the source attributes, any setter clears it, and SaveTo writes only values whose flag
 * is clear. The Parent link is set by the owning container when the item is added to its items,
 * and Instance is reached through it. The element has no children, so GetElement resolves only an
 * empty path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;

namespace GarmeLin.GarroTix
{
	public class SDTItemDefinitionElement: SDTItemDefinition, IGarroTixInstanceElement
	{
		#region SDTItemDefinitionElement_Constructor
		public SDTItemDefinitionElement()
		{
			Initialize();
		}

		/// <summary>
		/// Setting Name through the property marks it as explicit, so this constructor makes SaveTo
		/// write the name even when it is empty.
		/// </summary>
		public SDTItemDefinitionElement(string name)
		{
			Initialize();
			Name = name;
		}

		/// <summary>
		/// Strings start empty rather than null and every default flag is set, so a newly created
		/// item saves no attributes.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_Name = "";
			m_IsNameDefault = true;
			m_SdtItem = "";
			m_IsSdtItemDefault = true;
			m_IsCollection = false;
			m_IsIsCollectionDefault = true;
		}
		#endregion

		#region Instance_Parent
		/// <summary>
		/// This 'Instance' property had been included because the WPWizard's Runtime Generator needs that property to all
		/// IK2BInstanceElement elements
		/// </summary>
		public GarroTixInstance Instance
		{
			// Casts Parent to the interface to read its Instance. A null Parent throws here,
			// unlike the explicit interface version below, which returns null.
			get { return ((IGarroTixInstanceElement)Parent).Instance; }
		}

		IK2BInstance IK2BInstanceElement.Instance
		{
			get { return ((IK2BInstanceElement)Parent)?.Instance; }
		}

		/// <summary>
		/// To avoid explicit cast to <see cref="GarroTixInstance"/>
		/// </summary>
		/// <typeparam name="TData"></typeparam>
		/// <returns></returns>
		public TData GetInstance<TData>() where TData : class
		{
			return (TData)(object)Instance;
		}

		protected string m_ElementName;

		/// <summary>
		/// Typed as the concrete container. It is assigned from the container's ItemAdded handler,
		/// not by this class.
		/// </summary>
		public VariablesDefinitionElement Parent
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

		#endregion

		#region Clone

		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return Clone();
		}

		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			return Clone();
		}

		#endregion

		#region Properties
		internal string ElementName
		{
			get { return m_ElementName; }
		}

		private string m_Name;
		/// <summary>
		/// Every assignment clears m_IsNameDefault, even one that stores the same value.
		/// </summary>
		public string Name
		{
			get { return m_Name; }
			set
			{
				m_Name = value;
				m_IsNameDefault = false;
			}
		}

		private bool m_IsNameDefault;

		private string m_SdtItem;
		public string SdtItem
		{
			get { return m_SdtItem; }
			set
			{
				m_SdtItem = value;
				m_IsSdtItemDefault = false;
			}
		}

		private bool m_IsSdtItemDefault;

		private bool m_IsCollection;
		public bool IsCollection
		{
			get { return m_IsCollection; }
			set
			{
				m_IsCollection = value;
				m_IsIsCollectionDefault = false;
			}
		}

		private bool m_IsIsCollectionDefault;


		#endregion

		#region Other methods
		private VariablesDefinitionElement m_Parent;
		#endregion

		#region Load and Save
		private string m_InternalPath;
		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}

		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;

			if (element == null)
				throw new ArgumentNullException("element");

			if (element.Type != "SDTItemDefinition")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "SDTItemDefinition"));

			// Initialize resets all values and flags before each attribute and its default state
			// are read back from the source.
			Initialize();
			m_ElementName = element.Name;
			m_Name = element.Attributes.GetPropertyValue<string>("name");
			m_IsNameDefault = element.Attributes.IsPropertyDefault("name");
			m_SdtItem = element.Attributes.GetPropertyValue<string>("sdtItem");
			m_IsSdtItemDefault = element.Attributes.IsPropertyDefault("sdtItem");
			// Each value is paired with IsPropertyDefault, so an attribute absent in the source
			// stays absent when the item is saved again.
			m_IsCollection = element.Attributes.GetPropertyValue<bool>("isCollection");
			m_IsIsCollectionDefault = element.Attributes.IsPropertyDefault("isCollection");
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			if (element.Type != "SDTItemDefinition")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "SDTItemDefinition"));

			element.Initialize();
			// The serializing marker is set before the attribute writes and reset at the end of
			// this method.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
	        SaveAttribute(element, "name", m_Name, m_IsNameDefault);
	        SaveAttribute(element, "sdtItem", m_SdtItem, m_IsSdtItemDefault);
	        // The bool is boxed and so never null. It is written whenever its flag is clear,
	        // including when it is false.
	        SaveAttribute(element, "isCollection", m_IsCollection, m_IsIsCollectionDefault);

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
		public SDTItemDefinitionElement Clone()
		{
			// The object initializer goes through the setters, so all three values are marked
			// explicit in the copy. Parent and InternalPath are not copied.
			return new SDTItemDefinitionElement { Name = Name, SdtItem = SdtItem, IsCollection = IsCollection };
		}
		#endregion

		#region IK2BInstanceElement Members


		#region GetElement
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;

			// The first segment is reported as given, without being split into a name and an
			// index.
			string curName = path[0];

			// No child elements expected in 'SDTItemDefinition'
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", curName, GetType()));
		}


		#endregion

		#endregion

		public override string ToString()
		{
			// Shows the name alone. A null Name formats as an empty string.
			return string.Format("{0}", Name);
		}

		#region Overrides
		/// <summary>
		/// These overrides expose the same three values to code that works through the
		/// SDTItemDefinition base type.
		/// </summary>
		public override string GetName()
		{
			return Name;
		}

		public override string GetSdtItem()
		{
			return SdtItem;
		}

		public override bool GetIsCollection()
		{
			return IsCollection;
		}
		#endregion
	}
}
