/*
 * Rewrites a pattern instance XML document in place: action and component-section elements are
 * renamed, some attributes become object references, and image file paths are replaced by the
 * names of image objects in the knowledge base model. ConvertActions and ConvertComponentSection
 * are the two entry points. Each runs a fixed sequence of helpers inherited from
 * PatternImportHelper, where later XPath expressions rely on names set by earlier renames. Image
 * attributes go through ConvertImagesToReference, which calls CreateImage to reuse or create an
 * image; GetFileSource searches up to three folders for the file, using the inherited currentModel
 * and instanceBasePath.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Properties;
using Artech.Common.Collections;
using Artech.Udm.Framework.Exceptions;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;



namespace GarmeLin.GarroTix
{
    internal class TalroVo: PatternImportHelper
    {



        #region helpers_methods
        /// <summary>
        /// Returns the image whose name is the source's file name without extension, so src
        /// "img\logo.gif" gives "logo". If no such image exists, one is built from the found file,
        /// or from src itself when no file is found, and then saved.
        /// </summary>
        private Image CreateImage(KBModel model, string src)
        {
            string name = Path.GetFileNameWithoutExtension(Path.GetFileName(src));

            // An existing image with the same name is returned unchanged, so a path seen twice
            // never creates a second object.
            Image image = Image.Get(model, name);
            if (image != null)
            {
                return image;
            }

            string path;
            if (!GetFileSource(model, src, out path))
            {
                image = CreateImageFromSource(model, src);
            }
            else
            {
                image = CreateImageFromFile(model, path);
            }

            image.Name = name;

            // When the KB rejects the name, a valid name is derived from the type's descriptor and
            // the save is retried once. The returned image then carries the changed name, which is
            // what callers write back into the XML.
            try
            {
                image.Save();
            }
            catch (EntityInvalidNameException)
            {
                KBObjectDescriptor kbObjectDescriptor = KBObjectDescriptor.Get(image.Type);
                image.Name = GetValidObjectName(kbObjectDescriptor.Name, image.Name, kbObjectDescriptor);
                image.Save();
            }
            return image;
        }
        #endregion

        #region Images

        /// <summary>
        /// Tries up to three candidate paths in order and returns true at the first that exists. On
        /// false, fileSource still holds the last candidate tried. Candidates are plain string
        /// concatenations, so src and each base must supply any separator between them.
        /// </summary>
        private bool GetFileSource(KBModel model, string src, out string fileSource)
        {
            string kbLocation = model.KB.Location;
            if (!string.IsNullOrEmpty(kbLocation))
            {
                string basePath = Path.GetDirectoryName(kbLocation);
                // When the design model's ConvertingFrom90 property is true, "..\\" is appended to
                // the base before src is added.
                if (((PropertiesObject)model.KB.DesignModel.Properties).GetPropertyValue<bool>("ConvertingFrom90"))
                {
                    basePath = basePath + "..\\";
                }
                fileSource = basePath + src;
                if (File.Exists(fileSource))
                {
                    return true;
                }
            }

            // The second candidate is the KB's IMAGE_PATH property followed by the base image
            // path; a null property skips this step.
            string user_path = ((PropertiesObject)model.KB.Properties).GetPropertyValue<string>("IMAGE_PATH");
            if (user_path != null)
            {
                user_path = user_path + GetBaseImagePath();
                fileSource = user_path + src;
                if (File.Exists(fileSource))
                {
                    return true;
                }
            }

            // Fallback when neither folder had the file: the path is built under the instance base
            // folder and true is returned only when the file exists there.
            fileSource = instanceBasePath + GetBaseImagePath();
            fileSource = fileSource + src;
            return File.Exists(fileSource);
        }
        #endregion

        #region ActionSheet
        /// <summary>
        /// Replaces each non-empty attribute value on the selected nodes with the name of the image
        /// CreateImage finds or creates for that path. Any exception for a node, including one from
        /// a node lacking the attribute, is caught; that node keeps its value and the loop goes on.
        /// </summary>
        public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
        {
            IEnumerator enumerator = documentElement.SelectNodes(xpath).GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    XmlNode current = (XmlNode)enumerator.Current;
                    try
                    {
                        if (current.Attributes[attribute].Value != "")
                        {
                            current.Attributes[attribute].Value = CreateImage((KBModel)currentModel, current.Attributes[attribute].Value).Name;
                        }
                    }
                    catch (System.Exception)
                    {

                    }
                }
            }
            finally
            {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }
        public void ConvertActions(XmlDocument instanceFile)
        {
            // Print and Excel actions, in either casing, are dropped first so that none of the
            // later steps touch them.
            RemoveNodes(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");

            ConvertAttributeToReference(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);

            // Each image attribute is first replaced by an image object name and then converted
            // with class Image, so the reference step reads the value the image step wrote.
            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
            ConvertAttributeToReference(instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);
            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
            ConvertAttributeToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage", ObjClass.Image);

            // Parameter children are converted and renamed before their parent, because these
            // paths name parameters/parameter and would match nothing once the parent becomes
            // arguments.
            ConvertParameterName(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
            RenameAttribute(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
            RenameNodes(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
            RenameNodes(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");

            ConvertAttributeToReference(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
            RenameNodes(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");

            RenameAttribute(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
            // The path uses "actionInCombo", matching the rename above; XPath is case-sensitive.
            RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");

            ConvertParameterName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
            RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
            RenameNodes(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
            RenameNodes(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");

            // The comboAction elements themselves keep their name; only their Layout attribute is
            // renamed.
            RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
        }

        /// <summary>
        /// Moves every node that path matches under currentNode into one new formSection element,
        /// appended to the parent of the first match. WebComponent nodes get a name numbered per
        /// layout: three Top ones become WebComponentTop, WebComponentTop1, WebComponentTop2, and
        /// any layout other than Top counts under WebComponentBottom. With no match, nothing is
        /// created or moved.
        /// </summary>
        public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
        {
            bool createFormSection = true;

            int count1 = 0, count2 = 0;

            XmlNode xmlNode = (XmlNode)null;
            BaseCollection<XmlNode> baseCollection = new BaseCollection<XmlNode>();
            IEnumerator enumerator = currentNode.SelectNodes(path).GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    XmlNode selectedNode = (XmlNode)enumerator.Current;
                    if (createFormSection)
                    {
                        xmlNode = selectedNode.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", selectedNode.OwnerDocument.NamespaceURI);
                        createFormSection = false;
                        selectedNode.ParentNode.AppendChild(xmlNode);
                    }
                    // Matched nodes must carry a type attribute, and WebComponent nodes a layout
                    // attribute, or a NullReferenceException escapes.
                    if (selectedNode.Attributes["type"].Value == "WebComponent")
                    {
                        XmlAttribute attribute = selectedNode.OwnerDocument.CreateAttribute("name");
                        selectedNode.Attributes.Append(attribute);
                        if (selectedNode.Attributes["layout"].Value == "Top")
                        {
                            selectedNode.Attributes["name"].Value = "WebComponentTop" + (count1 > 0 ? count1.ToString() : "");
                            ++count1;
                        }
                        else
                        {
                            selectedNode.Attributes["name"].Value = "WebComponentBottom" + (count2 > 0 ? count2.ToString() : "");
                            ++count2;
                        }
                    }
                    baseCollection.Add(selectedNode);
                }
            }
            finally
            {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            // Matches were collected during enumeration so they can be removed and re-attached
            // after it ends, keeping their document order inside the formSection.
            RemoveNodes(currentNode, path);
            foreach (XmlNode baseNode in (IEnumerable<XmlNode>)baseCollection)
                xmlNode.AppendChild(baseNode);
        }

        /// <summary>
        /// Only an align of "&lt;default&gt;" is rewritten: to Center when layout is Bottom,
        /// otherwise to the literal in the else branch. Nodes without align are skipped, but a
        /// "&lt;default&gt;" node without a layout attribute throws.
        /// </summary>
        public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
        {
            foreach (XmlElement selectedNode in documentElement.SelectNodes(xpath))
            {
                XmlAttribute attribute = selectedNode.Attributes["align"];
                if (attribute == null)
                    continue;
                if (attribute.Value == "<default>")
                {
                    if (selectedNode.Attributes["layout"].Value == "Bottom")
                        selectedNode.Attributes["align"].Value = "Center";
                    else
                        selectedNode.Attributes["align"].Value = "Rigth";
                }
            }
        }

        public void ConvertComponentSection(XmlDocument instanceFile)
        {
            // As in ConvertActions, parameter children are handled before the parameters node is
            // renamed, so the child paths still match.
            ConvertParameterName(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");

            RenameAttribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");

            RenameNodes(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");

            RenameNodes(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");

            // The domain value is converted to a Domain reference while it still has its old
            // attribute name; only then is it renamed to basedOn.
            ConvertAttributeToReference(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);
            RenameAttribute(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");

            ConvertAttributeToReference(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);

            // Align is fixed while the nodes are still named componentSection, because the renames
            // at the end change the names this path matches.
            ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");

            // Component sections directly under each selection, and then under each tab, are
            // gathered into a formSection of their own.
            foreach (XmlElement selection in instanceFile.SelectNodes("//selection"))
                CreateAttributeInFormAndWebComponentInFormFromPath(selection, "componentSection");

            foreach (XmlElement tab in instanceFile.SelectNodes("//tab"))
                CreateAttributeInFormAndWebComponentInFormFromPath(tab, "componentSection");

            // Only component sections now inside a formSection are renamed by type. Those outside
            // any selection or tab keep their element name, as do sections whose type is not one
            // of the three listed.
            RenameNodes(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");

            RenameNodes(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
        }
        #endregion
    }
}
