/*
 * Converts an imported pattern instance XML document in place, turning image paths into saved KB
 * image objects and reshaping action and component-section markup into its newer element and
 * attribute names. ConvertActions and ConvertComponentSection drive the work by chaining the base
 * helper's renaming, removal and reference conversions over XPath selections. The order of those
 * calls matters, because later selections match names that earlier calls create or still rely on
 * names that later calls change. Image handling resolves each file through a chain of base folders
 * before creating or reusing an image object.
 */
using System.Windows.Forms;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Artech.Genexus.Common;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Exceptions;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Relies on the base helper for currentModel, instanceBasePath and the generic element and
    /// attribute conversions.
    /// </summary>
    class TalroVo : PatternImportHelper
    {
		#region Images Methods

		/// <summary>
		/// Tries three base folders in turn: the model location's folder, then IMAGE_PATH plus the
		/// base image path, then instanceBasePath plus the base image path. It returns true at the
		/// first existing file; otherwise fileSource keeps the last candidate and the result is
		/// false.
		/// </summary>
		bool GetFileSource(KBModel model, string src, out string fileSource)
		{
			string modelLocation = model.Location;

			if (!string.IsNullOrEmpty(modelLocation))
			{
				string wkgbasepath = Path.GetDirectoryName(modelLocation) + "\\";

				// Models converted from the older format keep their files one folder higher, so
				// the search steps up a level.
				if (model.KB.WorkingEnvironment.TargetModel.GetPropertyValue<bool>("ConvertingFrom90"))
				{
					wkgbasepath = wkgbasepath + "..\\";
				}

				fileSource = wkgbasepath + src;

				if (File.Exists(fileSource))
				{
					return true;
				}
			}

			string imageBasePath = model.Environment.TargetModel.GetPropertyValue<string>("IMAGE_PATH");

			if (imageBasePath != null)
			{
				imageBasePath = imageBasePath + GetBaseImagePath();
				fileSource = imageBasePath + src;

				if (File.Exists(fileSource))
				{
					return true;
				}
			}

			fileSource = instanceBasePath + GetBaseImagePath();
			fileSource = fileSource + src;

			return File.Exists(fileSource);
		}
	
		/// <summary>
		/// The image is keyed by the file name without extension, so "img/logo.png" looks up or
		/// creates "logo". An existing image is reused and nothing is loaded.
		/// </summary>
		Image CreateImage(KBModel model, string src)
		{
			var imageName = Path.GetFileNameWithoutExtension(Path.GetFileName(src));
			Image image = Image.Get(model, imageName);

			if (image != null)
			{
				return image;
			}

			// When no local file is found, src itself is treated as a URL.
			if (!GetFileSource(model, src, out var fileSource))
			{
				image = Image.CreateFromUrl(model, src);
			}
			else
			{
				image = Image.Create(model, fileSource);
			}

			image.Name = imageName;

			try
			{
				image.Save();
			}
			catch (EntityInvalidNameException)
			{
				var obj = (Jalnora.Architecture.Common.Descriptors.KBObjectDescriptor)KBObjectDescriptor.Get(image.Type);
				image.Name = obj.Description + image.Name + obj;
				image.Save();
			}

			return image;
		}

		/// <summary>
		/// Replaces each non-empty attribute value with the name of the image it resolves to. A
		/// node without the attribute, or whose image fails, is left unchanged because the
		/// exception is swallowed.
		/// </summary>
		public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
		{
			foreach (XmlNode node in documentElement.SelectNodes(xpath))
			{
				try
				{
					if (node.Attributes[attribute].Value != "")
					{
						node.Attributes[attribute].Value = CreateImage((KBModel)currentModel, node.Attributes[attribute].Value).Name;
					}
				}
				catch (Exception)
				{
				}
			}
		}

		#endregion

		#region Actions

		public void ConvertActions(XmlDocument instanceFile)
		{
			// Print and Excel actions are dropped first so none of the later conversions touch
			// them.
			RemoveElements(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");

			ConvertAttributeToReference(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);
			// The image path becomes an image name first, so the reference conversion that follows
			// works on that name.
			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
			ConvertAttributeToReference(instanceFile.DocumentElement, "//actions/action", "image", Jalnora.Genexus.Common.ObjClass.Image);
			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
			ConvertAttributeToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage", Jalnora.Genexus.Common.ObjClass.Image);

			// Parameters are converted and renamed before their parent elements, since these paths
			// still use the old "parameters" and "parameter" names.
			ConvertAttributeToExpression(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
			ChangeAttributeName(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
			ChangeElementName(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
			ChangeElementName(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");

			ConvertAttributeToReference(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
			// Combo actions are converted while still named "action", then renamed so later paths
			// address them as actionInCombo.
			ChangeElementName(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");
			ChangeAttributeName(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
			ChangeAttributeName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");

			ConvertAttributeToExpression(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
			ChangeAttributeName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
			ChangeElementName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
			ChangeElementName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");
			ChangeAttributeName(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
		}

		#endregion

		#region Web Component Top and Bottom

		/// <summary>
		/// Moves every node matching path into one new formSection appended under the first match's
		/// parent. Web components get names by layout: Top nodes become WebComponentTop,
		/// WebComponentTop1 and so on, while any other layout counts as Bottom. With no matches
		/// nothing is created.
		/// </summary>
		public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
		{
			bool firstNode = true;
			int topCount = 0, bottomCount = 0;
			XmlNode formSection = null;
			var nodes = new BaseCollection<XmlNode>();

			foreach (XmlNode node in currentNode.SelectNodes(path))
			{
				if (firstNode)
				{
					formSection = node.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", node.OwnerDocument.NamespaceURI);
					firstNode = false;
					node.ParentNode.AppendChild(formSection);
				}

				if (node.Attributes["type"].Value == "WebComponent")
				{
					XmlAttribute nameAttribute = node.OwnerDocument.CreateAttribute("name");
					node.Attributes.Append(nameAttribute);

					if (node.Attributes["layout"].Value == "Top")
					{
						node.Attributes["name"].Value = "WebComponentTop" + (topCount > 0 ? topCount.ToString() : "");
						topCount++;
					}
					else
					{
						node.Attributes["name"].Value = "WebComponentBottom" + (bottomCount > 0 ? bottomCount.ToString() : "");
						bottomCount++;
					}
				}

				// Nodes are collected before removal so they survive RemoveElements and can be
				// re-added.
				nodes.Add(node);
			}

			RemoveElements(currentNode, path);

			foreach (var node in nodes)
			{
				formSection.AppendChild(node);
			}
		}

		#endregion

		#region Align Attribute

		/// <summary>
		/// Only align values of "&lt;default&gt;" change: Bottom layouts become Center and every
		/// other layout gets the second literal; missing or explicit aligns are skipped.
		/// </summary>
		public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
		{
			foreach (XmlElement node in documentElement.SelectNodes(xpath))
			{
				if (node.Attributes["align"] == null)
				{
					continue;
				}

				if (node.Attributes["align"].Value != "<default>")
				{
					continue;
				}

				if (node.Attributes["layout"].Value == "Bottom")
				{
					node.Attributes["align"].Value = "Center";
					continue;
				}

				node.Attributes["align"].Value = "Rigth";
			}
		}
		#endregion

		public void ConvertComponentSection(XmlDocument instanceFile)
		{
			ConvertAttributeToExpression(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
			ChangeAttributeName(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
			ChangeElementName(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
			ChangeElementName(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");

			// The domain becomes a reference before being renamed basedOn, since the conversion
			// looks it up under the old name.
			ConvertAttributeToReference(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", Jalnora.Genexus.Common.ObjClass.Domain);
			ChangeAttributeName(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");

			ConvertAttributeToReference(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);

			ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");

			// Grouping under selection and tab must come before the final renames, which match
			// only inside formSection.
			foreach (XmlElement componentSection in instanceFile.SelectNodes("//selection"))
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(componentSection, "componentSection");
			}

			foreach (XmlElement componentSection in instanceFile.SelectNodes("//tab"))
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(componentSection, "componentSection");
			}

			ChangeElementName(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
			ChangeElementName(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
		}
	}
}
