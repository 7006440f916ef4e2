/*
 * Rewrites an imported pattern instance XML document so that its action and component-section
 * nodes fit a newer layout, and turns image file paths into images held in the knowledge base
 * model. ConvertActions and ConvertComponentSection each run a fixed sequence of attribute and
 * element renames through helper calls. In that sequence each XPath expects the names left by the
 * steps before it. Image attributes pass through ConvertImagesToReference, which calls
 * CreateImage, which asks GetFileSource where the file lives. Component sections under each
 * selection and tab are gathered into a new formSection element and then renamed by their type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Extensions;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using Artech.Common.Framework.Wizard;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Groups;
using Artech.GXplorer.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Packages.Patterns.Custom;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Exceptions;
using Artech.Udm.Framework.References;
using Artech.Udm.Framework.Variables;
using LanviRa.Resources;
using LanviRa.Utils;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		// ### IMAGES PROCUCESSING ###
		private Image CreateImage(KBModel model, string src)
		{
			// Strips the folder and extension, so "img/logo.png" yields "logo", which is used both
			// to look up the image and to name a new one.
			string imageName = Path.GetFileNameWithoutExtension(Path.GetFileName(src));
			// An image already in the model with that name is returned as it is, and no file is
			// read.
			Image image = Image.Get(model, imageName);
			if (image == null)
			{
				string imgSource = null;
				// GetFileSource resolves a full path that Import reads, while Create is given the
				// raw src string instead.
				if (GetFileSource(model, src, out imgSource))
				{
					image = Image.Import(model, imgSource);
				}
				else
				{
					image = Image.Create(model, src);
				}
				image.Name = imageName;
				// If the model rejects the derived name, ToKBObjectName rewrites it using the
				// descriptor of the image type and the image is saved again; a failure on that
				// second save is not caught here.
				try
				{
					image.Save();
				}
				catch (EntityInvalidNameException)
				{
					KBObjectDescriptor descriptor = KBObjectDescriptor.Get(image.Type);
					image.Name = ToKBObjectName(descriptor.Name, image.Name, descriptor);
					image.Save();
				}
			}
			return image;
		}

		/// <summary>
		///		This method indicates if it is necessary import or get the image from the model.
		/// </summary>
		/// <param name="model"></param>
		/// <param name="src"></param>
		/// <param name="fileSource"></param>
		/// <returns></returns>
		private bool GetFileSource(KBModel model, string src, out string fileSource)
		{
			// Three locations are tried in order: the model's base directory, the knowledge base
			// IMAGE_PATH property plus the image subpath, then the instance base path plus the
			// image subpath. The first two are used only when the file exists there; the last is
			// returned without checking, so the method returns true for every input.
			string basePath = KBModelHelper.GetBasePath(model);

			if (!string.IsNullOrEmpty(basePath))
			{
				string baseDirectory = OSF.DirFile(basePath);
				// Verifica se ocorre uma conversão.
				if (((PropertiesObject)model.KB.DesignModel.Properties).GetPropertyValue<bool>("ConvertingFrom90"))
				{
					baseDirectory = baseDirectory + "..\\";
				}
				fileSource = baseDirectory + src;
				// Verifica a existencia da imagem.
				if (File.Exists(fileSource))
				{
					return true;
				}
			}

			string basePathConfigured = ((PropertiesObject)model.KB.Properties).GetPropertyValue<string>("IMAGE_PATH");
			if (basePathConfigured != null)
			{
				// Infere que a imagem esta na pasta indicada pela propriedade.
				basePathConfigured = basePathConfigured + GetBaseImagePath();
				fileSource = basePathConfigured + src;
				// Verifica a existencia da imagem.
				if (File.Exists(fileSource))
				{
					return true;
				}
			}

			// Infere que a imagem esta na pasta da instancia.
			fileSource = instanceBasePath + GetBaseImagePath();
			fileSource = fileSource + src;
			return true;
		}

		public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
		{
			// Walks the matches by hand and disposes the enumerator in finally, the same steps a
			// foreach loop performs.
			IEnumerator enumerator = documentElement.SelectNodes(xpath).GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					XmlNode current = (XmlNode)enumerator.Current;
					// Empty values are left alone. Any exception while reading the attribute or
					// creating the image, including a node without that attribute, leaves that
					// node unchanged, and the loop goes on.
					try
					{
						if (current.Attributes[attribute].Value != "")
							current.Attributes[attribute].Value = CreateImage((KBModel)currentModel, (string)current.Attributes[attribute].Value).Name;
					}
					catch (Exception)
					{
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}



		// ### ACTIONS PROCESSING ###
		public void ConvertActions(XmlDocument instanceFile)
		{
			// Print and Excel actions, in either capitalisation, are converted before any other
			// step touches the actions.
			ConvertToElement(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");
			SetAttributeValue(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);
			// Each image path is replaced by the image name before SetAttributeValue handles the
			// attribute with the Image class.
			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
			SetAttributeValue(instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);
			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
			SetAttributeValue(instanceFile.DocumentElement, "//actions/action", "disabledImage", ObjClass.Image);
			// Parameters follow a fixed order: name is handled and then renamed to value,
			// parameter becomes argument, and only then parameters becomes arguments, because the
			// earlier XPaths still name the parameters element.
			SetAttributeValue(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
			RenameAttribute(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
			RenameElement(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
			RenameElement(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");
			SetAttributeValue(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
			// Later steps address combo entries as actionInCombo, so this rename must come before
			// them.
			RenameElement(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");
			RenameAttribute(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
			RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");
			SetAttributeValue(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
			RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
			RenameElement(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
			RenameElement(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");
			RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
		}

		// ### COMPONENT SECTIONS PROCESSING ###
		public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
		{
			// formSection is created on the first match only, so when nothing matches no element
			// is added and the final loop does nothing.
			bool isFirst = true;
			int topCount = 0;
			int bottomCount = 0;
			XmlNode formSection = null;
			IBaseCollection<XmlNode> sections = new BaseCollection<XmlNode>();

			foreach (XmlNode item in currentNode.SelectNodes(path))
			{
				if (isFirst)
				{
					formSection = item.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", item.OwnerDocument.NamespaceURI);
					isFirst = false;
					// The new formSection goes under the parent of the first match, which for a
					// child path such as componentSection is currentNode itself.
					item.ParentNode.AppendChild(formSection);
				}
				// Web components get a numbered name per layout: three Top sections become
				// WebComponentTop, WebComponentTop1 and WebComponentTop2, and any layout other
				// than Top is counted as Bottom.
				if (item.Attributes["type"].Value == "WebComponent")
				{
					XmlAttribute nameAttribute = item.OwnerDocument.CreateAttribute("name");
					item.Attributes.Append(nameAttribute);
					if (item.Attributes["layout"].Value == "Top")
					{
						item.Attributes["name"].Value = "WebComponentTop" + ((topCount > 0) ? topCount.ToString() : "");
						topCount++;
					}
					else
					{
						item.Attributes["name"].Value = "WebComponentBottom" + ((bottomCount > 0) ? bottomCount.ToString() : "");
						bottomCount++;
					}
				}
				// Nodes are collected before ConvertToElement runs on the same path.
				sections.Add(item);
			}
			ConvertToElement(currentNode, path);
			// AppendChild moves each gathered node out of its current parent and under
			// formSection, in the order the nodes were matched.
			foreach (XmlNode section in sections)
			{
				formSection.AppendChild(section);
			}
		}

		public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
		{
			IEnumerator enumerator = documentElement.SelectNodes(xpath).GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					XmlElement element = (XmlElement)enumerator.Current;
					// Only an align of <default> changes: sections with Bottom layout get Center
					// and all other layouts get the alternate value. A section with align but no
					// layout attribute throws.
					if (element.Attributes["align"] != null)
					{
						if (element.Attributes["align"].Value.Equals("<default>"))
						{
							if (element.Attributes["layout"].Value.Equals("Bottom"))
							{
								element.Attributes["align"].Value = "Center";
							}
							else
							{
								element.Attributes["align"].Value = "Rigth";
							}
						}
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		public void ConvertComponentSection(XmlDocument instanceFile)
		{
			// The parameter renames keep the same order as in ConvertActions, so each XPath still
			// finds the old element names.
			SetAttributeValue(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
			RenameAttribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
			RenameElement(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
			RenameElement(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");
			SetAttributeValue(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);
			RenameAttribute(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");
			SetAttributeValue(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);
			// Align is converted while the nodes are still named componentSection, since the
			// renames at the end of this method change that name.
			ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");
			// Sections under every selection, and then under every tab, are grouped into a
			// formSection on that element.
			IEnumerator enumerator = instanceFile.SelectNodes("//selection").GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					XmlElement selectionElement = (XmlElement)enumerator.Current;
					CreateAttributeInFormAndWebComponentInFormFromPath(selectionElement, "componentSection");
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			enumerator = instanceFile.SelectNodes("//tab").GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					XmlElement tabElement = (XmlElement)enumerator.Current;
					CreateAttributeInFormAndWebComponentInFormFromPath(tabElement, "componentSection");
				}
			}
			finally
			{
				IDisposable disposable2 = enumerator as IDisposable;
				if (disposable2 != null)
				{
					disposable2.Dispose();
				}
			}
			// These renames depend on the formSection elements built above; sections of any other
			// type keep the componentSection name.
			RenameElement(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
			RenameElement(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
		}



	}
}
