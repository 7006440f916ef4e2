/*
 * Rewrites pattern instance XML during import. It uses helpers from PatternImportHelper to remove,
 * rename or convert action and component-section nodes, turning their attributes into object
 * references. Image attributes become knowledge base Image objects through CreateImage.
 * CreateImage reuses an existing image of the same name; otherwise it builds one from a file found
 * by GetFileSource, or from a reference that keeps the source string. ConvertActions and
 * ConvertComponentSection each run a fixed sequence in which later steps select on element and
 * attribute names produced by earlier ones. Component sections under each selection or tab are
 * gathered into a new formSection element and then renamed by their type.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Helpers.KBProperty;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Util;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Exceptions;
using System.IO;
using System.Xml;
using Artech.Common.Helpers;
using Artech.Common;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Image resolution relies on members declared outside this class: the currentModel field, the
    /// instanceBasePath field and GetBaseImagePath.
    /// </summary>
    internal class TalroVo : PatternImportHelper
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Image CreateImage(KBModel model, string src)
        {
            string imageName = Path.GetFileNameWithoutExtension(src);
            Image image;
            string fileSource;

            // The image name is the file name without its extension, so "img/logo.gif" looks up
            // "logo"; if an image with that name already exists, it is reused and nothing is
            // created or saved.
            image = model.Objects.Get(ObjClass.Image, imageName) as Image;
            if (image != null)
                return image;

            // If a file is found, the image content is taken from that file; otherwise a reference
            // image is built from the original src string.
            if (GetFileSource(model, src, out fileSource))
                image = ImageHelper.CreateImageFromFile(model, fileSource);
            else
                image = ImageHelper.CreateImageReference(model, src);

            image.Name = imageName;

            try
            {
                image.Save();
            }
            catch (EntityInvalidNameException)
            {
                //Can't save. There is already an object with the same name.
                KBObjectDescriptor descriptor = KBObjectDescriptor.Get(image.Type);
                // On a name clash, a new name is derived from the descriptor name and the clashing
                // name, and the save is retried once; a failure on that retry propagates to the
                // caller.
                image.Name = KBObjectHelper.GetNewName(descriptor.Name, image.Name, descriptor);
                image.Save();
            }

            return image;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool GetFileSource(KBModel model, string src, out string fileSource)
        {
            // Candidates are tried in a fixed order: the knowledge base location, then IMAGE_PATH
            // plus the base image path, then instanceBasePath plus the base image path; the first
            // existing file wins.
            string basePath = string.Empty;
            string imagePath, kbLocation;

            #region Test images
            kbLocation = model.KB.Location;
            if (!string.IsNullOrEmpty(kbLocation))
            {
                basePath = kbLocation + @"\";
                // When the design model's ConvertingFrom90 property is true, the lookup moves one
                // folder up from the knowledge base location.
                if (model.KB.DesignModel.GetPropertyValue<bool>("ConvertingFrom90"))
                    basePath = basePath + @"..\";

                // For example, a location of C:\KB and a src of img\a.gif give C:\KB\img\a.gif, or
                // C:\KB\..\img\a.gif when ConvertingFrom90 is set.
                fileSource = basePath + src;
                if (File.Exists(fileSource))
                    return true;
            }

            imagePath = model.GetPropertyValue<string>("IMAGE_PATH");
            // A null IMAGE_PATH skips this candidate; paths are joined by plain concatenation,
            // with no separator added between the parts.
            if (imagePath != null)
            {
                imagePath = imagePath + GetBaseImagePath();
                fileSource = imagePath + src;
                if (File.Exists(fileSource))
                    return true;
            }
            #endregion

            // This last candidate is used only if the file exists there.
            fileSource = instanceBasePath + GetBaseImagePath();
            fileSource = fileSource + src;
            // When this returns false, fileSource still holds the last candidate, but CreateImage
            // then uses src instead.
            return File.Exists(fileSource);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
        {
            foreach (XmlNode node in documentElement.SelectNodes(xpath))
            {
                try
                {
                    // Empty values are left as they are; any exception, such as a missing
                    // attribute or a failed save, leaves that node unchanged and moves on to the
                    // next.
                    if (node.Attributes[attribute].Value != "")
                        node.Attributes[attribute].Value = CreateImage((KBModel)currentModel, node.Attributes[attribute].Value).Name;
                }
                catch (Exception)
                {
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertActions(XmlDocument instanceFile)
        {
            // Print and Excel actions, in either letter case, are removed first so that none of
            // the later steps convert them.
            RemoveNode(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");

            ConvertIdAttribute(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);

            // Image values are replaced with the names of the created images before
            // ConvertIdAttribute runs on the same attribute.
            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
            ConvertIdAttribute(instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);

            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
            ConvertIdAttribute(instanceFile.DocumentElement, "//actions/action", "disabledImage", ObjClass.Image);

            // Each parameter's name is converted before the attribute is renamed to value and the
            // element to argument; the parent parameters element is renamed last because the child
            // XPath still goes through it.
            ConvertParameterName(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
            RenameAttribute(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
            RenameElement(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
            RenameElement(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");

            // Combo actions are converted while they are still named action, then renamed to
            // actionInCombo, which the following combo steps select on.
            ConvertIdAttribute(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
            RenameElement(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");

            RenameAttribute(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
            RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");

            ConvertParameterName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
            RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
            RenameElement(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
            RenameElement(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");

            RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
        {
            bool isFirstSection = true;
            int topSectionIndex = 0;
            int bottomSectionIndex = 0;
            XmlNode formSection = null;
            IBaseCollection<XmlNode> newXmlNodesType = new BaseCollection<XmlNode>();

            foreach (XmlNode node in currentNode.SelectNodes(path))
            {
                if (isFirstSection)
                {
                    // One formSection is created on the first match and appended to that node's
                    // parent; if nothing matches, it stays null and the final loop has nothing to
                    // move.
                    formSection = node.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", node.OwnerDocument.NamespaceURI);
                    isFirstSection = false;
                    node.ParentNode.AppendChild(formSection);
                }

                // Every matched node must carry a type attribute, and WebComponent nodes must also
                // carry a layout attribute, or a NullReferenceException propagates to the caller.
                if (ConvertUtilities.AreStringsEqual(node.Attributes["type"].Value, "WebComponent"))
                {
                    XmlAttribute nameAttribute = node.OwnerDocument.CreateAttribute("name");
                    node.Attributes.Append(nameAttribute);

                    if (ConvertUtilities.AreStringsEqual(node.Attributes["layout"].Value, "Top"))
                    {
                        // Numbering starts without a suffix: successive Top components are named
                        // WebComponentTop, WebComponentTop1, WebComponentTop2, and any layout
                        // other than Top follows the same pattern with WebComponentBottom.
                        node.Attributes["name"].Value = "WebComponentTop" + (topSectionIndex > 0 ? topSectionIndex.ToString() : String.Empty);
                        topSectionIndex++;
                    }
                    else
                    {
                        node.Attributes["name"].Value = "WebComponentBottom" + (bottomSectionIndex > 0 ? bottomSectionIndex.ToString() : String.Empty);
                        bottomSectionIndex++;
                    }
                }

                // Nodes are collected first; after RemoveNode runs on the same path, they are
                // appended to formSection in their original order.
                newXmlNodesType.Add(node);
            }
            RemoveNode(currentNode, path);

            foreach (XmlNode node in newXmlNodesType)
            {
                formSection.AppendChild(node);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
        {
            foreach (XmlElement node in documentElement.SelectNodes(xpath))
            {
                // Only nodes whose align is "<default>" are changed: a Bottom layout becomes
                // Center and any other layout becomes Right; a missing layout attribute throws.
                if (node.Attributes["align"] == null)
                    continue;

                if (!ConvertUtilities.AreStringsEqual(node.Attributes["align"].Value, "<default>"))
                    continue;

                if (ConvertUtilities.AreStringsEqual(node.Attributes["layout"].Value, "Bottom"))
                    node.Attributes["align"].Value = "Center";
                else
                    node.Attributes["align"].Value = "Right";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertComponentSection(XmlDocument instanceFile)
        {
            // Parameters follow the same name, value, argument and arguments sequence used for
            // actions.
            ConvertParameterName(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
            RenameAttribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
            RenameElement(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
            RenameElement(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");
            // The domain value is converted to an object reference before the attribute is renamed
            // to basedOn.
            ConvertIdAttribute(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);
            RenameAttribute(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");
            ConvertIdAttribute(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);
            // Alignment is resolved before grouping, while the sections still match the
            // unqualified //componentSection path.
            ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");

            // Each selection and each tab is grouped on its own, so each gets its own formSection
            // and restarts the WebComponent numbering.
            foreach (XmlElement node in instanceFile.SelectNodes("//selection"))
                CreateAttributeInFormAndWebComponentInFormFromPath(node, "componentSection");

            foreach (XmlElement node in instanceFile.SelectNodes("//tab"))
                CreateAttributeInFormAndWebComponentInFormFromPath(node, "componentSection");

            // These renames only match after grouping, because their paths require
            // componentSection to sit directly under formSection.
            RenameElement(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
            RenameElement(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
        }
    }
}
