/*
 * Converts a pattern instance XML document in place, turning action and component-section markup
 * into the element and attribute names the newer format uses. ConvertActions and
 * ConvertComponentSection each run a fixed sequence of XPath-driven rewrites over the document.
 * Later steps select nodes by names that earlier steps produce, so the order of the calls matters.
 * Image paths found in action attributes are resolved to files and replaced with the key of an
 * Image object that is found or created in the current model.
 */
using System;
using System.Linq;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Exceptions;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using System.Xml;
using Artech.Architecture.Common.Descriptors;
using Artech.Packages.Patterns.Custom;
using GarmeLin.K2B.Custom;
using System.IO;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
        /// <summary>
        /// Returns the model's Image whose name is the file name of src without folder or
        /// extension, so "img\\logo.png" gives "logo". A new Image is created only when no image of
        /// that name exists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private Image CreateImage(KBModel model, string src)
        {
            string imageName = Path.GetFileNameWithoutExtension(Path.GetFileName(src));

            Image image = Image.Get(model, imageName);

            if (image == null)
            {
                string fileSource;

                if (GetFileSource(model, src, out fileSource))
                {
                    image = Image.Create(model, fileSource);
                }
                else
                {
                    image = Image.Create(model, src);
                }

                image.Name = imageName;
                // If the derived name is rejected, NamingHelper supplies a valid name for the
                // Image type and the save is retried once; a second failure propagates to the
                // caller.
                try
                {
                    image.Save();
                }
                catch (EntityInvalidNameException)
                {
                    KBObjectDescriptor imageDescriptor = KBObjectDescriptor.Get(image.Type);
                    image.Name = NamingHelper.GetValidName(imageDescriptor.Name, image.Name, imageDescriptor);
                    image.Save();
                }
            }
            return image;
        }

        /// <summary>
        /// Builds a candidate file path from up to three bases and sets fileSource to the first one
        /// that exists on disk. Parts are joined by plain concatenation, with no separator added
        /// between them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool GetFileSource(KBModel model, string src, out string fileSource)
        {
            string instanceBasePath = GetInstanceBasePath(model);

            if (!string.IsNullOrEmpty(instanceBasePath))
            {
                string basePath = Path.GetFullPath(instanceBasePath);
                // When the design model's ConvertingFrom90 property is true, the search steps one
                // folder up, giving for example "C:\\kb\\inst\\" + "..\\" + "img\\a.png".
                if (model.KB.DesignModel.Properties.GetPropertyValue<bool>("ConvertingFrom90"))
                {
                    basePath += "..\\";
                }
                fileSource = basePath + src;
                if (File.Exists(fileSource))
                {
                    return true;
                }
            }

            // Second candidate: the target model's IMAGE_PATH followed by the base image path,
            // used only when that property is not null.
            string imagePath = model.Environment.TargetModel.GetPropertyValue<string>("IMAGE_PATH");

            if (imagePath != null)
            {
                imagePath += GetBaseImagePath();
                fileSource = imagePath + src;
                if (File.Exists(fileSource))
                {
                    return true;
                }
            }

            // Final fallback, returned without checking that the file exists.
            fileSource = instanceBasePath + GetBaseImagePath() + src;

            return true;
        }

        /// <summary>
        /// Replaces each non-empty value of the given attribute with the key string of the matching
        /// Image. Any exception on a node, including one raised because the node lacks the
        /// attribute, is swallowed, and that node keeps its old value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
        {
            foreach (XmlNode node in documentElement.SelectNodes(xpath))
            {
                try
                {
                    if (node.Attributes[attribute].Value != "")
                    {
                        node.Attributes[attribute].Value = CreateImage((KBModel)currentModel, node.Attributes[attribute].Value).Key.ToString();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// The order of these rewrites is significant, because several XPaths match names that an
        /// earlier line has just produced.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertActions(XmlDocument instanceFile)
        {
            // Print and Excel actions, in either capitalisation, are removed first, so none of the
            // conversions below touch them.
            RemoveInstanceNodes(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");

            ConvertAttributeToObject(instanceFile.DocumentElement, "//actions/action", "gxobject", System.Guid.Empty);

            // Each image attribute first has its path replaced by an Image key, and only then is
            // passed to ConvertAttributeToObject with ObjClass.Image.
            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
            ConvertAttributeToObject(instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);
            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
            ConvertAttributeToObject(instanceFile.DocumentElement, "//actions/action", "disabledImage", ObjClass.Image);

            ConvertInstanceAttributeName(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");

            ConvertAttribute(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");

            // parameter is renamed before parameters, because the first XPath still depends on the
            // parent being named parameters.
            ConvertInstanceToNode(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
            ConvertInstanceToNode(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");

            ConvertAttributeToObject(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);

            // After this rename, combo actions are addressed as actionInCombo, which is why the
            // layout and parameter steps below use that name.
            ConvertInstanceToNode(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");

            // Layout
            ConvertAttribute(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
            ConvertAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");

            ConvertInstanceAttributeName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");

            ConvertAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");

            ConvertInstanceToNode(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
            ConvertInstanceToNode(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");

            ConvertAttribute(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
        }


        /// <summary>
        /// Gathers every node matching path under currentNode into one new formSection element.
        /// Along the way, each WebComponent is given a numbered name according to its layout.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
        {
            bool topSection = true;

            int topIndex = 0;
            int bottomIndex = 0;
            XmlNode formSection = null;
            IBaseCollection<XmlNode> collectionFormSection = new BaseCollection<XmlNode>();

            foreach (XmlNode node in currentNode.SelectNodes(path))
            {
                // The formSection is created only when the first match is found and is appended to
                // that node's parent, so no empty section is added when nothing matches.
                if (topSection)
                {
                    formSection = node.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", node.OwnerDocument.NamespaceURI);
                    topSection = false;
                    node.ParentNode.AppendChild(formSection);
                }

                if ((CheckXMLNodeValue(node, "type", "WebComponent")))
                {
                    XmlAttribute attribute = node.OwnerDocument.CreateAttribute("name");
                    node.Attributes.Append(attribute);

                    if (CheckXMLNodeValue(node, "layout", "Top"))
                    {
                        // The first Top component is named WebComponentTop, and later ones
                        // WebComponentTop1, WebComponentTop2 and so on. Non-Top components follow
                        // the same scheme with Bottom.
                        node.Attributes["name"].Value = "WebComponentTop" + ((topIndex > 0) ? topIndex.ToString() : "");
                        topIndex++;
                    }
                    else
                    {
                        node.Attributes["name"].Value = "WebComponentBottom" + ((bottomIndex > 0) ? bottomIndex.ToString() : "");
                        bottomIndex++;
                    }
                }

                collectionFormSection.Add(node);
            }

            // The matches are gathered while iterating and only moved afterwards.
            // RemoveInstanceNodes runs on the same path before the gathered nodes are appended to
            // formSection.
            RemoveInstanceNodes(currentNode, path);

            foreach (XmlNode node in collectionFormSection)
            {
                formSection.AppendChild(node);
            }
        }

        /// <summary>
        /// Only an align value of "&lt;default&gt;" is rewritten: it becomes Center when the layout
        /// is Bottom and Right for any other layout. Nodes without align, or with another value,
        /// are left unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
        {
            foreach (XmlElement node in documentElement.SelectNodes(xpath))
            {
                if (node.Attributes["align"] == null)
                {
                    continue;
                }

                if (CheckXMLNodeValue(node, "align", "<default>"))
                {
                    if (CheckXMLNodeValue(node, "layout", "Bottom"))
                    {
                        node.Attributes["align"].Value = "Center";
                        continue;
                    }
                    node.Attributes["align"].Value = "Right";
                    continue;
                }
            }
        }

        /// <summary>
        /// Rewrites component sections in a fixed order: parameters, attribute domains, the
        /// gxobject reference, alignment, grouping into formSection, and finally renaming by type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertComponentSection(XmlDocument instanceFile)
        {
            ConvertInstanceAttributeName(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
            ConvertAttribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
            ConvertInstanceToNode(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
            ConvertInstanceToNode(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");
            // The domain attribute is converted to a Domain object reference before it is renamed
            // to basedOn. The rename step selects it by its old name, so the reverse order would
            // not match.
            ConvertAttributeToObject(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);

            ConvertAttribute(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");

            ConvertAttributeToObject(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);

            ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");

            // Component sections are grouped separately under each selection and each tab, so
            // every parent gets its own formSection.
            foreach (XmlElement node in instanceFile.SelectNodes("//selection"))
            {
                CreateAttributeInFormAndWebComponentInFormFromPath(node, "componentSection");
            }

            foreach (XmlElement node in instanceFile.SelectNodes("//tab"))
            {
                CreateAttributeInFormAndWebComponentInFormFromPath(node, "componentSection");
            }

            // These XPaths require the formSection parent created above, so they only match
            // sections that the grouping step has already moved.
            ConvertInstanceToNode(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");

            ConvertInstanceToNode(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
        }
    }
}
