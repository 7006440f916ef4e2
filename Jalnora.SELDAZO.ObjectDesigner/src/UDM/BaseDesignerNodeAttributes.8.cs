/*
 * Reads and writes a designer node's property set as XML attributes and checks that its property
 * values are valid. The format picks the string serialization type: StringStorage for Storage and
 * KMString for ImportExport and Clipboard. Loading first resets the properties, which puts the
 * model and knowledge base object back, and then applies each attribute. Internal names are
 * checked against the caller's `ref` lists and added to them, so later calls that get the same
 * lists see the names taken here.
 */
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Exception;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
	public partial class BaseDesignerNodeAttributes : PropertiesObject, IDescriptive
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetBasicProperties(Jalnora.Architecture.Common.Objects.KBObject kbObject)
		{
			// IsPristine is saved and then restored, so setting these two basic properties does
			// not count as a user change.
			bool isPristine = IsPristine;
			SilentSetPropertyValue("Model", kbObject.Model);
			SilentSetPropertyValue("GeneXusObject", kbObject);
			IsPristine = isPristine;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ToXml(XmlElement element, FormDesignerPart.SerializationFormat format)
		{
			// ImportExport and Clipboard share the KMString form, and any other format value
			// throws.
			switch (format)
			{
				case FormDesignerPart.SerializationFormat.Storage:
					ToXml<StringStorage>(element, null);
					break;
				case FormDesignerPart.SerializationFormat.ImportExport:
				case FormDesignerPart.SerializationFormat.Clipboard:
					ToXml<KMString>(element, null);
					break;
				default:
					throw new SELDAZOObjectDesignerException("FormatMustBeSpecified");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ToXml<TSerialization>(XmlElement element, ISerializerFilter serializerFilter) where TSerialization : IStringInitialize, new()
		{
			// A null node is skipped, an attribute is added to the element, and any other node is
			// appended as a child.
			foreach (StringProperty prop in base.SerializedProperties<TSerialization>(serializerFilter))
			{
				XmlNode node = AttributeToXml(element.OwnerDocument, prop);
				if (node == null)
				{
					continue;
				}
				if (node is XmlAttribute)
				{
					element.Attributes.Append((XmlAttribute)node);
					continue;
				}
				element.AppendChild(node);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private XmlNode AttributeToXml(XmlDocument document, StringProperty prop)
		{
			// The property name becomes the attribute name, and its string value becomes the
			// attribute value.
			XmlNode parentNode = document.CreateAttribute(prop.Name);
			parentNode.Value = prop.Value;
			return parentNode;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void FromXml(XmlElement element, FormDesignerPart.SerializationFormat format, ref List<string> disregardNames, ref List<string> namesUsedInGenerator, bool setDirty)
		{
			switch (format)
			{
				case FormDesignerPart.SerializationFormat.Storage:
					FromXml<StringStorage>(element, ref disregardNames, ref namesUsedInGenerator);
					break;
				case FormDesignerPart.SerializationFormat.ImportExport:
				case FormDesignerPart.SerializationFormat.Clipboard:
					FromXml<KMString>(element, ref disregardNames, ref namesUsedInGenerator);
					break;
				default:
					throw new SELDAZOObjectDesignerException("FormatMustBeSpecified");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FromXml<TSerialization>(XmlElement element, ref List<string> disregardNames, ref List<string> namesUsedInGenerartor) where TSerialization : IStringInitialize, new()
		{
			// Reset runs before any attribute is read, so a property with no attribute in the XML
			// keeps its default value.
			Reset();
			foreach (XmlAttribute attr in element.Attributes)
			{
				if (attr.Name == "InternalName")
				{
					// GetNewInternalName gets the names already taken, so it may return a
					// different name from the stored one. That result becomes the node Id and is
					// added to disregardNames so that later nodes avoid it.
					string name = _Node.FormDesignerPart.GetNewInternalName(attr.Value, disregardNames);
					if (!SetPropertyValueString<TSerialization>(attr.Name, name))
					{
						throw new SELDAZOObjectDesignerException("Signal invalid value when deserializing.");
					}
					_Node.Id = name;
					disregardNames.Add(name);
					continue;
				}
				if (attr.Name == "InternalNameUsedInGenerator")
				{
					string internalName = attr.Value;
					// A non-empty generator name is kept only if
					// IsValidInternalNameUsedInGenerator accepts it against the names already
					// used; otherwise it is stored as empty. An accepted name is recorded in the
					// list.
					if (!string.IsNullOrEmpty(attr.Value))
					{
						if (!_Node.FormDesignerPart.IsValidInternalNameUsedInGenerator(attr.Value, namesUsedInGenerartor))
						{
							internalName = string.Empty;
						}
						else
						{
							namesUsedInGenerartor.Add(internalName);
						}
					}
					if (!SetPropertyValueString<TSerialization>(attr.Name, internalName))
					{
						throw new SELDAZOObjectDesignerException("Signal invalid value when deserializing.");
					}
					continue;
				}
				// Exceptions from any other attribute are swallowed, so an unknown or bad
				// attribute does not stop the rest from loading.
				try
				{
					SetPropertyValueString<TSerialization>(attr.Name, attr.Value);
				}
				catch
				{
				}
			}
			// EndDeserialization runs once, after every attribute has been applied.
			EndDeserialization();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Reset()
		{
		    base.Reset();
            // The basic properties come from the knowledge base object of the node's form designer
            // part.
            SetBasicProperties((Jalnora.Architecture.Common.Objects.KBObject)this.Node.FormDesignerPart.KBObject);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool SELDAZOValidateState(OutputMessages output)
		{
			// The per-property checks run only when base validation passes. The loop does not stop
			// at the first failure, so every invalid browsable property adds its own error.
			bool isValid = base.ValidateState(output);
			if (isValid)
			{
				Jalnora.Common.Properties.PropertyManager.PropertySpecDescriptor propSpec = null;
				object objValue = null;
				IEnumerator propColEnum = GetProperties().GetEnumerator();
				try
				{
					while (propColEnum.MoveNext())
					{
						PropertyDescriptor prop = (PropertyDescriptor)propColEnum.Current;
						if (!prop.IsBrowsable)
						{
							continue;
						}
						propSpec = prop as Jalnora.Common.Properties.PropertyManager.PropertySpecDescriptor;
						if (propSpec == null)
						{
							continue;
						}
						objValue = propSpec.GetValue(this);
						if (propSpec.IsValidValue(objValue))
						{
							continue;
						}
						// The error position names this node and the property, so a message can
						// point to that property.
						output.Add(new OutputError(Jalnora.Common.Properties.Resources.Messages.FormatPropertyInvalidValue(objValue, propSpec.DisplayName), new IPosition[] { new FormDesignerPosition(Node, propSpec.Name) }));
						isValid = false;
					}
				}
				finally
				{
					// The enumerator is disposed by hand when it supports IDisposable, just as a
					// foreach loop would do.
					IDisposable disposable = propColEnum as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
			}
			return isValid;
		}

		public int Count
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// This counts the property definitions, not the values that have been set.
				return PropDefinitionCollection.Count;
			}
		}

		public BaseDesignerNode Node
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _Node;
			}
		}

		[Browsable(false)]
		public virtual string Description
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Description gives the node's internal caption, and Type gives the node's name.
				return (string)_Node.InternalCaption;
			}
		}

		[Browsable(false)]
		public virtual bool IsReadOnly
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return false;
			}
		}

		[Browsable(false)]
		public virtual string Type
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (string)_Node.Name;
			}
		}
	}
}
