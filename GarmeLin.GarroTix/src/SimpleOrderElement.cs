/*
 * Represents one simple order: a model attribute, a direction setting, captions for ascending and
 * descending, and a default direction, loaded from and saved to a PatternInstanceElement of type
 * "SimpleOrder". Each value sits beside a flag that stays true until the value is set through its
 * property or loaded as non-default. SaveTo writes only values whose flag is false and which are
 * not null. The attribute is stored as a KBObjectReference and resolved lazily against the
 * instance's model on first read, so reading Attribute needs a Parent chain that reaches an
 * instance. The Get overrides pass these values to the common base type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;

using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers;

using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.GarroTix
{
	#region SimpleOrderElement

	public class SimpleOrderElement : CommonSimpleOrder, IGarroTixInstanceElement
	{
		#region Identity properties

		protected string m_ElementName;

		#endregion
		
		#region Element Attribute properties

		/// <summary>
		/// m_Attribute is a cache of the resolved object, while m_AttributeReference is what gets
		/// loaded and saved. After LoadFrom only the reference is set.
		/// </summary>
		private Attribute m_Attribute = null;
		private KBObjectReference m_AttributeReference = null;
		private bool m_IsAttributeDefault;

		#endregion
		
		#region Element Direction properties

		private string m_Direction;
		private bool m_IsDirectionDefault;

		#endregion
		
		#region Element AscendingCaption properties

		private string m_AscendingCaption;
		private bool m_IsAscendingCaptionDefault;

		#endregion
		
		#region Element DescendingCaption properties

		private string m_DescendingCaption;
		private bool m_IsDescendingCaptionDefault;

		#endregion
		
		#region Element DefaultDirection properties

		private string m_DefaultDirection;
		private bool m_IsDefaultDirectionDefault;

		#endregion
		
		#region DefaultValues definition
		/// <summary>
		/// Strings meant for DefaultDirection, which Initialize starts at Ascending. The setters do
		/// not check assigned values against these constants.
		/// </summary>
		public static class DefaultDirectionValue
		{
			public const string Ascending = "Ascending";
			public const string Descending = "Descending";
		}
		
		/// <summary>
		/// Strings meant for Direction, with Both as the starting value.
		/// </summary>
		public static class DirectionValue
		{
			public const string Ascending = "Ascending";
			public const string Descending = "Descending";
			public const string Both = "Both";
		}
		#endregion
		
		public SimpleOrderElement()
		{
			Initialize();
		}

		/// <summary>
		/// Assigning through the property builds the reference and marks the attribute non-default,
		/// so SaveTo writes it.
		/// </summary>
		public SimpleOrderElement(Attribute attribute)
		{
			Initialize();
			this.Attribute = attribute;
		}

		/// <summary>
		/// Every flag starts true, so a fresh element saves none of its properties until a setter
		/// is used.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";

			m_Attribute = null;
			m_AttributeReference = null;
			m_IsAttributeDefault = true;

			m_Direction = "Both";
			m_IsDirectionDefault = true;

			m_AscendingCaption = "";
			m_IsAscendingCaptionDefault = true;

			m_DescendingCaption = "";
			m_IsDescendingCaptionDefault = true;

			m_DefaultDirection = "Ascending";
			m_IsDefaultDirectionDefault = true;
		}

		#region Instance

		public GarroTixInstance Instance
		{
			get
			{
				return ((IGarroTixInstanceElement)this.Parent).Instance;
			}
		}

		IK2BInstance IK2BInstanceElement.Instance
		{
			get
			{
				return ((IK2BInstanceElement)this.Parent)?.Instance;
			}
		}

		public TData GetInstance<TData>() where TData : class
		{
			return (TData)(object)this.Instance;
		}

		private OrdersElement m_Parent;

		public OrdersElement Parent
		{
			get { return m_Parent; }
			internal set { m_Parent = value; }
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Parent
		{
			get { return this.Parent; }
		}

		IK2BInstanceElement IK2BInstanceElement.Parent
		{
			get { return this.Parent; }
		}

		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			return Clone();
		}

		#endregion

		#region Element name

		internal string ElementName
		{
			get { return m_ElementName; }
		}

		#endregion
		#region Element Attribute properties

		public Attribute Attribute
		{
			get 
			{ 
				// Lazy resolution: after LoadFrom the cache is null and the reference is set, so
				// the first read loads the object from Instance.Model and later reads return the
				// cache. With a null reference, the getter returns null without touching Instance.
				// If the loaded object is not an Attribute, the cast throws.
				if ((m_Attribute == null) && (m_AttributeReference != null))
					m_Attribute = (Attribute)m_AttributeReference.GetKBObject(Instance.Model);

				return m_Attribute; 
			}
			set
			{
				m_Attribute = value;
				// Keeps the cache and the reference in step. Assigning null clears both but still
				// clears the flag, and SaveAttribute then skips the null reference.
				m_AttributeReference = (m_Attribute != null) ? new KBObjectReference(m_Attribute) : null;
				m_IsAttributeDefault = false;
			}
		}

		public String AttributeName
		{
			get
			{
				// Reads Attribute, so this can trigger the model lookup. The second read hits the
				// cache.
				return (Attribute != null) ? Attribute.Name : null;
			}
		}

		#endregion
		#region Element Direction properties

		public string Direction
		{
			get { return m_Direction; }
			set
			{
				m_Direction = value;
				m_IsDirectionDefault = false;
			}
		}

		#endregion
		#region Element AscendingCaption properties

		public string AscendingCaption
		{
			get { return m_AscendingCaption; }
			set
			{
				m_AscendingCaption = value;
				m_IsAscendingCaptionDefault = false;
			}
		}

		#endregion
		#region Element DescendingCaption properties

		public string DescendingCaption
		{
			get { return m_DescendingCaption; }
			set
			{
				m_DescendingCaption = value;
				m_IsDescendingCaptionDefault = false;
			}
		}

		#endregion
		#region Element DefaultDirection properties

		public string DefaultDirection
		{
			get { return m_DefaultDirection; }
			set
			{
				m_DefaultDirection = value;
				m_IsDefaultDirectionDefault = false;
			}
		}

		#endregion
		#region InternalPath

		private string m_InternalPath;
		
		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}

		#endregion

		#region Single element serialization

		internal void LoadFrom(PatternInstanceElement element)
		{
			this.InternalPath = element.InternalPath;

			if(element == null)
				throw new ArgumentNullException("element");

			if(element.Type != "SimpleOrder")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "SimpleOrder"));

			Initialize();
			m_ElementName = element.Name;

			m_AttributeReference = element.Attributes.GetPropertyValue<KBObjectReference>("attributeReference");
			m_IsAttributeDefault = element.Attributes.IsPropertyDefault("attribute");

			// Each value replaces the starting value from Initialize and is paired with its own
			// default flag from the property bag.
			m_Direction = element.Attributes.GetPropertyValue<string>("direction");
			m_IsDirectionDefault = element.Attributes.IsPropertyDefault("direction");

			m_AscendingCaption = element.Attributes.GetPropertyValue<string>("ascendingCaption");
			m_IsAscendingCaptionDefault = element.Attributes.IsPropertyDefault("ascendingCaption");

			m_DescendingCaption = element.Attributes.GetPropertyValue<string>("descendingCaption");
			m_IsDescendingCaptionDefault = element.Attributes.IsPropertyDefault("descendingCaption");

			m_DefaultDirection = element.Attributes.GetPropertyValue<string>("defaultDirection");
			m_IsDefaultDirectionDefault = element.Attributes.IsPropertyDefault("defaultDirection");

		}

		internal void SaveTo(PatternInstanceElement element)
		{
			if(element == null)
				throw new ArgumentNullException("element");

			if(element.Type != "SimpleOrder")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "SimpleOrder"));

			element.Initialize();
			// This marker is set while the properties are written and reset at the end with
			// SilentResetProperty.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			
			// The attribute is saved as its reference, not the resolved object, so saving never
			// needs the model.
			SaveAttribute(element, "attributeReference", m_AttributeReference, m_IsAttributeDefault);
			SaveAttribute(element, "direction", m_Direction, m_IsDirectionDefault);
			SaveAttribute(element, "ascendingCaption", m_AscendingCaption, m_IsAscendingCaptionDefault);
			SaveAttribute(element, "descendingCaption", m_DescendingCaption, m_IsDescendingCaptionDefault);
			SaveAttribute(element, "defaultDirection", m_DefaultDirection, m_IsDefaultDirectionDefault);
			this.InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if(!isAttDefault && (attValue != null))
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}

		#endregion

		/// <summary>
		/// Values are copied through the setters, so every flag in the copy is false and every
		/// non-null value is saved, including values that were defaults in the source. Reading
		/// this.Attribute resolves the reference, so cloning a loaded element needs a reachable
		/// instance.
		/// </summary>
		public SimpleOrderElement Clone()
		{
			return new SimpleOrderElement {
				Attribute = this.Attribute,
				Direction = this.Direction,
				AscendingCaption = this.AscendingCaption,
				DescendingCaption = this.DescendingCaption,
				DefaultDirection = this.DefaultDirection
			};
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return Clone();
		}
		/// <summary>
		/// This element is a leaf. Any non-empty path throws PatternInstanceException naming the
		/// raw first segment, which is not parsed or removed here.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;

			string childName = path[0];
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, this.GetType()));
		}

		public override string ToString()
		{
			// AttributeName may resolve the attribute against the model, so formatting this text
			// can trigger a lookup.
			return string.Format(CultureInfo.CurrentCulture, "Simple Order (Att:{0}, Direction:{1})", this.AttributeName, this.Direction);
		}
		#region Parameter Methods
		public override Artech.Genexus.Common.Objects.Transaction BaseTrnObject
		{
			// The null-conditional operator returns null when GetParent finds no
			// TransactionElement, instead of throwing.
			get { return this.GetParent<TransactionElement>()?.Transaction; }
		}
		public override Attribute GetAttribute()
		{
			return Attribute;
		}
		public override string GetDirection()
		{
			return Direction;
		}
		public override string GetAscendingCaption()
		{
			return AscendingCaption;
		}
		public override string GetDescendingCaption()
		{
			return DescendingCaption;
		}
		public override string GetDefaultDirection()
		{
			return DefaultDirection;
		}
		#endregion
	}
	#endregion
}
