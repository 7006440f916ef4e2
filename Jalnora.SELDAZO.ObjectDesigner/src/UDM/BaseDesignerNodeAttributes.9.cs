/*
 * Holds a designer node's property values and moves them to and from XML. ToXml and FromXml pick
 * the string serialization type from the format: KMString for ImportExport and Clipboard,
 * StringStorage for Patterns. Any other format throws. Loading first resets the values, which
 * reapplies Model and GeneXusObject from the form part's KB object. It then applies each XML
 * attribute, giving special handling to InternalName and InternalNameUsedInGenerator.
 * K2BValidateState runs the base validation and then checks each browsable property spec value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml;
using System.Reflection;

using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Udm.Framework;
using Artech.Architecture.BL.Framework;
using Artech.Genexus.Common.Objects;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigners.UITypeEditor;
using Artech.Genexus.Common.CompositeObjects.Forms;
using Artech.Packages.Patterns.ControlDescriptor;
using Artech.Architecture.Language.Services;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{	
	public partial class BaseDesignerNodeAttributes : PropertiesObject, IDescriptive
	{
  
		public BaseDesignerNode Node
		{
			get { return _Node; }
		}

		/// <summary>
		/// IsPristine is saved and restored around the silent sets, so filling in these two
		/// defaults does not mark the properties as changed.
		/// </summary>
		private void SetBasicProperties(KBObject kbObject)
		{			
			bool old = this.IsPristine;

			SilentSetPropertyValue("Model", kbObject.Model);
			SilentSetPropertyValue("GeneXusObject", kbObject);

			this.IsPristine = old;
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

		public int Count
		{
			get { return PropDefinitionCollection.Count; }
		}

		#region Serialization

		internal void ToXml(XmlElement element, FormDesignerPart.SerializationFormat format)
		{
			switch (format)
			{
				case FormDesignerPart.SerializationFormat.ImportExport:
				case FormDesignerPart.SerializationFormat.Clipboard:
					ToXml<KMString>(element, null);					
					break;

				case FormDesignerPart.SerializationFormat.Patterns:
					ToXml<StringStorage>(element, null);
					break;

				default:
					throw new ObjectDesigner.Exception.K2BObjectDesignerException("FormatMustBeSpecified");
			}
		}

		/// <summary>
		/// A null node is skipped. An XmlAttribute goes into the element's attribute list, and any
		/// other node type is appended as a child.
		/// </summary>
		private void ToXml<TSerialization>(XmlElement element, ISerializerFilter serializerFilter) where TSerialization : IStringInitialize, new()
		{
			foreach (StringProperty prop in SerializedProperties<TSerialization>(serializerFilter))
			{
				XmlNode propertyAttribute = AttributeToXml(element.OwnerDocument, prop);

				if (propertyAttribute != null)
				{
					if (propertyAttribute is XmlAttribute)
						element.Attributes.Append((XmlAttribute)propertyAttribute);
					else
						element.AppendChild(propertyAttribute);
				}
			}
		}

		/// <summary>
		/// The attribute is created by the document but not attached; the caller appends it.
		/// </summary>
		private XmlNode AttributeToXml(XmlDocument document, StringProperty prop)
		{
			XmlNode propertyAttribute;
			propertyAttribute = document.CreateAttribute(prop.Name);
			propertyAttribute.Value = prop.Value;

			return propertyAttribute;
		}

		internal void FromXml(XmlElement element, FormDesignerPart.SerializationFormat format, ref List<string> disregardNames, ref List<string> namesUsedInGenerator, bool setDirty)
		{
			switch (format)
			{
				case FormDesignerPart.SerializationFormat.ImportExport:
				case FormDesignerPart.SerializationFormat.Clipboard:
					FromXml<KMString>(element, ref disregardNames, ref namesUsedInGenerator);
					break;

				case FormDesignerPart.SerializationFormat.Patterns:
					FromXml<StringStorage>(element, ref disregardNames, ref namesUsedInGenerator);
					break;

				default:
					throw new ObjectDesigner.Exception.K2BObjectDesignerException("FormatMustBeSpecified");
			}
		}

		private void FromXml<TSerialization>(XmlElement element, ref List<string> disregardNames, ref List<string> namesUsedInGenerartor) where TSerialization : IStringInitialize, new()
		{
			// Values from a previous load are cleared first, so properties absent from the XML
			// keep their defaults.
			this.Reset();

			foreach (XmlAttribute attrib in element.Attributes)
			{
				if (attrib.Name == "InternalName")
				{
					// The name is resolved against disregardNames and then added to it. Later
					// elements read with the same list therefore see it as taken.
					string internalName = _Node.FormDesignerPart.GetNewInternalName(attrib.Value, disregardNames);
					if (!SetPropertyValueString<TSerialization>(attrib.Name, internalName))
						throw new ObjectDesigner.Exception.K2BObjectDesignerException("Signal invalid value when deserializing.");

					_Node.Id = internalName;

					disregardNames.Add(internalName);
				}
				else if (attrib.Name == "InternalNameUsedInGenerator")
				{
					string genName = attrib.Value;

					// An empty value skips the check and is stored as is. A name that fails the
					// check is stored as empty instead of failing the load. A valid name is
					// recorded so later elements cannot reuse it.
					if (!String.IsNullOrEmpty(attrib.Value))
					{
						if (!_Node.FormDesignerPart.IsValidInternalNameUsedInGenerator(attrib.Value, namesUsedInGenerartor))
							genName = string.Empty;
						else
							namesUsedInGenerartor.Add(genName);
					}

					if (!SetPropertyValueString<TSerialization>(attrib.Name, genName))
						throw new ObjectDesigner.Exception.K2BObjectDesignerException("Signal invalid value when deserializing.");
				}
				else
				{
					// Other attributes are applied best-effort: both an exception and a false
					// result are ignored, so one bad attribute does not stop the rest from
					// loading.
					try
					{
						SetPropertyValueString<TSerialization>(attrib.Name, attrib.Value);
					}					
					catch
					{					
					}
				}
			}

			EndDeserialization();
		}
		#endregion		

		/// <summary>
		/// Requires Node and its FormDesignerPart to be set, since the basic properties come from
		/// that part's KB object.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			SetBasicProperties(Node.FormDesignerPart.KBObject);
		}
		
		internal bool K2BValidateState(OutputMessages output)
		{
			bool isValid = true;

			isValid = ValidateState(output);

			// If base validation fails, no per-property checks run, so only the base errors are
			// reported.
			if (!isValid) return isValid;

			foreach (PropertyDescriptor prop in this.GetProperties())
			{
				if (!prop.IsBrowsable)
					continue;

				PropertyManager.PropertySpecDescriptor propSpec = prop as PropertyManager.PropertySpecDescriptor;

				if (propSpec != null)
				{
					object value = prop.GetValue(this);

					// Each invalid value adds its own error, positioned at this node and the
					// property name. Every invalid browsable property is reported, not just the
					// first.
					if (!propSpec.IsValidValue(value))
					{
						output.Add(new OutputError(Jalnora.Common.Properties.Resources.Messages.FormatPropertyInvalidValue(value, prop.DisplayName), new FormDesignerPosition(this.Node, prop.Name)));
						isValid = false;
					}
				}
			}

			return isValid;
		}
	
	}
}
