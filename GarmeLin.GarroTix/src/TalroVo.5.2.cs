/*
 * Rewrites a pattern instance XML document in place and creates image objects in the knowledge
 * base model for the image paths it references. ConvertActions and ConvertComponentSection each
 * run a fixed sequence of helper calls over XPath-selected nodes, so later steps select element
 * names that earlier steps produce, such as actionInCombo or formSection. Image attributes pass
 * through ConvertImagesToReference, which calls CreateImage, which uses GetFileSource to choose a
 * file path before creating and saving an image. Component sections under selection and tab
 * elements are regrouped into a new formSection and then renamed according to their type
 * attribute.
 */
using System;
using System.Xml;
using System.IO;
using System.Windows.Forms;

using Artech.Common.Collections;
using Artech.Common.Extensions;
using Artech.Common.Properties;
using Artech.Common.Language;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Helpers ;
using Artech.Architecture.Common.Objects;

using Jalnora.SELDAZO.Common.Attributes;
using Jalnora.SELDAZO.Functions.Properties;
using Artech.Packages.Patterns.Custom;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Exceptions;
using Artech.Packages.Patterns.UI;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.UI.Framework.UI;

namespace GarmeLin.GarroTix
{
        internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Looks up an image by the file name of src without its extension, after
		/// RemoveInvalidPath; for src "img\\logo.gif" the lookup name starts from "logo". Only when
		/// no image is found does it create one: from the resolved file when GetFileSource
		/// succeeds, otherwise through findImageByRelativeFilename. It then names and saves the new
		/// image.
		/// </summary>
		private Image CreateImage(KBModel model, string src)
		{
			Image image;
			string fileSource;
			string imageName;

			imageName = RemoveInvalidPath(Path.GetFileNameWithoutExtension(src));
			image = (Image) EntityHelper.FindReferencedImage(model, imageName);
			if (image == null)
			{
				if (GetFileSource(model, src, out fileSource))
				{
					image = (Image) EntityHelper.CreateImage(model, fileSource);
				}
				else
				{
					image = (Image) findImageByRelativeFilename(model, src);
				}

				// The new image takes the lookup name, so a later call with the same src can find
				// it by that name instead of creating another image.
				image.Name = imageName;
				try
				{
					image.Save();
				}
				catch (EntityInvalidNameException)
				{
					// When the save rejects the name, a name built by CreateNameWithGuid from the
					// type descriptor's name is used and the save is retried. An exception from
					// this second save propagates to the caller.
					KBObjectDescriptor objectDescriptor = (KBObjectDescriptor)KBObjectDescriptor.Get(image.Type);
					image.Name = CreateNameWithGuid(objectDescriptor.Name, image.Model, objectDescriptor);

					image.Save();
				}
			}

			return image;
		}

		/// <summary>
		/// Tries the candidate paths in order and keeps the first one that exists on disk. The
		/// first candidate is the working-directory prefix plus src, and the second is IMAGE_PATH
		/// plus GetBaseImagePath plus src. If neither exists, fileSource becomes instanceBasePath
		/// plus GetBaseImagePath plus src, and this path is not checked for existence.
		/// </summary>
		private bool GetFileSource(KBModel model, string src, out string fileSource)
		{
			string path = model.Environment.WorkingDirectory;

			if (!string.IsNullOrEmpty(path))
			{
				string pathSource = GetFileNameFromPath(path);

				// When the design model's ConvertingFrom90 property is true, "..\\" is appended to
				// the prefix, so src is resolved one directory above the working-directory path.
				if (((PropertiesObject)model.KB.DesignModel.Properties).GetPropertyValue<bool>("ConvertingFrom90"))
				{
					pathSource = pathSource + "..\\";
				}

				fileSource = pathSource + src;

				if (File.Exists(fileSource))
				{
					return true;
				}
			}

			// This step is reached when the working directory is empty or its candidate file is
			// missing. A null IMAGE_PATH skips this candidate.
			string source = ((PropertiesObject)model.Environment.Properties).GetPropertyValue<string>("IMAGE_PATH");

			if (source != null)
			{
				source = source + GetBaseImagePath();
				fileSource = source + src;
				if (File.Exists(fileSource))
				{
					return true;
				}
			}

			fileSource = instanceBasePath + GetBaseImagePath();
			fileSource = fileSource + src;

			return true;
		}

