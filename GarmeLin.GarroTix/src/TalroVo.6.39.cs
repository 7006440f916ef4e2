/*
 * Rewrites a pattern instance XML document in place, using helpers inherited from
 * PatternImportHelper. ConvertActions and ConvertComponentSection each run a fixed sequence of
 * XPath-driven steps, and the order matters because later steps select by the element and
 * attribute names that earlier steps produce. Image paths in action attributes are turned into
 * Image objects of the current model, created and saved when missing, and each attribute then
 * holds the object's qualified name. Component sections under each selection and tab are gathered
 * into a new formSection element, web components get generated names, and the grouped sections are
 * then moved by type.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Exceptions;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers.Text;
using Artech.Common;
using Artech.Common.Helpers.IO;
using System.Drawing;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Diagnostics;
using Artech.Common.Collections;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Finds or creates the Image object for a file path. The object name is the bare file
        /// name, so "icons/save.png" looks up "save", and an existing image with that name is
        /// reused without reading any file.
        /// </summary>
        private Jalnora.Genexus.Common.Objects.Image CreateImage(KBModel model, string src)
        {
            string imageName = System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetFileName(src));

            Jalnora.Genexus.Common.Objects.Image image = Jalnora.Genexus.Common.Objects.Image.Get(model, imageName);
            if (image == null)
            {
                string fileSource;
                // GetFileSource picks the file that the new image is built from; src itself is
                // used only when it reports false.
                if (GetFileSource(model, src, out fileSource))
                    image = Jalnora.Genexus.Common.Objects.Image.Create(model, fileSource);
                else
                    image = Jalnora.Genexus.Common.Objects.Image.Create(model, src);

                image.Name = imageName;
                // If the name is rejected, a unique name is derived from the same descriptor and
                // the save is retried once; a second failure propagates to the caller.
                try
                {
                    image.Save();
                }
                catch (EntityInvalidNameException)
                {
                    KBObjectDescriptor descriptor = KBObjectDescriptor.Get(image.Type);
                    image.Name = TagHelper.GetUniqueObjectName(descriptor.Module, image.Name, descriptor);
                    image.Save();
                }
            }
            return image;
        }

        /// <summary>
        /// Tries up to three candidate locations for src, in order: the environment's working
        /// directory, then the model's IMAGE_PATH property plus GetBaseImagePath(), then
        /// instanceBasePath plus GetBaseImagePath().
        /// </summary>
        private bool GetFileSource(KBModel model, string src, out string fileSource)
        {
            string basePath = model.Environment.WorkingDirectory;
            if (!string.IsNullOrEmpty(basePath))
            {
                string sourceDir = basePath + Path.DirectorySeparator;
                // When the model version has ConvertingFrom90 set, the candidate is taken from one
                // directory above the working directory.
                if (model.Version.GetPropertyValue<bool>("ConvertingFrom90"))
                    sourceDir = sourceDir + "..\\";
                fileSource = sourceDir + src;
                if (File.Exists(fileSource))
                    return true;
            }

            string baseImagePath = model.GetPropertyValue<string>("IMAGE_PATH");
            if (baseImagePath != null)
            {
                baseImagePath = baseImagePath + GetBaseImagePath();
                fileSource = baseImagePath + src;
                if (File.Exists(fileSource))
                    return true;
            }

            // The last candidate is returned with true without any File.Exists check.
            fileSource = instanceBasePath + GetBaseImagePath();
            fileSource = fileSource + src;
            return true;
        }

        /// <summary>
        /// For each node the XPath matches, replaces a non-empty attribute value with the qualified
        /// name of the matching Image. GetNamedItem returns null when the attribute is absent, so
        /// the resulting exception, like any failure from CreateImage, is swallowed and only that
        /// node is left unchanged.
        /// </summary>
        public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
        {
            foreach (XmlNode node in documentElement.SelectNodes(xpath))
            {
                try
                {
                    if (node.Attributes.GetNamedItem(attribute).Value != "")
                        node.Attributes.GetNamedItem(attribute).Value = CreateImage(currentModel, node.Attributes.GetNamedItem(attribute).Value).QualifiedName.ToString();
                }
                catch (Exception) { }
            }
        }

        public void ConvertActions(XmlDocument instanceFile)
        {
            // Remove Print and Excel actions
            RemoveActions(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");

            // This step does not depend on the image steps that follow it.
            SetPropertyValueEntityId(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);

            // Image paths to image references
            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
            // Runs after the image conversion on the same attribute, so it sees qualified names
            // rather than file paths; disabledImage follows the same pair of steps.
            SetPropertyValueEntityId(instanceFile.DocumentElement, "//actions/action", "image", Genexus.Common.ObjClass.Image);
            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
            SetPropertyValueEntityId(instanceFile.DocumentElement, "//actions/action", "disabledImage", Genexus.Common.ObjClass.Image);

            // Parameters -> arguments
            ConvertParameterToReference(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
            // The parameter values are converted while they are still under "name", because after
            // this rename that attribute is called "value".
            RenameAttribute(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
            // The inner parameter path runs before its parameters parent, because the inner XPath
            // names the "parameters" step.
            MoveElementToParent(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
            MoveElementToParent(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");

            // comboAction/action -> comboAction/actionInCombo
            SetPropertyValueEntityId(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
            // The comboAction steps below select actionInCombo, so they only match after this
            // call. The plain //actions/action path never matches an action nested inside
            // comboAction.
            MoveElementToParent(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");

            RenameAttribute(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
            RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");

            ConvertParameterToReference(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
            RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
            MoveElementToParent(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
            MoveElementToParent(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");

            RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
        }

        /// <summary>
        /// Groups the nodes that path selects under currentNode into a single new formSection,
        /// appended to the parent of the first match. When nothing matches, no formSection is
        /// created and nothing is moved.
        /// </summary>
        public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
        {
            bool isFirst = true;
            int webComponentCounterLayoutTop = 0;
            int webComponentCounterLayoutBottom = 0;
            XmlNode formSectionValues = null;
            IBaseCollection<XmlNode> nodesToMove = new BaseCollection<XmlNode>();
            IEnumerator e = currentNode.SelectNodes(path).GetEnumerator();
            while (e.MoveNext())
            {
                XmlNode currentElement = (XmlNode)e.Current;

                if (isFirst)
                {
                    formSectionValues = currentElement.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", currentElement.OwnerDocument.NamespaceURI);
                    isFirst = false;
                    currentElement.ParentNode.AppendChild(formSectionValues);
                }

                // Every match must carry a "type" attribute, and every WebComponent must carry a
                // "layout" attribute; otherwise the null from GetNamedItem throws.
                if (currentElement.Attributes.GetNamedItem("type").Value == "WebComponent")
                {
                    XmlAttribute webComponentName = currentElement.OwnerDocument.CreateAttribute("name");
                    currentElement.Attributes.Append(webComponentName);
                    if (currentElement.Attributes.GetNamedItem("layout").Value == "Top")
                    {
                        // Names are numbered separately per layout. The first Top component is
                        // "WebComponentTop", the second "WebComponentTop1", the third
                        // "WebComponentTop2". Any layout other than "Top" uses the Bottom counter.
                        currentElement.Attributes.GetNamedItem("name").Value = "WebComponentTop" + (webComponentCounterLayoutTop > 0 ? webComponentCounterLayoutTop.ToString() : "");
                        webComponentCounterLayoutTop++;
                    }
                    else
                    {
                        currentElement.Attributes.GetNamedItem("name").Value = "WebComponentBottom" + (webComponentCounterLayoutBottom > 0 ? webComponentCounterLayoutBottom.ToString() : "");
                        webComponentCounterLayoutBottom++;
                    }
                }
                // Nodes are collected first and appended after the loop, so the node list is not
                // altered while it is still being enumerated.
                nodesToMove.Add(currentElement);
            }

            RemoveActions(currentNode, path);

            // Appending each collected node moves it under formSection, and the original order is
            // kept.
            foreach (XmlNode currentElement in nodesToMove)
                formSectionValues.AppendChild(currentElement);
        }

        /// <summary>
        /// Only nodes whose align is exactly "&lt;default&gt;" change; a missing align is skipped.
        /// A "Bottom" layout gives "Center" and any other layout gives the second literal. A
        /// missing layout throws here, because nothing catches the exception.
        /// </summary>
        public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
        {
            foreach (XmlElement node in documentElement.SelectNodes(xpath))
            {
                {
                    if (node.Attributes.GetNamedItem("align") == null)
                        continue;
                    if (node.Attributes.GetNamedItem("align").Value != "<default>")
                        continue;
                    if (node.Attributes.GetNamedItem("layout").Value == "Bottom")
                        node.Attributes.GetNamedItem("align").Value = "Center";
                    else
                        node.Attributes.GetNamedItem("align").Value = "Rigth";
                }
            }
        }

        /// <summary>
        /// Change Align property values. Update attributeInForm with new form layout
        /// </summary>
        public void ConvertComponentSection(XmlDocument instanceFile)
        {
            // Parameters -> arguments
            ConvertParameterToReference(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
            // As in ConvertActions, the value conversion must happen before the rename and the
            // inner move before the outer one.
            RenameAttribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
            MoveElementToParent(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
            MoveElementToParent(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");

            // Convert object properties
            SetPropertyValueEntityId(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", Genexus.Common.ObjClass.Domain);
            // The domain value is processed under its old name, before it becomes basedOn.
            RenameAttribute(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");
            SetPropertyValueEntityId(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);

            ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");

            IEnumerator xmlNodeList = instanceFile.SelectNodes("//selection").GetEnumerator();
            while (xmlNodeList.MoveNext())
            {
                XmlElement currentElement = (XmlElement)xmlNodeList.Current;
                // Selections are grouped before tabs. Each selection or tab with componentSection
                // children gets its own formSection.
                CreateAttributeInFormAndWebComponentInFormFromPath(currentElement, "componentSection");
            }
            // Get all tab controls and group their component sections
            xmlNodeList = instanceFile.SelectNodes("//tab").GetEnumerator();
            while (xmlNodeList.MoveNext())
            {
                XmlElement currentElement = (XmlElement)xmlNodeList.Current;
                CreateAttributeInFormAndWebComponentInFormFromPath(currentElement, "componentSection");
            }

            // These moves act only on sections already grouped under formSection. A section type
            // other than WebComponent, Attributes or FreeStyleGrid stays as componentSection.
            MoveElementToParent(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
            MoveElementToParent(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
        }
    }
}
