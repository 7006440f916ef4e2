/*
 * Maps a designer node's property set to and from XML attributes and checks its property values.
 * ImportExport reads and writes values through KMString, Clipboard through StringStorage, and any
 * other format throws. Deserializing first calls Reset, which reseeds Model and GeneXusObject from
 * the owning KB object without changing the pristine flag. It then reads the attributes and uses
 * two caller-owned name lists to keep internal names distinct across every node loaded in one
 * pass.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Exception;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
    public partial class BaseDesignerNodeAttributes : PropertiesObject, IDescriptive
    {

        /// <summary>
        /// Seeds the two properties every node carries from the given KB object; Reset calls it, so
        /// they are restored after each reset.
        /// </summary>
        private void SetBasicProperties(KBObject kbObject)
        {
            bool bIsPristine = IsPristine;

            SilentSetPropertyValue("Model", kbObject.Model);
            SilentSetPropertyValue("GeneXusObject", kbObject);

            // Setting the basic properties must not change the pristine state.
            IsPristine = bIsPristine;
        }

        public BaseDesignerNode Node
        {
            get { return _Node; }
        }

        [Browsable(false)]
        public virtual string Description
        {
            get
            {
                // The description is the node's internal caption and the type is the node's name,
                // so both change with the node.
                return Node.InternalCaption;
            }
        }

        [Browsable(false)]
        public virtual bool IsReadOnly
        {
            get { return false; }
        }

        [Browsable(false)]
        public virtual string Type
        {
            get { return Node.Name; }
        }

        internal void ToXml(XmlElement element, FormDesignerPart.SerializationFormat format)
        {
            // The format picks the string conversion type used for property values; a format
            // outside these two cases throws.
            if (format == FormDesignerPart.SerializationFormat.ImportExport)
            {
                ToXml<KMString>(element);
            }
            else if (format == FormDesignerPart.SerializationFormat.Clipboard)
            {
                ToXml<StringStorage>(element);
            }
            else
            {
                throw new SELDAZOObjectDesignerException("FormatMustBeSpecified");
            }
        }

        private void ToXml<TSerialization>(XmlElement element, ISerializerFilter serializerFilter = null) where TSerialization : IStringInitialize, new()
        {
            // Each serialized property for the chosen string type, optionally narrowed by the
            // filter, is converted and attached to the element.
            foreach (StringProperty prop in SerializedProperties<TSerialization>(serializerFilter))
            {
                XmlNode xmlprop = AttributeToXml(element.OwnerDocument, prop);

                if (xmlprop != null)
                {
                    if (xmlprop is XmlAttribute)
                        element.Attributes.Append((XmlAttribute)xmlprop);
                    else
                        element.AppendChild(xmlprop);
                }
            }
        }

        private XmlNode AttributeToXml(XmlDocument document, StringProperty prop)
        {
            // The attribute is named after the property and holds its string value unchanged.
            XmlAttribute attribute = document.CreateAttribute(prop.Name);
            attribute.Value = prop.Value;
            return attribute;
        }

        internal void FromXml(XmlElement element, FormDesignerPart.SerializationFormat format, 
            ref List<string> disregardNames, ref List<string> namesUsedInGenerator, bool setDirty = true)
        {
            if (format == FormDesignerPart.SerializationFormat.ImportExport)
            {
                FromXml<KMString>(element, ref disregardNames, ref namesUsedInGenerator);
            }
            else if (format == FormDesignerPart.SerializationFormat.Clipboard)
            {
                FromXml<StringStorage>(element, ref disregardNames, ref namesUsedInGenerator);
            }
            else
            {
                throw new SELDAZOObjectDesignerException("FormatMustBeSpecified");
            }
        }

        private void FromXml<TSerialization>(XmlElement element, ref List<string> disregardNames, ref List<string> namesUsedInGenerartor) where TSerialization : IStringInitialize, new()
        {
            // Resetting first makes properties missing from the element fall back to defaults
            // instead of keeping earlier values.
            this.Reset();
            foreach (XmlAttribute attribute in element.Attributes)
            {
                if (attribute.Name == "InternalName")
                {
                    //Ensures Uniqueness of InternalNames
                    String internalName = _Node.FormDesignerPart.GetNewInternalName(attribute.Value, disregardNames);
                    if (!SetPropertyValueString<TSerialization>(attribute.Name, internalName))
                        throw new SELDAZOObjectDesignerException("Signal invalid value when deserializing.");
                    Node.Id = internalName;
                    disregardNames.Add(internalName);
                }
                else if (attribute.Name == "InternalNameUsedInGenerator")
                {
                    String internalNameUsedInGenerator = attribute.Value;
                    // An empty value skips the check and is stored as empty; a name rejected
                    // against namesUsedInGenerartor is cleared to empty; an accepted name is
                    // recorded for later nodes.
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
                    try
                    {
                        SetPropertyValueString<TSerialization>(attribute.Name, attribute.Value);
                    }
                    catch
                    {
                    }
            }

            // Runs once, only after every attribute has been applied.
            EndDeserialization();
        }

        public override void Reset()
        {
            base.Reset();
            // Requires Node, its FormDesignerPart and its KBObject to be set, since the base reset
            // clears the basic properties.
            this.SetBasicProperties(this.Node.FormDesignerPart.KBObject);
        }
 

        internal bool SELDAZOValidateState(OutputMessages output)
        {
            // The per-property checks run only if the base validation passes.
            bool ok = base.ValidateState(output);
            if (ok)
            {
                System.Collections.IEnumerator propEnumerator = base.GetProperties().GetEnumerator();
                try
                {
                    while (propEnumerator.MoveNext())
                    {
                        PropertyDescriptor entry = (PropertyDescriptor)propEnumerator.Current;
                        // Only browsable property spec descriptors are checked; others are
                        // skipped.
                        if (!entry.IsBrowsable)
                            continue;

                        PropertyManager.PropertySpecDescriptor p = entry as PropertyManager.PropertySpecDescriptor;
                        if (p != null)
                        {
                            Object val = p.GetValue(this);

                            // An invalid value adds one error pointing at this node and property,
                            // then the loop goes on, so every invalid property is reported in a
                            // single call.
                            if (!p.IsValidValue(val))
                            {
                                output.Add(new Jalnora.Common.Diagnostics.OutputError(Resources.Messages.FormatPropertyInvalidValue(val, p.DisplayName),
                                    new FormDesignerPosition(this.Node, p.Name)));
                                ok = false;
                                continue;
                            }
                        }
                    }
                }
                finally
                {
                    // The enumerator is disposed in the finally block when it is disposable, the
                    // same cleanup a foreach loop would do.
                    IDisposable disposable = propEnumerator as IDisposable;
                    if (disposable != null)
                        disposable.Dispose();
                }
            }
            return ok;
        }

        /// <summary>
        /// Counts property definitions, not the properties that get serialized.
        /// </summary>
        public int Count => PropDefinitionCollection.Count;
    }
}
