/*
 * Rewrites pattern instance XML during import, reshaping action and component-section nodes
 * through inherited rename and convert helpers, and replacing image paths with the names of image
 * objects in the model. ConvertActions and ConvertComponentSection run those helpers in a fixed
 * order. Each later step's XPath expects the names left by the steps before it.
 * ConvertImagesToReference calls CreateImage, which reuses or creates an image object and finds
 * its file through GetFileSource.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using GarmeLin.K2B.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Exceptions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Jalnora.Genexus.Common.Objects.Image CreateImage(KBModel model, string src)
		{
			// The object name comes from the file name alone, so "icons/add.png" is looked up as
			// the valid-name form of "add".
			string imageName = NameHelper.GetValidName(Path.GetFileNameWithoutExtension(src));
			Jalnora.Genexus.Common.Objects.Image image = Jalnora.Genexus.Common.Objects.Image.Get(model, imageName);
			// An existing image with that name is reused, so repeated references to one file give
			// one object.
			if (image != null)
			{
				return image;
			}
			string fileSource;
			// With no local file found, the image is built from the raw src location instead.
			if (GetFileSource(model, src, out fileSource))
			{
				image = ImageHelper.CreateFromFile(model, fileSource);
			}
			else
			{
				image = ImageHelper.CreateFromLocation(model, src);
			}
			image.Name = imageName;
			try
			{
				image.Save();
			}
			catch (EntityInvalidNameException)
			{
				KBObjectDescriptor kBObjectDescriptor = KBObjectDescriptor.Get(image.Type);
				// An invalid name is replaced by a unique one based on the image type's descriptor
				// name; if the second save fails, the exception propagates.
				image.Name = NameHelper.GetUniqueName(kBObjectDescriptor.Name, image.Model, kBObjectDescriptor);
				image.Save();
			}
			return image;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool GetFileSource(KBModel model, string src, out string fileSource)
		{
			// Candidates are tried in order: beside the import file, under IMAGE_PATH plus the
			// base image path, then under instanceBasePath.
			string importFile = GetImportFileName(model);
			if (!string.IsNullOrEmpty(importFile))
			{
				string directory = Path.GetDirectoryName(importFile);
				// When ConvertingFrom90 is set, the lookup starts one directory above the import
				// file's folder.
				if (model.KB.DesignModel.Properties.GetPropertyValue<bool>("ConvertingFrom90"))
				{
					directory = Path.Combine(directory, "..\\");
				}
				fileSource = Path.Combine(directory, src);
				if (File.Exists(fileSource))
				{
					return true;
				}
			}
			// A null IMAGE_PATH skips this candidate.
			string text = model.Environment.Properties.GetPropertyValue<string>("IMAGE_PATH");
			if (text != null)
			{
				text = Path.Combine(text, GetBaseImagePath());
				fileSource = Path.Combine(text, src);
				if (File.Exists(fileSource))
				{
					return true;
				}
			}
			// This last candidate is reported as found only when the file exists.
			fileSource = Path.Combine(instanceBasePath, GetBaseImagePath());
			fileSource = Path.Combine(fileSource, src);
			return File.Exists(fileSource);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
		{
			foreach (XmlNode item in documentElement.SelectNodes(xpath))
			{
				try
				{
					// Empty values are left as they are. Any exception for a node, including a
					// missing attribute, leaves that node unchanged and the loop goes on.
					if (item.Attributes[attribute].Value != "")
					{
						item.Attributes[attribute].Value = CreateImage((KBModel)base.currentModel, item.Attributes[attribute].Value).Name;
					}
				}
				catch (Exception)
				{
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertActions(XmlDocument instanceFile)
		{
			// Print and Excel actions, in either letter case, are removed first so no later step
			// converts them.
			RemoveNodes(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");
			ChangeAttributeValueToGuid(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);
			// The path is swapped for an image name before the GUID conversion of the same
			// attribute, so that conversion receives the name.
			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
			ChangeAttributeValueToGuid(instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);
			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
			ChangeAttributeValueToGuid(instanceFile.DocumentElement, "//actions/action", "disabledImage", ObjClass.Image);
			// The name attribute is turned into a property before it is renamed to value.
			// Parameter elements are renamed before their parent, so each XPath still matches.
			ConvertAttributeToProperty(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
			RenameAttribute(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
			RenameElement(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
			RenameElement(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");
			ChangeAttributeValueToGuid(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
			// After this rename the following steps address these nodes as actionInCombo.
			RenameElement(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");
			RenameAttribute(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
			RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");
			ConvertAttributeToProperty(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
			RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
			RenameElement(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
			RenameElement(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");
			RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
		{
			// The formSection is created on the first match and appended to that node's parent.
			// Matched nodes are collected, removed, then appended under it.
			bool isFirst = true;
			int topCount = 0;
			int bottomCount = 0;
			XmlNode formSection = null;
			IBaseCollection<XmlNode> nodes = new BaseCollection<XmlNode>();
			foreach (XmlNode xmlNode in currentNode.SelectNodes(path))
			{
				if (isFirst)
				{
					formSection = xmlNode.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", xmlNode.OwnerDocument.NamespaceURI);
					isFirst = false;
					xmlNode.ParentNode.AppendChild(formSection);
				}
				if (xmlNode.Attributes["type"].Value == "WebComponent")
				{
					XmlAttribute nameAttribute = xmlNode.OwnerDocument.CreateAttribute("name");
					xmlNode.Attributes.Append(nameAttribute);
					// For WebComponents with layouts Top, Top, Bottom, the names become
					// WebComponentTop, WebComponentTop1 and WebComponentBottom.
					if (xmlNode.Attributes["layout"].Value == "Top")
					{
						xmlNode.Attributes["name"].Value = "WebComponentTop" + ((topCount > 0) ? topCount.ToString() : "");
						topCount++;
					}
					else
					{
						xmlNode.Attributes["name"].Value = "WebComponentBottom" + ((bottomCount > 0) ? bottomCount.ToString() : "");
						bottomCount++;
					}
				}
				((ICollection<XmlNode>)nodes).Add(xmlNode);
			}
			RemoveNodes(currentNode, path);
			foreach (XmlNode current in (IEnumerable<XmlNode>)nodes)
			{
				formSection.AppendChild(current);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
		{
			foreach (XmlElement xmlElement in documentElement.SelectNodes(xpath))
			{
				// Only the "<default>" value changes: Bottom layout becomes Center, and any other
				// layout takes the value below.
				if (xmlElement.Attributes["align"] != null && xmlElement.Attributes["align"].Value == "<default>")
				{
					if (xmlElement.Attributes["layout"].Value == "Bottom")
					{
						xmlElement.Attributes["align"].Value = "Center";
					}
					else
					{
						xmlElement.Attributes["align"].Value = "Rigth";
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertComponentSection(XmlDocument instanceFile)
		{
			ConvertAttributeToProperty(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
			RenameAttribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
			RenameElement(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
			RenameElement(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");
			ChangeAttributeValueToGuid(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);
			RenameAttribute(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");
			ChangeAttributeValueToGuid(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);
			// Align values are converted while nodes are still at their original places, before
			// they are grouped.
			ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");
			// Each selection and each tab gets its own formSection holding its componentSection
			// children.
			foreach (XmlElement item in instanceFile.SelectNodes("//selection"))
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(item, "componentSection");
			}
			foreach (XmlElement item2 in instanceFile.SelectNodes("//tab"))
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(item2, "componentSection");
			}
			// After grouping, sections are renamed by type. A section whose type is not
			// WebComponent, Attributes or FreeStyleGrid keeps the componentSection name.
			RenameElement(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
			RenameElement(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
		}
	}
}
