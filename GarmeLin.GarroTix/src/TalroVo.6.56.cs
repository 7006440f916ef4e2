/*
 * Rewrites a pattern instance XML document during import by passing action and component-section
 * elements through the inherited conversion helpers. Image attributes on actions are first
 * replaced with the name of an image found or created in the KB model, and only then are they
 * converted as image references. Component sections under each selection and tab element are
 * gathered into a new formSection, and each web component gets a generated name. The formSection
 * reference conversions run last, because their XPaths only match sections after that move.
 */
namespace GarmeLin.GarroTix
{
	using System;
	using System.Linq;
	using Artech.Architecture.Common.Objects;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects;
	using Artech.Packages.Patterns.Custom;
	using Artech.Udm.Framework;
	using Artech.Udm.Framework.Exceptions;
	using System.Xml;
	using Artech.Common.Properties;
	using Artech.Architecture.Common.Descriptors;
	using System.IO;

	internal class TalroVo : PatternImportHelper
	{
		
		/// <summary>
		/// Uses the file name of src without folder or extension as the image name, so
		/// "icons\\save.png" gives "save". An image already saved under that name is returned
		/// untouched; otherwise a new one is built from the resolved file path, named, and saved.
		/// </summary>
		private Image CreateImage(KBModel model, string src)
		{
			string fileSource;
			string imageName = Path.GetFileNameWithoutExtension(Path.GetFileName(src));

			Image img = Image.Get(model, imageName);
			if(img != null)
			{
				return img;
			}

			if(GetFileSource(model, src, out fileSource))
			{
				img = Image.CreateFromFile(model, fileSource);
			}
			else
			{
				img = Image.Create(model, src);
			}

			img.Name = imageName;
			try
			{
				img.Save();
			}
			catch(EntityInvalidNameException)
			{
				// A name the KB rejects is swapped for a unique name built from the image type's
				// descriptor, and the image is saved again. If that second save fails, the
				// exception reaches the caller.
				KBObjectDescriptor descriptor = KBObjectDescriptor.Get(img.Type);
				img.Name = KBObjectHelper.GetUniqueName(descriptor.Name, img.Model, descriptor);
				img.Save();
			}

			return img;
		}

		/// <summary>
		/// Looks for the file in order: beside the KB folder (one level up when the KB is flagged
		/// ConvertingFrom90), then under IMAGE_PATH plus the base image path. The last fallback,
		/// instanceBasePath plus the base path plus src, is returned without checking that the file
		/// exists.
		/// </summary>
		private bool GetFileSource(KBModel model, string src, out string fileSource)
		{
			string kbLocation = model.KB.Location;
			if(!string.IsNullOrEmpty(kbLocation))
			{
				string source = Path.GetDirectoryName(kbLocation);

				// For a KB flagged ConvertingFrom90, the search moves one folder up from the KB
				// folder. The "..\\" is joined to the folder with a separator between them.
				if(((PropertiesObject)model.KB.DesignModel.Properties).GetPropertyValue<bool>("ConvertingFrom90"))
				{
					source = Path.Combine(source, "..\\");
				}

				fileSource = Path.Combine(source, src);
				if(File.Exists(fileSource))
				{
					return true;
				}
			}

			string str = ((PropertiesObject)model.KB.Properties).GetPropertyValue<string>("IMAGE_PATH");
			if(str != null)
			{
				// These parts are joined by plain concatenation rather than Path.Combine. For
				// example, IMAGE_PATH "C:\\img" and src "a.png" only form a valid path if the base
				// path supplies the separators.
				str = str + GetBaseImagePath();
				fileSource = str + src;
				if(File.Exists(fileSource))
				{
					return true;
				}
			}

			fileSource = instanceBasePath + GetBaseImagePath();
			fileSource = fileSource + src;
			return true;
		}

		/// <summary>
		/// For each node that matches xpath, a non-empty attribute value is replaced with the name
		/// of the image CreateImage returns for it. A node without the attribute, or a failure
		/// while creating the image, throws inside the try; that node keeps its value and the loop
		/// moves on.
		/// </summary>
		public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
		{
			foreach(var node in documentElement.SelectNodes(xpath))
			{
				try
				{
					var xmlNode = node as XmlNode;
					if(xmlNode.Attributes[attribute].Value != "")
					{
						xmlNode.Attributes[attribute].Value = CreateImage((KBModel)currentModel, xmlNode.Attributes[attribute].Value).Name;
					}
				}
				catch(Exception)
				{

				}
			}
		}


