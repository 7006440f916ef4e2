/*
 * Converts an imported pattern instance's XML to a newer layout. It renames nodes and attributes,
 * turns object names into references, and creates image objects in the model for image paths.
 * ConvertActions and ConvertComponentSection each run a fixed sequence of inherited helpers over
 * XPath selections. Order matters, since later XPaths use names produced by earlier renames.
 * Component sections under selection and tab nodes are first moved into new formSection elements
 * and then renamed by type.
 */
using System;
using Jalnora.Packages.Patterns.Custom;
using GarmeLin.SELDAZO.Common;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Common.Collections;
using System.Globalization;
using Jalnora.Common.Properties;
using System.IO;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Architecture.Language.Expressions.CodeGenerators;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Exceptions;
using Jalnora.Genexus.Common;


namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Looks up an image by the file name without extension, so "img/logo.png" becomes "logo".
		/// An existing image with that name is returned as is; otherwise a new one is created,
		/// named and saved.
		/// </summary>
		private Image CreateImage(KBModel model, string src)
		{
			string imageName = Path.GetFileNameWithoutExtension(Path.GetFileName(src));
			Image img = Image.Get(model, imageName);
			if (img == null)
			{
				string fileSource;
				// When GetFileSource reports a local file, the image is loaded from it; otherwise
				// src is treated as a URL.
				if (GetFileSource(model, src, out fileSource))
					img = ImageHelper.CreateFromFile(model, fileSource);
				else
					img = ImageHelper.CreateFromUrl(model, src);
				img.Name = imageName;
				try
				{
					img.Save();
				}
				catch (EntityInvalidNameException)
				{
					// On an invalid name, a valid one is derived from the image descriptor and
					// saving is retried once; a second failure propagates to the caller.
					KBObjectDescriptor imgDesc = KBObjectDescriptor.Get(img.Type);
					img.Name = NamingHelper.GetValidName(imgDesc.Name, img.Name, imgDesc);
					img.Save();
				}
			}
			return img;
		}

		/// <summary>
		/// Tries candidate paths in turn: the directory of the model location (one level up when
		/// the ConvertingFrom90 design property is set), then the KB IMAGE_PATH property joined
		/// with GetBaseImagePath.
		/// </summary>
		private bool GetFileSource(KBModel model, string src, out string fileSource)
		{
			string kbLocation = model.Location;
			if (!string.IsNullOrEmpty(kbLocation))
			{
				string currentPath = Path.GetDirectoryName(kbLocation);
				if (((PropertiesObject)model.KB.DesignModel.Properties).GetPropertyValue<bool>("ConvertingFrom90"))
					currentPath = Path.Combine(currentPath, @"..\");
				fileSource = Path.Combine(currentPath, src);
				if (File.Exists(fileSource))
					return true;
			}
			string knowledgeBaseImagePath = ((PropertiesObject)model.KB.Properties).GetPropertyValue<string>("IMAGE_PATH");
			if (knowledgeBaseImagePath != null)
			{
				string fileInDirectory = Path.Combine(knowledgeBaseImagePath, GetBaseImagePath());
				fileSource = Path.Combine(fileInDirectory, src);
				if (File.Exists(fileSource))
					return true;
			}
			// The last candidate, under instanceBasePath, is returned without an existence check.
			fileSource = Path.Combine(instanceBasePath, GetBaseImagePath());
			fileSource = Path.Combine(fileSource, src);
			return true;
		}

		/// <summary>
		/// Replaces each non-empty image path in the attribute with the name of the matching image
		/// object. Any exception, including one from a missing attribute, is swallowed, so that
		/// node keeps its original value.
		/// </summary>
		public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
		{
			foreach (XmlNode node in documentElement.SelectNodes(@xpath))
			{
				try
				{
					if ((node.Attributes[@attribute].Value) != "")
						node.Attributes[@attribute].Value = CreateImage((KBModel)currentModel, node.Attributes[@attribute].Value).Name;
				}
				catch (Exception)
				{ }
			}
		}

		/// <summary>
		/// Image paths become object names before ModifyObjType with ObjClass.Image runs on the
		/// same attribute. Parameter nodes are renamed to argument before their parent becomes
		/// arguments, because the child XPath still uses the old parent name.
		/// </summary>
		public void ConvertActions(XmlDocument instanceFile)
		{
			ModifyCombo(instanceFile.DocumentElement, @"//actions/action[@name=""Print"" or @name=""print"" or @name=""Excel"" or @name=""excel""]");
			ModifyObjType(instanceFile.DocumentElement, @"//actions/action", @"gxobject", Guid.Empty);
			ConvertImagesToReference(instanceFile.DocumentElement, @"//actions/action", @"image");
			ModifyObjType(instanceFile.DocumentElement, @"//actions/action", @"image", Jalnora.Genexus.Common.ObjClass.Image);
			ConvertImagesToReference(instanceFile.DocumentElement, @"//actions/action", @"disabledImage");
			ModifyObjType(instanceFile.DocumentElement, @"//actions/action", @"disabledImage", Jalnora.Genexus.Common.ObjClass.Image);
			ModifyObjName(instanceFile.DocumentElement, @"//actions/action/parameters/parameter", @"name");
			RenameAttribute(instanceFile.DocumentElement, @"//actions/action/parameters/parameter", @"name", @"value");
			RenameNode(instanceFile.DocumentElement, @"//actions/action/parameters/parameter", @"argument");
			RenameNode(instanceFile.DocumentElement, @"//actions/action/parameters", @"arguments");
			// Combo actions are renamed to actionInCombo here, so every later comboAction step
			// selects that new name.
			ModifyObjType(instanceFile.DocumentElement, @"//actions/comboAction/action", @"gxobject", Guid.Empty);
			RenameNode(instanceFile.DocumentElement, @"//actions/comboAction/action", @"actionInCombo");
			RenameAttribute(instanceFile.DocumentElement, @"//actions/action", @"Layout", @"layout");
			RenameAttribute(instanceFile.DocumentElement, @"//actions/comboAction/actionInCombo", @"Layout", @"layout");
			ModifyObjName(instanceFile.DocumentElement, @"//actions/comboAction/actionInCombo/parameters/parameter", @"name");
			RenameAttribute(instanceFile.DocumentElement, @"//actions/comboAction/actionInCombo/parameters/parameter", @"name", @"value");
			RenameNode(instanceFile.DocumentElement, @"//actions/comboAction/actionInCombo/parameters/parameter", @"argument");
			RenameNode(instanceFile.DocumentElement, @"//actions/comboAction/actionInCombo/parameters", @"arguments");
			RenameAttribute(instanceFile.DocumentElement, @"//actions/comboAction", @"Layout", @"layout");
		}

		/// <summary>
		/// Wraps the nodes matched by path in one new formSection appended to the first match's
		/// parent. If nothing matches, no formSection is created.
		/// </summary>
		public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
		{
			XmlNode formSection = null;
			int countTop = 0;
			int countBottom = 0;
			bool flag = true;
			IBaseCollection<XmlNode> childNode = new BaseCollection<XmlNode>();
			foreach (XmlNode node in currentNode.SelectNodes(path))
			{
				if (flag)
				{
					formSection = node.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", node.OwnerDocument.NamespaceURI);
					flag = false;
					node.ParentNode.AppendChild(formSection);
				}
				// WebComponent sections get numbered names per layout: the first Top one is
				// "WebComponentTop", the next "WebComponentTop1". Any layout other than Top counts
				// as bottom.
				if (node.Attributes["type"].Value == "WebComponent")
				{
					XmlAttribute objXmlAttribute = node.OwnerDocument.CreateAttribute("name");
					node.Attributes.Append(objXmlAttribute);
					if (node.Attributes["layout"].Value == "Top")
					{
						node.Attributes["name"].Value = "WebComponentTop" + ((countTop > 0) ? countTop.ToString(CultureInfo.InvariantCulture) : "");
						countTop++;
					}
					else
					{
						node.Attributes["name"].Value = "WebComponentBottom" + ((countBottom > 0) ? countBottom.ToString(CultureInfo.InvariantCulture) : "");
						countBottom++;
					}
				}
				childNode.Add(node);
			}
			// ModifyCombo runs while the nodes are still direct children; after the move they
			// would no longer match path relative to currentNode.
			ModifyCombo(currentNode, path);
			foreach (XmlNode node in childNode)
			{
				formSection.AppendChild(node);
			}
		}

		/// <summary>
		/// Only an align of "&lt;default&gt;" is rewritten, based on layout. Sections without align
		/// are skipped, while a missing layout attribute would throw.
		/// </summary>
		public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
		{
			foreach (XmlElement formSection in documentElement.SelectNodes(xpath))
			{
				if (formSection.Attributes["align"] == null)
				{
					continue;
				}
				if (formSection.Attributes["align"].Value == "<default>")
				{
					if (formSection.Attributes["layout"].Value == "Bottom")
					{
						formSection.Attributes["align"].Value = "Center";
					}
					else
					{
						formSection.Attributes["align"].Value = "Rigth";
					}
				}
			}
		}

		/// <summary>
		/// The domain attribute is turned into a reference before being renamed to basedOn. Align
		/// is converted while sections still carry their componentSection name.
		/// </summary>
		public void ConvertComponentSection(XmlDocument instanceFile)
		{
			ModifyObjName(instanceFile.DocumentElement, @"//componentSection/parameters/parameter", @"name");
			RenameAttribute(instanceFile.DocumentElement, @"//componentSection/parameters/parameter", @"name", "value");
			RenameNode(instanceFile.DocumentElement, @"//componentSection/parameters/parameter", @"argument");
			RenameNode(instanceFile.DocumentElement, @"//componentSection/parameters", @"arguments");
			ModifyObjType(instanceFile.DocumentElement, @"//componentSection/attributes/attribute", @"domain", Jalnora.Genexus.Common.ObjClass.Domain);
			RenameAttribute(instanceFile.DocumentElement, @"//componentSection/attributes/attribute", @"domain", "basedOn");
			ModifyObjType(instanceFile.DocumentElement, @"//componentSection", @"gxobject", Guid.Empty);
			ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, @"//componentSection");
			foreach (XmlElement node in instanceFile.SelectNodes("//selection"))
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(node, "componentSection");
			}
			foreach (XmlElement formSection in instanceFile.SelectNodes("//tab"))
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(formSection, "componentSection");
			}
			// These renames target sections already inside a formSection, so they must follow the
			// grouping loops. Sections outside selection or tab nodes keep the componentSection
			// name.
			RenameNode(instanceFile.DocumentElement, @"//formSection/componentSection[@type = ""WebComponent""]", "webComponent");
			RenameNode(instanceFile.DocumentElement, @"//formSection/componentSection[@type = ""Attributes"" or @type = ""FreeStyleGrid""]", "attributesSection");
		}
	}
}
