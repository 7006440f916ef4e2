/*
 * Describes one typed property and connects it to the platform's PropDefinition. Public fields,
 * resolvers and string flags configure it, and Definition builds a PropDefinition from them on
 * first read and then caches it. GetValue and SetValue read and write the value in an IPropertyBag
 * or an XML node. Every read goes through ConvertTo, which falls back to DefaultValue when there
 * is nothing to convert or the type converter fails. All configuration must happen before
 * Definition is first read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Artech.Common;
using Artech.Common.Properties;
using System.Xml;
using System.Reflection;
using Artech.Architecture.Common.Objects;
using System.Xml.Linq;
using Artech.Common.Helpers;

namespace LanviRa.Utils
{
	public class Property<PropType>
	{
		/// <summary>
		/// Obtained once per instance for PropType and used as the last step in ConvertTo.
		/// </summary>
		public readonly TypeConverter TypeConverter = TypeDescriptor.GetConverter(typeof(PropType));
		
		public readonly string Name;
		public string Description;
		public string DisplayName;
		public string Category;
		public bool ReadOnly;
		public bool IsVersionProperty;

		public bool Hidden;

		public IResolver Resolvers;
		public IVisibleResolver VisibleResolver;
		public IDefaultResolver DefaultResolver;
		public IValidResolver ValidResolver;
		private IValuesResolver m_valuesResolver;

		public IApplyResolver ApplyResolver;
		public IAfterSetValueHandler AfterSetValueHandler;

		public IReadOnlyResolver ReadOnlyResolver;

		public string ConverterTypeName; //StandardValuesConverter
		public PropType DefaultValue;
		public Type ValuesType;
		public bool IsDecoratedEnum;

		/// <summary>
		/// Extra attributes for the definition. The collection is created on the first AddAttribute
		/// call, and copies made by the copy constructor share it by reference.
		/// </summary>
		Collection<Attribute> m_Attributes;

		private readonly KBObjectReferenceSettingsAttribute m_referenceAttribute = new KBObjectReferenceSettingsAttribute();

		/// <summary>
		/// Named string settings such as OnlyDefault, UIValidResolver and Export. The dictionary
		/// stays null until the first AddFlag call.
		/// </summary>
		private Dictionary<string, string> m_flags;

		/// <summary>
		/// Set when ObjectTypes is assigned or ReferenceAttribute is read. It tells
		/// CreatePropertyDefinition to add a KBObjectReferenceSettingsAttribute.
		/// </summary>
		bool m_needReferenceAttribute;

		public readonly static string[] EmptyStringArray = new string[0];
		Guid[] m_ObjectTypes;

		public string EditorTypeName;
		/// <summary>
		/// Cache for Definition, guarded by ToLock so that concurrent first reads build it only
		/// once.
		/// </summary>
		private PropDefinition m_PropertyDefinition;
		private readonly object ToLock = new object();

		public Property(string Name)
		{
			this.Name = Name;
		}
		public Property(string Name, string DisplayName)
			: this(Name)
		{
			this.DisplayName = DisplayName;
		}

		/// <summary>
		/// ValuesResolver is assigned before ConverterTypeName, so the source's converter name
		/// replaces the one the ValuesResolver setter writes. Assigning ObjectTypes sets
		/// m_needReferenceAttribute, even when the value is null. m_flags and DefaultValue are not
		/// copied. m_Attributes and m_referenceAttribute are the same objects as in the source.
		/// </summary>
		public Property(Property<PropType> property)
		{
			Name = property.Name;
			DisplayName = property.DisplayName;
			Description = property.Description;
			Category = property.Category;
			ReadOnly = property.ReadOnly;
			IsVersionProperty = property.IsVersionProperty;
			Hidden = property.Hidden;
			Resolvers = property.Resolvers;
			DefaultResolver = property.DefaultResolver;
			ValidResolver = property.ValidResolver;
			ValuesResolver = property.ValuesResolver;
			ApplyResolver = property.ApplyResolver;
			ReadOnlyResolver = property.ReadOnlyResolver;
			AfterSetValueHandler = property.AfterSetValueHandler;
			VisibleResolver = property.VisibleResolver;
			m_Attributes = property.m_Attributes;
			ConverterTypeName = property.ConverterTypeName;
			ObjectTypes = property.ObjectTypes;
			EditorTypeName = property.EditorTypeName;
			m_referenceAttribute = property.m_referenceAttribute;
			IsDecoratedEnum = property.IsDecoratedEnum;
			ValuesType = property.ValuesType;
		}
		public Type Type
		{
			get
			{
				return typeof(PropType);
			}
		}
		/// <summary>
		/// Inverse view of Hidden; both read and write the same field.
		/// </summary>
		public bool Visible
		{
			get
			{
				return !Hidden;
			}
			set
			{
				Hidden = !value;
			}
		}

		public IValuesResolver ValuesResolver
		{
			get
			{
				return m_valuesResolver;
			}
			// Assigning a values resolver, even null, overwrites ConverterTypeName with
			// StandardValuesConverter. Set a custom converter name after this, not before.
			set
			{
				ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
				m_valuesResolver = value;
			}
		}

		public enum ReturnDefaultOption
		{
			ActualValue = 0,
			WhenInvisible = 1,
			WhenReadOnly = 2,
			Inmediate = 3,
			OnResolverSet = 4
		}

		/// <summary>
		/// Stored as the OnlyDefault flag. A missing or unrecognised flag value reads as
		/// ActualValue.
		/// </summary>
		public ReturnDefaultOption ReturnDefault
		{
			get
			{
				string flag = GetFlag("OnlyDefault");

				switch (flag)
				{
					case "IfNotVisible":
						return ReturnDefaultOption.WhenInvisible;
					case "IfReadonly":
						return ReturnDefaultOption.WhenReadOnly;
					case "Inmediate":
						return ReturnDefaultOption.Inmediate;
					case "OnResolverSet":
						return ReturnDefaultOption.OnResolverSet;
					default:
						return ReturnDefaultOption.ActualValue;
				}
			}
			set
			{
				// AddFlag never replaces an existing key, so a new non-ActualValue option only
				// takes effect if the flag was first removed by setting ActualValue.
				switch (value)
				{
					case ReturnDefaultOption.WhenInvisible:
						AddFlag("OnlyDefault", "IfNotVisible");
						break;
					case ReturnDefaultOption.WhenReadOnly:
						AddFlag("OnlyDefault", "IfReadonly");
						break;
					case ReturnDefaultOption.Inmediate:
						AddFlag("OnlyDefault", "Inmediate");
						break;
					case ReturnDefaultOption.OnResolverSet:
						AddFlag("OnlyDefault", "OnResolverSet");
						break;
					case ReturnDefaultOption.ActualValue:
						RemoveFlag("OnlyDefault");
						break;
				}
			}
		}

		public IUIValidator ValidatorWithUI
		{
			get
			{
				if (m_flags == null) return null;
				string av;
				m_flags.TryGetValue("UIValidResolver", out av);
				return System.Type.GetType(av) as Artech.Common.Properties.IUIValidator;
			}
			set
			{
				AddFlag("UIValidResolver", value.GetType().AssemblyQualifiedName);
			}
		}

		public void AddAttribute(System.Attribute Attribute)
		{
			if (m_Attributes == null)
				m_Attributes = new Collection<System.Attribute>();
			m_Attributes.Add(Attribute);
		}

		public string GetFlag(string flagName)
		{
			if (m_flags == null)
				return null;
			if (m_flags.ContainsKey(flagName))
			{
				return m_flags[flagName];
			}
			return null;
		}

		/// <summary>
		/// Returns false and keeps the existing value when the key is already present; it never
		/// overwrites.
		/// </summary>
		public bool AddFlag(string flagName, string flagValue)
		{
			if (m_flags == null)
				m_flags = new Dictionary<string, string>();
			if (m_flags.ContainsKey(flagName))
				return false;
			m_flags.Add(flagName, flagValue);
			return true;
		}

		void RemoveFlag(string flagName)
		{
			if (m_flags == null)
				return;
			if (m_flags.ContainsKey(flagName))
				m_flags.Remove(flagName);
		}

		public Guid[] ObjectTypes
		{
			get
			{
				return m_ObjectTypes;
			}
			set
			{
				m_ObjectTypes = value;
				m_needReferenceAttribute = true;
			}
		}

		/// <summary>
		/// Reading this property, even just to set its options, marks it as needing a reference
		/// attribute in the definition.
		/// </summary>
		public KBObjectReferenceSettingsAttribute ReferenceAttribute
		{
			get
			{
				m_needReferenceAttribute = true;
				return m_referenceAttribute;
			}
		}

		/// <summary>
		/// True unless the Export flag holds exactly "false". Setting false adds that flag, and
		/// setting true removes it.
		/// </summary>
		public bool Commitable
		{
			get
			{
				return GetFlag("Export") != "false";
			}
			set
			{
				if (value)
				{
					RemoveFlag("Export");
				}
				else
				{
					AddFlag("Export", "false");
				}
			}
		}


		/// <summary>
		/// Built on first read and then cached. Later changes to fields, flags or resolvers do not
		/// reach the returned definition.
		/// </summary>
		public PropDefinition Definition
		{
			get
			{
				lock(ToLock)
				{
					if (m_PropertyDefinition == null)
					{
						m_PropertyDefinition = CreatePropertyDefinition();
					}
				}
				return m_PropertyDefinition;
			}
		}

		/// <summary>
		/// Copies each configured setting onto a new PropDefinition and adds a resolver only for
		/// the settings that are set, in this fixed order.
		/// </summary>
		private PropDefinition CreatePropertyDefinition()
		{
			PropDefinition pd = new PropDefinition(Name, typeof(PropType));
			if (Description != null) pd.Description = Description;
			if (DisplayName != null) pd.DisplayName = DisplayName;
			if (Category != null) pd.Category = Category;
			if (ReadOnly) pd.Resolvers.Add(Artech.Genexus.Common.Services.ControlsResolversFactory.ReadOnly);
			if (IsVersionProperty) pd.Resolvers.Add(new Artech.Genexus.Common.Resolvers.OnlyDesignModelVisibleResolver());
			if (Hidden) pd.Resolvers.Add(Artech.Genexus.Common.Services.ControlsResolversFactory.NoVisible);
			if (DefaultResolver != null) pd.Resolvers.Add(DefaultResolver);

			if (ValidResolver != null)
				pd.Resolvers.Add(ValidResolver);

			if (ValuesResolver != null)
				pd.Resolvers.Add(ValuesResolver);

			if (ApplyResolver != null)
				pd.Resolvers.Add(ApplyResolver);

			if (ReadOnlyResolver != null) pd.Resolvers.Add(ReadOnlyResolver);


			if (AfterSetValueHandler != null) pd.Resolvers.Add(AfterSetValueHandler);

			if (VisibleResolver != null) pd.Resolvers.Add(VisibleResolver);

			if (Resolvers != null) pd.Resolvers.Add(Resolvers);

			if (DefaultValue != null) pd.DefaultValue = DefaultValue;

			if (ConverterTypeName != null) pd.ConverterTypeName = ConverterTypeName;

			if (m_flags != null)
			{
				foreach (KeyValuePair<string, string> flag in m_flags)
				{
					pd.AddFlag(flag.Key, flag.Value);
				}
			}

			// A new attribute is built from ObjectTypes and the options of ReferenceAttribute. It
			// goes through AddAttribute, so this step must come before m_Attributes is copied into
			// pd.Attributes below.
			if (m_needReferenceAttribute)
			{
				KBObjectReferenceSettingsAttribute newAtt;
				if (ObjectTypes != null)
					newAtt = new KBObjectReferenceSettingsAttribute(ObjectTypes);
				else
					newAtt = new KBObjectReferenceSettingsAttribute();

				newAtt.DeclareReferences = ReferenceAttribute.DeclareReferences;
				newAtt.AllowNone = ReferenceAttribute.AllowNone;
				newAtt.AllowMissingObject = ReferenceAttribute.AllowMissingObject;
				AddAttribute(newAtt);
			}

			if (EditorTypeName != null)
				pd.EditorTypeName = EditorTypeName;

			if (m_Attributes != null)
				pd.Attributes = System.Linq.Enumerable.ToArray(m_Attributes);
			return pd;
		}

		/// <summary>
		/// A null bag yields DefaultValue. For a version property read on a KBModel, the value
		/// comes from the KB's design model instead.
		/// </summary>
		public virtual PropType GetValue(IPropertyBag kbobject)
		{
			if (kbobject == null) return DefaultValue;
			object obj;

			if (IsVersionProperty)
			{
				KBModel model = kbobject as KBModel;
				if (model != null)
					kbobject = model.KB.DesignModel;
			}

			obj = kbobject.GetPropertyValue(Name);

			return ConvertTo(obj, ValuesType, IsDecoratedEnum, DefaultValue, Name, TypeConverter);
		}

		/// <summary>
		/// Reads the value as text from serialized XML. A null node or a missing entry gives
		/// DefaultValue.
		/// </summary>
		public virtual PropType GetValue(XmlNode node)
		{
			if (node != null)
			{
				return ConvertTo(GetStringValue(node), ValuesType, IsDecoratedEnum, DefaultValue, Name, TypeConverter);
			}
			return DefaultValue;
		}

		/// <summary>
		/// Conversion without per-property settings: no ValuesType, no decorated enum, and
		/// default(PropType) as the fallback.
		/// </summary>
		public static PropType ConvertTo(object value, string propertyName)
		{
			return ConvertTo(value, null, false, default(PropType), propertyName, TypeDescriptor.GetConverter(typeof(PropType)));
		}

		/// <summary>
		/// Steps are tried in order. Null gives defaultValue, and a value already of PropType is
		/// returned as is. bool and int go through Convert, whose exceptions are not caught here.
		/// Enums are mapped as below. Anything left goes to typeConverter, whose failures are
		/// logged and give defaultValue.
		/// </summary>
		private  static PropType ConvertTo(object value, Type valuesType, bool isDecoratedEnum, PropType defaultValue, string propertyName, TypeConverter typeConverter)
		{
			if (value == null)
				return defaultValue;
			if (value is PropType)
				return (PropType)value;
			System.Type type = typeof(PropType);
			if (type == typeof(bool))
			{
				return (PropType)(object)System.Convert.ToBoolean(value);
			}
			if (type == typeof(int))
			{
				return (PropType)(object)System.Convert.ToInt32(value);
			}
			if (type.IsEnum)
			{
				if (valuesType != null)
				{
					if (value.GetType() == typeof(int))
					{
						return (PropType)Enum.ToObject(type, value);
					}
					// A string is matched case-insensitively against the values listed by
					// valuesType, and its position becomes the enum's number. For example, with
					// values "Low","High" the text "high" gives enum value 1. With no match,
					// control falls through to the type converter.
					if (value.GetType() == typeof(string))
					{
						string s = (string)value;
						int i = 0;
						foreach (string sValue in EnumUtils.InClass<string>(valuesType))
						{
							if (sValue.Equals(s, StringComparison.InvariantCultureIgnoreCase))
							{
								return (PropType)Enum.ToObject(type, i);
							}
							i++;
						}
					}
				}
				else if (isDecoratedEnum)
				{
					// Returns the field whose first EnumerationValueAttribute has a Value equal to
					// the stored value. With no match, control falls through to the type
					// converter.
					FieldInfo[] fields = type.GetFields();
					foreach (FieldInfo field in fields)
					{
						EnumerationValueAttribute[] att = field.GetCustomAttributes(typeof(EnumerationValueAttribute), false) as EnumerationValueAttribute[];

						if (att.Length > 0)
						{
							if (att[0].Value.Equals(value))
							{
								return (PropType)field.GetValue(type);
							}
						}
					}
				}
				else
				{
					if (value.GetType() == typeof(string))
					{
						// Case-insensitive name parse. Exceptions from Parse or ToObject are not
						// caught here.
						return (PropType)Enum.Parse(type, (string)value, true);
					}
					return (PropType)Enum.ToObject(type, value);
				}
			}

			if (typeConverter != null)
			{
				try
				{
					return (PropType)typeConverter.ConvertFrom(value);
				}
				catch (Exception ex)
				{
					SELDAZOOutput.InternalError(string.Format("The value '{0}' is not valid for property '{1}'. Default value used.", value, propertyName), ex);
				}

			}
			return defaultValue;
		}

		/// <summary>
		/// Finds the first descendant Property element whose Name child equals Name and returns the
		/// text of its second child node. It returns null when there is no such element or it has
		/// fewer than two children, and ConvertTo turns that null into the default.
		/// </summary>
		public virtual string GetStringValue(XmlNode node)
		{
			string value = null;
			XmlNode property = node.SelectSingleNode(".//Property[Name='" + Name + "']");
			if (property != null && property.ChildNodes.Count > 1 && property.ChildNodes[1] != null)
			{
				value = property.ChildNodes[1].InnerText;
			}
			return value;
		}

		/// <summary>
		/// Enums with a ValuesType are first turned into their stored form: an int, or a string
		/// chosen by position, the counterpart of the string lookup in ConvertTo.
		/// </summary>
		public virtual void SetValue(IPropertyBag kbobject, PropType value)
		{
			object saveValue = value;
			if (typeof(PropType).IsEnum && ValuesType != null)
			{
				if (ValuesType == typeof(int))
				{
					saveValue = System.Convert.ToInt32(value);
				}
				else
				{
					// The enum's number selects the string at that position, so value 2 stores the
					// third string. If the list is shorter, the enum value itself is stored.
					int intValue = System.Convert.ToInt32(value);
					int i = 0;
					foreach (string s in EnumUtils.InStringClass(ValuesType))
					{
						if (i == intValue)
						{
							saveValue = s;
							break;
						}
						i++;
					}
				}
			}
			// Version properties on a KBModel are written to the design model, matching GetValue.
			if (IsVersionProperty)
			{
				KBModel model = kbobject as KBModel;
				if (model != null)
					kbobject = model.KB.DesignModel;
			}
			kbobject.SetPropertyValue(Name, saveValue);
		}

		public virtual void Reset(IPropertyBag kbobject)
		{
			kbobject.ResetProperty(Name);
		}

		/// <summary>
		/// Writes the raw value, skipping the enum mapping and design-model redirection that
		/// SetValue performs.
		/// </summary>
		public virtual void SetValueSilent(PropertiesObject kbobject, PropType value)
		{
			kbobject.SilentSetPropertyValue(Name, value);
		}

		public virtual bool IsDefault(IPropertyBag kbobject)
		{
			return kbobject.IsPropertyDefault(Name);
		}
	}
}
