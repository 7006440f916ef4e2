/*
 * Rewrites a pattern instance XML document so that it fits a newer structure. ConvertActions and
 * ConvertComponentSection are the entry points. Each runs a fixed sequence of base-class helpers
 * over XPath queries, and later steps depend on nodes named or moved by earlier ones. Image
 * attributes are turned into names of image objects in the shared currentModel. CreateImage looks
 * up or creates each image, and GetFileSource searches up to three folders for its file. Component
 * sections under each selection and tab are grouped into a new formSection element before
 * formSection-based queries run.
 */
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Interfaces;
using Jalnora.SELDAZO.Common.Managers;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Udm.Framework.Exceptions;
using LanviRa.Resources;
using System;
using System.IO;
using System.Xml;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Derives the image name from the file name without its extension, so "img\Logo.png" gives
        /// "Logo". An image already in the model under that name is returned unchanged. Otherwise
        /// the image is imported from a file that GetFileSource finds, or created from src when no
        /// file is found.
        /// </summary>
        Image CreateImage(KBModel model, string src)
        {
            String imageName = Path.GetFileNameWithoutExtension(Path.GetFileName(src));

            Image img = Image.Get(model, imageName);

            if (img == null)
            {
                String fileSource;

                if (GetFileSource(model, src, out fileSource))
                {
                    img = Image.Import(model, fileSource);
                }
                else
                {
                    img = Image.Create(model, src);
                }

                // Set after import or create so that the saved image carries the same name that
                // Image.Get looked up.
                img.Name = imageName;

                try
                {
                    img.Save();
                }
                catch (EntityInvalidNameException)
                {
                    // When the name is rejected on save, a name built by GetParentObjectName from
                    // the parent folder's descriptor is tried once. A second rejection propagates
                    // to the caller.
                    var descriptor = (KBObjectDescriptor)img.ParentFolder.Descriptor;
                    img.Name = GetParentObjectName(descriptor.Name, img.Name, descriptor);
                    img.Save();
                }
            }

            return img;
        }

        /// <summary>
        /// Candidates are tried in order and the first existing file wins. The first is the
        /// knowledge base's folder, one level higher when ConvertingFrom90 is set. Next comes
        /// IMAGE_PATH plus GetBaseImagePath, then instanceBasePath plus GetBaseImagePath. For
        /// example, with the knowledge base at C:\kb\m.gxw and src "img\a.gif", the first candidate
        /// is C:\kb\img\a.gif.
        /// </summary>
        bool GetFileSource(KBModel model, string src, out string fileSource)
        {
            String kbLocation = model.KB.Location;

            if (!String.IsNullOrEmpty(kbLocation))
            {
                // Paths are joined by string concatenation, so src is used as a relative path
                // after a trailing backslash.
                String basePath = Path.GetDirectoryName(kbLocation) + "\\";

                if (model.BasedOn.KB.Properties.GetPropertyValue<Boolean>("ConvertingFrom90"))
                {
                    basePath = basePath + "..\\";
                }

                fileSource = basePath + src;

                if (File.Exists(fileSource))
                {
                    return true;
                }
            }

            String modelImagePath = model.Environment.Properties.GetPropertyValue<String>("IMAGE_PATH");

            // Skipped when the environment has no IMAGE_PATH, leaving only the last candidate.
            if (modelImagePath != null)
            {
                modelImagePath = modelImagePath + GetBaseImagePath();
                fileSource = modelImagePath + src;

                if (File.Exists(fileSource))
                {
                    return true;
                }
            }

            // Last fallback: a path under the instance base folder, which counts only if the file
            // exists there.
            fileSource = instanceBasePath + GetBaseImagePath();
            fileSource = fileSource + src;

            return File.Exists(fileSource);
        }

        /// <summary>
        /// Writes each image's name back into the attribute on every node that matches. Empty
        /// values are left as they are. Any exception for a node, including the one raised when the
        /// attribute is absent, is caught, so that node keeps its value and the loop goes on.
        /// </summary>
        public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
        {
            foreach (XmlNode currentNode in documentElement.SelectNodes(xpath))
            {
                try
                {
                    if (currentNode.Attributes[attribute].Value != "")
                    {
                        currentNode.Attributes[attribute].Value = CreateImage(currentModel, currentNode.Attributes[attribute].Value).Name;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Steps run in order. Image paths become names before the image attributes get their
        /// default type. Parameters are named by SetNamesForAnonymousNodes before
        /// PromoteAttributeToChildrenNode moves that name into a child value. Combo actions get
        /// their parent-value wrapper before the actionInCombo paths are queried.
        /// </summary>
        public void ConvertActions(XmlDocument instanceFile)
        {
            // Print and Excel actions are matched in both capitalisations given here.
            SetNamesForAnonymousNodes(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");
            AddAttributeWithDefaultValue(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);
            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
            AddAttributeWithDefaultValue(instanceFile.DocumentElement, "//actions/action", "image", Jalnora.Genexus.Common.ObjClass.Image);
            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
            AddAttributeWithDefaultValue(instanceFile.DocumentElement, "//actions/action", "disabledImage", Jalnora.Genexus.Common.ObjClass.Image);
            SetNamesForAnonymousNodes(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
            PromoteAttributeToChildrenNode(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
            AddAttributeWithParentValueToChildrenNodes(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
            AddAttributeWithParentValueToChildrenNodes(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");
            AddAttributeWithDefaultValue(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
            AddAttributeWithParentValueToChildrenNodes(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");
            PromoteAttributeToChildrenNode(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
            PromoteAttributeToChildrenNode(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");
            SetNamesForAnonymousNodes(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
            PromoteAttributeToChildrenNode(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
            AddAttributeWithParentValueToChildrenNodes(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
            AddAttributeWithParentValueToChildrenNodes(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");
            PromoteAttributeToChildrenNode(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
        }

        /// <summary>
        /// Collects every node matching path under currentNode and creates a single formSection for
        /// them, only when at least one matches. WebComponent nodes get names by layout. Top ones
        /// become WebComponentTop, WebComponentTop1, WebComponentTop2 in document order. Any other
        /// layout counts as bottom and is named the same way with Bottom.
        /// </summary>
        public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
        {
            bool first = true;
            int countTop = 0;
            int countBottom = 0;

            XmlNode parentNode = null;

            IBaseCollection<XmlNode> nodesToMove = new BaseCollection<XmlNode>();

            foreach (XmlNode parentNodeTopOrBottom in currentNode.SelectNodes(path))
            {
                if (first)
                {
                    first = false;
                    // Appended to the parent of the first match. For a relative path such as
                    // componentSection, that parent is currentNode.
                    parentNode = parentNodeTopOrBottom.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", parentNodeTopOrBottom.OwnerDocument.NamespaceURI);
                    parentNodeTopOrBottom.ParentNode.AppendChild(parentNode);
                }

                if (parentNodeTopOrBottom.Attributes["type"].Value == "WebComponent")
                {
                    XmlAttribute nameAttribute = parentNodeTopOrBottom.OwnerDocument.CreateAttribute("name");
                    parentNodeTopOrBottom.Attributes.Append(nameAttribute);

                    if (parentNodeTopOrBottom.Attributes["layout"].Value == "Top")
                    {
                        parentNodeTopOrBottom.Attributes["name"].Value = "WebComponentTop" + (countTop > 0 ? countTop.ToString() : "");
                        countTop = countTop + 1;
                    }
                    else
                    {
                        parentNodeTopOrBottom.Attributes["name"].Value = "WebComponentBottom" + (countBottom > 0 ? countBottom.ToString() : "");
                        countBottom = countBottom + 1;
                    }
                }

                nodesToMove.Add(parentNodeTopOrBottom);
            }

            // Must run before the move, because afterwards the nodes sit under formSection and no
            // longer match path from currentNode.
            SetNamesForAnonymousNodes(currentNode, path);

            foreach (XmlNode parentNodeTopOrBottom in nodesToMove)
            {
                parentNode.AppendChild(parentNodeTopOrBottom);
            }
        }

        /// <summary>
        /// Changes only nodes whose align is exactly "&lt;default&gt;". Bottom layout becomes
        /// Center, and any other layout gets the right-alignment value. Nodes with no align or
        /// another value are skipped. A matching node with no layout attribute throws.
        /// </summary>
        public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
        {
            foreach (XmlElement currentNode in documentElement.SelectNodes(xpath))
            {
                if (currentNode.Attributes["align"] == null)
                {
                    continue;
                }
                else if (currentNode.Attributes["align"].Value != "<default>")
                {
                    continue;
                }
                else if (currentNode.Attributes["layout"].Value == "Bottom")
                {
                    currentNode.Attributes["align"].Value = "Center";
                }
                else
                {
                    currentNode.Attributes["align"].Value = "Rigth";
                }
            }
        }

        /// <summary>
        /// Parameters are named, promoted and wrapped first. Attribute domains then get their
        /// default type and are promoted to basedOn. The section gets its gxobject default and
        /// align is resolved.
        /// </summary>
        public void ConvertComponentSection(XmlDocument instanceFile)
        {
            SetNamesForAnonymousNodes(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
            PromoteAttributeToChildrenNode(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
            AddAttributeWithParentValueToChildrenNodes(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
            AddAttributeWithParentValueToChildrenNodes(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");

            AddAttributeWithDefaultValue(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", Jalnora.Genexus.Common.ObjClass.Domain);
            PromoteAttributeToChildrenNode(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");

            AddAttributeWithDefaultValue(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);

            ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");

            // Grouping runs separately inside each selection and each tab, so every one of them
            // gets its own formSection and its own WebComponentTop and WebComponentBottom
            // numbering from zero.
            foreach (XmlElement currentNode in instanceFile.SelectNodes("//selection"))
            {
                CreateAttributeInFormAndWebComponentInFormFromPath(currentNode, "componentSection");
            }

            foreach (XmlElement currentNode in instanceFile.SelectNodes("//tab"))
            {
                CreateAttributeInFormAndWebComponentInFormFromPath(currentNode, "componentSection");
            }

            // Must follow the grouping loops, since these queries match only component sections
            // already moved under a formSection.
            AddAttributeWithParentValueToChildrenNodes(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
            AddAttributeWithParentValueToChildrenNodes(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
        }
    }
}
