/*
 * Holds the attribute set of a designer node and copies it to and from XML attributes. The format
 * picks the string conversion type: Backup uses StringStorage, ImportExport and Clipboard use
 * KMString, and any other format throws. Loading first resets the properties, which also restores
 * Model and GeneXusObject from the part's KBObject, and then applies each XML attribute. The two
 * name lists are passed by reference and appended to, so callers that share them across several
 * elements let later names see the ones already taken. Validation walks the browsable
 * property-spec descriptors and reports every invalid value.
 */
using System;
using Jalnora.Common.Properties;
using System.Xml;
using System.ComponentModel;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.UDMDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Exception;
using Jalnora.Common.Diagnostics;
using System.Collections.Generic;


namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
    public partial class BaseDesignerNodeAttributes : PropertiesObject, IDescriptive
    {
        /// <summary>
        /// Sets these values silently and then restores IsPristine, so filling in the base values
        /// does not mark the attributes as edited.
        /// </summary>
        private void SetBasicProperties(KBObject kbObject)
        {
            bool isPristineState = IsPristine;
            SilentSetPropertyValue("Model", kbObject.Model);
            SilentSetPropertyValue("GeneXusObject", kbObject);
            IsPristine = isPristineState;
        }

        public BaseDesignerNode Node
        {
            get
            {
                return _Node;
            }
        }

        [Browsable(false)]
        public virtual string Description
        {
            get
            {
                return _Node.InternalCaption;
            }
        }

        [Browsable(false)]
        public virtual bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        [Browsable(false)]
        public virtual string Type
        {
            get
            {
                return _Node.Name;
            }
        }

        internal void ToXml(XmlElement element, FormDesignerPart.SerializationFormat format)
        {
            if (format == FormDesignerPart.SerializationFormat.Backup)
            {
                ToXml<StringStorage>(element, null);
            }
            else if ((format == FormDesignerPart.SerializationFormat.ImportExport) || (format == FormDesignerPart.SerializationFormat.Clipboard))
            {
                ToXml<KMString>(element, null);
            }
            else
            {
                throw new SELDAZOObjectDesignerException("FormatMustBeSpecified");
            }
        }

        /// <summary>
        /// A property node that is an XmlAttribute is appended to the element's attributes, and any
        /// other node becomes a child node. AttributeToXml builds its node with CreateAttribute, so
        /// each property is written as an attribute.
        /// </summary>
        private void ToXml<TSerialization>(XmlElement element, ISerializerFilter serializerFilter) where TSerialization : class, IStringInitialize, new()
        {
            foreach (StringProperty prop in SerializedProperties<TSerialization>(serializerFilter))
            {
                XmlNode attribute = AttributeToXml(element.OwnerDocument, prop);
                if (attribute != null)
                {
                    if (attribute is XmlAttribute)
                    {
                        element.Attributes.Append((XmlAttribute)attribute);
                    }
                    else
                    {
                        element.AppendChild(attribute);
                    }
                }
            }
        }

        private XmlNode AttributeToXml(XmlDocument document, StringProperty prop)
        {
            XmlNode attribute = document.CreateAttribute(prop.Name);
            attribute.Value = prop.Value;
            return attribute;
        }

        internal void FromXml(XmlElement element, FormDesignerPart.SerializationFormat format, ref List<string> disregardNames, ref List<string> namesUsedInGenerator, bool setDirty)
        {
            if (format == FormDesignerPart.SerializationFormat.Backup)
            {
                FromXml<StringStorage>(element, ref disregardNames, ref namesUsedInGenerator);
            }
            else if ((format == FormDesignerPart.SerializationFormat.ImportExport) || (format == FormDesignerPart.SerializationFormat.Clipboard))
            {
                FromXml<KMString>(element, ref disregardNames, ref namesUsedInGenerator);
            }
            else
            {
                throw new SELDAZOObjectDesignerException("FormatMustBeSpecified");
            }
        }

        private void FromXml<TSerialization>(XmlElement element, ref List<string> disregardNames, ref List<string> namesUsedInGenerartor) where TSerialization : class, IStringInitialize, new()
        {
            // Reset runs before any attribute is applied, so values left from an earlier load are
            // cleared and properties missing from the element keep their defaults.
            Reset();

            foreach (XmlAttribute att in element.Attributes)
            {
                if (att.Name == "InternalName")
                {
                    // GetNewInternalName gets the names already taken, so the stored name can
                    // differ from the XML value. _Node.Id and the list are updated with the stored
                    // name, so later calls that share the list see it.
                    string internalname = _Node.FormDesignerPart.GetNewInternalName(att.Value, disregardNames);
                    if (!SetPropertyValueString<TSerialization>(att.Name, internalname))
                    {
                        throw new SELDAZOObjectDesignerException("Signal invalid value when deserializing.");
                    }
                    _Node.Id = internalname;
                    disregardNames.Add(internalname);
                }
                else if (att.Name == "InternalNameUsedInGenerator")
                {
                    string internalNameUsedInGenerator = att.Value;
                    // An empty value is stored as it is, without validation. A non-empty value
                    // that IsValidInternalNameUsedInGenerator rejects is stored as empty, and only
                    // accepted values are added to the shared list.
                    if (!string.IsNullOrEmpty(att.Value))
                    {
                        // If is not valid, clean the value
                        if (!_Node.FormDesignerPart.IsValidInternalNameUsedInGenerator(att.Value, namesUsedInGenerartor))
                            internalNameUsedInGenerator = string.Empty;
                        else
                            namesUsedInGenerartor.Add(internalNameUsedInGenerator);
                    }
                    if (!SetPropertyValueString<TSerialization>(att.Name, internalNameUsedInGenerator))
                    {
                        throw new SELDAZOObjectDesignerException("Signal invalid value when deserializing.");
                    }
                }
                else
                {
                    // Unlike the two name attributes, which throw when the setter returns false, a
                    // failure here is ignored: both a false result and any exception leave the
                    // attribute unapplied.
                    try
                    {
                        SetPropertyValueString<TSerialization>(att.Name, att.Value);
                    }
                    catch
                    {
                    } // error in xml: ignore invalid attrs
                }
            }

            // EndDeserialization is reached only when neither name attribute has thrown.
            EndDeserialization();
        }

        public override void Reset()
        {
            base.Reset();

            SetBasicProperties(Node.FormDesignerPart.KBObject);
        }

        /// <summary>
        /// If base validation fails, the method returns false at once and checks no properties.
        /// Otherwise it goes on past the first bad value, so the output lists every invalid
        /// property, each positioned by node and property name.
        /// </summary>
        internal bool SELDAZOValidateState(OutputMessages output)
        {
            bool result = true;
            if (!base.ValidateState(output))
                return false;

            foreach (PropertyDescriptor propDescriptor in GetProperties())
            {
                // Hidden properties and descriptors that are not PropertySpecDescriptor instances
                // are skipped, because only spec descriptors offer IsValidValue.
                if (!propDescriptor.IsBrowsable)
                {
                    continue;
                }
                PropertyManager.PropertySpecDescriptor propSpecDescriptor = propDescriptor as PropertyManager.PropertySpecDescriptor;
                if (propSpecDescriptor == null)
                {
                    continue;
                }
                object value = propSpecDescriptor.GetValue(this);
                if (!propSpecDescriptor.IsValidValue(value))
                {

                    output.Add(new OutputError(Jalnora.Common.Properties.Resources.Messages.FormatPropertyInvalidValue(value, propSpecDescriptor.DisplayName), new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(Node, propSpecDescriptor.Name) }));
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Counts the property definitions, not the values that have been set.
        /// </summary>
        public int Count
        {
            get { return PropDefinitionCollection.Count; }
        }
    }
}
