/*
 * Holds the editable property set of one form designer node and moves it to and from XML
 * attributes. Serialization picks a string representation by format: undo uses StringStorage,
 * while clipboard and import/export share KMString. Deserialization first resets every property,
 * then applies each attribute. Internal names are checked against lists that the caller shares
 * across the whole batch of elements. Reset always reapplies the model and KB object without
 * changing the pristine flag, and validation adds per-property value checks on top of the base
 * state check.
 */
using System;
using System.Collections.Generic;
using Jalnora.Udm.Framework;
using System.Xml;
using System.ComponentModel;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.DataTypes;
using Jalnora.Architecture.Common.Types;
using Jalnora.Architecture.UI.Framework.Commands;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Helpers;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using System.Xml.XPath;
using Jalnora.Common.Properties.PropertyManager;
using Constants = Jalnora.Architecture.Common.Objects.Constants;
using PropertyTypes = Jalnora.Architecture.Common.Properties.PropertyTypes;
using ObjectReasonChange = Jalnora.SELDAZO.Common.ObjectReasonChange;
using Jalnora.Common.Properties;
using LanviRa.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Exception;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
    public partial class BaseDesignerNodeAttributes : PropertiesObject, IDescriptive
    {
        private void SetBasicProperties(KBObject kbObject)
        {
            // The flag is saved and restored so that filling in the model and KB object never
            // makes untouched attributes look edited.
            bool wasPristine = IsPristine;
            SilentSetPropertyValue("Model", kbObject.Model);
            SilentSetPropertyValue("GeneXusObject", kbObject);
            IsPristine = wasPristine;
        }

        public BaseDesignerNode Node
        {
            get { return _Node; }
        }

        [Browsable(false)]
        public virtual string Description
        {
            get { return _Node.InternalCaption; }
        }

        [Browsable(false)]
        public virtual bool IsReadOnly
        {
            get { return false; }
        }

        [Browsable(false)]
        public virtual string Type
        {
            get { return _Node.Name; }
        }

        /// <summary>
        /// Any format value other than the three handled ones throws, so callers must always choose
        /// a format explicitly.
        /// </summary>
        internal void ToXml(XmlElement element, FormDesignerPart.SerializationFormat format)
        {
            switch (format)
            {
                case FormDesignerPart.SerializationFormat.Undo:
                    ToXml<StringStorage>(element);
                    break;
                case FormDesignerPart.SerializationFormat.Clipboard:
                case FormDesignerPart.SerializationFormat.ImportExport:
                    ToXml<KMString>(element);
                    break;
                default:
                    throw new SELDAZOObjectDesignerException("FormatMustBeSpecified");
            }
        }

        /// <summary>
        /// Each serialized property becomes an attribute on the element, or a child node if the
        /// converter returns one; a null filter is passed on unchanged to SerializedProperties.
        /// </summary>
        private void ToXml<TSerialization>(XmlElement element, ISerializerFilter serializerFilter = null) where TSerialization : IStringInitialize, new()
        {
            foreach (StringProperty property in SerializedProperties<TSerialization>(serializerFilter))
            {
                XmlNode node = AttributeToXml(element.OwnerDocument, property);
                if (node != null)
                {
                    if (node is XmlAttribute)
                        element.Attributes.Append((XmlAttribute)node);
                    else
                        element.AppendChild(node);
                }
            }
        }

        /// <summary>
        /// The node is named after the property and carries its string value as it stands.
        /// </summary>
        private XmlNode AttributeToXml(XmlDocument document, StringProperty prop)
        {
            XmlNode node = document.CreateAttribute(prop.Name);
            node.Value = prop.Value;
            return node;
        }

        /// <summary>
        /// Both name lists are passed by reference and grow as elements are read, so names taken by
        /// earlier elements in the same paste or import are seen by later ones.
        /// </summary>
        internal void FromXml(XmlElement element, FormDesignerPart.SerializationFormat format, ref List<string> disregardNames, ref List<string> namesUsedInGenerator, bool setDirty)
        {
            switch (format)
            {
                case FormDesignerPart.SerializationFormat.Undo:
                    FromXml<StringStorage>(element, ref disregardNames, ref namesUsedInGenerator);
                    break;
                case FormDesignerPart.SerializationFormat.Clipboard:
                case FormDesignerPart.SerializationFormat.ImportExport:
                    FromXml<KMString>(element, ref disregardNames, ref namesUsedInGenerator);
                    break;
                default:
                    throw new SELDAZOObjectDesignerException("FormatMustBeSpecified");
            }
        }

        private void FromXml<TSerialization>(XmlElement element, ref List<string> disregardNames, ref List<string> namesUsedInGenerartor) where TSerialization : IStringInitialize, new()
        {
            // Resetting first means any property missing from the XML keeps its default rather
            // than a value left over from before.
            Reset();
            foreach (XmlAttribute attribute in element.Attributes)
            {
                if (attribute.Name == "InternalName")
                {
                    // The stored name, the node Id and the disregard list all get the name
                    // returned by GetNewInternalName, so later elements in this batch cannot
                    // receive it again.
                    string internalName = _Node.FormDesignerPart.GetNewInternalName(attribute.Value, disregardNames);
                    if (!SetPropertyValueString<TSerialization>(attribute.Name, internalName))
                        throw new SELDAZOObjectDesignerException("Signal invalid value when deserializing.");
                    _Node.Id = internalName;
                    disregardNames.Add(internalName);
                }
                else if (attribute.Name == "InternalNameUsedInGenerator")
                {
                    string internalNameUsedInGenerator = attribute.Value;
                    // An empty value is stored unchanged; an invalid non-empty name is cleared to
                    // empty instead of failing, and a valid one is recorded so that later elements
                    // are checked against it.
                    if (!string.IsNullOrEmpty(attribute.Value))
                    {
                        if (!_Node.FormDesignerPart.IsValidInternalNameUsedInGenerator(attribute.Value, namesUsedInGenerartor))
                            internalNameUsedInGenerator = string.Empty;
                        else
                            namesUsedInGenerartor.Add(internalNameUsedInGenerator);
                    }

                    if (!SetPropertyValueString<TSerialization>(attribute.Name, internalNameUsedInGenerator))
                       throw new SELDAZOObjectDesignerException("Signal invalid value when deserializing.");
                }
                else
                {
                    // All other attributes are best effort: a false result is ignored and any
                    // exception is swallowed, so a bad or unknown attribute leaves its value from
                    // Reset.
                    try
                    {
                        SetPropertyValueString<TSerialization>(attribute.Name, attribute.Value);
                    }
                    catch { }
                }
            }

            // Called only after every attribute has been applied.
            EndDeserialization();
        }

        /// <summary>
        /// After the base reset clears the values, the model and KB object are set again, so a
        /// reset node stays tied to its part's KB object.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            SetBasicProperties(_Node.FormDesignerPart.KBObject);
        }

        internal bool SELDAZOValidateState(OutputMessages output)
        {
            // Property checks run only when the base state check passes. Every browsable
            // descriptor whose current value fails IsValidValue adds an error located at this node
            // and that property, so all invalid properties are reported, not just the first one.
            bool result = ValidateState(output);
            if (result)
            {
                foreach (var item in GetProperties())
                {
                    var propertyDesc = item as PropertySpecDescriptor;

                    if (propertyDesc != null && propertyDesc.IsBrowsable)
                    {
                        object value = propertyDesc.GetValue(this);
                        if (!propertyDesc.IsValidValue(value))
                        {
                            result = false;
                            output.Add(new OutputError(Jalnora.Common.Properties.Resources.Messages.FormatPropertyInvalidValue(value, propertyDesc.DisplayName),
                                new FormDesignerPosition(Node, propertyDesc.Name)));
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Counts the property definitions, whether or not a value has been set for each one.
        /// </summary>
        public int Count
        {
            get { return PropDefinitionCollection.Count; }
        }
    }
}
