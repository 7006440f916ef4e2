/*
 * Converts pattern instance XML during import. It rewrites action and component-section
 * attributes, swaps image file paths for the names of image objects in the model, and groups
 * component sections under new formSection elements. ConvertActions and ConvertComponentSection
 * each run a fixed sequence of conversion calls on the document. Image paths go from
 * ConvertImagesToReference to CreateImage, which asks GetFileSource for a file path built from the
 * model images folder, the IMAGE_PATH property or instanceBasePath. The code reads shared state
 * from currentModel and instanceBasePath.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Udm.Framework.Exceptions;

namespace GarmeLin.GarroTix
{
	partial class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Jalnora.Genexus.Common.Objects.Image CreateImage(KBModel model, string src)
		{
			string imageName = Path.GetFileNameWithoutExtension(Path.GetFileName(src));
			Jalnora.Genexus.Common.Objects.Image image = Jalnora.Genexus.Common.Objects.Image.Get(model, imageName);
			if (image == null)
			{
				string imgsrc;
				if (GetFileSource(model, src, out imgsrc))
				{
					image = Jalnora.Genexus.Common.Objects.Image.Create(model, imgsrc);
				}
				else
				{
					image = Jalnora.Genexus.Common.Objects.Image.Create(model, src);
				}
				// The name is set before saving, so a later call with the same file name finds
				// this image at the lookup and does not create another.
				image.Name = imageName;
				try
				{
					image.Save();
				}
				catch (EntityInvalidNameException)
				{
					// On a name collision the descriptor builds a valid name and the image is
					// saved again. A failure on this second Save is not caught here and reaches
					// the caller.
					KBObjectDescriptor imgDesCollision = KBObjectDescriptor.Get(image.Type);
					image.Name = KBObjectDescriptor.CreateValidObjectName(imgDesCollision.Name, image.KBName, imgDesCollision);
					image.Save();
				}
			}
			return image;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool GetFileSource(KBModel model, string src, out string fileSource)
		{
			string currentPath = Jalnora.Genexus.Common.Objects.Image.GetImagesPath(model);
			if (!string.IsNullOrEmpty(currentPath))
			{
				// Works from the parent of the images folder: for images folder C:\KB\Images and
				// src "a.png" the candidate is C:\KB\a.png. When the ConvertingFrom90 property is
				// set, one more "..\\" segment is added.
				string parentPath = Path.GetDirectoryName(currentPath);
				if (((PropertiesObject)model.KB.DesignModel.Properties).GetPropertyValue<bool>("ConvertingFrom90"))
				{
					parentPath = Path.Combine(parentPath, "..\\");
				}
				fileSource = Path.Combine(parentPath, src);
				if (File.Exists(fileSource))
				{
					return true;
				}
			}

			string imageBasePath = ((PropertiesObject)model.KB.Properties).GetPropertyValue<string>("IMAGE_PATH");
			if (imageBasePath != null)
			{
				// IMAGE_PATH is joined with the subfolder from GetBaseImagePath, then with src.
				imageBasePath = Path.Combine(imageBasePath, GetBaseImagePath());
				fileSource = Path.Combine(imageBasePath, src);
				if (File.Exists(fileSource))
				{
					return true;
				}
			}

			fileSource = Path.Combine(instanceBasePath, GetBaseImagePath());
			fileSource = Path.Combine(fileSource, src);
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
		{
			foreach(XmlNode xn in documentElement.SelectNodes(xpath))
			{
				try
				{
					if(xn.Attributes[attribute].InnerText != "")
					{
						xn.Attributes[attribute].InnerText = CreateImage(this.currentModel, xn.Attributes[attribute].InnerText).Name;
					}
				}
				catch(Exception)
				{}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertActions(XmlDocument instanceFile)
		{
			ConvertAttributesSecurity(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");
			ConvertAttributes(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);
			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
			ConvertAttributes(instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);
			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
			ConvertAttributes(instanceFile.DocumentElement, "//actions/action", "disabledImage", ObjClass.Image);
			ConvertParametersInElement(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
			ConvertAttributes(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
			ConvertAttributesRenames(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
			ConvertAttributesRenames(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");
			ConvertAttributes(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
			ConvertAttributesRenames(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");
			ConvertAttributes(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
			ConvertAttributes(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");
			ConvertParametersInElement(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
			ConvertAttributes(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
			ConvertAttributesRenames(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
			ConvertAttributesRenames(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");
			ConvertAttributes(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
		{
			bool aligned = true;
			int topCounter = 0;
			int bottomCounter = 0;
			XmlNode formSection = null;
			IBaseCollection<XmlNode> attributes = new BaseCollection<XmlNode>();

			foreach(XmlNode component in currentNode.SelectNodes(path))
			{
				if(aligned)
				{
					formSection = component.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", component.OwnerDocument.NamespaceURI);
					aligned = false;
					component.ParentNode.AppendChild(formSection);
				}
				if(component.Attributes["type"].InnerText == "WebComponent")
				{
					XmlAttribute nameNode = component.OwnerDocument.CreateAttribute("name");
					component.Attributes.Append(nameNode);
					// Any layout other than "Top" counts as bottom. A WebComponent without a
					// layout attribute throws here.
					if(component.Attributes["layout"].InnerText == "Top")
					{
						component.Attributes["name"].InnerText = "WebComponentTop" + (topCounter > 0 ? topCounter.ToString() : "");
						topCounter++;
					}
					else
					{
						component.Attributes["name"].InnerText = "WebComponentBottom" + (bottomCounter > 0 ? bottomCounter.ToString() : "");
						bottomCounter++;
					}
				}
				attributes.Add(component);
			}

			// Runs before the move, because once the nodes sit inside formSection the relative
			// path no longer matches them from currentNode.
			ConvertAttributesSecurity(currentNode, path);

			foreach(XmlNode attNode in attributes)
			{
				// AppendChild moves each existing node out of its original place into the new
				// section.
				formSection.AppendChild(attNode);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
		{
			foreach(XmlElement node in documentElement.SelectNodes(xpath))
			{
				if(node.Attributes["align"] == null)
				{
					continue;
				}
				if(node.Attributes["align"].InnerText != "<default>")
				{
					continue;
				}
				if(node.Attributes["layout"].InnerText == "Bottom")
				{
					node.Attributes["align"].InnerText = "Center";
				}
				else
				{
					node.Attributes["align"].InnerText = "Rigth";
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertComponentSection(XmlDocument instanceFile)
		{
			ConvertParametersInElement(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
			ConvertAttributes(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
			ConvertAttributesRenames(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
			ConvertAttributesRenames(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");
			ConvertAttributes(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);
			ConvertAttributes(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");
			ConvertAttributes(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);
			ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");

			// The componentSection children of each selection and each tab are grouped into a
			// formSection of their own.
			XmlNodeList nodes = instanceFile.SelectNodes("//selection");
			foreach(XmlElement node in nodes)
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(node, "componentSection");
			}

			XmlNodeList tabsCompSection = instanceFile.SelectNodes("//tab");
			foreach(XmlElement node in tabsCompSection)
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(node, "componentSection");
			}

			// These renames must come after grouping, since both XPaths require a formSection
			// parent.
			ConvertAttributesRenames(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
			ConvertAttributesRenames(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
		}

	}
}
