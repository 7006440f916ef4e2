/*
 * Ties a designer node's property bag to its knowledge-base object and moves the properties to and
 * from XML attributes. The serialization format picks the string storage type: layout source uses
 * one type, import/export and clipboard use another, and any other format throws. Reading resets
 * the properties and then assigns each attribute. The internal name is made unique, and generator
 * names that fail validation are cleared. The caller's name lists gather reserved names across
 * calls. Validation runs the base check first, then reports each browsable property spec whose
 * value is invalid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Exception;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
	public partial class BaseDesignerNodeAttributes : PropertiesObject, IDescriptive
	{
		void SetBasicProperties(KBObject kbObject)
		{
			// Saves the pristine flag so that filling in Model and the object does not count as a
			// user change.
			bool isPristine = IsPristine;
			SilentSetPropertyValue("Model", kbObject.Model);
			SilentSetPropertyValue("GeneXusObject", kbObject);
			IsPristine = isPristine;
		}

		public BaseDesignerNode Node { get { return _Node; } }

		[Browsable(false)]
		public virtual string Description { get { return _Node.InternalCaption; } }

		[Browsable(false)]
		public virtual bool IsReadOnly { get { return false; } }

		[Browsable(false)]
		public virtual string Type { get { return _Node.Name; } }

		internal void ToXml(XmlElement element, FormDesignerPart.SerializationFormat format)
		{
			if (format == FormDesignerPart.SerializationFormat.LayoutSource)
				ToXml<StringStorage>(element, null);
			else if ((format == FormDesignerPart.SerializationFormat.ImportExport) || (format == FormDesignerPart.SerializationFormat.Clipboard))
				ToXml<KMString>(element, null);
			else
				throw new K2BObjectDesignerException("FormatMustBeSpecified");
		}

		private void ToXml<TSerialization>(XmlElement element, ISerializerFilter serializerFilter) where TSerialization : Jalnora.Common.Properties.IStringInitialize, new()
		{
			// Attributes go onto the element itself; any other node type returned would be added
			// as a child node.
			foreach (StringProperty prop in SerializedProperties<TSerialization>(serializerFilter))
			{
				XmlNode attr = AttributeToXml(element.OwnerDocument, prop);
				if (attr != null)
				{
					if (attr is XmlAttribute)
						element.Attributes.Append((XmlAttribute)attr);
					else
						element.AppendChild(attr);
				}
			}
		}

		private XmlNode AttributeToXml(XmlDocument document, StringProperty prop)
		{
			XmlAttribute attr = document.CreateAttribute(prop.Name);
			attr.Value = prop.Value;
			return attr;
		}

		internal void FromXml(XmlElement element, FormDesignerPart.SerializationFormat format, ref List<string> disregardNames, ref List<string> namesUsedInGenerator, bool setDirty)
		{
			if (format == FormDesignerPart.SerializationFormat.LayoutSource)
				FromXml<StringStorage>(element, ref disregardNames, ref namesUsedInGenerator);
			else if ((format == FormDesignerPart.SerializationFormat.ImportExport) || (format == FormDesignerPart.SerializationFormat.Clipboard))
				FromXml<KMString>(element, ref disregardNames, ref namesUsedInGenerator);
			else
				throw new K2BObjectDesignerException("FormatMustBeSpecified");
		}

		private void FromXml<TSerialization>(XmlElement element, ref List<string> disregardNames, ref List<string> namesUsedInGenerartor) where TSerialization : Jalnora.Common.Properties.IStringInitialize, new()
		{
			// Resetting first means properties missing from the XML get defaults rather than
			// keeping old values, and Model and the object are set again.
			Reset();
			foreach (XmlAttribute attr in element.Attributes)
			{
				if (attr.Name == "InternalName")
				{
					// If the incoming name is already in disregardNames, the part supplies another
					// name. The result becomes the node Id and is added to the list, so later
					// elements in the same batch cannot reuse it.
					string uniqueName = Node.FormDesignerPart.GetNewInternalName(attr.Value, disregardNames);
					if (!SetPropertyValueString<TSerialization>(attr.Name, uniqueName))
						throw new K2BObjectDesignerException("Signal invalid value when deserializing.");

					Node.Id = uniqueName;
					disregardNames.Add(uniqueName);
				}
				else if (attr.Name == "InternalNameUsedInGenerator")
				{
					string codeName = attr.Value;
					// An empty generator name is stored unchanged. A non-empty name rejected
					// against the list is stored as empty, and an accepted one is reserved in the
					// list.
					if (!string.IsNullOrEmpty(attr.Value))
					{
						if (!Node.FormDesignerPart.IsValidInternalNameUsedInGenerator(attr.Value, namesUsedInGenerartor))
							codeName = string.Empty;
						else
							namesUsedInGenerartor.Add(codeName);
					}
					if (!SetPropertyValueString<TSerialization>(attr.Name, codeName))
						throw new K2BObjectDesignerException("Signal invalid value when deserializing.");
				}
				else
				{
					// Any other attribute is set on a best-effort basis: an exception from one
					// attribute is discarded and the remaining attributes still load.
					try
					{
						SetPropertyValueString<TSerialization>(attr.Name, attr.Value);
					}
					catch
					{ }
				}
			}
			// Runs once, after every attribute has been assigned.
			EndDeserialization();
		}

		public override void Reset()
		{
			base.Reset();
			// The base reset leaves Model and the object unset, so they are restored from the
			// owning part's knowledge-base object.
			SetBasicProperties(Node.FormDesignerPart.KBObject);
		}

		internal bool K2BValidateState(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			// If the base check fails, the per-property checks are skipped and false is returned.
			bool continueValidating = ValidateState(output);
			if (continueValidating)
			{
				System.Collections.IEnumerator enumerator = GetProperties().GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						PropertyDescriptor propDescriptor = (PropertyDescriptor)enumerator.Current;

						if (!propDescriptor.IsBrowsable)
							continue;

						PropertyManager.PropertySpecDescriptor propSpecDescriptor = propDescriptor as PropertyManager.PropertySpecDescriptor;

						if (propSpecDescriptor == null)
							continue;

						object propValue = propSpecDescriptor.GetValue(this);

						if (propSpecDescriptor.IsValidValue(propValue))
							continue;

						output.Add(new OutputError(Jalnora.Common.Properties.Resources.Messages.FormatPropertyInvalidValue(propValue, propSpecDescriptor.DisplayName),
							new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(Node, propSpecDescriptor.Name) }));
						// The loop keeps going, so each invalid property gets its own error
						// located at this node and that property name.
						continueValidating = false;
					}
				}
				finally
				{
					// Disposes the enumerator when it supports it, as a foreach loop would.
					IDisposable disposable = enumerator as IDisposable;
					if(disposable != null)
						disposable.Dispose();
				}
			}
			return continueValidating;
		}

		public int Count
		{
			// Counts property definitions, whether or not they are browsable or serialized.
			get { return PropDefinitionCollection.Count; }
		}
	}
}
