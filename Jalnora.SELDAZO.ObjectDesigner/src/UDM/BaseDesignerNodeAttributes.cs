/*
 * Holds the property values of one designer node and moves them to and from XML attributes. The
 * constructor and Reset both fill Model and GeneXusObject from the owning part's KB object. The
 * format picks how values are turned into strings: Internal uses StringStorage, while ImportExport
 * and Clipboard use KMString. Any other format throws. Loading resets the values, has the owning
 * part rename InternalName so it stays unique against the shared name lists, and then ends
 * deserialization.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using static Artech.Common.Properties.PropertyManager;
using Jalnora.SELDAZO.ObjectDesigner.Exception;

using Resources = Artech.Common.Properties.Resources;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
	#region BaseDesignerNodeAttributes

	public class BaseDesignerNodeAttributes : PropertiesObject, IDescriptive
	{
		private readonly BaseDesignerNode _Node;

		public BaseDesignerNodeAttributes(BaseDesignerNode node, 
			PropDefinitionCollection propDefCollection)
			:
			base(propDefCollection)
		{
			_Node = node;
			SetBasicProperties(node.FormDesignerPart.KBObject);
		}

		private void SetBasicProperties(KBObject kbObject)
		{
			// The pristine flag is saved and restored around the silent sets, so filling Model and
			// GeneXusObject never marks the attributes as changed.
			bool isPristine = base.IsPristine;
			base.SilentSetPropertyValue("Model", kbObject.Model);
			base.SilentSetPropertyValue("GeneXusObject", kbObject);
			base.IsPristine = isPristine;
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

		#region Serialization/Deserialization

		/// <summary>
		/// Serializes attributes as xml attributes.
		/// </summary>
		internal void ToXml(XmlElement element, FormDesignerPart.SerializationFormat format)
		{
			if (format == FormDesignerPart.SerializationFormat.Internal)
				ToXml<StringStorage>(element, null);
			else if (format == FormDesignerPart.SerializationFormat.ImportExport 
				|| format == FormDesignerPart.SerializationFormat.Clipboard)
				ToXml<KMString>(element, null);
			else
				throw new SELDAZOObjectDesignerException("FormatMustBeSpecified");
		}

		/// <summary>
		/// Each property that the base class picks for serialization is turned into a string
		/// through TSerialization and becomes one XML node on the element.
		/// </summary>
		private void ToXml<TSerialization>(XmlElement element, ISerializerFilter serializerFilter)
			where TSerialization : IStringInitialize, new()
		{
			foreach (StringProperty prop in SerializedProperties<TSerialization>(serializerFilter))
			{
				XmlNode item;
				if ((item = AttributeToXml(element.OwnerDocument, prop)) != null)
				{
					if (item is XmlAttribute)
						element.Attributes.Append((XmlAttribute)item);
					else
						element.AppendChild(item);
				}
			}
		}

		private XmlNode AttributeToXml(XmlDocument document, StringProperty prop)
		{
			XmlAttribute xmlAttributeNode = document.CreateAttribute(prop.Name);
			xmlAttributeNode.Value = prop.Value;
			return xmlAttributeNode;
		}

		internal void FromXml(XmlElement element, 
			FormDesignerPart.SerializationFormat format, 
			ref List<String> disregardNames, 
			ref List<String> namesUsedInGenerator, bool setDirty)
		{
			if (format == FormDesignerPart.SerializationFormat.Internal)
				FromXml<StringStorage>(element, ref disregardNames, ref namesUsedInGenerator);
			else if (format == FormDesignerPart.SerializationFormat.ImportExport 
				|| format == FormDesignerPart.SerializationFormat.Clipboard)
				FromXml<KMString>(element, ref disregardNames, ref namesUsedInGenerator);
			else
				throw new SELDAZOObjectDesignerException("FormatMustBeSpecified");
		}

		/// <summary>
		/// Reset runs first, so attributes missing from the XML fall back to their defaults plus
		/// Model and GeneXusObject. EndDeserialization runs once, after every attribute has been
		/// read.
		/// </summary>
		private void FromXml<TSerialization>(XmlElement element, 
			ref List<String> disregardNames, 
			ref List<String> namesUsedInGenerartor)
			where TSerialization : IStringInitialize, new()
		{
			Reset();
			foreach (XmlAttribute attr in element.Attributes)
			{
				if (attr.Name == "InternalName")
				{
					// The part derives the name from the stored one and avoids every name in
					// disregardNames. The chosen name is added to that list below, so when two
					// pasted nodes are loaded, the second cannot get the first one's name.
					string name = _Node.FormDesignerPart.GetNewInternalName(attr.Value, disregardNames);
					if (!SetPropertyValueString<TSerialization>(attr.Name, name))
						throw (new SELDAZOObjectDesignerException("Signal invalid value when deserializing."));
					// Protegerse del caso en que el nodo INTERNAL_NAME haya venido repetido.
					_Node.Id = name;
					disregardNames.Add(name);
				}
				else if (attr.Name == "InternalNameUsedInGenerator")
				{
					string name = attr.Value;
					// An empty value is stored as empty with no check. A non-empty value that the
					// part rejects is also stored as empty. An accepted value is recorded, so
					// later nodes in the same load see it as taken.
					if (!String.IsNullOrEmpty(attr.Value))
					{
						if(!_Node.FormDesignerPart.IsValidInternalNameUsedInGenerator(attr.Value, namesUsedInGenerartor))
						{
							name = string.Empty;//si el nombre existe pero no es valido entonces lo borro
						}
						else
						{
							namesUsedInGenerartor.Add(name);
						}
					}
					
					if (!SetPropertyValueString<TSerialization>(attr.Name, name))
						throw (new SELDAZOObjectDesignerException("Signal invalid value when deserializing."));
				}
				else
				{
					// Any exception from setting another attribute is swallowed, and loading goes
					// on with the next attribute.
					try
					{
						SetPropertyValueString<TSerialization>(attr.Name, attr.Value);
					}
					catch
					{
						// Lo podria setear en error y el diseñador podria seguir operando de igual manera.
					}
				}
			}
			EndDeserialization();
		}
		#endregion //Serialization/Deserialization

		public override void Reset()
		{
			// Filling the values again after the base reset keeps Model and GeneXusObject present
			// after every reset, including the one at the start of loading.
			base.Reset();

			SetBasicProperties(Node.FormDesignerPart.KBObject);
		}

		/// <summary>
		/// Hace la validacion usando el PropDefinitionCollection
		/// </summary>
		internal bool K2BValidateState(OutputMessages output)
		{
			// If the base validation fails, its result is returned at once and the per-property
			// checks are skipped.
			bool result = ValidateState(output);

			if (!result)
				return result;

			// Only browsable PropertySpecDescriptors are checked. Each invalid value adds its own
			// error that points at this node and the property name, and the loop goes on so that
			// all invalid values are reported.
			foreach (PropertyDescriptor desc in GetProperties())
			{
				if (desc.IsBrowsable)
				{
					PropertySpecDescriptor psd = desc as PropertySpecDescriptor;
					if (psd != null)
					{
                        object value = psd.GetValue(this);
                        if (!psd.IsValidValue(value))
                        {
                            output.Add(new OutputError(
                                Artech.Common.Properties.Resources.Messages.FormatPropertyInvalidValue(value, psd.DisplayName),
                                new FormDesignerPosition(Node, psd.Name)));
                            result = false;
                        }
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Cantidad de propiedades disponibles
		/// </summary>
		public int Count
		{
			// This is the number of defined properties, not the number of values that have been
			// set.
			get { return base.PropDefinitionCollection.Count; }
		}
	}
	#endregion //BaseDesignerNodeAttributes
}
