/*
 * Backs the properties of a designer node, seeds its Model and GeneXusObject properties from the
 * part's KB object, and round-trips property values through XML attributes. The format picks the
 * string storage type: ImportExport and Clipboard use KMString, Default uses StringStorage, and
 * any other value throws. Reading XML first resets to defaults, then applies each attribute and
 * gives InternalName and InternalNameUsedInGenerator values that are not already taken. Validation
 * runs the base check, then each browsable property's own value check.
 */
using System;
using System.Collections.Generic;
using Artech.Common.Framework;
using Artech.Common.Framework.Commands;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Exception;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
	public partial class BaseDesignerNodeAttributes : PropertiesObject, IDescriptive
	{
        private void SetBasicProperties(KBObject kbObject)
        {
            // The pristine flag is saved and restored so that seeding these two properties does
            // not count as a user change.
            bool isPristine = IsPristine;
            SilentSetPropertyValue("Model", kbObject.Model);
            SilentSetPropertyValue("GeneXusObject", kbObject);
            IsPristine = isPristine;
        }

        public BaseDesignerNode Node
        {
            get { return _Node; }
        }

        [System.ComponentModel.Browsable(false)]
        public virtual string Description
        {
            // The description shown for the node is its internal caption, while Type reports the
            // node's name.
            get { return _Node.InternalCaption; }
        }

        [System.ComponentModel.Browsable(false)]
        public virtual bool IsReadOnly
        {
            get { return false; }
        }

        [System.ComponentModel.Browsable(false)]
        public virtual string Type
        {
            get { return _Node.Name; }
        }
        
        internal void ToXml(XmlElement element, FormDesignerPart.SerializationFormat format)
        {
            switch (format)
            {
                case FormDesignerPart.SerializationFormat.ImportExport:
                case FormDesignerPart.SerializationFormat.Clipboard:
                    // No serializer filter is passed, so the selection of properties is left to
                    // SerializedProperties with a null filter.
                    ToXml<KMString>(element, null);
                    break;
                case FormDesignerPart.SerializationFormat.Default:
                    ToXml<StringStorage>(element, null);
					break;
                default:
                    throw new SELDAZOObjectDesignerException("FormatMustBeSpecified");
            }
        }

		private void ToXml<TSerialization>(XmlElement element, ISerializerFilter serializerFilter) where TSerialization : IStringInitialize, new()
		{
			foreach (StringProperty prop in SerializedProperties<TSerialization>(serializerFilter))
			{
				XmlNode node = AttributeToXml(element.OwnerDocument, prop);
				if (node != null)
				{
					// Attributes go onto the element's attribute list, and any other node kind is
					// appended as a child element.
					if (node is XmlAttribute)
						element.Attributes.Append((XmlAttribute)node);
					else
						element.AppendChild(node);
				}
			}
		}

		private XmlNode AttributeToXml(XmlDocument document, StringProperty prop)
		{
			XmlAttribute attr = document.CreateAttribute(prop.Name);
			attr.Value = prop.Value;
			return attr;
		}

		/// <summary>
		/// The two name lists are passed by ref so that names taken by one node stay visible to the
		/// nodes read after it in the same operation.
		/// </summary>
		internal void FromXml(XmlElement element, FormDesignerPart.SerializationFormat format, ref List<string> disregardNames, ref List<string> namesUsedInGenerator, bool setDirty)
		{
			switch (format)
			{
				case FormDesignerPart.SerializationFormat.ImportExport:
				case FormDesignerPart.SerializationFormat.Clipboard:
					FromXml<KMString>(element, ref disregardNames, ref namesUsedInGenerator);
					break;
				case FormDesignerPart.SerializationFormat.Default:
					FromXml<StringStorage>(element, ref disregardNames, ref namesUsedInGenerator);
					break;
				default:
					throw new SELDAZOObjectDesignerException("FormatMustBeSpecified");
			}
		}
		
		private void FromXml<TSerialization>(XmlElement element, ref List<string> disregardNames, ref List<string> namesUsedInGenerartor) where TSerialization : IStringInitialize, new()
		{
			// Resetting first means any property absent from the XML keeps its default, and the
			// model and object properties are seeded again.
			Reset();
			foreach (XmlAttribute attr in element.Attributes)
			{
				if (attr.Name == "InternalName")
				{
					// The part picks an internal name from the stored one and the names already
					// taken. The result becomes the node's Id and is added to the list, so a later
					// node gets a different name.
					string internalName = _Node.FormDesignerPart.GetNewInternalName(attr.Value, disregardNames);
					if (!SetPropertyValueString<TSerialization>(attr.Name, internalName))
						throw new SELDAZOObjectDesignerException("Signal invalid value when deserializing.");
					_Node.Id = internalName;
					disregardNames.Add(internalName);
				}
				else if (attr.Name == "InternalNameUsedInGenerator")
				{
					string _newinternalNameUsedInGenerator = attr.Value;
                    // An empty name stays empty. A non-empty name that fails the part's check is
                    // cleared, and a valid one is recorded so that a later duplicate is cleared.
                    if (!string.IsNullOrEmpty(attr.Value))
                    {
                        if (!_Node.FormDesignerPart.IsValidInternalNameUsedInGenerator(attr.Value, namesUsedInGenerartor))
                            _newinternalNameUsedInGenerator = string.Empty;
                        else
                            namesUsedInGenerartor.Add(_newinternalNameUsedInGenerator);
                    }

					if (!SetPropertyValueString<TSerialization>(attr.Name, _newinternalNameUsedInGenerator))
						throw new SELDAZOObjectDesignerException("Signal invalid value when deserializing.");
				}
				else
				{
                    // For other attributes, a value that fails to parse is swallowed and a false
                    // result is ignored. Only the two name attributes throw on a rejected value.
                    try
                    {
                        SetPropertyValueString<TSerialization>(attr.Name, attr.Value);
                    }
                    catch
                    {
                        /*
                         * If an element cannot be parsed, we keep the default value.
                         */
                    }
                }
			}
            // Runs once, after every attribute has been applied.
            EndDeserialization();
		}

        public override void Reset()
        {
            base.Reset();
            // Defaults come from the base reset, and the model and object properties are then
            // reseeded from the part's KB object.
            SetBasicProperties(Node.FormDesignerPart.KBObject);
        }

        internal bool SELDAZOValidateState(OutputMessages output)
        {
            bool ok = ValidateState(output);

            // Per-property checks run only when the base validation passed. Every failing
            // browsable property adds its own error, positioned at this node and property, instead
            // of stopping at the first one.
            if (ok)
            {
				foreach (System.ComponentModel.PropertyDescriptor prop in GetProperties())
				{
					if (prop.IsBrowsable)
					{
						Jalnora.Common.Properties.PropertyManager.PropertySpecDescriptor propertySpecDescriptor
							= prop as Jalnora.Common.Properties.PropertyManager.PropertySpecDescriptor;
						if (propertySpecDescriptor == null)
							continue;
						object rightValue = propertySpecDescriptor.GetValue(this);
						if (!propertySpecDescriptor.IsValidValue(rightValue))
						{
							ok = false;
							output.Add(new OutputError(Resources.Messages.FormatPropertyInvalidValue(rightValue, propertySpecDescriptor.DisplayName),
								new FormDesignerPosition(Node, propertySpecDescriptor.Name)));
						}
					}
				}
            }
            return ok;
        }

        public int Count
        {
            // This counts property definitions, not the properties that hold values.
            get { return PropDefinitionCollection.Count; }
        }
    }
}
