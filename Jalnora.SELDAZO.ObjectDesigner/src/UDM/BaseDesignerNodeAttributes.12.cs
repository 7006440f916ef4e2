/*
 * Writes a designer node's property values out as XML attributes and reads them back, using a
 * string serialization type chosen by the format: clipboard or import/export. Reading first resets
 * the properties and restores the model and knowledge-base object from the node's part. It then
 * renames the internal name through the part and checks the generator name before storing either.
 * Callers pass shared name lists by ref, so each node read in one batch adds its accepted names
 * for the nodes read after it. Validation adds a per-property value check to the base check and
 * reports each bad value at the node.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using Jalnora.Common.Helpers;

using Jalnora.Common.Diagnostics ;
using Jalnora.Common.Properties;
using Jalnora.Common.Properties.PropertyManager;
using Jalnora.Common.Helpers.Settings;
using Jalnora.Common.Location;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Types;
using Jalnora.Architecture.UI.Framework.Preferences;


using Jalnora.SELDAZO.ObjectDesigner.Exception;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common.Error;
using Jalnora.SELDAZO.Common.Local;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Global;
using Jalnora.SELDAZO.Common.Wrappers;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
	#region Base Designer Node Attributes (serialization and deserialization)

	// ********************************************************
	// BaseDesignerNodeAttributes 
	// ********************************************************
	public partial class BaseDesignerNodeAttributes : PropertiesObject, IDescriptive
	{				
		private void SetBasicProperties(KBObject kbObject)
		{ 
			// Saving IsPristine and restoring it afterwards leaves the flag as it was, whatever
			// the two setters do to it.
			bool silent = IsPristine;
			SilentSetPropertyValue("Model", kbObject.Model);
			SilentSetPropertyValue("GeneXusObject", kbObject);
			IsPristine = silent;
		}

		public BaseDesignerNode Node 
		{
			get{ return this._Node;}
		}		

		[Browsable(false)]
		virtual public string Description 
		{
			// Description and Type come from the owning node's InternalCaption and Name, not from
			// any stored property.
			get{ return (string)Node.InternalCaption;}
		}		

		[Browsable(false)]
		virtual public bool IsReadOnly
		{
			get{ return false; }
		}		

		[Browsable(false)]
		virtual public string Type
		{
			get{ return (string)Node.Name;}
		}		

		internal void ToXml(XmlElement element, FormDesignerPart.SerializationFormat format)
		{			
			// Clipboard maps to StringStorage and ImportExport to KMString; any other format value
			// throws.
			if (format == FormDesignerPart.SerializationFormat.Clipboard)
				ToXml<StringStorage>(element, null);
			else if (format == FormDesignerPart.SerializationFormat.ImportExport )
				ToXml<KMString>(element, null);			
			else
				throw new SELDAZOObjectDesignerException("FormatMustBeSpecified");					
		}		
		private void ToXml<TSerialization>(XmlElement element, ISerializerFilter serializerFilter) where TSerialization : IStringInitialize, new()
		{
			StringProperty[] props = SerializedProperties<TSerialization>(serializerFilter);

			foreach (StringProperty prop in props)
			{
				// Each serialized property becomes one XML node, named after the property.
				System.Xml.XmlNode node = AttributeToXml(element.OwnerDocument, prop);

				if (node != null)
				{
					// Attributes are appended to the element's attribute list; any other node kind
					// would be appended as a child element.
					if (node is System.Xml.XmlAttribute)
						element.Attributes.Append((XmlAttribute)node);
					else
						element.AppendChild(node);
				}
			}
		}

		/// <summary>
		/// Returns the representation of the given attribute in Xml format
		/// </summary>
		/// <param name="document">To create the new XmlAttribute object</param>
		/// <param name="prop">Attribute Definition to be serialized</param>
		/// <returns>The created XmlNode</returns>
		private XmlNode AttributeToXml(XmlDocument document, StringProperty prop)
		{
			// The attribute name is the property name and its value is the property's serialized
			// string.
			XmlAttribute xmlAttr = document.CreateAttribute(prop.Name);
			xmlAttr.Value = prop.Value;
			return xmlAttr;
		}

		internal void FromXml(XmlElement element, FormDesignerPart.SerializationFormat format, ref List<string> disregardNames, ref List<string> namesUsedInGenerator, bool setDirty)
		{
			// The format picks the same serialization type as ToXml, so data is read back with the
			// type that wrote it.
			switch (format)
			{
				case FormDesignerPart.SerializationFormat.Clipboard:
					FromXml<StringStorage>(element, ref disregardNames, ref namesUsedInGenerator);
					break;
				case FormDesignerPart.SerializationFormat.ImportExport:
					FromXml<KMString>(element, ref disregardNames, ref namesUsedInGenerator);
					break;
				default:
					throw new SELDAZOObjectDesignerException("FormatMustBeSpecified");
			}
		}		
		private void FromXml<TSerialization>(XmlElement element, ref List<string> disregardNames, ref List<string> namesUsedInGenerartor) where TSerialization : IStringInitialize, new()
		{
			// Reset clears all values and restores Model and GeneXusObject before the XML is
			// applied, so properties absent from the element keep their defaults.
			Reset();

			foreach (XmlAttribute attr in element.Attributes)
			{
				if (attr.Name == "InternalName")
				{
					// The stored internal name is not used directly; the part derives a new one
					// from it and disregardNames.
					string newName = Node.FormDesignerPart.GetNewInternalName(attr.Value, disregardNames);

					if (!SetPropertyValueString<TSerialization>(attr.Name, newName))
						throw new SELDAZOObjectDesignerException("Signal invalid value when deserializing.");

					// The accepted name also becomes the node Id and is added to disregardNames,
					// so later nodes in the same batch see it as taken.
					Node.Id = newName;
					disregardNames.Add(newName);
				}
                else if (attr.Name == "InternalNameUsedInGenerator")
                {
					string name = attr.Value;

                    // An empty generator name is stored as is; a non-empty one rejected by the
                    // part against the list is stored as empty, otherwise it is stored and
                    // recorded in the list.
                    if (!string.IsNullOrEmpty(attr.Value))
                    {
						if (!Node.FormDesignerPart.IsValidInternalNameUsedInGenerator(attr.Value, namesUsedInGenerartor))
							name = string.Empty;
						else
							namesUsedInGenerartor.Add(name);
					}

					if (!SetPropertyValueString<TSerialization>(attr.Name, name))
						throw new SELDAZOObjectDesignerException("Signal invalid value when deserializing.");
				}
                else
				{
					// Other attributes are applied best effort: a false result or any exception is
					// ignored, so one bad or unknown attribute does not stop loading the rest.
					try
					{
						SetPropertyValueString<TSerialization>(attr.Name, attr.Value);
					}
					catch
					{}
				}
			}

			EndDeserialization();
		}

		public override void Reset()
		{
			base.Reset();
			// The reset restores the basic properties from the node's part, so Node and its
			// FormDesignerPart must already be set.
			SetBasicProperties(Node.FormDesignerPart.KBObject);
		}

		internal bool SELDAZOValidateState(OutputMessages output)
		{
			// The extra check runs only when base validation passes, and it checks every browsable
			// PropertySpecDescriptor instead of stopping at the first error.
			bool valid = ValidateState(output);

			if (valid)
			{
				// This is copied from ValidateState, forgive me ;)
				// If ValidateState() was virtual, I wouldn't do this, but they were not consistent, forgive me :(
				System.Collections.IEnumerator enumerator = GetProperties().GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						PropertyDescriptor property = (PropertyDescriptor)enumerator.Current;
						if (property.IsBrowsable)
						{
							PropertySpecDescriptor propertySpecDescriptor = property as PropertySpecDescriptor;
							if (propertySpecDescriptor != null)
							{
								object propertyValue = propertySpecDescriptor.GetValue(this);
								if (!propertySpecDescriptor.IsValidValue(propertyValue))
								{
									output.Add(new OutputError(Jalnora.Common.Properties.Resources.Messages.FormatPropertyInvalidValue(propertyValue, propertySpecDescriptor.DisplayName),
										new FormDesignerPosition(Node, propertySpecDescriptor.Name)));
									valid = false;
								}
							}
						}
					}
				}
				finally
				{
					// The enumerator is disposed by hand if it implements IDisposable, as foreach
					// would do.
					IDisposable disposable = enumerator as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
			}

			return valid;
		}

		public int Count
		{
			// Count is the number of property definitions, not the number of values set.
			get { return PropDefinitionCollection.Count; }
		}

	}
	#endregion Base Designer Node Attributes (serialization and deserialization)
}
