/*
 * Keeps a designer node's property set and moves it to and from XML. Store format goes through
 * StringStorage, while import/export and clipboard go through KMString. Each serialized property
 * becomes one XML attribute on the node's element. Reading first resets the properties, which puts
 * back the model and KB object of the node's designer part. It then applies the attributes one by
 * one, giving InternalName a name not yet taken and checking generator names, and finishes with
 * EndDeserialization.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

using Jalnora.Architecture.Common.Objects;

using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Common.Storage;
using Jalnora.Common.TypeConverter;

using Jalnora.SELDAZO.ObjectDesigner.Exception;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
	public partial class BaseDesignerNodeAttributes : PropertiesObject, IDescriptive
	{
		/// <summary>
		/// Sets the model and KB object silently and then puts back the earlier IsPristine value,
		/// so these base values never count as a user change.
		/// </summary>
		private void SetBasicProperties(KBObject kbObject)
		{
			bool bUsePristine = IsPristine;
			{
				SilentSetPropertyValue("Model", kbObject.Model);
				SilentSetPropertyValue("GeneXusObject", kbObject);
				IsPristine = bUsePristine;
			}
		}

		public BaseDesignerNode Node
		{
			get
			{ return _Node; }
		}

		[Browsable(false)]
		public virtual string Description
		{
			// Both the description and the Type come from the node itself: its internal caption
			// here and its name below.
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
		/// Any format value other than the three listed throws instead of writing nothing.
		/// </summary>
		internal void ToXml(XmlElement element, FormDesignerPart.SerializationFormat format)
		{
			switch (format)
			{
				case FormDesignerPart.SerializationFormat.Store:
					// ReadOnly attributes are not serializaed when storing.
					ToXml<StringStorage>(element, null);
					break;
				case FormDesignerPart.SerializationFormat.ImportExport:
					// ReadOnly attributes ARE serializaed when exporting / VerifyReadOnly=false.
					ToXml<KMString>(element, null);
					break;
				case FormDesignerPart.SerializationFormat.Clipboard:
					// ReadOnly attributes ARE serializaed when copying to the clipboard / VerifyReadOnly=false.
					ToXml<KMString>(element, null);
					break;
				default:
					throw new SELDAZOObjectDesignerException("FormatMustBeSpecified");
			}
		}

		/// <summary>
		/// SerializedProperties, given no filter, decides which properties are written and their
		/// string form from TSerialization.
		/// </summary>
		private void ToXml<TSerialization>(XmlElement element, ISerializerFilter serializerFilter) where TSerialization : IStringInitialize, new()
		{
			foreach (StringProperty prop in SerializedProperties<TSerialization>(serializerFilter))
			{
				// Only non-null nodes are kept; attributes go onto the element and any other node
				// kind is added as a child.
				XmlNode xmlNode = AttributeToXml(element.OwnerDocument, prop);
				if (xmlNode != null)
				{
					if (xmlNode is XmlAttribute)
						element.Attributes.Append((XmlAttribute)xmlNode);
					else
						element.AppendChild(xmlNode);
				}
			}
		}

		private XmlNode AttributeToXml(XmlDocument document, StringProperty prop)
		{
			// The property name becomes the attribute name as it is, so it must be a valid XML
			// name or CreateAttribute throws.
			XmlAttribute xmlAttribute = document.CreateAttribute(prop.Name);
			xmlAttribute.Value = prop.Value;
			return xmlAttribute;
		}

		internal void FromXml(XmlElement element, FormDesignerPart.SerializationFormat format, ref List<string> disregardNames, ref List<string> namesUsedInGenerator, bool setDirty)
		{
			switch (format)
			{
				case FormDesignerPart.SerializationFormat.Store:
					// ReadOnly attributes are not serializaed when storing, but they must be set when deserializing from a lnx.
					FromXml<StringStorage>(element, ref disregardNames, ref namesUsedInGenerator);
					break;
				case FormDesignerPart.SerializationFormat.ImportExport:
					// ReadOnly attributes ARE serializaed when exporting / VerifyReadOnly=false.
					FromXml<KMString>(element, ref disregardNames, ref namesUsedInGenerator);
					break;
				case FormDesignerPart.SerializationFormat.Clipboard:
					// ReadOnly attributes ARE serializaed when copying to the clipboard / VerifyReadOnly=false.
					FromXml<KMString>(element, ref disregardNames, ref namesUsedInGenerator);
					break;
				default:
					throw new SELDAZOObjectDesignerException("FormatMustBeSpecified");
			}
		}

		/// <summary>
		/// The two ref lists are shared with the caller, so names taken by earlier nodes in the
		/// same load stay known to later ones.
		/// </summary>
		private void FromXml<TSerialization>(XmlElement element, ref List<string> disregardNames, ref List<string> namesUsedInGenerartor) where TSerialization : IStringInitialize, new()
		{
			// Resetting first means attributes missing from the XML keep their defaults rather
			// than values left over from before.
			Reset();
			foreach (XmlAttribute xmlAttribute in element.Attributes)
			{
				if (xmlAttribute.Name == "InternalName")
				{
					// The new name is stored as the property and as the node Id, then added to
					// disregardNames so no later node in this load gets it.
					string internalName = _Node.FormDesignerPart.GetNewInternalName(xmlAttribute.Value, disregardNames);
					if (!SetPropertyValueString<TSerialization>(xmlAttribute.Name, internalName))
						throw new SELDAZOObjectDesignerException("Signal invalid value when deserializing.");
					_Node.Id = internalName;
					disregardNames.Add(internalName);
				}
				else if (xmlAttribute.Name == "InternalNameUsedInGenerator")
				{
					string value = xmlAttribute.Value;
					// An empty value is stored unchanged; a non-empty one the part rejects against
					// names already collected is stored as empty, otherwise it is recorded.
					if (! string.IsNullOrEmpty(xmlAttribute.Value))
					{
						if (_Node.FormDesignerPart.IsValidInternalNameUsedInGenerator(xmlAttribute.Value, namesUsedInGenerartor))
							namesUsedInGenerartor.Add(value);
						else
							value = string.Empty;
					}
					// Unlike ordinary attributes, a failed set here stops the load with an
					// exception.
					if (!SetPropertyValueString<TSerialization>(xmlAttribute.Name, value))
						throw new SELDAZOObjectDesignerException("Signal invalid value when deserializing.");
				}
				else
				{
					try
					{
						// The result is ignored and errors are swallowed, so unknown or outdated
						// attributes don't stop the rest from loading.
						SetPropertyValueString<TSerialization>(xmlAttribute.Name, xmlAttribute.Value);
					}
					catch	{}// exceptions are ignored here because of backward serialization
				}
			}
			EndDeserialization();
		}

		public override void Reset()
		{
			base.Reset();
			SetBasicProperties(_Node.FormDesignerPart.KBObject);
		}

		/// <summary>
		/// If the base check fails, values are not checked. Otherwise every browsable spec property
		/// with an invalid value adds its own error at the node and property and makes the result
		/// false.
		/// </summary>
		internal bool SELDAZOValidateState(OutputMessages output)
		{
			bool isValid = ValidateState(output);
			if (isValid)
			{
				foreach (PropertyDescriptor propertyDescriptor in this.GetProperties())
				{
					object propertyValue = null;
					if ((propertyDescriptor is PropertyManager.PropertySpecDescriptor) && (propertyDescriptor.IsBrowsable))
					{
						PropertyManager.PropertySpecDescriptor prop = propertyDescriptor as PropertyManager.PropertySpecDescriptor;
						if(prop != null)
							propertyValue = prop.GetValue(this);

						if (!prop.IsValidValue(propertyValue))
						{
							isValid = false;
							output.Add(new OutputError(Resources.Messages.FormatPropertyInvalidValue(propertyValue, prop.DisplayName), new FormDesignerPosition(Node, prop.Name)));
						}
					}
				}
			}
			return isValid;
		}

		public int Count
		{
			// Counts property definitions, not the values that have been set.
			get { return this.PropDefinitionCollection.Count; }
		}
	} //End class BaseDesignerNodeAttributes
} //End namespace Jalnora.SELDAZO.ObjectDesigner.UDM
