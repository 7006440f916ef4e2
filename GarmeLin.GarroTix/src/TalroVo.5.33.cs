/*
 * Rewrites pattern instance XML documents so their links, parameters, attributes, variables,
 * orders, filters and images match objects in the current knowledge base model. Each public
 * Convert method handles one part of the instance by running inherited helpers over XPath
 * selections, together with its own loops that edit XML attributes directly.
 * PostConversionConvertLink checks each link's web panel against the model and substitutes a
 * placeholder panel when none is found. ConvertImagesToReference replaces image source strings
 * with Image object names, using CreateImage and GetFileSource to find, load or create those
 * objects. Inside several methods the order of calls matters, because later steps read values that
 * earlier steps wrote.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Genexus.Utils;
using Artech.Packages.Patterns.Custom;
using Artech.Udm.Framework;
using LanviRa.Utils;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using System.IO;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Adds conversion steps to PatternImportHelper and relies on its members, such as
    /// currentModel, instanceBasePath and _dummyWebPanelObject.
    /// </summary>
    class TalroVo : PatternImportHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
        {
            XmlAttribute attributeMode = null;
            XmlAttribute attributeCondition = null;
            attributeMode = modesNode.OwnerDocument.CreateAttribute(mode);
            if (hasMode)
            {
                attributeMode.Value = "<default>";
            }
            else
            {
                attributeMode.Value = "False";
            }

            modesNode.Attributes.Append(attributeMode);

            // A null condition is not equal to string.Empty, so it does not return here.
            if (condition == string.Empty)
            {
                // We can't create a node with an empty value
                return;
            }

            attributeCondition = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
            attributeCondition.Value = condition;
            modesNode.Attributes.Append(attributeCondition);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertLink(XmlDocument instanceFile)
        {
            // The parameter name is processed twice: once in place, and once with its result
            // written to the value attribute. Only then are the parameter and parameters nodes
            // converted.
            EncodeValue(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
            EncodeValue(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
            ConvertAttribute(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
            ConvertAttribute(instanceFile.DocumentElement, "//link/parameters", "arguments");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertLink(XmlDocument instanceFile)
        {
            string strMessageLog = null;

            // A missing webpanel attribute reads as an empty string, so the lookup is for the name
            // "H" plus the encoded empty value.
            foreach (XmlElement linkElement in instanceFile.SelectNodes("//link"))
            {
                if (KBObject.Get((KBModel)currentModel, ObjClass.WebPanel, new QualifiedName("H" + InstanceValueToEncode(linkElement.GetAttribute("webpanel").ToString()))) == null)
                {
                    strMessageLog = "Link to web panel " + linkElement.GetAttribute("webpanel").ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
                    LogWarning(strMessageLog);
                    // The error is attached to the link's great-grandparent node, so the link must
                    // sit three levels below the node that receives the error.
                    LogInstanceError(linkElement.ParentNode.ParentNode.ParentNode, strMessageLog);
                    // The placeholder name replaces the missing target, so the marking below runs
                    // on every link, whether its target was found or not.
                    linkElement.SetAttribute("webpanel", _dummyWebPanelObject.Name);
                }
                MarkEncodedAttribute(linkElement, "webpanel", ObjClass.WebPanel);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
        {
            // The same three steps run for selection, view and tab parameters: the domain is
            // written into basedOn, basedOn is marked as a Domain reference, and the name is
            // processed.
            EncodeValue(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
            MarkEncodedAttribute(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
            EncodeValue(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");
            EncodeValue(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
            MarkEncodedAttribute(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
            EncodeValue(instanceFile.DocumentElement, "//view/parameters/parameter", "name");
            EncodeValue(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
            MarkEncodedAttribute(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
            EncodeValue(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertAttributesAndVariables(XmlDocument instanceFile)
        {
            EncodeValue(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
            MarkEncodedAttribute(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
            // Only attribute elements whose name starts with "&" are passed here. The loop below
            // then works on variable elements under attributes.
            ConvertAttribute(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");
            foreach (XmlNode attribute in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
            {
                // The first character is dropped whenever "&" appears anywhere in the name, not
                // only at its start. A missing name attribute throws here.
                if (attribute.Attributes["name"].Value.Contains("&"))
                {
                    attribute.Attributes["name"].Value = attribute.Attributes["name"].Value.Substring(1);
                }

                // Variables with no value, or an empty value, get no onLoadValue.
                if (attribute.Attributes["value"] == null)
                {
                    continue;
                }

                if (string.IsNullOrEmpty(attribute.Attributes["value"].Value))
                {
                    continue;
                }

                XmlAttribute onLoadValueAttribute = attribute.OwnerDocument.CreateAttribute("onLoadValue");
                onLoadValueAttribute.Value = attribute.Attributes["value"].Value;
                attribute.Attributes.Append(onLoadValueAttribute);
            }

            EncodeValue(instanceFile.DocumentElement, "//attribute", "name", "attribute");
            MarkEncodedAttribute(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
            // This runs last, so it reads names that no longer carry the leading "&".
            FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertOrderAttributes(XmlDocument instanceFile)
        {
            EncodeValue(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
            MarkEncodedAttribute(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
            ConvertAttribute(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertFilters(XmlDocument instanceFile)
        {
            // Every filterAttribute must have saveState, name and Enable attributes, or the loop
            // throws a NullReferenceException.
            foreach (XmlNode filter in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
            {
                if (filter.Attributes["saveState"].Value == "<default>")
                {
                    filter.Attributes["saveState"].Value = "True";
                }

                // The "<defautl>" spelling is also mapped to "True", alongside "<default>".
                if (filter.Attributes["saveState"].Value == "<defautl>")
                {
                    filter.Attributes["saveState"].Value = "True";
                }

                filter.Attributes["name"].Value = InstanceValueToEncode(filter.Attributes["name"].Value);

                // The Enable check ignores case, so "False" and "FALSE" also add readOnly="True".
                if (filter.Attributes["Enable"].Value.ToLower() == "false")
                {
                    XmlAttribute attributeReadOnly = filter.OwnerDocument.CreateAttribute("readOnly");
                    attributeReadOnly.Value = "True";
                    filter.Attributes.Append(attributeReadOnly);
                }

                ConvertFilterControlInfo(filter);
            }
            EncodeValue(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
            MarkEncodedAttribute(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);
            // The filter names were already encoded in the loop above when this call reads them.
            FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
            ConvertAttribute(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
        {
            XmlElement controlInfoNode = null;
            // Filters without a controlInfo child are left unchanged.
            if (filterAttributeNode.SelectSingleNode("controlInfo") != null)
            {
                controlInfoNode = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
                ConvertAttribute(controlInfoNode, "itemValues", "itemValue");
                MarkEncodedAttribute(controlInfoNode, "itemValue", ObjClass.Attribute);
                MarkEncodedAttribute(controlInfoNode, "itemDescription", ObjClass.Attribute);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Image CreateImage(KBModel model, string src)
        {
            string imageName;
            Image image;
            string imagePath;
            // The object name comes from the file name part of src. For example, src
            // "img\logo.gif" gives a name derived from "logo", made valid for the knowledge base.
            imageName = KBObject.AsValidName(src.ToPath().ToName());
            image = (Image)model.Objects.Get(imageName);
            // An existing object with that name is returned as is, without reloading the file.
            if (image == null)
            {
                // Every path through GetFileSource returns true, so the file path it produces is
                // always the one passed to GetFromFile.
                if (GetFileSource(model, src, out imagePath))
                {
                    image = (Image)model.Objects.GetFromFile(imagePath);
                }
                else
                {
                    image = (Image)model.Objects.AddNew(ObjClass.Image);
                }

                if (image != null)
                {
                    image.Name = imageName;
                    try
                    {
                        image.Save();
                    }
                    catch (Jalnora.Udm.Framework.Exceptions.EntityInvalidNameException)
                    {
                        var descriptor = image.Descriptor;
                        image.Name = ImageNameFromDescriptor.GetNamePattern(descriptor).Evaluate(image, descriptor);
                        image.Save();
                    }
                }
            }
            return image;
        }

        /// <summary>
        /// Get the path of the picture file
        /// </summary>
        /// <param name="src">Information to the picture added</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool GetFileSource(KBModel model, string src, out string fileSource)
        {
            string imagePath = model.Environment.TargetModel.WorkingDirectory;
            if (!string.IsNullOrEmpty(imagePath))
            {
                string columnImagePath = imagePath;
                // When the knowledge base is marked as converted from 9.0, the parent of the
                // working directory is searched instead. For example, "Model\" becomes "Model\..\"
                // and the result is "Model\..\logo.gif".
                if (((PropertiesObject)model.KB.DesignModel.Properties).GetPropertyValue<bool>("ConvertingFrom90"))
                {
                    columnImagePath = columnImagePath + @"..\";
                }

                fileSource = columnImagePath + src;
                if (File.Exists(fileSource))
                {
                    return true;
                }
            }

            imagePath = ((PropertiesObject)model.Environment.TargetModel).GetPropertyValue<string>("IMAGE_PATH");
            if (imagePath != null)
            {
                imagePath = imagePath + GetBaseImagePath();
                fileSource = imagePath + src;
                if (File.Exists(fileSource))
                {
                    return true;
                }
            }

            // This fallback sets the out value and reports success even if no file exists there.
            fileSource = instanceBasePath + GetBaseImagePath();
            fileSource = fileSource + src;
            return true;
        }

        /// <summary>
        /// Convert the images 
        /// </summary>
        /// <param name="xpath">Path to the attribute that contains the image</param>
        /// <param name="attribute">Attribute name</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
        {
            // Each selected node with a non-empty value has that value replaced by the Image
            // object's name. Any exception, including one for a missing attribute, is swallowed
            // and leaves that node's value unchanged.
            foreach (XmlNode element in documentElement.SelectNodes(xpath))
            {
                try
                {
                    if (element.Attributes[attribute].Value != "")
                    {
                        element.Attributes[attribute].Value = CreateImage((KBModel)currentModel, element.Attributes[attribute].Value).Name;
                    }
                }
                catch (Exception)
                {
                    //If it's not possible to add the image, the instance property key should be added manually
                }
            }
        }
    }
}
