/*
 * Rewrites an XML pattern instance document in place so that its links, selection, view and tab
 * parameters, attributes, variables, order attributes and filters take the name and reference
 * forms of the target model, and turns image paths into image objects. Most methods run a fixed
 * series of inherited helpers over one XPath selection each, changing attribute names and values
 * on the matched nodes. The class keeps no state of its own. It reads the inherited currentModel,
 * instanceBasePath and _dummyWebPanelObject. PostConversionConvertLink checks each link's web
 * panel against the model and turns the name into a reference.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts.UserControl;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Exceptions;

namespace GarmeLin.GarroTix
{
    class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Adds an attribute named after the mode: "False" when hasMode is false, otherwise
        /// "&lt;default&gt;". For example, mode "Insert", hasMode true and condition "x" give
        /// Insert="&lt;default&gt;" and InsertCondition="x".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
        {
            XmlAttribute attribute = null;
            XmlAttribute condAttribute = null;
            attribute = modesNode.OwnerDocument.CreateAttribute(mode);
            if (!hasMode)
            {
                attribute.Value = "False";
            }
            else
            {
                attribute.Value = "<default>";
            }
            modesNode.Attributes.Append(attribute);
            // Only an empty condition skips the "Condition" attribute.
            if (condition != string.Empty)
            {
                condAttribute = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
                condAttribute.Value = condition;
                modesNode.Attributes.Append(condAttribute);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertLink(XmlDocument instanceFile)
        {
            // Link parameters go through four steps: the parameter name becomes a variable
            // reference, FixParmList moves name into value, and each parameter's argument and each
            // parameters node's arguments are converted as attribute or global variable
            // references.
            ConvertVariableNodeValueToReference(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
            FixParmList(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
            ConvertAttributeGlobalVariableNodeValueToReference(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
            ConvertAttributeGlobalVariableNodeValueToReference(instanceFile.DocumentElement, "//link/parameters", "arguments");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertLink(XmlDocument instanceFile)
        {
            string erroMessage;
            foreach (XmlElement element in instanceFile.SelectNodes("//link"))
            {
                // The lookup uses "H" in front of the updated name. If UpdateObjectName returns
                // "Customer", the model is searched for web panel "HCustomer".
                if (currentModel.Objects.Get(ObjClass.WebPanel, new QualifiedName("H" + this.UpdateObjectName(element.Attributes["webpanel"].Value.ToString()))) == null)
                {
                    LogWarning(erroMessage = "Link to web panel " + element.Attributes["webpanel"].Value.ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance");
                    // The error is attached to the node three first-children below the link, so
                    // the link must have at least that nesting.
                    LogInstanceError(element.FirstChild.FirstChild.FirstChild, erroMessage);
                    // A missing panel is swapped for the dummy web panel's name, so that the
                    // reference conversion below gets a name it can look up.
                    element.Attributes["webpanel"].Value = _dummyWebPanelObject.Name;
                }
                ConvertKBNameAttributeValueToReference(element, "webpanel", ObjClass.WebPanel);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
        {
            // Selection, view and tab parameters each get the same three steps: domain is moved
            // into basedOn, basedOn is resolved as a domain name, and the parameter name becomes a
            // variable reference.
            FixParmList(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
            ConvertReferenceNodeValueToKBName(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
            ConvertVariableNodeValueToReference(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");
            FixParmList(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
            ConvertReferenceNodeValueToKBName(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
            ConvertVariableNodeValueToReference(instanceFile.DocumentElement, "//view/parameters/parameter", "name");
            FixParmList(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
            ConvertReferenceNodeValueToKBName(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
            ConvertVariableNodeValueToReference(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertAttributesAndVariables(XmlDocument instanceFile)
        {
            FixParmList(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
            ConvertReferenceNodeValueToKBName(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
            // Only attribute nodes whose name starts with "&" are treated as variables here.
            ConvertAttributeGlobalVariableNodeValueToReference(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");

            foreach (XmlNode attributeNode in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
            {
                // Drops the leading "&", so "&Count" becomes "Count". This happens even when the
                // value check below then skips the node.
                if (attributeNode.Attributes["name"].Value.StartsWith("&"))
                {
                    attributeNode.Attributes["name"].Value = attributeNode.Attributes["name"].Value.Substring(1);
                }

                // A missing or empty value adds no onLoadValue attribute.
                if (attributeNode.Attributes["value"] == null || string.IsNullOrEmpty(attributeNode.Attributes["value"].Value))
                    continue;

                // The value is copied into onLoadValue, and the value attribute itself stays.
                XmlAttribute xmlAttribute = attributeNode.OwnerDocument.CreateAttribute("onLoadValue");
                xmlAttribute.Value = attributeNode.Attributes["value"].Value;
                attributeNode.Attributes.Append(xmlAttribute);
            }

            // The attribute's name moves into an "attribute" property, which is then resolved as
            // an attribute name in the model.
            FixParmList(instanceFile.DocumentElement, "//attribute", "name", "attribute");
            ConvertReferenceNodeValueToKBName(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
            FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertOrderAttributes(XmlDocument instanceFile)
        {
            FixParmList(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
            ConvertReferenceNodeValueToKBName(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
            ConvertAttributeGlobalVariableNodeValueToReference(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertFilters(XmlDocument instanceFile)
        {
            // Each filterAttribute must carry saveState, name and Enable attributes, or the
            // indexing below fails.
            foreach (XmlNode valueNode in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
            {
                XmlAttribute attribute;
                // saveState now holds a boolean, so the default marker becomes "True".
                if (valueNode.Attributes["saveState"].Value == "<default>")
                {
                    //property changes from string to boolean
                    valueNode.Attributes["saveState"].Value = "True";
                }
                // The spelling "<defautl>" is mapped to "True" as well.
                if (valueNode.Attributes["saveState"].Value == "<defautl>")
                {
                    valueNode.Attributes["saveState"].Value = "True";
                }

                valueNode.Attributes["name"].Value = this.UpdateObjectName(valueNode.Attributes["name"].Value);

                // Enable is compared without regard to case. Only "false" adds readOnly="True";
                // any other value adds nothing.
                if (valueNode.Attributes["Enable"].Value.ToLower() == "false")
                {
                    attribute = valueNode.OwnerDocument.CreateAttribute("readOnly");
                    attribute.Value = "True";
                    valueNode.Attributes.Append(attribute);
                }

                ConvertFilterControlInfo(valueNode);
            }

            FixParmList(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
            ConvertReferenceNodeValueToKBName(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);
            FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
            ConvertAttributeGlobalVariableNodeValueToReference(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
        {
            XmlElement controlInfoElement;
            // Filters without a controlInfo child are left alone. Otherwise its itemValues move
            // into itemValue, and both itemValue and itemDescription become attribute references.
            if (filterAttributeNode.SelectSingleNode("controlInfo") != null)
            {
                controlInfoElement = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
                FixParmList(controlInfoElement, "itemValues", "itemValue");
                ConvertKBNameAttributeValueToReference(controlInfoElement, "itemValue", ObjClass.Attribute);
                ConvertKBNameAttributeValueToReference(controlInfoElement, "itemDescription", ObjClass.Attribute);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Image CreateImage(KBModel model, string src)
        {
            string fileSource;
            Image image;
            string kbObjectName;
            kbObjectName = Path.GetFileNameWithoutExtension(src);
            if ((image = Image.Get(model, kbObjectName)) != null)
            {
                return image;
            }

            // A file found on disk is imported. Otherwise the image is created from the source
            // string.
            if (GetFileSource(model, src, out fileSource))
            {
                image = Image.CreateFromFile(model, fileSource);
            }
            else
            {
                image = Image.Create(model, src);
            }

            image.Name = kbObjectName;
            // If the name is rejected, the descriptor's validator supplies a valid name and the
            // save runs again. A second failure is not caught.
            try
            {
                image.Save();
            }
            catch (EntityInvalidNameException)
            {
                KBObjectDescriptor descriptor = KBObjectDescriptor.Get(image.Type);
                image.Name = descriptor.NameValidator.GetValidName(image.Name, descriptor);
                image.Save();
            }

            return image;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool GetFileSource(KBModel model, string src, out string fileSource)
        {
            // Three places are tried in turn, and the first existing file wins. The out value
            // always ends up set, to the last path tried when nothing is found.
            string convertingPath = model.Environment.TargetModel.Properties.GetPropertyValue<string>("ConvertingPath");
            if (!string.IsNullOrEmpty(convertingPath))
            {
                // A trailing backslash is added when missing. "C:\conv" with src "logo.png" gives
                // "C:\conv\logo.png", or "C:\conv\..\logo.png" when ConvertingFrom90 is set.
                convertingPath += convertingPath.EndsWith("\\") ? "" : "\\";
                if (model.Environment.TargetModel.Properties.GetPropertyValue<bool>("ConvertingFrom90"))
                {
                    convertingPath += "..\\";
                }
                fileSource = convertingPath + src;
                if (File.Exists(fileSource)) return true;
            }

            // The second place tried is the IMAGE_PATH property plus GetBaseImagePath(), when the
            // property is present.
            string baseImagePath = model.Environment.TargetModel.Properties.GetPropertyValue<string>("IMAGE_PATH");
            if (baseImagePath != null)
            {
                baseImagePath = baseImagePath + GetBaseImagePath();
                fileSource = baseImagePath + src;
                if (File.Exists(fileSource)) return true;
            }

            // Last comes the instance base path plus GetBaseImagePath().
            string webModelImagesPath = instanceBasePath + GetBaseImagePath();
            fileSource = webModelImagesPath + src;
            if (File.Exists(fileSource)) return true;

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
        {
            // Each non-empty value is replaced by the name of the image object CreateImage
            // returns, which may differ from the original path. Any exception, including a missing
            // attribute, is caught and leaves that node unchanged.
            foreach (XmlNode node in documentElement.SelectNodes(xpath))
            {
                try
                {
                    if (node.Attributes[attribute].Value != "")
                        node.Attributes[attribute].Value = CreateImage(currentModel, node.Attributes[attribute].Value).Name;
                }
                catch (System.Exception)
                {
                }
            }
        }
    }
}
