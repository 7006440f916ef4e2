/*
 * Converts pattern instance XML during import into the current model's form. Action and component
 * section elements get their parameter lists reshaped and attributes renamed. Image attribute
 * values are replaced with the qualified names of Image objects that are looked up or created in
 * the model. Component sections under each selection and tab are moved into a new formSection
 * element and renamed by type. ConvertActions and ConvertComponentSection each run a fixed
 * sequence of helper calls whose XPath strings depend on renames done by earlier calls, so their
 * order matters.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.UI;
using GarmeLin.WorkWithDevices.Import;
using System;
using System.IO;
using System.Xml;
using Artech.Udm.Framework.Exceptions;
using Artech.Packages.Patterns;
using Artech.Common.Collections;
using Artech.Common.Properties;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Returns an existing Image named after the file name without extension, so
		/// "icons/add.png" gives "add". Otherwise it creates one, linked internally to the file
		/// when GetFileSource finds it, or externally to src as given.
		/// </summary>
		private Image CreateImage(KBModel model, string src)
		{
			string value = Path.GetFileNameWithoutExtension(Path.GetFileName(src));
			Image image = Image.Get(model, value);
			if (image != null)
			{
				return image;
			}

			if (!GetFileSource(model, src, out string fileSource))
			{
				image = (Image)model.Objects.AddNew(Jalnora.Genexus.Common.Objects.Image.DefaultPartDescriptor);
				image.LinkMode = Jalnora.Genexus.Common.Objects.StorageType.External;
				image.FileName = src;
			}
			else
			{
				image = (Image)model.Objects.AddNew(Jalnora.Genexus.Common.Objects.Image.DefaultPartDescriptor);
				image.LinkMode = Jalnora.Genexus.Common.Objects.StorageType.Internal;
				image.FileName = fileSource;
			}

			image.Name = value;

			// The derived name may be rejected by the model. The retry replaces it with one from
			// NameGenerator and saves again, and a second failure propagates to the caller.
			try
			{
				image.Save();
			}
			catch (EntityInvalidNameException)
			{
				KBObjectDescriptor descriptor = image.GetDescriptor();
				image.Name = NameGenerator.GenerateValidName(descriptor.GetType(), image.Name, descriptor);
				image.Save();
			}

			return image;
		}

		/// <summary>
		/// Tries three base folders in order and returns true at the first existing file. The first
		/// is the model directory, or its parent when the ConvertingFrom90 property is set. The
		/// second is the KB IMAGE_PATH property joined with GetBaseImagePath, and the third is
		/// instanceBasePath joined with GetBaseImagePath. On false, fileSource holds the last
		/// candidate tried.
		/// </summary>
		private bool GetFileSource(KBModel model, string src, out string fileSource)
		{
			string modelDirectory = (string)model.Directory;
			if (!string.IsNullOrEmpty(modelDirectory))
			{
				string basePath = Path.GetFullPath(modelDirectory);
				if (((PropertiesObject)model.GetProperties()[Jalnora.Genexus.Common.Properties.NOM.ID]).GetPropertyValue<bool>("ConvertingFrom90"))
				{
					basePath = Path.Combine(basePath, "..\\");
				}

				// Path.Combine returns src unchanged when src is rooted, so absolute paths are
				// tested as they are.
				fileSource = Path.Combine(basePath, src);
				if (File.Exists(fileSource))
				{
					return true;
				}
			}

			string imageBasePath = ((PropertiesObject)model.GetProperties()[Jalnora.Genexus.Common.Properties.KB.ID]).GetPropertyValue<string>("IMAGE_PATH");

			if (imageBasePath != null)
			{
				fileSource = Path.Combine(imageBasePath, GetBaseImagePath());
				fileSource = Path.Combine(fileSource, src);
				if (File.Exists(fileSource))
				{
					return true;
				}
			}

			fileSource = Path.Combine(instanceBasePath, GetBaseImagePath());
			fileSource = Path.Combine(fileSource, src);
			if (File.Exists(fileSource))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Replaces each non-empty attribute value with the qualified name of its image. Any
		/// exception for a node, including one from a node lacking the attribute, is caught, and
		/// that node keeps its value.
		/// </summary>
		public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
		{
			foreach (XmlNode node in documentElement.SelectNodes(xpath))
			{
				try
				{
					if (node.Attributes[attribute].Value != "")
					{
						node.Attributes[attribute].Value = CreateImage(currentModel, node.Attributes[attribute].Value).QualifiedName;
					}
				}
				catch (Exception)
				{
				}
			}
		}

		public void ConvertActions(XmlDocument instanceFile)
		{
			// Print and Excel actions are dropped first, so no images are created for them.
			RemoveNodes(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");

			FindAndSetValueIfNull(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);

			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
			FindAndSetValueIfNull(instanceFile.DocumentElement, "//actions/action", "image", Jalnora.Genexus.Common.ObjClass.Image);
			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
			FindAndSetValueIfNull(instanceFile.DocumentElement, "//actions/action", "disabledImage", Jalnora.Genexus.Common.ObjClass.Image);

			// Parameters without a name are removed before name is renamed to value, so every
			// renamed parameter carries a value.
			RemoveNodesWithoutAttributeValue(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
			RenameAttribute(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
			RenameAttribute(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
			RenameAttribute(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");

			FindAndSetValueIfNull(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
			// The later paths address actionInCombo, so they depend on this step running first.
			RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");

			RenameAttribute(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
			RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");

			RemoveNodesWithoutAttributeValue(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
			RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
			RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
			RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");

			RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
		}

		/// <summary>
		/// The first matched node creates one formSection and appends it to that node's parent. The
		/// matched nodes are then passed to RemoveNodes and appended to the new section in document
		/// order, and when nothing matches no section is created. WebComponent nodes get numbered
		/// names per layout: Top ones become WebComponentTop, WebComponentTop1, WebComponentTop2,
		/// and any other layout counts as Bottom.
		/// </summary>
		public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
		{
			bool first = true;
			int topAttributes = 0;
			int bottomAttributes = 0;
			XmlNode currentAttributeSection = null;

			IBaseCollection<XmlNode> orderedNodesCollection = new BaseCollection<XmlNode>();
			foreach (XmlNode node in currentNode.SelectNodes(path))
			{
				if (first)
				{
					currentAttributeSection = node.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", node.OwnerDocument.NamespaceURI);
					first = false;
					node.ParentNode.AppendChild(currentAttributeSection);
				}

				if (node.Attributes["type"].Value == "WebComponent")
				{
					XmlAttribute nameAttribute = node.OwnerDocument.CreateAttribute("name");
					node.Attributes.Append(nameAttribute);
					if (node.Attributes["layout"].Value == "Top")
					{
						node.Attributes["name"].Value = "WebComponentTop" + (topAttributes > 0 ? topAttributes.ToString() : "");
						topAttributes++;
					}
					else
					{
						node.Attributes["name"].Value = "WebComponentBottom" + (bottomAttributes > 0 ? bottomAttributes.ToString() : "");
						bottomAttributes++;
					}
				}

				orderedNodesCollection.Add(node);
			}

			RemoveNodes(currentNode, path);

			foreach (XmlNode node in orderedNodesCollection)
			{
				currentAttributeSection.AppendChild(node);
			}
		}

		/// <summary>
		/// Only sections whose align is exactly "&lt;default&gt;" change: a Bottom layout becomes
		/// Center and any other layout becomes Right. Sections without align are skipped.
		/// </summary>
		public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
		{
			foreach (XmlElement componentSectionNode in documentElement.SelectNodes(xpath))
			{
				if (componentSectionNode.Attributes["align"] == null)
				{
					continue;
				}

				if (componentSectionNode.Attributes["align"].Value != "<default>")
				{
					continue;
				}

				if (componentSectionNode.Attributes["layout"].Value == "Bottom")
				{
					componentSectionNode.Attributes["align"].Value = "Center";
				}
				else
				{
					componentSectionNode.Attributes["align"].Value = "Right";
				}
			}
		}

		public void ConvertComponentSection(XmlDocument instanceFile)
		{
			RemoveNodesWithoutAttributeValue(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
			RenameAttribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
			RenameAttribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
			RenameAttribute(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");

			FindAndSetValueIfNull(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", Jalnora.Genexus.Common.ObjClass.Domain);
			RenameAttribute(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");

			FindAndSetValueIfNull(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);
			ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");

			// The wrapping must come before the renames below, whose paths match componentSection
			// only under formSection.
			foreach (XmlElement node in instanceFile.SelectNodes("//selection"))
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(node, "componentSection");
			}

			foreach (XmlElement node in instanceFile.SelectNodes("//tab"))
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(node, "componentSection");
			}

			RenameAttribute(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
			RenameAttribute(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
		}
	}
}
