/*
 * Holds a designer node's editable properties and moves them to and from XML. Reading an element
 * resets the properties first, which re-applies the Model and object entries from the node's part.
 * It then applies each XML attribute, getting the internal name from the part and tracking it in
 * caller-owned lists that are shared across elements. Writing picks a string storage type by
 * serialization format and emits each serialized property as an attribute of the given element.
 * Validation runs the base check and, only if that passes, tests each browsable property spec's
 * value, adding an error positioned at the node and property for each bad one.
 */
using System;
using System.Collections.Generic;

using System.Drawing.Design;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml;

using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Common.Properties.Types;
using Jalnora.SELDAZO.ObjectDesigner.Exception;
using Jalnora.Architecture.Common.UI;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Location;
using Jalnora.Common.Collections;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
	public partial class BaseDesignerNodeAttributes : PropertiesObject, IDescriptive
	{
		/// <summary>
		/// Saves IsPristine and restores it after the two silent writes, so filling these defaults
		/// leaves the pristine flag as it was.
		/// </summary>
		private void SetBasicProperties(KBObject kbObject)
		{
			bool isPristine = IsPristine;
			SilentSetPropertyValue("Model", kbObject.Model);
			SilentSetPropertyValue("GeneXusObject", kbObject);
			IsPristine = isPristine;
		}

		/// <summary>
		/// Takes the caption from the node rather than storing one here.
		/// </summary>
		[Browsable(false)]
		public virtual string Description
		{
			get
			{
				return (string)(Node.InternalCaption);
			}
		}

		[Browsable(false)]
		public virtual bool IsReadOnly
		{
			get
			{ return false; }
		}

		/// <summary>
		/// Reports the node's Name, not a CLR type name.
		/// </summary>
		[Browsable(false)]
		public virtual string Type
		{
			get
			{
				return (string)(Node.Name);
			}
		}

		public BaseDesignerNode Node
		{
			get
			{
				return _Node;
			}
		}

	
		#region Serialization

		/// <summary>
		/// Editor format stores values as StringStorage, while ImportExport and Clipboard share
		/// KMString. Any other format value throws, so callers must pass one of the three.
		/// </summary>
		internal void ToXml(XmlElement element, FormDesignerPart.SerializationFormat format)
		{
			switch (format)
			{
				case FormDesignerPart.SerializationFormat.Editor:
					ToXml<StringStorage>(element, null);
					break;
				case FormDesignerPart.SerializationFormat.ImportExport:
				case FormDesignerPart.SerializationFormat.Clipboard:
					ToXml<KMString>(element, null);
					break;
				default:
					throw new SELDAZOObjectDesignerException("FormatMustBeSpecified", "C:\\ProgramData\\Jenkins\\.jenkins\\workspace\\LanviRa 14.2.1 - Nightbuild\\LanviRa\\Designer\\Jalnora.SELDAZO.FormDesigner\\UDM\\BaseDesignerNodeAttributes.cs", 73);

			}
		}
		/// <summary>
		/// Walks the properties the base selects for the storage type, with no filter. It appends
		/// attribute nodes to the element's attributes and other nodes as children, and skips null
		/// results.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ToXml<TSerialization>(XmlElement element, ISerializerFilter serializerFilter) where TSerialization : IStringInitialize, new()
		{
			foreach (StringProperty prod in base.SerializedProperties<TSerialization>(serializerFilter))
			{
				XmlNode nodeXml = this.AttributeToXml(element.OwnerDocument, prod);
				if (nodeXml != null)
				{
					if (nodeXml is XmlAttribute)
					{
						element.Attributes.Append((XmlAttribute)nodeXml);
					}
					else
					{
						element.AppendChild(nodeXml);
					}
				}
			}
		}

		/// <summary>
		/// Always builds an attribute named after the property, created by the element's own
		/// document so it can be appended there.
		/// </summary>
		private XmlNode AttributeToXml(XmlDocument document, StringProperty prop)
		{
			XmlNode nodeXml;
			nodeXml = document.CreateAttribute(prop.Name);
			nodeXml.Value = prop.Value;
			return nodeXml;
		}

		/// <summary>
		/// Editor reads through StringStorage and both other formats through KMString; setDirty is
		/// not read here. Both lists are passed by ref and grow as names are taken, so several
		/// elements can share them.
		/// </summary>
		internal void FromXml(XmlElement element, FormDesignerPart.SerializationFormat format, ref List<string> disregardNames, ref List<string> namesUsedInGenerator, bool setDirty)
		{
			switch (format)
			{
				case FormDesignerPart.SerializationFormat.Editor:
					this.FromXml<StringStorage>(element, ref disregardNames, ref namesUsedInGenerator);
					break;
				case FormDesignerPart.SerializationFormat.ImportExport:
					this.FromXml<KMString>(element, ref disregardNames, ref namesUsedInGenerator);
					break;
				case FormDesignerPart.SerializationFormat.Clipboard:
					this.FromXml<KMString>(element, ref disregardNames, ref namesUsedInGenerator);
					break;
				default:
					throw new SELDAZOObjectDesignerException("FormatMustBeSpecified", "C:\\ProgramData\\Jenkins\\.jenkins\\workspace\\LanviRa 14.2.1 - Nightbuild\\LanviRa\\Designer\\Jalnora.SELDAZO.FormDesigner\\UDM\\BaseDesignerNodeAttributes.cs", 106);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FromXml<TSerialization>(XmlElement element, ref List<string> disregardNames, ref List<string> namesUsedInGenerartor) where TSerialization : IStringInitialize, new()
		{
			// Resetting first means properties absent from the element keep their defaults instead
			// of values left from before.
			Reset();

			foreach (XmlAttribute att in element.Attributes)
			{
				if (att.Name == "InternalName")
				{
					// The part computes the name from the read value and the names already taken.
					// The result becomes both the property and the node Id, then joins the list so
					// later elements see it as taken.
					string name = _Node.FormDesignerPart.GetNewInternalName(att.Value, disregardNames);
					if (!base.SetPropertyValueString<TSerialization>(att.Name, name))
						throw new SELDAZOObjectDesignerException("Signal invalid value when deserializing.", "C:\\ProgramData\\Jenkins\\.jenkins\\workspace\\LanviRa 14.2.1 - Nightbuild\\LanviRa\\Designer\\Jalnora.SELDAZO.FormDesigner\\UDM\\BaseDesignerNodeAttributes.cs", 120);
					_Node.Id = name;
					disregardNames.Add(name);
				}
				else if (att.Name == "InternalNameUsedInGenerator")
				{
					// A non-empty name that the part rejects against the shared list is stored as
					// empty. An accepted name is added to that list.
					string id = att.Value;
					if (!string.IsNullOrEmpty(att.Value))
					{
						if (!_Node.FormDesignerPart.IsValidInternalNameUsedInGenerator(att.Value, namesUsedInGenerartor))
						{
							id = String.Empty;
						}
						else
						{
							namesUsedInGenerartor.Add(id);
						}
					}
					if (!base.SetPropertyValueString<TSerialization>(att.Name, id))
						throw new SELDAZOObjectDesignerException("Signal invalid value when deserializing.", "C:\\ProgramData\\Jenkins\\.jenkins\\workspace\\LanviRa 14.2.1 - Nightbuild\\LanviRa\\Designer\\Jalnora.SELDAZO.FormDesigner\\UDM\\BaseDesignerNodeAttributes.cs", 142);
				}
				else
				{
					// For any other attribute, a false result or an exception is ignored, so one
					// bad or unknown attribute does not stop loading.
					try
					{
						base.SetPropertyValueString<TSerialization>(att.Name, att.Value);
					}
					catch
					{
					}
				}
			}
			// Runs once, after every attribute has been applied.
			base.EndDeserialization();
		}
		#endregion


		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Reset()
		{
			base.Reset();
			// Re-applies the Model and object entries from the node's part after the base reset.
			SetBasicProperties(Node.FormDesignerPart.KBObject);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool SELDAZOValidateState(OutputMessages output)
		{
			// Per-property checks run only when the base validation passes. A bad value sets
			// isValid to false but the loop keeps going, so each bad value gets its own error.
			bool isValid = base.ValidateState(output);
			if (isValid)
			{
				foreach (PropertyDescriptor pd in GetProperties())
				{
					PropertyManager.PropertySpecDescriptor propSpec = pd as PropertyManager.PropertySpecDescriptor;
					// Only browsable properties backed by a property spec descriptor are checked.
					if (pd.IsBrowsable && propSpec != null)
					{
						object prop = pd.GetValue(this);
						if (!propSpec.IsValidValue(prop))
						{
							output.Add(new OutputError(Resources.Messages.FormatPropertyInvalidValue(prop, pd.DisplayName), new IPosition[] { new FormDesignerPosition(this.Node, pd.Name) }));
							isValid = false;
						}
					}
				}
			}
			return isValid;
		}

		/// <summary>
		/// Counts property definitions, not the values that are set.
		/// </summary>
		public int Count
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return PropDefinitionCollection.Count; }
		}
	}
}
