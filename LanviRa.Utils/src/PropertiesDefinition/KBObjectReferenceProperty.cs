/*
 * Wraps knowledge-base object references in SELDAZOObjectReference and builds the abstract base
 * for properties that store them. The base's getters and setters translate at the edges. An unset
 * or None value is stored as SELDAZOObjectReference.None but handed back to callers as null. Any
 * KBObjectReference passed in is rewrapped by its entity key. A type converter lets plain
 * references and other convertible inputs become the derived type. Helpers also read a reference
 * or a name key from an XML node, or build a name key from a stored value in a given model.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;

namespace LanviRa.Utils.PropertiesDefinition
{
    [Browsable(false)]
    [TypeConverter(typeof(SELDAZOObjectReference.SELDAZOObjectReferenceConverter))]
    public class SELDAZOObjectReference : KBObjectReference
    {
        /// <summary>
        /// None reuses the entity key of KBObjectReference.None, so it marks "no object" in the
        /// derived type.
        /// </summary>
        public static readonly SELDAZOObjectReference None = new SELDAZOObjectReference(KBObjectReference.None.EntityKey);

        private class SELDAZOObjectReferenceConverter : KBObjectReferenceConverter
        {
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                // Plain KBObjectReference is accepted on top of whatever the base converter
                // already accepts.
                return sourceType == typeof(KBObjectReference) || base.CanConvertFrom(context, sourceType);
            }

            /// <summary>
            /// The value is tried first as a KBObjectReference, then through the base conversion.
            /// Either result is rewrapped by entity key so that callers always get the derived
            /// type.
            /// </summary>
            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                KBObjectReference kbObjectReference = value as KBObjectReference;
                if (kbObjectReference != null)
                {
                    return new SELDAZOObjectReference(kbObjectReference.EntityKey);
                }

                KBObjectReference baseKBObject = base.ConvertFrom(context, culture, value) as KBObjectReference;
                if (baseKBObject != null)
                {
                    return new SELDAZOObjectReference(baseKBObject.EntityKey);
                }

                // When neither conversion succeeds, the property's settings attribute decides the
                // result: None if it allows none, otherwise null. A null context also yields null.
                KBObjectReferenceSettingsAttribute settings = context?.PropertyDescriptor.Attributes[typeof(KBObjectReferenceSettingsAttribute)] as KBObjectReferenceSettingsAttribute;
                if (settings?.AllowNone ?? false)
                {
                    return None;
                }

                return null;
            }
        }

        public SELDAZOObjectReference(EntityKey key) : base(key)
        {
        }
    }

    public abstract partial class KBObjectReferenceProperty : Property<SELDAZOObjectReference>
    {
        protected KBObjectReferenceProperty(string name, string displayName) : base(name, displayName)
        {
            // These properties declare no references for the objects they point to, and their
            // pickers are not limited to the root module.
            ReferenceAttribute.DeclareReferences = ReferenceType.None;
            ReferenceAttribute.ShowOnlyRootModule = false;
        }

        /// <summary>
        /// The caller gets null for both an unset value and None, so a single null check covers "no
        /// object".
        /// </summary>
        public override SELDAZOObjectReference GetValue(IPropertyBag kbobject)
        {
            SELDAZOObjectReference val = base.GetValue(kbobject);
            if (val != SELDAZOObjectReference.None && val != null)
            {
                return val;
            }
            return null;
        }

        public void SetValue(IPropertyBag bag, KBObjectReference value)
        {
            // A null or None input is stored as SELDAZOObjectReference.None; any other reference
            // is stored as a new wrapper around its entity key.
            base.SetValue(bag, value == null || value == KBObjectReference.None ? SELDAZOObjectReference.None : new SELDAZOObjectReference(value.EntityKey));
        }

        /// <summary>
        /// The XML path marks "no object" differently from the bag getter: it returns
        /// KBObjectReference.None instead of null when the stored name cannot be parsed.
        /// </summary>
        public KBObjectReference GetValue(XmlNode node, KBModel model)
        {
            KBObjectNameKey key = GetNameKey(node, model);
            if (key != null)
            {
                return new KBObjectReference(key);
            }
            return KBObjectReference.None;
        }

        public KBObjectNameKey GetNameKey(XmlNode node, KBModel model)
        {
            KBObjectNameKey result;
            // TryParse resolves the node's string value as an object name in the given model; a
            // failed parse gives null.
            if (KBObjectNameKey.TryParse(base.GetStringValue(node), model, out result))
            {
                return result;
            }
            return null;
        }

        /// <summary>
        /// Returns null when the bag holds no reference; otherwise it builds the key from the
        /// reference's type and its fully qualified name in the model.
        /// </summary>
        public KBObjectNameKey GetNameKey(IPropertyBag kbobject, KBModel model)
        {
            KBObjectReference val = GetValue(kbobject);
            if (val != null)
            {
                return new KBObjectNameKey(model, val.Type, new QualifiedName(val.GetFullQualifiedName(model)));
            }
            return null;
        }
    }
}
