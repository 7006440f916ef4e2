/*
 * Rewrites an imported pattern instance XML document in place, turning action and
 * component-section markup into the newer layout. ConvertActions and ConvertComponentSection are
 * the entry points. They run base-class helpers in a fixed order, and later steps use XPath
 * expressions that only match the element names produced by earlier ones. Image paths in action
 * attributes are replaced by the key of an image object in the model, which is looked up by file
 * name or created from a file found through GetFileSource.
 */
using System;
using System.IO;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Udm.Framework.Exceptions;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Collections;
using Artech.Common.Properties;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		
		/// <summary>
		/// Reuses an image already in the model whose name is the file name without directory or
		/// extension, and creates and saves one only when none exists.
		/// </summary>
		private Image CreateImage(KBModel model, string src)
		{
			// For example, src "icons\add.gif" gives the name "add".
			string imageName = Path.GetFileNameWithoutExtension(Path.GetFileName(src));
			Image image = Image.Get(model, imageName) as Image;

			if (image == null)
			{
				string fileSource;
				if (GetFileSource(model, src, out fileSource))
				{
					image = Image.Create(model, fileSource) as Image;
				}
				else
				{
					image = Image.Create(model, src) as Image;
				}

				image.Name = imageName;
				try
				{
					image.Save();
				}
				catch (EntityInvalidNameException)
				{
                    // If the model rejects the name on save, the descriptor supplies a unique
                    // variant within the image's module and the save is retried once.
                    var descriptor = image.GetDescriptor() as KBObjectDescriptor;
                    image.Name = descriptor.GetUniqueName(image.Name, image.Module, descriptor);

					image.Save();
				}
			}

			return image;
		}
	


		/// <summary>
		/// Tries three locations in turn. The first is the model's base images directory, raised
		/// one level when the design model is flagged ConvertingFrom90. The second is the
		/// environment IMAGE_PATH. The last is the instance base path, which is returned without an
		/// existence check, so this method returns true on every path.
		/// </summary>
		private bool GetFileSource(KBModel model, string src, out string fileSource)
		{
			string imagesLocation = BaseImagesLocation(model);
			if (!String.IsNullOrEmpty(imagesLocation))
			{
				string basePath = Path.GetDirectoryName(imagesLocation);
				if (((PropertiesObject)model.KB.DesignModel.Properties).GetPropertyValue<bool>("ConvertingFrom90"))
					basePath = Path.Combine(basePath, "..\\");
				fileSource = Path.Combine(basePath, src);
				if (File.Exists(fileSource))
					return true;
			}
			string imagePath = ((PropertiesObject)model.Environment.Properties).GetPropertyValue<string>("IMAGE_PATH");
			if (imagePath != null)
			{
				// Plain string concatenation with no separator inserted, so IMAGE_PATH and the
				// base image path must already end with one.
				imagePath = imagePath + GetBaseImagePath();
				fileSource = imagePath + src;
				if (File.Exists(fileSource))
					return true;
			}
			fileSource = instanceBasePath + GetBaseImagePath();
			fileSource = fileSource + src;
			return true;
		}
		
		public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
		{
			foreach (XmlNode actionNode in documentElement.SelectNodes(xpath))
			{
				try
				{

					// Empty values are left unchanged. A node without the attribute, or a failed
					// image creation, throws, and the empty catch skips that node so the remaining
					// nodes are still processed.
					if (actionNode.Attributes[attribute].Value != "") {
                    	actionNode.Attributes[attribute].Value = CreateImage((KBModel)this.currentModel, actionNode.Attributes[attribute].Value).Key.ToString();
                    }
				}
				catch (Exception) { }
			}
		}

		
		public void ConvertActions(XmlDocument instanceFile)
		{
			// Print and Excel actions are dropped first so no later step converts them.
			RemoveNodes(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");
			ConvertStringAttributeToType(instanceFile.DocumentElement, "//actions/action", "gxobject", System.Guid.Empty); // In order to prevent error while opening imported objects

			// Image paths are swapped for image keys before the attribute is converted to the
			// Image type, because the swap reads the raw path value.
			ConvertImagesToReference((XmlElement)instanceFile.DocumentElement, "//actions/action", "image");
			ConvertStringAttributeToType(instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);
			ConvertImagesToReference((XmlElement)instanceFile.DocumentElement, "//actions/action", "disabledImage");
			ConvertStringAttributeToType(instanceFile.DocumentElement, "//actions/action", "disabledImage", ObjClass.Image);

			// Parameter attributes are converted while the elements are still named parameter,
			// because after the renames below these paths no longer match.
			ConvertStringAttributeToType(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
			ConvertStringAttributeToType(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");

			RenameElement(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
			RenameElement(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");

			ConvertStringAttributeToType(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", System.Guid.Empty); // In order to prevent error while opening imported objects
			// Later steps address actionInCombo, so this rename must precede them.
			RenameElement(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");

			ConvertStringAttributeToType(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
			ConvertStringAttributeToType(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");

			ConvertStringAttributeToType(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
			ConvertStringAttributeToType(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");

			RenameElement(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
			RenameElement(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");
			
			ConvertStringAttributeToType(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
		}
		
		public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
		{
			// The formSection container is created only on the first match; the two counters
			// number top and bottom web components separately.
			bool webComponentTop = true;
			int countWebComponentTop = 0;
			int countWebComponentBottom = 0;
			XmlNode nodeFormSection = null;
			IBaseCollection<XmlNode> nodesFormSection = new BaseCollection<XmlNode>();
			
			
            foreach (XmlNode formSection in currentNode.SelectNodes(path))
			{
				if (webComponentTop)
				{
					// The new container is appended to the parent of the first match, and its
					// element name differs from the path, so the removal below does not select it.
					nodeFormSection = formSection.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", formSection.OwnerDocument.NamespaceURI);
					webComponentTop = false;
					formSection.ParentNode.AppendChild(nodeFormSection);
				}
 
				// Every matched node must carry a type attribute, and WebComponent nodes a layout
				// attribute, because they are read without a null check.
				if (formSection.Attributes["type"].Value == "WebComponent")
				{
					XmlAttribute attribute = formSection.OwnerDocument.CreateAttribute("name");
					formSection.Attributes.Append(attribute);

					if (formSection.Attributes["layout"].Value == "Top")
					{
						// Three top components are named WebComponentTop, WebComponentTop1 and
						// WebComponentTop2; any layout other than Top counts as bottom.
						formSection.Attributes["name"].Value = "WebComponentTop" + (countWebComponentTop > 0 ? countWebComponentTop.ToString(): "");

						countWebComponentTop++;
					}
					else
					{
						formSection.Attributes["name"].Value = "WebComponentBottom" + (countWebComponentBottom > 0? countWebComponentBottom.ToString(): "");

						countWebComponentBottom++;
					}
				}
				
				nodesFormSection.Add(formSection);
			}
			
			// Matches are removed from their old position and then re-added under formSection in
			// their original order. With no matches nothing is created and the loop below is
			// empty.
			RemoveNodes(currentNode, path);
			
			foreach (XmlNode currentNodeFormSection in nodesFormSection)
				nodeFormSection.AppendChild(currentNodeFormSection);
		}


		public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
		{
			foreach (XmlElement componentNode in documentElement.SelectNodes(xpath))
			{
				if (componentNode.Attributes["align"] != null)
				{
					// Only the "<default>" value is rewritten: Bottom layout gets Center, and any
					// other layout gets the value below. Nodes without align keep their attributes
					// as they are.
					if (componentNode.Attributes["align"].Value != "<default>")
						continue;
					if (componentNode.Attributes["layout"].Value == "Bottom")
					{
						componentNode.Attributes["align"].Value = "Center";
						continue;
					}
					componentNode.Attributes["align"].Value = "Rigth";
				}
			}
		}
		
		public void ConvertComponentSection(XmlDocument instanceFile)
		{
			// Parameter attributes are converted before the parameter and parameters elements are
			// renamed, since these paths match only the old names.
			ConvertStringAttributeToType(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
			ConvertStringAttributeToType(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
			
			RenameElement(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
			RenameElement(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");

			ConvertStringAttributeToType(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);
			ConvertStringAttributeToType(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");

			ConvertStringAttributeToType(instanceFile.DocumentElement, "//componentSection", "gxobject", System.Guid.Empty); // In order to prevent error while opening imported objects

			// Alignment is set while sections are still componentSection elements, before they are
			// regrouped and renamed.
			ConvertComponentSectionAlignProperty((XmlElement)instanceFile.DocumentElement, "//componentSection");

			// Each selection and tab gets its own formSection holding its direct componentSection
			// children.
			foreach (XmlElement currentNode in instanceFile.SelectNodes("//selection"))
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(currentNode, "componentSection");
			}
			
			foreach (XmlElement currentNode in instanceFile.SelectNodes("//tab"))
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(currentNode, "componentSection");
			}

			// These renames match only sections already moved under formSection, so they must
			// follow the grouping loops above.
			RenameElement(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");

			RenameElement(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
		}
		
	}
}
