/*
 * Keeps a designer node's properties and moves them to and from XML attributes, with the
 * serialization format picking the string conversion used. Writing adds one attribute per
 * serialized property to the given element. Reading first resets the properties and reapplies the
 * model and object, then sets each attribute by name. Internal names read back are checked against
 * lists the caller passes in and keeps across calls, so that nodes loaded together do not clash.
 * Validation runs the base check, then each browsable property's own value check.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using Artech.Common.Framework;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Errors;
using Jalnora.SELDAZO.ObjectDesigner.Exception;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structs;
using System.ComponentModel;
using Artech.Common.Properties.PropertyManager;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
	public partial class BaseDesignerNodeAttributes : PropertiesObject, IDescriptive
	{
		private void SetBasicProperties(KBObject kbObject)
		{
			// Setting the model and object should not mark the properties as edited, so the
			// pristine flag is saved here and put back after the two silent sets.
			bool isPristine = IsPristine;
			SilentSetPropertyValue("Model", kbObject.Model);
			SilentSetPropertyValue("GeneXusObject", kbObject);
			IsPristine = isPristine;
		}

		public BaseDesignerNode Node { get { return _Node; } }

        [Browsable(false)]
        public virtual string Description
		{
			get
			{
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
			// Storage uses the StringStorage conversion, while import/export and clipboard share
			// KMString. Any other format value throws.
			if (format == FormDesignerPart.SerializationFormat.Storage)
				ToXml<StringStorage>(element, null);
			else if (format == FormDesignerPart.SerializationFormat.ImportExport || format == FormDesignerPart.SerializationFormat.Clipboard)
				ToXml<KMString>(element, null);
			else
				throw new K2BObjectDesignerException("FormatMustBeSpecified");
		}

		private void ToXml<TSerialization>(XmlElement element, ISerializerFilter serializerFilter) where TSerialization : IStringInitialize, new()
		{
            foreach (StringProperty prop in this.SerializedProperties<TSerialization>(serializerFilter))
            {
                // Each property becomes an attribute named after the property, created on the
                // element's own document.
                XmlNode n = AttributeToXml(element.OwnerDocument, prop);
                if (n != null)
                {
                    if (n is XmlAttribute)
                        element.Attributes.Append((XmlAttribute)n);
                    else
                        element.AppendChild(n);
                }
            }
		}

		private XmlNode AttributeToXml(XmlDocument document, StringProperty prop)
		{
			XmlAttribute xmlAtt = document.CreateAttribute(prop.Name);
			xmlAtt.Value = prop.Value;
			return xmlAtt;
		}


		internal void FromXml(XmlElement element, FormDesignerPart.SerializationFormat format, ref List<string> disregardNames, ref List<string> namesUsedInGenerator, bool setDirty)
		{
			if (format == FormDesignerPart.SerializationFormat.Storage)
				FromXml<StringStorage>(element, ref disregardNames, ref namesUsedInGenerator);
			else if (format == FormDesignerPart.SerializationFormat.ImportExport || format == FormDesignerPart.SerializationFormat.Clipboard)
				FromXml<KMString>(element, ref disregardNames, ref namesUsedInGenerator);
			else
				throw new K2BObjectDesignerException("FormatMustBeSpecified");
		}

		private void FromXml<TSerialization>(XmlElement element, ref List<string> disregardNames, ref List<string> namesUsedInGenerartor) where TSerialization : IStringInitialize, new()
		{
			// Reset clears earlier values and sets Model and GeneXusObject again before any
			// attribute is read. Properties missing from the XML therefore end at their defaults.
			Reset();
			foreach (XmlAttribute att in element.Attributes)
			{
				if (att.Name == "InternalName")
				{
					// The stored name may be replaced by one the form part returns given
					// disregardNames. The node's Id follows the new name, and the list grows so
					// later nodes in the same load avoid it.
					string newName = _Node.FormDesignerPart.GetNewInternalName(att.Value, disregardNames);
					if (!SetPropertyValueString<TSerialization>(att.Name, newName))
						throw new K2BObjectDesignerException("Signal invalid value when deserializing.");
					_Node.Id = newName;
					disregardNames.Add(newName);
				}
				else if (att.Name == "InternalNameUsedInGenerator")
				{
					string newName = att.Value;
					// An empty generator name is kept as it is. A non-empty name the form part
					// rejects is cleared to empty instead of failing. An accepted name is
					// recorded, so a second node carrying it gets cleared.
					if (!String.IsNullOrEmpty(att.Value))
					{
						if (!_Node.FormDesignerPart.IsValidInternalNameUsedInGenerator(att.Value, namesUsedInGenerartor))
							newName = String.Empty;
						else
							namesUsedInGenerartor.Add(newName);
					}
					if (!SetPropertyValueString<TSerialization>(att.Name, newName))
						throw new K2BObjectDesignerException("Signal invalid value when deserializing.");
				}
				else
				{
					// Other attributes are applied best effort. The result is ignored and any
					// exception is swallowed, so an attribute naming a property that is no longer
					// defined is simply skipped.
					try
					{
						SetPropertyValueString<TSerialization>(att.Name, att.Value);
					}
					catch { } //some properties doesnt exist anymore
				}
			}
			EndDeserialization();
		}


        public override void Reset()
		{
            base.Reset();
			SetBasicProperties(Node.FormDesignerPart.KBObject);
        }


		internal bool K2BValidateState(OutputMessages output)
		{
			// If the base validation fails, the method returns at once and no per-property errors
			// are added.
			if (!ValidateState(output))
				return false;

            bool result = true;
            foreach (PropertyDescriptor descriptor in GetProperties())
            {
                if (descriptor.IsBrowsable)
                {
                    PropertySpecDescriptor pDesc = descriptor as PropertySpecDescriptor;
                    if (pDesc == null)
                        continue;

                    object propertyValue = pDesc.GetValue(this);

                    if (pDesc.IsValidValue(propertyValue))
                        continue;

                    // Each bad value adds an error placed at this node and property name. The loop
                    // keeps going, so every invalid browsable spec property is reported in one
                    // pass.
                    output.Add(new OutputError(Resources.Messages.FormatPropertyInvalidValue(propertyValue, pDesc.DisplayName), new FormDesignerPosition(Node, pDesc.Name)));
                    result = false;
                }
            }
            return result;
		}

		public int Count
		{
			// Counts the property definitions, not the values that have been set.
			get { return PropDefinitionCollection.Count; }
		}
	}
}
