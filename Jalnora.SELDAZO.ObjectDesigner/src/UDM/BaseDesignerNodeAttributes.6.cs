using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;

using Jalnora.Common.Properties;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Exception;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
	/// <summary>
	/// Base designer Node attributes
	/// </summary>
	public partial class BaseDesignerNodeAttributes : PropertiesObject, IDescriptive
	{
		/// <summary>
		/// Set basic property
		/// </summary>
		/// <param name="kbObject">KB Object</param>
		private void SetBasicProperties(KBObject kbObject)
		{
			// Setting Model and GeneXusObject must not make the object look edited, so the
			// pristine flag is saved and restored around them.
			bool isPristine = IsPristine;

			SilentSetPropertyValue("Model", kbObject.Model);
			SilentSetPropertyValue("GeneXusObject", kbObject);
			IsPristine = isPristine;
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

		/// <summary>
		/// Serialization
		/// </summary>
		/// <param name="element">Xml element where the properties will be serialized</param>
		/// <param name="format">serialization format</param>
		/// <remarks><see cref="Jalnora.Common.Properties.IStringInitialize"/> object must have a default constructor</remarks>
		internal void ToXml(XmlElement element, FormDesignerPart.SerializationFormat format)
		{
			// Model format uses StringStorage; Clipboard and ImportExport use KMString. Any other
			// value throws.
			if (format == FormDesignerPart.SerializationFormat.Model)
				ToXml<StringStorage>(element, null);
			else if (format == FormDesignerPart.SerializationFormat.Clipboard ||
				format == FormDesignerPart.SerializationFormat.ImportExport)
				ToXml<KMString>(element, null);
			else
				throw new SELDAZOObjectDesignerException("FormatMustBeSpecified");
		}

		/// <summary>
		/// Serialization
		/// </summary>
		/// <typeparam name="TSerialization"><see cref="Jalnora.Common.Properties.IStringInitialize"/> implementing type; must have default constructor</typeparam>
		/// <param name="element">Xml element where the properties will be serialized</param>
		/// <param name="serializerFilter">Serializer filter</param>
		/// <remarks><see cref="Jalnora.Common.Properties.IStringInitialize"/> object must have a default constructor</remarks>
		private void ToXml<TSerialization>(XmlElement element, ISerializerFilter serializerFilter)
			where TSerialization : IStringInitialize, new()
		{
			foreach (StringProperty prop in SerializedProperties<TSerialization>(serializerFilter))
			{
				XmlNode node = AttributeToXml(element.OwnerDocument, prop);
				if (node != null)
				{
					// AttributeToXml here only ever builds attributes, so every property becomes
					// an attribute of the element.
					if (node is XmlAttribute)
						element.Attributes.Append((XmlAttribute)node);
					else
						element.AppendChild(node);
				}
			}
		}

		/// <summary>
		/// Creates a <see cref="System.Xml.XmlNode"/> corresponding to the specified property
		/// </summary>
		/// <param name="document">Xml document</param>
		/// <param name="prop">String property to serialize</param>
		/// <returns>Returns the resulting XmlNode of the supplied property. Returns null if it does not support serialization</returns>
		private XmlNode AttributeToXml(XmlDocument document, StringProperty prop)
		{
			XmlAttribute attr = document.CreateAttribute(prop.Name);
			attr.Value = prop.Value;
			return attr;
		}

		/// <summary>
		/// Deserialization with model serialization format
		/// </summary>
		/// <param name="element">Xml element that will contain the serialized properties</param>
		/// <param name="format">serialization format</param>
		/// <param name="disregardNames">Names to disregard in case of collisions</param>
		/// <param name="namesUsedInGenerator">Names used in generator</param>
		/// <param name="setDirty">Not used</param>
		internal void FromXml(XmlElement element, FormDesignerPart.SerializationFormat format,
			ref List<string> disregardNames, ref List<string> namesUsedInGenerator, bool setDirty)
		{
			if (format == FormDesignerPart.SerializationFormat.Model)
				FromXml<StringStorage>(element, ref disregardNames, ref namesUsedInGenerator);
			else if (format == FormDesignerPart.SerializationFormat.Clipboard ||            								
				     format == FormDesignerPart.SerializationFormat.ImportExport)
				FromXml<KMString>(element, ref disregardNames, ref namesUsedInGenerator);
			else
				throw new SELDAZOObjectDesignerException("FormatMustBeSpecified");
		}

		/// <summary>
		/// Deserialization with model serialization format
		/// </summary>
		/// <typeparam name="TSerialization"><see cref="Jalnora.Common.Properties.IStringInitialize"/> implementing type; must have default constructor</typeparam>
		/// <param name="element">Xml element that will contain the serialized properties</param>
		/// <param name="disregardNames">List of names to ignore (completely discarded) because they are already being used; usefull when importing.</param>
		/// <param name="namesUsedInGenerartor">List of InternalName's used by the gnerator</param>
		private void FromXml<TSerialization>(XmlElement element, ref List<string> disregardNames,
			ref List<string> namesUsedInGenerartor) where TSerialization : IStringInitialize, new()
		{
			// Clears every value before applying the XML, so attributes absent from the element
			// end up at their defaults rather than keeping earlier values; Reset also restores
			// Model and GeneXusObject.
			Reset();
			foreach (XmlAttribute attr in element.Attributes)
			{
				if (attr.Name == "InternalName")
				{
					// A pasted or imported element may carry a name already in use, so a fresh one
					// is taken, avoiding every name in disregardNames.
					string newInternalName = _Node.FormDesignerPart.GetNewInternalName(attr.Value, disregardNames);
					if (!SetPropertyValueString<TSerialization>(attr.Name, newInternalName))
						throw new SELDAZOObjectDesignerException("Signal invalid value when deserializing.");
					// The node id is kept equal to the stored InternalName so both refer to the
					// same unique name.
					_Node.Id = newInternalName;
					// Recording the name makes later elements in the same paste or import avoid
					// it, so two siblings with the same source name get different names.
					disregardNames.Add(newInternalName);
				}
				else if (attr.Name == "InternalNameUsedInGenerator")
				{
					string newInternalNameInGenerator = attr.Value;
					// An empty generator name is stored as is and is not checked or recorded.
					if (!String.IsNullOrEmpty(attr.Value))
					{
						// A generator name that fails validation against the names already taken
						// is dropped to empty rather than rejected; accepted names are recorded so
						// later elements cannot reuse them.
						if (!_Node.FormDesignerPart.IsValidInternalNameUsedInGenerator(attr.Value, namesUsedInGenerartor))
							newInternalNameInGenerator = String.Empty;
						else
							namesUsedInGenerartor.Add(newInternalNameInGenerator);
					}
					if (!SetPropertyValueString<TSerialization>(attr.Name, newInternalNameInGenerator))
						throw new SELDAZOObjectDesignerException("Signal invalid value when deserializing.");
				}
				else
				{
					// Any other attribute that fails to load is skipped, so an unknown or bad
					// value leaves the property at its reset default instead of stopping the load;
					// only the two name attributes can abort it.
					try
					{
						SetPropertyValueString<TSerialization>(attr.Name, attr.Value);
					}
					catch
					{
						//Ignore the problem
					}
				}
			}
			// Called only after all attributes have been applied, and skipped when an exception
			// aborts the load.
			EndDeserialization();
		}

		/// <summary>
		/// Reset the attribute values
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			SetBasicProperties((KBObject)Node.FormDesignerPart.KBObject);
		}

		/// <summary>
		/// Validate the state of object.
		/// </summary>
		/// <param name="output">Output messages where validation messages should be added</param>
		internal bool SELDAZOValidateState(OutputMessages output)
		{
			bool isValid = ValidateState(output);

			// When the base validation fails, the per-property checks are skipped and only the
			// base messages are reported.
			if (!isValid)
				return isValid;

			foreach (System.ComponentModel.PropertyDescriptor pdc in GetProperties())
			{
				// Only properties shown to the user are checked, so each error can point at a
				// visible property.
				if (!pdc.IsBrowsable)
					continue;

				// Only descriptors of this property type offer IsValidValue; any others are
				// skipped.
				Jalnora.Common.Properties.PropertyManager.PropertySpecDescriptor prop = pdc as Jalnora.Common.Properties.PropertyManager.PropertySpecDescriptor;
				if (prop == null)
					continue;

				object value = prop.GetValue(this);
				if (prop.IsValidValue(value))
					continue;

				// Each invalid property adds its own error with its node and property name, and
				// checking continues so all of them are reported.
				output.Add(new OutputError(Jalnora.Common.Properties.Resources.Messages.FormatPropertyInvalidValue(value, prop.DisplayName),
					new FormDesignerPosition(Node, prop.Name)));
				isValid = false;
			}

			return isValid;
		}

		public int Count
		{
			get 
			{ 
				// Counts the defined properties, not just those that have values set.
				return this.PropDefinitionCollection.Count;
			}
		}
	}
}
