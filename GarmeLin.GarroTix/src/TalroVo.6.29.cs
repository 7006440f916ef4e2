/*
 * Rewrites pattern instance XML into a new layout, turning image paths into references to image
 * objects in the knowledge base and reshaping action and component sections. ConvertActions and
 * ConvertComponentSection are the entry points; each runs helper steps on the whole document in a
 * fixed order. Later XPath selectors use element and attribute names set by earlier renames, so
 * reordering steps makes later selectors miss their nodes. Image conversion goes from
 * ConvertImagesToReference to CreateImage, which reuses an image with the same name or creates
 * one, using GetFileSource to find the file on disk.
 */
using System;
using System.IO;
using System.Xml;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Collections;
using Artech.Udm.Framework.Exceptions;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Looks up the image by file name without extension, trimmed, so "img\Save.gif" becomes
		/// "Save"; an existing image is returned at once and no file is searched. On an invalid
		/// name the naming policy's valid name is set and saving is retried once; a second failure
		/// propagates to the caller.
		/// </summary>
		private Image CreateImage(KBModel model, string src)
		{
			string fileSource;
			string name = Path.GetFileNameWithoutExtension(src).Trim();
			Image image = Image.Get(model, name);

			if (image != null)
				return image;
			if (GetFileSource(model, src, out fileSource))
				image = Image.CreateFromFile(model, fileSource);
			else
				image = Image.Create(model, src);
			image.Name = name;

			try
			{
				image.PostAndSave();
			}
			catch (EntityInvalidNameException)
			{
				KBObjectDescriptor imageDescriptor = KBObjectDescriptor.Get(image.Type);
				image.Name = imageDescriptor.NamingPolicy.GetValidName(image.Name, imageDescriptor);
				image.PostAndSave();
			}
			return image;
		}

		/// <summary>
		/// Tries three base folders in order: the KB location, then IMAGE_PATH plus
		/// GetBaseImagePath, then instanceBasePath plus GetBaseImagePath. Parts are joined by plain
		/// concatenation with no separator added, so each base must end with one; location "C:\KB\"
		/// and src "img\a.gif" give "C:\KB\img\a.gif".
		/// </summary>
		private bool GetFileSource(KBModel model, string src, out string fileSource)
		{
			string kbLocation = model.KB.Location;
			if (!string.IsNullOrEmpty(kbLocation))
			{
				string basePath = Path.GetFullPath(kbLocation);
				// When this property is true, the search starts one folder above the KB location,
				// since the appended "..\" is resolved by the file system.
				if (model.KB.DesignModel.Properties.GetPropertyValue<bool>("ConvertingFrom90"))
					basePath = basePath + "..\\";
				fileSource = basePath + src;
				if (File.Exists(fileSource))
					return true;
			}

			// A null IMAGE_PATH skips this candidate entirely.
			string image = model.KB.Properties.GetPropertyValue<string>("IMAGE_PATH");
			if (image != null)
			{
				image = image + GetBaseImagePath();
				fileSource = image + src;
				if (File.Exists(fileSource))
					return true;
			}

			// This last candidate is reported found only when the file exists.
			fileSource = instanceBasePath + GetBaseImagePath();
			fileSource = fileSource + src;
			return File.Exists(fileSource);
		}

        /// <summary>
        /// Replaces each non-empty attribute value with the Guid of the matching image object. Any
        /// exception, including the one raised when a node lacks the attribute, is swallowed, so
        /// that node keeps its old value and the loop goes on.
        /// </summary>
        public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
        {
            foreach (XmlNode node in documentElement.SelectNodes(xpath))
            {
                try
                {
                    if (node.Attributes[attribute].Value != "")
                        node.Attributes[attribute].Value = CreateImage(currentModel, node.Attributes[attribute].Value).Guid.ToString();
                }
                catch (Exception)
                {
                }
            }
        }

        public void ConvertActions(XmlDocument instanceFile)
        {
            // Print and Excel actions, in either case, are removed before any conversion so no
            // references are made for them.
            RemoveNodes(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");
            ConvertObjectsToReference(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);
            // Image attributes become Guids here before the generic object conversion runs on the
            // same attribute.
            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
            ConvertObjectsToReference(instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);
            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
            ConvertObjectsToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage", ObjClass.Image);
            ConvertNamesToReference(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
            RenameAttribute(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
            // The child element is renamed before its parent, because this path still needs the
            // old "parameters" name.
            RenameElement(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
            RenameElement(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");
            ConvertObjectsToReference(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
            // Renamed only after its gxobject is converted; the comboAction paths below rely on
            // the new "actionInCombo" name.
            RenameElement(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");
            RenameAttribute(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
            RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");
            ConvertNamesToReference(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
            RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
            RenameElement(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
            RenameElement(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");
            RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
        }

        /// <summary>
        /// Moves every child matched by path into one new formSection appended to that child's
        /// parent, keeping document order. The formSection is made on the first match only, so with
        /// no matches nothing is created and the final loop has no items. WebComponent nodes are
        /// named by layout: Top gives "WebComponentTop", "WebComponentTop1", "WebComponentTop2";
        /// any other layout counts as Bottom. These nodes must carry "type", and WebComponents also
        /// "layout".
        /// </summary>
        public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
        {
            bool isWebComponent = true;
            int counterTop = 0,
                counterBottom = 0;
            XmlNode formSection = null;
            IBaseCollection<XmlNode> webComponentList = new BaseCollection<XmlNode>();

            foreach (XmlNode n in currentNode.SelectNodes(path))
            {
                if (isWebComponent)
                {
                    formSection = n.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", n.OwnerDocument.NamespaceURI);
                    isWebComponent = false;
                    n.ParentNode.AppendChild(formSection);
                }
                if (n.Attributes["type"].Value == "WebComponent")
                {
                    XmlAttribute attribute = n.OwnerDocument.CreateAttribute("name");
                    n.Attributes.Append(attribute);
                    if (n.Attributes["layout"].Value == "Top")
                    {
                        n.Attributes["name"].Value = "WebComponentTop" + ((counterTop > 0) ? counterTop.ToString() : "");
                        counterTop++;
                    }
                    else
                    {
                        n.Attributes["name"].Value = "WebComponentBottom" + ((counterBottom > 0) ? counterBottom.ToString() : "");
                        counterBottom++;
                    }
                }
                webComponentList.Add(n);
            }
            // Nodes are collected first and detached here, because moving them while iterating the
            // selection would change the set being walked.
            RemoveNodes(currentNode, path);
            foreach (XmlNode n in webComponentList)
            {
                formSection.AppendChild(n);
            }
        }

        public void ConvertComponentSection(XmlDocument instanceFile)
        {
            ConvertNamesToReference(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
            RenameAttribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
            RenameElement(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
            RenameElement(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");
            ConvertObjectsToReference(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);
            RenameAttribute(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");
            ConvertObjectsToReference(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);
            // Align is fixed before the sections are moved into formSection, while
            // "//componentSection" still reaches them all.
            ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");

            foreach (XmlElement e in instanceFile.SelectNodes("//selection"))
            {
                CreateAttributeInFormAndWebComponentInFormFromPath(e, "componentSection");
            }
            foreach (XmlElement e in instanceFile.SelectNodes("//tab"))
            {
                CreateAttributeInFormAndWebComponentInFormFromPath(e, "componentSection");
            }
            // Only sections grouped under formSection are renamed, by type; sections of other
            // types keep the componentSection name.
            RenameElement(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
            RenameElement(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
        }

        /// <summary>
        /// Only an align of "&lt;default&gt;" is rewritten: layout Bottom gives "Center", any other
        /// layout gives the value written below. Nodes without align are left alone; a
        /// "&lt;default&gt;" node must have a layout attribute.
        /// </summary>
        public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
        {
            foreach (XmlElement node in documentElement.SelectNodes(xpath))
            {
                if (node.Attributes["align"] != null)
                {
                    if (node.Attributes["align"].Value == "<default>")
                    {
                        if (node.Attributes["layout"].Value == "Bottom")
                        {
                            node.Attributes["align"].Value = "Center";
                        }
                        else
                        {
                            node.Attributes["align"].Value = "Rigth";
                        }
                    }
                }
            }
        }
    }
}
