/*
 * Converts pattern instance XML from an older layout into the current one, and turns image file
 * paths in it into image objects of the knowledge base model. ConvertActions and
 * ConvertComponentSection run fixed sequences of rewrites on the document, and each step's xpath
 * assumes the element and attribute names left by the steps before it. Image attributes go through
 * ConvertImagesToReference, then CreateImage, then GetFileSource, which looks for the file in
 * several places. The helper's currentModel and instanceBasePath are shared by these methods.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Udm.Framework.Exceptions;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Returns the image object for a file path, reusing an existing image whose name matches
        /// the file name and otherwise creating and saving a new one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        Image CreateImage(KBModel model, string src)
        {
            string fileSource;
            Image img;
            // For example, "images/save.png" gives the image name "save", which is both the lookup
            // key and the new object's name.
            string imageName = Path.GetFileNameWithoutExtension(src);

            // Reusing an existing image means repeated references to one file map to a single
            // object.
            if ((img = Image.Get(model, imageName)) != null)
                return img;

            if (GetFileSource(model, src, out fileSource))
                img = Image.Create(model, fileSource);
            else
                img = Image.Create(model, src);

            img.Name = imageName;

            try
            {
                // If the file-derived name is rejected as invalid, the image is renamed from its
                // type descriptor name, the current model's description and the descriptor id,
                // then saved again.
                img.Save();
            }
            catch (EntityInvalidNameException)
            {
                KBObjectDescriptor imageDesc = KBObjectDescriptor.Get(img.Type);
                img.Name = $"{imageDesc.Name}_{currentModel.Description}_{imageDesc.TypeDescriptor.Id}";
                img.Save();
            }
            return img;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool GetFileSource(KBModel model, string src, out string fileSource)
        {
            string imagePath;
            string modelPath;
            fileSource = null;

            modelPath = model.KB.Location;
            if (!string.IsNullOrEmpty(modelPath))
            {
                imagePath = Path.GetDirectoryName(modelPath) + Path.DirectorySeparatorChar;
                // When the ConvertingFrom90 property is set, the search starts one folder above
                // the knowledge base folder.
                if (model.GetKBModelInfo().GetPropertyValue<bool>("ConvertingFrom90"))
                {
                    imagePath += "..\\";
                }
                fileSource = imagePath + src;
                if (File.Exists(fileSource))
                {
                    return true;
                }
            }

            // A null IMAGE_PATH skips this location entirely.
            imagePath = model.Environment.TargetPlatform.GetPropertyValue<string>("IMAGE_PATH");
            if (imagePath != null)
            {
                imagePath += GetBaseImagePath();
                fileSource = imagePath + src;
                if (File.Exists(fileSource))
                {
                    return true;
                }
            }

            // This last candidate is returned without checking that the file exists.
            fileSource = instanceBasePath + GetBaseImagePath();
            fileSource += src;
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
        {
            foreach (XmlNode node in documentElement.SelectNodes(xpath))
            {
                try
                {
                    if (node.Attributes[attribute].Value != "")
                        node.Attributes[attribute].Value = CreateImage((KBModel)currentModel, node.Attributes[attribute].Value).QualifiedName.ToString();
                }
                catch (Exception)
                {
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertActions(XmlDocument instanceFile)
        {
            // Print and Excel actions are dropped first, so none of the later rewrites touch them.
            RemoveNodes(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");
            InsertEmptyAttribute(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);

            // Image paths are turned into references before the empty image attribute is inserted
            // for the same actions.
            ConvertImagesToReference((XmlElement)instanceFile.DocumentElement, "//actions/action", "image");
            InsertEmptyAttribute(instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);
            ConvertImagesToReference((XmlElement)instanceFile.DocumentElement, "//actions/action", "disabledImage");
            InsertEmptyAttribute(instanceFile.DocumentElement, "//actions/action", "disabledImage", ObjClass.Image);

            RemoveAttribute(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
            ConvertAttribute(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
            // Parameter elements are converted before their parameters parent, because this xpath
            // still names the parent as parameters.
            ConvertCollectionToElement(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
            ConvertCollectionToElement(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");

            InsertEmptyAttribute(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
            ConvertCollectionToElement(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");

            ConvertAttribute(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
            // This path uses the actionInCombo element name created above.
            ConvertAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");

            // These combo parameter paths also depend on the actionInCombo name created at the
            // comboAction step.
            RemoveAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
            ConvertAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
            ConvertCollectionToElement(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
            ConvertCollectionToElement(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");

            ConvertAttribute(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
        {
            bool addWebComponentTop = true;
            int TopNumber = 0;
            int BottomNumber = 0;
            XmlNode FormSection = null;
            var formSections = new BaseCollection<XmlNode>();

            foreach (XmlNode node in currentNode.SelectNodes(path))
            {
                // The formSection is created only on the first match, so with no matches nothing
                // is added.
                if (addWebComponentTop)
                {
                    FormSection = node.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", node.OwnerDocument.NamespaceURI);
                    addWebComponentTop = false;
                    node.ParentNode.AppendChild(FormSection);
                }

                if (node.Attributes["type"].Value == "WebComponent")
                {
                    XmlAttribute nameAttribute = node.OwnerDocument.CreateAttribute("name");
                    node.Attributes.Append(nameAttribute);

                    if (node.Attributes["layout"].Value == "Top")
                    {
                        node.Attributes["name"].Value = "WebComponentTop" + (TopNumber > 0 ? TopNumber.ToString() : "");
                        TopNumber += 1;
                    }
                    else
                    {
                        node.Attributes["name"].Value = "WebComponentBottom" + (BottomNumber > 0 ? BottomNumber.ToString() : "");
                        BottomNumber += 1;
                    }
                }

                // Nodes are collected first, so the removal below does not disturb the
                // enumeration.
                formSections.Add(node);
            }

            // After the originals are removed, the collected nodes are appended to the formSection
            // in their original document order.
            RemoveNodes(currentNode, path);

            foreach (var node in formSections)
            {
                FormSection.AppendChild(node);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
        {
            foreach (XmlElement node in documentElement.SelectNodes(xpath))
            {
                if (node.Attributes["align"] == null)
                    continue;

                if (node.Attributes["align"].Value != "<default>")
                    continue;

                if (node.Attributes["layout"].Value != "Bottom")
                {
                    node.Attributes["align"].Value = "Rigth";
                    continue;
                }

                node.Attributes["align"].Value = "Center";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertComponentSection(XmlDocument instanceFile)
        {
            RemoveAttribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
            ConvertAttribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");

            ConvertCollectionToElement(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
            ConvertCollectionToElement(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");

            // The empty domain attribute is inserted before it is renamed to basedOn.
            InsertEmptyAttribute(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", Jalnora.Genexus.Common.ObjClass.Domain);
            ConvertAttribute(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");

            InsertEmptyAttribute(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);

            // The align conversion runs while the elements are still named componentSection,
            // before the renames at the end of this method.
            ConvertComponentSectionAlignProperty((XmlElement)instanceFile.DocumentElement, "//componentSection");

            // Component sections under each selection and each tab are grouped into their own
            // formSection.
            foreach (XmlElement node in instanceFile.SelectNodes("//selection"))
            {
                CreateAttributeInFormAndWebComponentInFormFromPath(node, "componentSection");
            }

            foreach (XmlElement node in instanceFile.SelectNodes("//tab"))
            {
                CreateAttributeInFormAndWebComponentInFormFromPath(node, "componentSection");
            }

            // These renames match only sections under a formSection, so they must follow the
            // grouping above. Other types keep the componentSection name.
            ConvertCollectionToElement(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
            ConvertCollectionToElement(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
        }
    }
}
