/*
 * Rewrites a pattern instance XML document during import. It drops Print and Excel actions and
 * replaces image paths in action attributes with the qualified names of Image objects, reusing
 * images already in the model or creating them. It also converts parameters, properties and
 * alignment of component sections and moves those sections into new formSection elements. Images
 * flow from ConvertImagesToReference to CreateImage, which finds a file through GetFileSource or
 * else reads the path as a URL. The helpers SetAttributeToAll, ConvertProperties,
 * ConvertParameters and RemoveNodes, and the fields currentModel and instanceBasePath, are
 * inherited members.
 */
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Language.Parsing.Semantic.Evaluators;
using Jalnora.Architecture.Language.Parsing.Semantic.Nodes;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Udm.Framework.Exceptions;
using System;
using System.IO;
using System.Linq;
using System.Xml;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Holds no state of its own; every step reads or writes the XML it is given and the model in
    /// currentModel.
    /// </summary>
    class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Returns an Image for src, reusing one already in the model with the same base name, so
        /// repeated paths produce a single object.
        /// </summary>
        Image CreateImage(KBModel model, string src)
        {
            // The name is the file name without folders or extension, e.g. "img\save.gif" gives
            // "save".
            string imageName = Path.GetFileNameWithoutExtension(Path.GetFileName(src));
            // When an image with that name exists, no file lookup or save happens.
            Image image = Image.Get(model, imageName);
            if (image != null)
                return image;

            string fileSource;
            // A located file wins; otherwise src itself is treated as a URL.
            if (GetFileSource(model, src, out fileSource))
                image = Image.CreateFromFile(model, fileSource);
            else
                image = Image.CreateFromUrl(model, src);

            // The name must be set before the first Save, because that Save is what can reject it.
            image.Name = imageName;
            try
            {
                image.Save();
            }
            catch (EntityInvalidNameException)
            {
                // On an invalid name, a unique name is built from the descriptor's name for the
                // image type. This second Save is not guarded, so its exceptions reach the caller.
                KBObjectDescriptor descriptor = KBObjectDescriptor.Get(image.Type);
                image.Name = KBObjectHelper.GetUniqueName(descriptor.Name, image.Model, descriptor);
                image.Save();
            }

            return image;
        }

        /// <summary>
        /// Tries three folders in order and returns true at the first one where src exists.
        /// fileSource always holds the last candidate tried, even when the result is false.
        /// </summary>
        bool GetFileSource(KBModel model, string src, out string fileSource)
        {
            string basePath = model.BasePath;
            if (!string.IsNullOrEmpty(basePath))
            {
                // Example: a base path of "C:\KB\Model" gives the folder "C:\KB\".
                string folder = Path.GetDirectoryName(basePath) + Path.DirectorySeparatorChar;
                PropertiesObject kbProperties = model.KB.DesignModel.Properties;
                // Files from a 9.0 conversion sit one folder higher, so the lookup climbs one
                // level. The folder already ends with a separator, so the suffix can be appended
                // directly.
                if (kbProperties.GetPropertyValue<bool>("ConvertingFrom90"))
                    folder = folder + "..\\";

                fileSource = folder + src;
                if (File.Exists(fileSource))
                    return true;
            }

            // A null IMAGE_PATH skips this candidate; an empty one is still tried.
            string configBasePath = model.KB.Properties.GetPropertyValue<string>("IMAGE_PATH");
            if (configBasePath != null)
            {
                // Parts are joined by plain concatenation, so no separator is added between them.
                configBasePath = configBasePath + GetBaseImagePath();
                fileSource = configBasePath + src;
                if (File.Exists(fileSource))
                    return true;
            }

            // Last resort; when the file does not exist the caller falls back to reading src as a
            // URL.
            fileSource = instanceBasePath + GetBaseImagePath();
            // The returned flag decides between CreateFromFile and CreateFromUrl in CreateImage.
            fileSource = fileSource + src;
            return File.Exists(fileSource);
        }

        /// <summary>
        /// This method iterates the nodes indicated by <paramref name="xpath"/> (searches them in <paramref name="documentElement"/>)
        /// and for each one of them with a non empty value in the attribute specified by <paramref name="attribute"/>, it replaces
        /// that value by the qualified name of the corresponding <see cref="Image"/>, which is created when it doesn't exist.
        /// </summary>
        /// <param name="documentElement">The document element where the image nodes are searched.</param>
        /// <param name="xpath">Xpath representing the nodes that have a property that represents an <see cref="Image"/>. <br/> e.g. //actions/action</param>
        /// <param name="attribute">Property of the nodes that represents an <see cref="Image"/>.<br/> e.g. For //actions/action, the image attribute.</param>
        public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
        {
            foreach (XmlNode node in documentElement.SelectNodes(xpath))
            {
                // Any failure, such as a node without the attribute or an image that cannot be
                // created, is swallowed. The node keeps its original value and the loop goes on to
                // the next node.
                try
                {
                    // Empty values are left empty, so no image is created for them.
                    if (node.Attributes[attribute].Value != "")
                    {
                        node.Attributes[attribute].Value = CreateImage(currentModel, node.Attributes[attribute].Value).QualifiedName.ToString();
                    }
                }
                catch (Exception)
                {
                }
            }            
        }

        /// <summary>
        /// The steps run in a fixed order on the same document, and later steps see the changes
        /// made by earlier ones.
        /// </summary>
        public void ConvertActions(XmlDocument instanceFile)
        {
            // Print and Excel actions are removed first, in either casing, so none of the later
            // steps touch them.
            RemoveNodes(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");
            SetAttributeToAll(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);
            // Paths become qualified names before the image attribute is passed to
            // SetAttributeToAll with ObjClass.Image. disabledImage follows the same two steps.
            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
            SetAttributeToAll(instanceFile.DocumentElement, "//actions/action", "image", Jalnora.Genexus.Common.ObjClass.Image);
            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
            SetAttributeToAll(instanceFile.DocumentElement, "//actions/action", "disabledImage", Jalnora.Genexus.Common.ObjClass.Image);
            // Parameter names are handled first, then their values, then each parameter node, and
            // finally the enclosing parameters node.
            SetAttributeToAll(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
            ConvertProperties(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
            ConvertParameters(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
            ConvertParameters(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");
            // Actions inside combos get the same empty object reference as plain actions.
            SetAttributeToAll(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
            ConvertParameters(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");
            ConvertProperties(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
            ConvertProperties(instanceFile.DocumentElement, "//actions/comboAction/ActionInCombo", "Layout", "layout");
            SetAttributeToAll(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
            ConvertProperties(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
            ConvertParameters(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
            ConvertParameters(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");
            ConvertProperties(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
        }

        /// <summary>
        /// This method searches the nodes indicated by <paramref name="path"/> from <paramref name="currentNode"/>
        /// and moves all of them into a new "formSection" node added to the parent of the first one. <para/>
        /// Nodes with a "WebComponent" type get a name attribute: "WebComponentTop" when their layout is Top,
        /// "WebComponentBottom" otherwise, numbered from the second one on.
        /// </summary>
        /// <param name="currentNode"></param>
        /// <param name="path"></param>
        public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
        {
            bool isFirstNode = true;
            // These are separate counters for Top and other layouts. Example: WebComponents with
            // layouts Top, Top and Bottom are named WebComponentTop, WebComponentTop1 and
            // WebComponentBottom.
            int count = 0;
            int countBottom = 0;
            XmlNode formSection = null;
            IBaseCollection<XmlNode> webComponentInAttributes = new BaseCollection<XmlNode>();
            foreach (XmlNode node in currentNode.SelectNodes(path))
            {
                if (isFirstNode)
                {
                    // Only one formSection is created, in the parent of the first match. It stays
                    // null when nothing matches, and the move loop then does nothing.
                    formSection = node.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", node.OwnerDocument.NamespaceURI);
                    isFirstNode = false;
                    node.ParentNode.AppendChild(formSection);
                }

                // Every matched node needs a type attribute, and WebComponent nodes also need a
                // layout attribute.
                if (node.Attributes["type"].Value == "WebComponent")
                {
                    XmlAttribute nameAttribute = node.OwnerDocument.CreateAttribute("name");
                    node.Attributes.Append(nameAttribute);
                    if (node.Attributes["layout"].Value == "Top")
                    {
                        node.Attributes["name"].Value = string.Concat("WebComponentTop", count > 0 ? count.ToString() : "");
                        count++;
                    }
                    else
                    {
                        node.Attributes["name"].Value = string.Concat("WebComponentBottom", countBottom > 0 ? countBottom.ToString() : "");
                        countBottom++;
                    }
                }

                // All matched nodes are collected, not only the WebComponents, so every one of
                // them moves.
                webComponentInAttributes.Add(node);
            }

            // The matches are detached first and then appended to formSection in their original
            // order.
            RemoveNodes(currentNode, path);

            foreach (XmlNode moveIt in webComponentInAttributes)
                formSection.AppendChild(moveIt);
        }

        public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
        {
            // Sections without an align attribute are skipped. Only the value "<default>" is
            // changed, and any other value stays as it is.
            foreach (XmlElement node in documentElement.SelectNodes(xpath))
            {
                if (node.Attributes["align"] == null)
                    continue;
                else if (node.Attributes["align"].Value == "<default>")
                {
                    // Example: "<default>" becomes Center for a Bottom layout and Right for any
                    // other layout.
                    if (node.Attributes["layout"].Value == "Bottom")
                        node.Attributes["align"].Value = "Center";
                    else
                        node.Attributes["align"].Value = "Right";
                }
            }

        }

        public void ConvertComponentSection(XmlDocument instanceFile)
        {
            SetAttributeToAll(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
            ConvertProperties(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
            ConvertParameters(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
            ConvertParameters(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");
            SetAttributeToAll(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", Jalnora.Genexus.Common.ObjClass.Domain);
            ConvertProperties(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");
            // Alignment is converted while the sections are still in their original places, before
            // the regrouping below.
            SetAttributeToAll(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);
            ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");
            // The path is relative, so each selection and each tab gets its own formSection
            // holding only its direct componentSection children.
            foreach (XmlElement node in instanceFile.SelectNodes("//selection"))
            {
                CreateAttributeInFormAndWebComponentInFormFromPath(node, "componentSection");
            }
            foreach (XmlElement node in instanceFile.SelectNodes("//tab"))
            {
                CreateAttributeInFormAndWebComponentInFormFromPath(node, "componentSection");
            }
            // These calls come after the regrouping because their paths only match sections
            // already moved under formSection.
            ConvertParameters(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
            ConvertParameters(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
        }
    }
}