		public void ConvertActions(XmlDocument instanceFile)
		{
			// Print and Excel actions are handled by ConvertToAttribute before any reference
			// conversion runs on the action nodes.
			ConvertToAttribute((XmlElement)instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");

			ConvertToReference<Jalnora.Genexus.Common.Objects.GenericKBObject>((XmlElement)instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);
			// Image names must be settled here, before the image reference conversion on the next
			// line reads the same attribute; the same pairing is used for disabledImage.
			ConvertImagesToReference((XmlElement)instanceFile.DocumentElement, "//actions/action", "image");
			ConvertToReference<Jalnora.Genexus.Common.Objects.Image>((XmlElement)instanceFile.DocumentElement, "//actions/action", "image", Jalnora.Genexus.Common.ObjClass.Image);
			ConvertImagesToReference((XmlElement)instanceFile.DocumentElement, "//actions/action", "disabledImage");
			ConvertToReference<Jalnora.Genexus.Common.Objects.Image>((XmlElement)instanceFile.DocumentElement, "//actions/action", "disabledImage", Jalnora.Genexus.Common.ObjClass.Image);

			ConvertAttributesToReference((XmlElement)instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
			ConvertObjectProperty((XmlElement)instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
			ConvertToReference<Jalnora.Genexus.Common.Objects.Transaction>((XmlElement)instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
			ConvertToReference<Jalnora.Genexus.Common.Objects.Transaction>((XmlElement)instanceFile.DocumentElement, "//actions/action/parameters", "arguments");

			ConvertToReference<Jalnora.Genexus.Common.Objects.GenericKBObject>((XmlElement)instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
			ConvertToReference<Jalnora.Genexus.Common.Objects.Transaction>((XmlElement)instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");

			ConvertObjectProperty((XmlElement)instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
			ConvertObjectProperty((XmlElement)instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");

			ConvertAttributesToReference((XmlElement)instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
			ConvertObjectProperty((XmlElement)instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
			ConvertToReference<Jalnora.Genexus.Common.Objects.Transaction>((XmlElement)instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
			ConvertToReference<Jalnora.Genexus.Common.Objects.Transaction>((XmlElement)instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");

			ConvertObjectProperty((XmlElement)instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
		}

		/// <summary>
		/// Creates one formSection under the parent of the first matching section and moves every
		/// match into it. Web components are named by layout: successive Top sections get
		/// WebComponentTop, WebComponentTop1, WebComponentTop2, and any other layout follows the
		/// same pattern with Bottom. With no match, nothing is created and the final loop does
		/// nothing.
		/// </summary>
		public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
		{
			bool firstNode = true;
			int topCount = 0;
			int bottomCount = 0;
			XmlNode xmlFormSection = null;

			Jalnora.Common.Collections.IBaseCollection<XmlNode> elements = new Jalnora.Common.Collections.BaseCollection<XmlNode>();


			foreach (XmlNode compSection in currentNode.SelectNodes(path))
			{
				if (firstNode)
				{
					xmlFormSection = compSection.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", compSection.OwnerDocument.NamespaceURI);
					firstNode = false;
					compSection.ParentNode.AppendChild(xmlFormSection);
				}

				// Every matched section needs a type attribute, and web components also need a
				// layout attribute; if either is missing, the code throws.
				if (compSection.Attributes["type"].Value == "WebComponent")
				{
					XmlAttribute nameAttribute = compSection.OwnerDocument.CreateAttribute("name");
					compSection.Attributes.Append(nameAttribute);

					if (compSection.Attributes["layout"].Value == "Top")
					{
						compSection.Attributes["name"].Value = "WebComponentTop" + (topCount > 0 ? topCount.ToString() : "");
						topCount = topCount + 1;
					}
					else
					{
						compSection.Attributes["name"].Value = "WebComponentBottom" + (bottomCount > 0 ? bottomCount.ToString() : "");
						bottomCount = bottomCount + 1;
					}
				}

				elements.Add(compSection);
			}
			// The nodes are moved only after ConvertToAttribute has processed them in their
			// original place under currentNode.
			ConvertToAttribute((XmlElement)currentNode, path);

			foreach (XmlNode element in elements)
			{
				// AppendChild detaches each node from its old parent, so the sections end up only
				// inside the new formSection.
				xmlFormSection.AppendChild(element);
			}
		}

		/// <summary>
		/// Only sections whose align is "&lt;default&gt;" are changed: Bottom layout becomes
		/// Center, and any other layout gets the value set at the end of the loop. Sections without
		/// align are skipped, but a changed section must have a layout attribute.
		/// </summary>
		public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
		{
			foreach (XmlElement compSection in documentElement.SelectNodes(xpath))
			{
				if (compSection.Attributes["align"] == null)
				{
					continue;
				}
				if (compSection.Attributes["align"].Value != "<default>")
				{
					continue;
				}
				if (compSection.Attributes["layout"].Value == "Bottom")
				{
					compSection.Attributes["align"].Value = "Center";
					continue;
				}
				compSection.Attributes["align"].Value = "Rigth";
			}
		}

		public void ConvertComponentSection(XmlDocument instanceFile)
		{
			ConvertAttributesToReference((XmlElement)instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
			ConvertObjectProperty((XmlElement)instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
			ConvertToReference<Jalnora.Genexus.Common.Objects.Transaction>((XmlElement)instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
			ConvertToReference<Jalnora.Genexus.Common.Objects.Transaction>((XmlElement)instanceFile.DocumentElement, "//componentSection/parameters", "arguments");
			ConvertToReference<Jalnora.Genexus.Common.Objects.Domain>((XmlElement)instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", Jalnora.Genexus.Common.ObjClass.Domain);
			ConvertObjectProperty((XmlElement)instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");
			ConvertToReference<Jalnora.Genexus.Common.Objects.GenericKBObject>((XmlElement)instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);

			// The align conversion runs while sections are still in their original place, before
			// grouping moves them.
			ConvertComponentSectionAlignProperty((XmlElement)instanceFile.DocumentElement, "//componentSection");

			// Each selection and each tab gets its own formSection, made only from its direct
			// componentSection children.
			foreach (XmlElement writeElement in instanceFile.SelectNodes("//selection"))
			{
				CreateAttributeInFormAndWebComponentInFormFromPath((XmlElement)writeElement, "componentSection");
			}

			foreach (XmlElement writeElement in instanceFile.SelectNodes("//tab"))
			{
				CreateAttributeInFormAndWebComponentInFormFromPath((XmlElement)writeElement, "componentSection");
			}

			// These XPaths depend on the grouping above, since componentSection nodes sit under
			// formSection only after the move.
			ConvertToReference<Jalnora.Genexus.Common.Objects.Transaction>((XmlElement)instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
			ConvertToReference<Jalnora.Genexus.Common.Objects.Transaction>((XmlElement)instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
		}
	}
}
