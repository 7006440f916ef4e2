/*
 * Rewrites a pattern instance XML document in place during import. ConvertActions and
 * ConvertComponentSection run fixed sequences of XPath-driven edits through ChangeAttributesName,
 * ReplaceAttributeValue and RemoveNode. Image paths in action attributes are replaced by the Guid
 * of a KB Image object. CreateImage finds or creates that object, uses GetFileSource to locate a
 * local file, and reads the currentModel and instanceBasePath fields. Component sections under
 * each selection and tab are moved into a new formSection element, with WebComponent sections
 * given numbered names.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Packages.Patterns.Custom;
using LanviRa.Utils.Xml;
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

namespace GarmeLin.GarroTix
{
	partial class TalroVo : PatternImportHelper
	{
		private Genexus.Common.Objects.Image CreateImage(KBModel model, string src)
		{
			string imageName = Path.GetFileNameWithoutExtension(src);
			// The file name of src, without folder or extension, is used as the object name lookup
			// key, so repeated imports of the same image path reuse the existing Image instead of
			// creating a duplicate.
			Genexus.Common.Objects.Image image = (Genexus.Common.Objects.Image)KBObject.Get(model, imageName);
			// A found object is returned as is, so no file lookup or save happens for it.
			if (image != null)
				return image;

			string actualImagePath;
			// When no local candidate exists, src itself is handed to the URL-based creator.
			if (GetFileSource(model, src, out actualImagePath))
				image = (Genexus.Common.Objects.Image)ImageHelper.CreateFromFile(model, actualImagePath);
			else
				image = (Genexus.Common.Objects.Image)ImageHelper.CreateFromUrl(model, src);

			image.Name = imageName;
			// If the save rejects the file-derived name, the image is renamed from its descriptor
			// and saved once more; a second failure propagates to the caller.
			try
			{
				image.Save();
			}
			catch (Udm.Framework.Exceptions.EntityInvalidNameException)
			{
				var imgDescriptor = image.GetDescriptor() as KBObjectDescriptor;
				// The new name is the descriptor's Description followed by the extension of the
				// image source.
				image.Name = String.Concat(imgDescriptor.Description, image.Source.Extension);
				image.Save();
			}
			return image;
		}	

		/// <summary>
		/// Tries the KB location, then the IMAGE_PATH property, then the instance base path. The
		/// last fallback returns true only when the file exists there; otherwise CreateImage uses
		/// the URL branch.
		/// </summary>
		private bool GetFileSource(KBModel model, string src, out string fileSource)
		{
			string modelLocation = model.KB.Location;

			if (!String.IsNullOrEmpty(modelLocation))
			{
				string baseDir = Path.GetDirectoryName(modelLocation);
				// When the ConvertingFrom90 design-model property is true, the lookup starts one
				// folder above the KB folder.
				if (((PropertiesObject)model.KB.DesignModel.Properties).GetPropertyValue<bool>("ConvertingFrom90"))
					baseDir = Path.Combine(baseDir, "..\\");

				// The paths are joined by plain concatenation, so src must carry its own leading
				// separator: location C:\KB\kb.gxw gives C:\KB, and src \img\a.gif gives
				// C:\KB\img\a.gif.
				fileSource = baseDir + src;
				if (File.Exists(fileSource))
					return true;
			}

			// Only a null IMAGE_PATH skips this step; an empty value is still tried with the base
			// image path appended.
			string sourcePath = ((PropertiesObject)model.KB.Properties).GetPropertyValue<string>("IMAGE_PATH");
			if (sourcePath != null)
			{
				sourcePath = sourcePath + GetBaseImagePath();
				fileSource = sourcePath + src;
				if (File.Exists(fileSource))
					return true;
			}

			// This is the final candidate, so fileSource always holds the last path tried even
			// when false is returned.
			fileSource = instanceBasePath + GetBaseImagePath();
			fileSource = fileSource + src;
			return File.Exists(fileSource);
		}

		public void ConvertImagesToReference(XmlElement documentElement, string xpath,string attribute)
		{


			foreach (XmlNode node in documentElement.SelectNodes(xpath))
			{
				try
				{
                    // Empty values are left untouched and no image is created for them.
                    if (node.Attributes[attribute].Value != "")
                    {
                        // The attribute keeps its name here but its value becomes the Image's Guid
                        // string.
                        node.Attributes[attribute].Value = this.CreateImage((KBModel)this.currentModel,node.Attributes[attribute].Value)
						.Guid.ToString();
                    }
				}
				catch (Exception)
				{
				}
			}
		}

		public void ConvertActions(XmlDocument instanceFile)
		{
			// Print and Excel actions are deleted first, so none of the later steps touch them.
			RemoveNode(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");
			ChangeAttributesName(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);
			// Image paths become Guids before the ObjClass.Image call on the same attribute;
			// disabledImage follows the same pair of steps.
			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
			ChangeAttributesName(instanceFile.DocumentElement, "//actions/action", "image", Genexus.Common.ObjClass.Image);
			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
			ChangeAttributesName(instanceFile.DocumentElement, "//actions/action", "disabledImage", Genexus.Common.ObjClass.Image);

			ReplaceAttributeValue(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
			ChangeAttributesName(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
			ChangeAttributesName(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
			ChangeAttributesName(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");

			// Actions nested in a comboAction repeat the top-level steps, and the later calls
			// select them through the actionInCombo path named here.
			ChangeAttributesName(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
			ChangeAttributesName(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");
			ChangeAttributesName(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
			ChangeAttributesName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");
			ReplaceAttributeValue(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
			ChangeAttributesName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
			ChangeAttributesName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
			ChangeAttributesName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");
			ChangeAttributesName(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");

		}


		public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
		{
			// The formSection is created only when the first node matches, so nothing is added
			// when the path selects no nodes.
			bool isFirstNode = true;
			int webcomponentcountTop = 0, webcomponentcountBottom = 0;
			XmlNode formNode = null;
			var newParentNodes = new BaseCollection<XmlNode>();
			foreach (XmlNode parentNode in currentNode.SelectNodes(path))
			{
				if (isFirstNode)
				{
					formNode = parentNode.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", parentNode.OwnerDocument.NamespaceURI);
					isFirstNode = false;
					// The new section is appended to the parent of the first match, which is
					// currentNode for a child path such as componentSection.
					parentNode.ParentNode.AppendChild(formNode);
				}

				// Every matched node needs a type attribute, and WebComponent nodes also need a
				// layout attribute; a missing one throws.
				if (parentNode.Attributes["type"].Value == "WebComponent")
				{
					XmlAttribute nameAttribute = parentNode.OwnerDocument.CreateAttribute("name");
					parentNode.Attributes.Append(nameAttribute);
					// Top and non-Top sections are numbered separately: three Top sections are
					// named WebComponentTop, WebComponentTop1 and WebComponentTop2.
					if (parentNode.Attributes["layout"].Value == "Top")
					{
						parentNode.Attributes["name"].Value = "WebComponentTop" + (webcomponentcountTop > 0 ? webcomponentcountTop.ToString() : "");
						webcomponentcountTop++;
					}
					else
					{
						parentNode.Attributes["name"].Value = "WebComponentBottom" + (webcomponentcountBottom > 0 ? webcomponentcountBottom.ToString() : "");
						webcomponentcountBottom++;
					}
				}
				// Nodes are collected first and moved only after the loop, so the selected list is
				// not changed while it is being walked.
				newParentNodes.Add(parentNode);
			}
			// After removal from currentNode, the saved nodes are appended under formNode in their
			// original order; formNode stays null only when the list is empty.
			RemoveNode(currentNode, path);
			foreach (XmlNode node in newParentNodes)
			{
				formNode.AppendChild(node);
			}
		}

		public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
		{
			foreach (XmlElement node in documentElement.SelectNodes(xpath))
			{
				// Only the placeholder value <default> is replaced, with Center for Bottom layout
				// and Right for any other layout.
				if (node.Attributes["align"] != null && node.Attributes["align"].Value == "<default>")
				{
					if (node.Attributes["layout"].Value == "Bottom")
						node.Attributes["align"].Value = "Center";
					else
						node.Attributes["align"].Value = "Right";
				}
			}

		}

		public void ConvertComponentSection(XmlDocument instanceFile)
		{
			// Parameter, attribute, object and align conversions run while sections still sit
			// directly under their selection or tab, before they are regrouped.
			ReplaceAttributeValue(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
			ChangeAttributesName(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
			ChangeAttributesName(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
			ChangeAttributesName(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");
			ChangeAttributesName(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", Genexus.Common.ObjClass.Domain);
			ChangeAttributesName(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");
			ChangeAttributesName(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);
			ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");

			// Each selection and each tab gets its own formSection holding its direct
			// componentSection children.
			foreach (XmlElement node in instanceFile.SelectNodes("//selection"))
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(node, "componentSection");
			}
			foreach (XmlElement node in instanceFile.SelectNodes("//tab"))
			{ 
				CreateAttributeInFormAndWebComponentInFormFromPath(node, "componentSection");
			}

			// These renames select only sections already moved under a formSection, choosing the
			// new name by the section's type.
			ChangeAttributesName(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
			ChangeAttributesName(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
		}
	}
}
