/*
 * Holds a designer node's property values, writes them to XML attributes, reads them back,
 * validates them, and restores the object and model properties after a reset. Both XML directions
 * choose a string storage type from the requested format. UDM uses StringStorage, while
 * ImportExport and Clipboard use KMString, and any other format throws. Reading calls Reset first,
 * then assigns the internal name and the generator name through the node's FormDesignerPart, using
 * the name lists the caller passes by ref. It finishes with EndDeserialization.
 */
using System;
using System.ComponentModel;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language.Parsing.Source;
using Artech.Common.Compatibility;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Reflection;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Exception;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Abstractions;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Diagram;
using LanviRa.Resources;
using LanviRa.Utils.UI;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
    // BaseDesignerNodeAttributes
    // ---------------------------------------------------------------------------
    public partial class BaseDesignerNodeAttributes : PropertiesObject, IDescriptive
    {
        #region Constructors
        //----------------------------------------------------------
        private void SetBasicProperties(KBObject kbObject)
        {
            // The pristine flag is saved and restored around the two writes, so filling in
            // GeneXusObject and Model leaves IsPristine as it was before the call.
            bool isPristine = IsPristine; 
            this.SilentSetPropertyValue("GeneXusObject", kbObject);
            this.SilentSetPropertyValue("Model", kbObject.Model);
            IsPristine = isPristine; 
        }
        #endregion
        #region Properties
        //----------------------------------------------------------
        public BaseDesignerNode Node
        {
            get { return _Node; }
        }
        
        //----------------------------------------------------------
        [Browsable(false)]
        public virtual string Description
        {
            // Description and Type are read from the node's caption and name, not from the stored
            // property values.
            get { return _Node.InternalCaption; }
        }  

        //----------------------------------------------------------
        [Browsable(false)]
        public virtual bool IsReadOnly
        {
            get { return false; }
        }

        //----------------------------------------------------------
        [Browsable(false)]
        public virtual string Type
        {
            get { return _Node.Name; }
        }
        #endregion

        #region Serialization
        //----------------------------------------------------------
        internal void ToXml(XmlElement element, FormDesignerPart.SerializationFormat format)
        {
            if (format == FormDesignerPart.SerializationFormat.UDM)
            {
                // No serializer filter is passed here or for the other formats. Only the storage
                // type differs between the branches.
                ToXml<StringStorage>(element, null);
            }
            else if (format == FormDesignerPart.SerializationFormat.ImportExport)
            {
                ToXml<KMString>(element, null);
            }
            else if (format == FormDesignerPart.SerializationFormat.Clipboard)
            {
                ToXml<KMString>(element, null);
            }
            else
            {
                throw new K2BObjectDesignerException("FormatMustBeSpecified");
            }
        }

        //----------------------------------------------------------
        private void ToXml<TSerialization>(XmlElement element, ISerializerFilter serializerFilter) where TSerialization : IStringInitialize, new()
        {
            // Each serialized property is turned into an XML node. Attribute nodes are added to
            // the element's attribute list, and any other node is appended as a child element.
            foreach (StringProperty prop in SerializedProperties<TSerialization>(serializerFilter))
            {
                XmlNode tempXmlNode = AttributeToXml(element.OwnerDocument, prop);
                if (tempXmlNode != null)
                {
                    if (tempXmlNode is XmlAttribute)
                        element.Attributes.Append(tempXmlNode as XmlAttribute);
                    else
                        element.AppendChild(tempXmlNode);
                }
            } 
        }

        //----------------------------------------------------------
        private XmlNode AttributeToXml(XmlDocument document, StringProperty prop)
        {
            // The attribute is named after the property and takes its string value unchanged.
            XmlNode attNode = document.CreateAttribute(prop.Name);
            attNode.Value = prop.Value;
            return attNode;
        }
        #endregion
        #region Deserialization
        //----------------------------------------------------------
        internal void FromXml(XmlElement element, FormDesignerPart.SerializationFormat format, ref System.Collections.Generic.List<string> disregardNames, ref System.Collections.Generic.List<string> namesUsedInGenerator, bool setDirty)
        {
            if (format == FormDesignerPart.SerializationFormat.UDM)
            {
                FromXml<StringStorage>(element, ref disregardNames, ref namesUsedInGenerator);
            }
            else if (format == FormDesignerPart.SerializationFormat.ImportExport)
            {
                FromXml<KMString>(element, ref disregardNames, ref namesUsedInGenerator);
            }
            else if (format == FormDesignerPart.SerializationFormat.Clipboard)
            {
                FromXml<KMString>(element, ref disregardNames, ref namesUsedInGenerator);
            }
            else
            {
                throw new K2BObjectDesignerException("FormatMustBeSpecified");
            }
        }

        //----------------------------------------------------------
        private void FromXml<TSerialization>(XmlElement element, ref System.Collections.Generic.List<string> disregardNames, ref System.Collections.Generic.List<string> namesUsedInGenerartor) where TSerialization : IStringInitialize, new()
        {
            // Reset runs before any attribute is read, so the values come from the element on top
            // of the reset state.
            this.Reset();
            foreach (XmlAttribute xa in element.Attributes)
            {
                if (xa.Name == "InternalName")
                {
                    // The part may hand back a name that differs from the stored one. Whatever it
                    // returns is used as the property value and as the node Id. It is then added
                    // to disregardNames, so later elements in the same load see it as taken.
                    string assignedInternalName = _Node.FormDesignerPart.GetNewInternalName(xa.Value, disregardNames);
                    if (!this.SetPropertyValueString<TSerialization>(xa.Name, assignedInternalName))
                        throw new K2BObjectDesignerException("Signal invalid value when deserializing.");
                    else
                    {
                        _Node.Id = assignedInternalName;
                    }
                    disregardNames.Add(assignedInternalName);
                }
                else if (xa.Name == "InternalNameUsedInGenerator")
                {
                    // A non-empty generator name that the part rejects is replaced by an empty
                    // string instead of failing the load. Only accepted names are added to the
                    // shared list, so they count against later elements.
                    string assigValue = xa.Value;
                    if (!string.IsNullOrEmpty(xa.Value))
                    {
                        if (!_Node.FormDesignerPart.IsValidInternalNameUsedInGenerator(xa.Value, namesUsedInGenerartor))
                            assigValue = string.Empty;
                        else
                        {
                            namesUsedInGenerartor.Add(assigValue);
                        }
                    }

                    // A false result from setting either name property aborts the whole
                    // deserialization with an exception.
                    if (!this.SetPropertyValueString<TSerialization>(xa.Name, assigValue))
                        throw new K2BObjectDesignerException("Signal invalid value when deserializing.");
                }
                else
                {
                    // Every other attribute is applied on a best-effort basis. Exceptions are
                    // swallowed and the result is ignored, so an attribute that cannot be set
                    // leaves that property as Reset left it.
                    try
                    {
                        this.SetPropertyValueString<TSerialization>(xa.Name, xa.Value);
                    }
                    catch
                    { }
                }
            }
            // EndDeserialization runs only after all attributes have been applied, and it is
            // skipped when a name check throws.
            this.EndDeserialization();
        }
        #endregion

        #region PropertiesObject Members
        //----------------------------------------------------------
        public override void Reset()
        {
            base.Reset();
            // After the base reset, GeneXusObject and Model are set again from the part's KB
            // object without changing IsPristine.
            SetBasicProperties(_Node.FormDesignerPart.KBObject);
        }

        //----------------------------------------------------------
        internal bool K2BValidateState(OutputMessages output)
        {
            // If the base ValidateState fails, the method returns at once and no per-property
            // checks run.
            bool isValid = this.ValidateState(output);
            if (!isValid)
                return isValid;

            foreach (PropertyDescriptor propDesc in this.GetProperties())
            {
                // Only browsable properties described by a PropertySpecDescriptor are checked.
                // Each value that its descriptor rejects adds one error, positioned at this node
                // and the property name. The loop keeps going, so all invalid properties are
                // reported in a single pass.
                if (!propDesc.IsBrowsable)
                    continue;

                Jalnora.Common.Properties.PropertyManager.PropertySpecDescriptor propSpecDesc = propDesc as Jalnora.Common.Properties.PropertyManager.PropertySpecDescriptor;
                if (propSpecDesc == null)
                    continue;

                var propValue = propSpecDesc.GetValue(this);
                if (propSpecDesc.IsValidValue(propValue))
                    continue;

                output.Add(new OutputError(Jalnora.Common.Properties.Resources.Messages.FormatPropertyInvalidValue(propValue, propSpecDesc.DisplayName), new FormDesignerPosition(_Node, propSpecDesc.Name)));

                isValid = false;
                continue;
            }

            // The method returns true only when the base validation passed and no checked property
            // value was rejected.
            return isValid;
        }
        #endregion
        //----------------------------------------------------------
        public int Count { get { return this.PropDefinitionCollection.Count; } }
    }
}
