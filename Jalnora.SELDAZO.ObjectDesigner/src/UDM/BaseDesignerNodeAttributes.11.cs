/*
 * Turns a designer node's attribute set into XML attributes and back, and checks that its property
 * values are valid. The requested serialization format picks a string-conversion type that the
 * generic ToXml and FromXml overloads pass on to the base property helpers. Reading from XML first
 * resets the object and then sets each attribute in turn. Two attributes, InternalName and
 * InternalNameUsedInGenerator, are checked against lists the caller passes in and that persist
 * across calls, so several nodes read in one batch can each get their own name. Reset puts the
 * model and KB object back on the properties without changing IsPristine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Jalnora.Common.Properties.Details;
using Jalnora.Common.Properties;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Part;
using Jalnora.Architecture.UI.Framework.CustomProperties;
using System.ComponentModel;
using LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Entities;
using Jalnora.SELDAZO.ObjectDesigner.Exception;
using Jalnora.Common.Diagnostics;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Common.Helpers;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
    public partial class BaseDesignerNodeAttributes : PropertiesObject, IDescriptive
    {
        /// <summary>
        /// Restores the model and owning KB object on the properties. The pristine flag is saved
        /// and put back so that re-setting them does not mark the object as changed.
        /// </summary>
        private void SetBasicProperties(Jalnora.Architecture.Common.Objects.KBObject kbObject)
        {
            bool oldIsPristine = base.IsPristine;
            
            //The next lines allow us to avoid dirtying the kb object.
            base.SilentSetPropertyValue("Model", kbObject.Model);
            base.SilentSetPropertyValue("GeneXusObject", kbObject);

            base.IsPristine = oldIsPristine;
        }

        /// <summary>
        /// The node that owns these attributes. Description, Type and Reset all read through it, so
        /// it must be set before they are used.
        /// </summary>
        public BaseDesignerNode Node
        {
            get
			{
				return _Node;
			}
        }

        #region IDescriptive Members
        /// <summary>
        /// These IDescriptive members are hidden from property grids by Browsable(false).
        /// Description and Type come from the owning node, and the set always reports itself as
        /// editable.
        /// </summary>
        [Browsable(false)]
        public virtual string Description
        {
            get
            {
                return Node.InternalCaption;
            }
        }
        [Browsable(false)]
        public virtual bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        [Browsable(false)]
        public virtual string Type
        {
            get
            {
                return Node.Name;
            }
        }
        #endregion 

        #region Serialization

        /// <summary>
        /// Clipboard and ImportExport use the same KMString form, while Storage uses StringStorage.
        /// Any other format value throws instead of writing a partial element.
        /// </summary>
        internal void ToXml(XmlElement element, FormDesignerPart.SerializationFormat format)
        {
            switch (format)
            {    
                case FormDesignerPart.SerializationFormat.Clipboard:
                case FormDesignerPart.SerializationFormat.ImportExport:
                    ToXml<KMString>(element, null);
                    break;
                case FormDesignerPart.SerializationFormat.Storage:
                    ToXml<StringStorage>(element, null);
                    break;		

                default:
                    throw new SELDAZOObjectDesignerException("FormatMustBeSpecified", "C:\\jenkinsWorkspace\\LanviRa 14.1.1 - Nightbuild\\LanviRa\\Designer\\Jalnora.SELDAZO.FormDesigner\\UDM\\BaseDesignerNodeAttributes.cs", 73);
            }
        }

        /// <summary>
        /// No filter is given, so the set of properties to write depends only on
        /// SerializedProperties for the chosen form. Each value ends up on the element passed in.
        /// </summary>
        private void ToXml<TSerialization>(XmlElement element, ISerializerFilter serializerFilter)
            where TSerialization : IStringInitialize, new()
        {
            foreach (StringProperty prop in SerializedProperties<TSerialization>(serializerFilter))
            {
                XmlNode result = this.AttributeToXml(element.OwnerDocument, prop);
                if (result != null)
                {
                    // Si no es un atributo lo agrega como nodo hijo del elemento que estoy processando.
                    XmlAttribute att = result as XmlAttribute;
                    if (att == null)
                    {
                        element.AppendChild(result);
                    }
                    else
                    {
                        element.Attributes.Append(att);
                    }
                }
            }
        }

        #region Serializer methods

        /// <summary>
        /// Always builds an attribute named after the property, with the property's string value as
        /// its text.
        /// </summary>
        private XmlNode AttributeToXml(XmlDocument document, StringProperty prop)
        {
            XmlNode result = document.CreateAttribute(prop.Name);
            result.Value = prop.Value;
			
            return result;
        }
        #endregion

        /// <summary>
        /// Chooses the string form the same way ToXml does, so an element written in one format
        /// must be read back in that same format. The two lists are shared by reference across the
        /// nodes the caller reads in one batch.
        /// </summary>
        internal void FromXml(XmlElement element, FormDesignerPart.SerializationFormat format, ref List<string> disregardNames,
            ref List<string> namesUsedInGenerator, bool setDirty)
        {            
            switch (format)
            {
                case FormDesignerPart.SerializationFormat.ImportExport:
                case FormDesignerPart.SerializationFormat.Clipboard:
                    FromXml<KMString>(element, ref disregardNames, ref namesUsedInGenerator);
                break;
                case FormDesignerPart.SerializationFormat.Storage:
                    FromXml<StringStorage>(element, ref disregardNames, ref namesUsedInGenerator);
                break;
                default:
                    throw new SELDAZOObjectDesignerException("FormatMustBeSpecified", "C:\\jenkinsWorkspace\\LanviRa 14.1.1 - Nightbuild\\LanviRa\\Designer\\Jalnora.SELDAZO.FormDesigner\\UDM\\BaseDesignerNodeAttributes.cs", 106);
            }
        }

        /// <summary>
        /// Recorre los atributos del XmlElement y asigna las propiedades correspondientes.
        /// </summary>
        private void FromXml<TSerialization>(XmlElement element, ref List<string> disregardNames, ref List<string> namesUsedInGenerartor)
            where TSerialization : IStringInitialize, new()
        {
            // Clears all values before loading, so any property missing from the element keeps its
            // reset default rather than an old value.
            this.Reset();

            // Recorro todos los atributos del elemento que pretendo deserializar.
            foreach (XmlAttribute att in element.Attributes)
            {
                // Como estoy deserializando los atributos de esta forma me aseguro que es deserializado 
   			    // Internal Name en primer lugar ya que se genera el Graphical a partir del mismo.
                if (att.Name == "InternalName")
                {
                    // The stored name may already be taken, so the part supplies a name that
                    // avoids those in disregardNames. That name is then used for the property, the
                    // node Id and the list.
                    string newInternalName = _Node.FormDesignerPart.GetNewInternalName(att.Value, disregardNames);
                    // A rejected name is an error, because the node cannot be indexed without one.
                    if (!SetPropertyValueString<TSerialization>(att.Name, newInternalName))
                    {
                        throw new SELDAZOObjectDesignerException("Signal invalid value when deserializing.", "C:\\jenkinsWorkspace\\LanviRa 14.1.1 - Nightbuild\\LanviRa\\Designer\\Jalnora.SELDAZO.FormDesigner\\UDM\\BaseDesignerNodeAttributes.cs", 120);
                    }
                    _Node.Id = newInternalName;  //Don't change the order. It's the key used to index the node
                                                // into the graph model.
                                                // Add internal name to the list of names.
                    disregardNames.Add(newInternalName);
                }
                else if(att.Name == "InternalNameUsedInGenerator")
                {
                   // An empty value is stored as it is. A non-empty value is checked against the
                   // names already accepted in this batch: if it passes, it is recorded, and if it
                   // fails, it is replaced by an empty string instead of raising an error.
                   string newInternalNameUsedInGenerator = att.Value;                    
                   if (!String.IsNullOrEmpty(att.Value))
                   {
                     if (!_Node.FormDesignerPart.IsValidInternalNameUsedInGenerator(att.Value, namesUsedInGenerartor))
                     {
                        newInternalNameUsedInGenerator = string.Empty;
                     }
                     else
                     {                         
                        namesUsedInGenerartor.Add(newInternalNameUsedInGenerator);
                     }
                   }
                   // The value being set here may be the cleared empty string. Only a setter that
                   // rejects it raises an error.
                   if (!SetPropertyValueString<TSerialization>(att.Name, newInternalNameUsedInGenerator))
                   {
                      throw new SELDAZOObjectDesignerException("Signal invalid value when deserializing.", "C:\\jenkinsWorkspace\\LanviRa 14.1.1 - Nightbuild\\LanviRa\\Designer\\Jalnora.SELDAZO.FormDesigner\\UDM\\BaseDesignerNodeAttributes.cs", 142);
                   }
                }
                else
                {
                    // Any attribute other than the two name attributes is applied as best effort.
                    // Any exception from the setter is swallowed, so an unknown or malformed
                    // attribute is skipped and the rest of the element still loads.
                    try
                    {
                        // Si la propiedad no existe, la ignoro.
                        SetPropertyValueString<TSerialization>(att.Name, att.Value);
                    }
                    catch
                    {
                    }
                }
            }

            // Runs once, after every attribute has been applied, so any logic that depends on
            // several values sees the finished state.
            this.EndDeserialization();
        }
        #endregion Serialization

        #region BaseObject

        /// <summary>
        /// Runs the base reset and then puts the basic properties back, because the base reset
        /// would otherwise leave the model and KB object unset.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            SetBasicProperties(Node.FormDesignerPart.KBObject);
        }

        #endregion

        #region IValidationProperties Members

        /// <summary>
        /// Runs the per-property checks only when base validation passes. From then on it does not
        /// stop at the first bad value, so every invalid browsable property is reported.
        /// </summary>
        internal bool SELDAZOValidateState(OutputMessages output)
        {
            bool ret = base.ValidateState(output);

            if (ret)
            {
                IEnumerator enumerator = this.GetProperties().GetEnumerator();

                try
                {
                    while (enumerator.MoveNext())
                    {
                        // The enumerator is walked by hand, and the finally block below disposes
                        // it if it can be disposed, the same way a foreach loop would.
                        PropertyDescriptor property = (PropertyDescriptor)enumerator.Current;

                        // Hidden properties are never checked, so a bad value in one of them does
                        // not fail validation.
                        if (!property.IsBrowsable)
                            continue;

                        // Only properties described by a property spec can check their own values;
                        // any other descriptor is skipped.
                        PropertyManager.PropertySpecDescriptor specPropertyDescriptor = property as PropertyManager.PropertySpecDescriptor;

                        if (specPropertyDescriptor != null)
                        {
                            object value = property.GetValue(this);

                            if (!specPropertyDescriptor.IsValidValue(value))
                            {
                                ret = false;
                                // Each error records the node and the property name so the message
                                // can point at the exact field.
                                output.Add(new OutputError(
                                           Jalnora.Common.Properties.Resources.Messages.FormatPropertyInvalidValue(value, specPropertyDescriptor.DisplayName),
                                           new FormDesignerPosition(Node, property.Name)));
                            }
                        }
                    }
                }
                finally
                {
                    IDisposable disposeEnum = enumerator as IDisposable;
                    if (disposeEnum != null)
                        disposeEnum.Dispose();
                }
            }
            return ret;
        }

        #endregion

        /// <summary>
        /// Gives the number of property definitions, not the number of values set.
        /// </summary>
        public int Count
        {
            get
            {
                return PropDefinitionCollection.Count;
            }
        }
    }
}