		/// <summary>
		/// Replaces each non-empty attribute value on the matched nodes with the QualifiedName of
		/// the image that CreateImage finds or creates for it. Any exception, including one from a
		/// node that lacks the attribute, is swallowed, so that node keeps its value and the loop
		/// continues.
		/// </summary>
		public void ConvertImagesToReference(XmlElement documentElement,
						 string xpath,
						 string attribute)
		{
			foreach (XmlNode node in documentElement.SelectNodes(xpath))
			{
				try
				{
					if (node.Attributes[attribute].Value != "")
					{
						node.Attributes[attribute].Value = this.CreateImage((KBModel)this.currentModel, node.Attributes[attribute].Value).QualifiedName;
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// The order matters. Print and Excel actions are removed first. Image values become image
		/// references before their class ids are converted. comboAction children are renamed to
		/// actionInCombo before the Layout and parameter steps that select actionInCombo run.
		/// </summary>
		public void ConvertActions(XmlDocument instanceFile)
		{
			this.RemoveNodes(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");
			this.ConvertClassIdAttribute(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);
			this.ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
			this.ConvertClassIdAttribute(instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);
			this.ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
			this.ConvertClassIdAttribute(instanceFile.DocumentElement, "//actions/action", "disabledImage", ObjClass.Image);
			this.ConvertAttributeName(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
			this.ConvertAttributeName(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
			// Parameters are renamed to argument and arguments only after their attributes are
			// converted, because those conversions select the parameter path.
			this.ReplaceElementName(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
			this.ReplaceElementName(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");
			this.ConvertClassIdAttribute(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
			this.ReplaceElementName(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");
			this.ConvertAttributeName(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
			this.ConvertAttributeName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");
			this.ConvertAttributeName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
			this.ConvertAttributeName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
			this.ReplaceElementName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
			this.ReplaceElementName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");
			this.ConvertAttributeName(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
		}

		/// <summary>
		/// Moves every node that path matches under currentNode into one new formSection element,
		/// in match order. The formSection is appended to the parent of the first match.
		/// WebComponent nodes gain a name numbered per layout: WebComponentTop, then
		/// WebComponentTop1, then WebComponentTop2. Any layout other than Top is counted the same
		/// way under WebComponentBottom.
		/// </summary>
		public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
		{
			bool first;
			XmlNode webComponent;
			int countTopWebComponent;
			int countBottomWebComponent;
			BaseCollection<XmlNode> webComponentTop;
			first = true;
			countTopWebComponent = 0;
			countBottomWebComponent = 0;
			webComponent = null;
			webComponentTop = new BaseCollection<XmlNode>();
			foreach (XmlNode node in currentNode.SelectNodes(path))
			{
				if (first)
				{
					// The formSection is created in the owner document's namespace and attached
					// before any match is detached.
					webComponent = node.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", node.OwnerDocument.NamespaceURI);
					first = false;
					node.ParentNode.AppendChild(webComponent);
				}
				if (node.Attributes["type"].Value == "WebComponent")
				{
					XmlAttribute name;
					name = node.OwnerDocument.CreateAttribute("name");
					node.Attributes.Append(name);

					if (node.Attributes["layout"].Value == "Top")
					{
						node.Attributes["name"].Value = "WebComponentTop" + (countTopWebComponent > 0?countTopWebComponent.ToString():"");
						countTopWebComponent++;
					}
					else
					{
						node.Attributes["name"].Value = "WebComponentBottom" + (countBottomWebComponent > 0?countBottomWebComponent.ToString():"");
						countBottomWebComponent++;
					}
				}
				webComponentTop.Add(node);
			}
			// The matches are collected first, then RemoveNodes is called with the same path, and
			// afterwards the collected node objects are appended to formSection.
			this.RemoveNodes(currentNode, path);
			foreach (XmlNode wNode in webComponentTop)
			{
				webComponent.AppendChild(wNode);
			}
		}

		/// <summary>
		/// Only an align value of "&lt;default&gt;" is rewritten: a Bottom layout becomes Center,
		/// and any other layout becomes Right. An element without an align attribute is left
		/// unchanged.
		/// </summary>
		public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
		{
			foreach (XmlElement element in documentElement.SelectNodes(xpath))
			{
				if (element.Attributes["align"] != null)
				{
					if (element.Attributes["align"].Value == "<default>")
					{
						if(element.Attributes["layout"].Value == "Bottom")
						{
							element.Attributes["align"].Value = "Center";
						}
						else 
						{
							element.Attributes["align"].Value = "Right";
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Converts parameters, attribute domains, class ids and alignment first. It then regroups
		/// the componentSection children of every selection and tab element into a formSection.
		/// Finally it renames the grouped sections by type: WebComponent becomes webComponent, and
		/// Attributes or FreeStyleGrid becomes attributesSection.
		/// </summary>
		public void ConvertComponentSection(XmlDocument instanceFile)
		{  
			this.ConvertAttributeName(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
			this.ConvertAttributeName(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
			this.ReplaceElementName(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
			this.ReplaceElementName(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");
			// The domain class id is converted before domain is renamed to basedOn, because this
			// call is given the attribute name domain.
			this.ConvertClassIdAttribute(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);
			this.ConvertAttributeName(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");
			this.ConvertClassIdAttribute(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);
			this.ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");
			foreach (XmlElement formSection in instanceFile.SelectNodes("//selection"))
			{
				this.CreateAttributeInFormAndWebComponentInFormFromPath(formSection, "componentSection");
			}
			foreach (XmlElement componentSection in instanceFile.SelectNodes("//tab"))
			{
				this.CreateAttributeInFormAndWebComponentInFormFromPath(componentSection, "componentSection");
			}
			this.ReplaceElementName(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
			this.ReplaceElementName(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
		}
	}
	
}
