/*
 * Converts an imported pattern instance XML document in place: ConvertActions and
 * ConvertComponentSection each run a fixed sequence of attribute conversions and renames over
 * actions and component sections, using helpers inherited from PatternImportHelper. Image
 * attributes on actions become references to Image objects in the current model, found or created
 * by CreateImage, whose file location GetFileSource resolves from the model folder, the IMAGE_PATH
 * property or the instance base path. Component sections under each selection and tab are
 * regrouped into a new formSection element, with web components given numbered names, before
 * type-specific renames that target that new structure.
 */
using System;
using System.Linq;
using System.Xml;
using System.IO;
using System.Xml.XPath;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Exceptions;
using Artech.Common;
using Artech.Common.Properties;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Creates the image on the model or return the already created image object.
		/// </summary>
		/// <param name="model">the model where the image will be created.</param>
		/// <param name="src">the source of the image.</param>
		/// <returns></returns>
		private Image CreateImage(KBModel model, string src)
		{
			// The image name is the file name without directory or extension, e.g. "img/save.gif"
			// gives "save"; it is both the lookup key and the name given to a new image.
			string imageName = (string)Path.GetFileNameWithoutExtension(src).Clone();
			
			Image image = model.Objects.Get<Jalnora.Genexus.Common.Objects.Image>(imageName);
			// Only when no image of that name exists is one resolved and saved; otherwise the
			// existing object is returned as is, so repeated references to the same file share one
			// Image.
			if (image == null)
			{
				string fileSource;
				if (GetFileSource(model, src, out fileSource))
				{
					image = model.Objects.Get<Jalnora.Genexus.Common.Objects.Image>(fileSource);
				}
				else
					image = CreateImageInModel(model, src);

				image.Name = imageName;
				try
				{
					image.Save();
				}
				catch (EntityInvalidNameException)
				{
					// A rejected name is retried once with the descriptor's entity name prepended
					// and its custom id appended; a second failure propagates, and
					// ConvertImagesToReference then swallows it for that node.
					KBObjectDescriptor d = image.Descriptor;
					image.Name = d.EntityName + image.Name + d.CustomId;
					image.Save();
				}
			}
			return image;
		} //CreateImage
		
		/// <summary>
		/// Gets the file source for the given src.
		/// The file is obtained depending of the current model and its folder, and using the given relative src.
		/// </summary>
		/// <param name="model">the current KBModel.</param>
		/// <param name="src">the source of the image.</param>
		/// <param name="fileSource">the file source.</param>
		/// <returns>A value indicating whether a file source was obtained.</returns>
		private bool GetFileSource(KBModel model, string src, out string fileSource)
		{
			string modelFolder = model.Folder;
			if (!string.IsNullOrEmpty(modelFolder))
			{
				// The first candidate is the full model folder path, plus "..\\" when
				// ConvertingFrom90 is true, followed directly by src, and it is used only if that
				// file exists.
				string folderPath = Path.GetFullPath(modelFolder);
				if (model.Properties.GetPropertyValue<bool>("ConvertingFrom90"))
					folderPath += "..\\";

				fileSource = folderPath + src;
				if (File.Exists(fileSource))
					return true;
			}

			// IMAGE_PATH followed by GetBaseImagePath() and src is tried next, again only if the
			// file exists.
			string baseImagePathWithChild = model.Properties.GetPropertyValue<string>("IMAGE_PATH");
			if (baseImagePathWithChild != null)
			{
				baseImagePathWithChild += GetBaseImagePath();
				fileSource = baseImagePathWithChild + src;
				if (File.Exists(fileSource))
					return true;
			}
			
			// The last fallback is built from instanceBasePath without any existence check, and
			// the method returns true here as well.
			fileSource = instanceBasePath + GetBaseImagePath();
			fileSource += src;
			return true;
		}
		
		/// <summary>
		/// Using the arguments given, this methods search the  elements matching 
		/// the given xpath and converts the value of the given atribute in a 
		/// Image reference.
		/// </summary>
		/// <param name="documentElement">document element containing actions to process.</param>
		/// <param name="xpath">xpath to find actions.</param>
		/// <param name="attribute">the attibute to search.</param>
		public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
		{
			foreach (XmlNode node in documentElement.SelectNodes(xpath))
			{
				try
				{
					// Empty values are left unchanged; a missing attribute or any exception from
					// CreateImage is caught and leaves that node as it was, so one bad image does
					// not stop the remaining nodes.
					if (node.Attributes[attribute].Value != "")
					{
						// The file path in the attribute is replaced by the Image's fully
						// qualified name.
						node.Attributes[attribute].Value = CreateImage(currentModel, node.Attributes[attribute].Value).FullyQualifiedName.ToString();
					}
				}
				catch (Exception)
				{ }
			}
		}
		
		public void ConvertActions(XmlDocument instanceFile)
		{
			// Print and Excel actions, in either capitalisation, are removed first so the steps
			// below run only over the remaining actions.
			this.RemoveActionsFromPathName(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");
			this.ConvertToEntityFromX(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);
			// For image and disabledImage, the path is first turned into an Image's qualified name
			// and only then passed to ConvertToEntityFromX with the Image class.
			this.ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
			this.ConvertToEntityFromX(instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);
			this.ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
			this.ConvertToEntityFromX(instanceFile.DocumentElement, "//actions/action", "disabledImage", ObjClass.Image);
			// Parameter names go through CreateRelativeEntityNameFromX before being renamed from
			// name to value, so that step still finds them under name.
			this.CreateRelativeEntityNameFromX(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
			this.RenameXAttributeFromPathToY(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
			this.RenameXAttributeFromPathToY(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
			this.RenameXAttributeFromPathToY(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");
			// Later steps use the path //actions/comboAction/actionInCombo, so they are placed
			// after this call.
			this.ConvertToEntityFromX(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
			this.RenameXAttributeFromPathToY(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");
			this.RenameXAttributeFromPathToY(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
			this.RenameXAttributeFromPathToY(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");
			this.CreateRelativeEntityNameFromX(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
			this.RenameXAttributeFromPathToY(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
			this.RenameXAttributeFromPathToY(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
			this.RenameXAttributeFromPathToY(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");
			this.RenameXAttributeFromPathToY(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
		} //ConvertActions

		public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
		{
			// The container is created on the first match only, so nothing is added when path
			// matches no node.
			bool isFirst = true;
			int contTop = 0, contBottom = 0;
			XmlNode container = null;
			BaseCollection<XmlNode> newNodes = new BaseCollection<XmlNode>();
			foreach (XmlNode componentSection in currentNode.SelectNodes(path))
			{
				if (isFirst)
				{
					// The new formSection is appended to the parent of the first match, which for
					// a relative path such as "componentSection" is currentNode.
					container = componentSection.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", componentSection.OwnerDocument.NamespaceURI);
					isFirst = false;
					componentSection.ParentNode.AppendChild(container);
				}

				// Each matched node is read for a type attribute, and web components for a layout
				// attribute, without a null check.
				if (componentSection.Attributes["type"].Value == "WebComponent")
				{
					XmlAttribute nameAttr = componentSection.OwnerDocument.CreateAttribute("name");
					componentSection.Attributes.Append(nameAttr);

					if (componentSection.Attributes["layout"].Value == "Top")
					{
						// The first Top component gets "WebComponentTop", the second
						// "WebComponentTop1", the third "WebComponentTop2"; any layout other than
						// Top is numbered in the Bottom series the same way.
						componentSection.Attributes["name"].Value = "WebComponentTop" + (contTop > 0 ? contTop.ToString() : "");
						contTop++;
					}
					else
					{
						componentSection.Attributes["name"].Value = "WebComponentBottom" + (contBottom > 0 ? contBottom.ToString() : "");
						contBottom++;
					}
				}

				// Every matching section, not just web components, is collected for moving.
				newNodes.Add(componentSection);
			}

			// Matches are collected before RemoveActionsFromPathName runs on the same path; the
			// loop below then appends each one to container, placing it under the new formSection
			// in its original order.
			this.RemoveActionsFromPathName(currentNode, path);

			foreach (XmlNode node in newNodes)
			{
				container.AppendChild(node);
			}
		}

		public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
		{
			foreach (XmlElement node in documentElement.SelectNodes(xpath))
			{
				// Sections without align are skipped; only the "<default>" value is rewritten, to
				// Center when layout is Bottom and to the value set below otherwise.
				if (node.Attributes["align"] == null)
					continue;
				if (node.Attributes["align"].Value.Equals("<default>"))
				{
					if (node.Attributes["layout"].Value.Equals("Bottom"))
					{
						node.Attributes["align"].Value = "Center";
						continue;
					}
					node.Attributes["align"].Value = "Rigth";
				}
			}
		}
		public void ConvertComponentSection(XmlDocument instanceFile)
		{
			// Parameters are handled in the same order as action parameters: name conversion, then
			// the renames.
			this.CreateRelativeEntityNameFromX(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
			this.RenameXAttributeFromPathToY(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
			this.RenameXAttributeFromPathToY(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
			this.RenameXAttributeFromPathToY(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");
			// domain is converted to a Domain reference before being renamed to basedOn.
			this.ConvertToEntityFromX(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);
			this.RenameXAttributeFromPathToY(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");
			this.ConvertToEntityFromX(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);
			this.ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");

			// Regrouping runs only after all per-section conversions, once for each selection and
			// each tab.
			foreach (System.Xml.XmlElement panel in instanceFile.SelectNodes("//selection"))
			{
				this.CreateAttributeInFormAndWebComponentInFormFromPath(panel, "componentSection");
			}
			foreach (XmlElement formSection in instanceFile.SelectNodes("//tab"))
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(formSection, "componentSection");
			}

			// These renames target //formSection/componentSection, a path that only exists after
			// the regrouping above; web components and Attributes or FreeStyleGrid sections are
			// renamed separately by type.
			this.RenameXAttributeFromPathToY(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
			this.RenameXAttributeFromPathToY(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
		} //ConvertComponentSection
	}
}
