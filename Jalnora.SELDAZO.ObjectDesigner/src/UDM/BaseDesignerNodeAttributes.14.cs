/*
 * Holds the property bag of a designer node and writes and reads its string properties as XML
 * attributes. ToXml and FromXml choose a string storage type from the serialization format, then
 * their generic overloads walk the serialized properties or the element's attributes. FromXml
 * first resets the bag, which sets Model and GeneXusObject again from the owning part's KBObject.
 * It then sets each attribute, giving InternalName and InternalNameUsedInGenerator special
 * handling. SELDAZOValidateState adds per-property value checks after the base validation.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Common.Properties.PropertyManager;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Exception;
using Artech.Common.Properties.AttributeManager;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
	public partial class BaseDesignerNodeAttributes : PropertiesObject, IDescriptive
	{
		#region Constructors
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetBasicProperties(KBObject kbObject)
        {
            // Saves IsPristine and puts it back afterwards, so setting the two base properties
            // leaves the pristine flag as it was.
            bool isPristine = IsPristine;
            SilentSetPropertyValue("Model", kbObject.Model);
            SilentSetPropertyValue("GeneXusObject", kbObject);
            IsPristine = isPristine;
        }
        #endregion

		public BaseDesignerNode Node
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _Node; }
		}
		#region IDescriptive Members

		/// <summary>
		/// Description and Type come from the node's InternalCaption and Name, and IsReadOnly is
		/// always false.
		/// </summary>
		[Browsable(false)]
		public virtual string Description
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Node.InternalCaption; }
		}

		[Browsable(false)]
		public virtual bool IsReadOnly
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return false; }
		}

		[Browsable(false)]
		public virtual string Type
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Node.Name; }
		}

		#endregion

		#region Serialization

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ToXml(XmlElement element, FormDesignerPart.SerializationFormat format)
		{
			// Save uses StringStorage, while Clipboard and ImportExport both use KMString; any
			// other format value throws.
			switch (format)
			{
				case FormDesignerPart.SerializationFormat.Save:
					ToXml<StringStorage>(element, null);
					break;
				case FormDesignerPart.SerializationFormat.Clipboard:
					ToXml<KMString>(element, null);
					break;
				case FormDesignerPart.SerializationFormat.ImportExport:
					ToXml<KMString>(element, null);
					break;
				default:
					throw new SELDAZOObjectDesignerException("FormatMustBeSpecified");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ToXml<TSerialization>(XmlElement element, ISerializerFilter serializerFilter) where TSerialization : IStringInitialize, new()
		{
			// A null filter is passed on to SerializedProperties, and each property it yields goes
			// through AttributeToXml.
			foreach (StringProperty sp in SerializedProperties<TSerialization>(serializerFilter))
			{
				XmlNode xmlNode = this.AttributeToXml(element.OwnerDocument,
																				sp);
				// AttributeToXml always returns an XmlAttribute, so every property ends up in
				// element.Attributes.
				if (xmlNode != null)
				{
					if (xmlNode is XmlAttribute)
						element.Attributes.Append((XmlAttribute)xmlNode);
					else
						element.AppendChild(xmlNode);
				}
			}

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private XmlNode AttributeToXml(XmlDocument document, StringProperty prop)
		{
			// The attribute is created from the element's owner document so it can be appended to
			// that element.
			XmlNode xmlNode = document.CreateAttribute(prop.Name);
			xmlNode.Value = prop.Value;
			return xmlNode;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void FromXml(XmlElement element, FormDesignerPart.SerializationFormat format, ref System.Collections.Generic.List<string> disregardNames, ref System.Collections.Generic.List<string> namesUsedInGenerator, bool setDirty)
		{
			switch (format)
			{
				case FormDesignerPart.SerializationFormat.Save:
					FromXml<StringStorage>(element, ref disregardNames, ref namesUsedInGenerator);
					break;
				case FormDesignerPart.SerializationFormat.Clipboard:
					FromXml<KMString>(element, ref disregardNames, ref namesUsedInGenerator);
					break;
				case FormDesignerPart.SerializationFormat.ImportExport:
					FromXml<KMString>(element, ref disregardNames, ref namesUsedInGenerator);
					break;
				default:
					throw new SELDAZOObjectDesignerException("FormatMustBeSpecified");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FromXml<TSerialization>(XmlElement element, ref System.Collections.Generic.List<string> disregardNames, ref System.Collections.Generic.List<string> namesUsedInGenerartor) where TSerialization : IStringInitialize, new()
		{
			// Cleans up the node that is being desterilized:
			Reset();
			// Attributes are applied in document order, after Reset has restored the defaults.
			foreach (XmlAttribute attr in element.Attributes)
			{
				if (attr.Name == "InternalName")
				{
					// The stored name is the one GetNewInternalName returns, not the raw attribute
					// value. It also becomes the node's Id and is added to disregardNames, so
					// later nodes in the same load are checked against it.
					string internalName = Node.FormDesignerPart.GetNewInternalName(attr.Value, disregardNames);
					if (!SetPropertyValueString<TSerialization>(attr.Name, internalName))
						throw new SELDAZOObjectDesignerException("Signal invalid value when deserializing.");

					Node.Id = internalName;
					disregardNames.Add(internalName);
					continue;
				}
				
				if (attr.Name == "InternalNameUsedInGenerator")
				{
					string newValue = attr.Value;
					// An empty value is stored as is. A non-empty value that the part rejects
					// against namesUsedInGenerartor is stored as empty. An accepted value is added
					// to that list.
					if (!String.IsNullOrEmpty(attr.Value))
					{
						if (!Node.FormDesignerPart.IsValidInternalNameUsedInGenerator(attr.Value, namesUsedInGenerartor))
							newValue = string.Empty;
						else
							namesUsedInGenerartor.Add(newValue);
					}

					if (!SetPropertyValueString<TSerialization>(attr.Name,newValue))
						throw new SELDAZOObjectDesignerException("Signal invalid value when deserializing.");

					continue;
				}

				// For every other attribute, exceptions are swallowed and the return value is
				// ignored, so an unknown or invalid attribute leaves its property at the reset
				// default.
				try
				{
					SetPropertyValueString<TSerialization>(attr.Name, attr.Value);
				}
				catch
				{
				}
			}
			EndDeserialization();
		}

		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Reset()
		{
			// After the base reset, Model and GeneXusObject are set again from the part's KBObject
			// without changing IsPristine.
			base.Reset();
			SetBasicProperties(Node.FormDesignerPart.KBObject);
		}

		#region Validation
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool SELDAZOValidateState(OutputMessages output)
		{
			bool valid = base.ValidateState(output);
			// Per-property checks run only if the base validation passed.
			if (valid)
				foreach (System.ComponentModel.PropertyDescriptor property in this.GetProperties())
				{
					PropertyManager.PropertySpecDescriptor descriptor = property as PropertyManager.PropertySpecDescriptor;
					// Only browsable PropertySpecDescriptor properties are checked.
					if (descriptor == null || !property.IsBrowsable)
						continue;

					object value = property.GetValue(this);
					if (!descriptor.IsValidValue(value))
					{
						// Every invalid value adds its own error, positioned at this node and the
						// property name, so one pass reports them all.
						output.Add(new OutputError(Jalnora.Common.Properties.Resources.Messages.FormatPropertyInvalidValue(value, descriptor.DisplayName), new FormDesignerPosition(Node, property.Name)));
						valid = false;
					}
				}
			return valid;
		}
		#endregion

		/// <summary>
		/// Counts the property definitions, not the values that are set.
		/// </summary>
		public int Count
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return PropDefinitionCollection.Count; }
		}
	}
}
