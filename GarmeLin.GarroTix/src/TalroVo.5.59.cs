/*
 * Upgrades a pattern instance XML document in place. It drops print and Excel actions, rewrites
 * action and component-section attributes and nodes with inherited PatternImportHelper
 * conversions, and turns image file paths into qualified names of Image objects in currentModel,
 * creating and saving those objects when absent. ConvertActions and ConvertComponentSection are
 * the entry points. Component sections directly under each selection and tab are first gathered
 * into a new formSection element, then renamed by their type.
 */
using System;
using System.IO;
using System.Linq;
using Artech.Common.Collections;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packaging;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Exceptions;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Options;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Actions;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Styles;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Attributes;
using Artech.Udm.Framework.Exceptions;
using System.Xml;
using GarmeLin.K2B.Common.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Styles;
using Jalnora.SELDAZO.Common.Parts.Rules;
using Artech.Architecture.Common.Objects.Reorg;
using Artech.Packages.Patterns.Custom;
using Artech.LanviRa.Utils;
using GarmeLin.GarroTix.WorkWith.DataBuilder;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Looks up the image by bare file name, so "img/add.gif" and "other/add.gif" both resolve
		/// to the object "add.gif"; only when none exists is a new Image created and saved.
		/// </summary>
		private Image CreateImage(KBModel model, string src)
		{
			string fileName = Path.GetFileName(src);
			Image image = (Image)model.Objects[fileName];
			if (image == null)
			{
				string fileSource;
				// GetFileSource as written always returns true, so the image is created from a
				// resolved file path through the import property.
				if (GetFileSource(model, src, out fileSource))
					image = (Image)PatternCreationHelper.CreateObjectWithImportProperty(model, K2BCKeyVar.IMG_PATH, fileSource);
				else
					image = PatternCreationHelper.CreateObject<Image>(model, src);
				PatternCreationHelper.SetFileName(image, fileName);
				try
				{
					PatternCreationHelper.SaveObject(image);
				}
				catch (EntityInvalidNameException)
				{
					//Create another name
					KBObjectDescriptor descriptor = image.Descriptor;
					PatternCreationHelper.SetFileName(image, PatternCreationHelper.GetNonConflictingName(descriptor.Name, image.Name, descriptor));
					PatternCreationHelper.SaveObject(image);
				}
			}
			return image;
		}

		/// <summary>
		/// Tries the model directory first, then the IMAGE_PATH property plus the base image path,
		/// and finally instanceBasePath plus the base image path; src is joined by plain
		/// concatenation at each step.
		/// </summary>
		private bool GetFileSource(KBModel model, string src, out string fileSource)
		{
			string modelDirectory = model.GetModelDirectory();
			if (!string.IsNullOrEmpty(modelDirectory))
			{
				string baseDirectory = Path.GetFullPath(modelDirectory);
				// Models converted from 9.0 keep their images one level up, so a parent-directory
				// segment is appended before src.
				if (model.GetUGP().GetPropertyValue<bool>("ConvertingFrom90"))
					baseDirectory = baseDirectory + "..\\";
				fileSource = baseDirectory + src;
				if (File.Exists(fileSource))
					return true;
			}

			var imageBaseDir = model.GetProperties().GetPropertyValue<string>("IMAGE_PATH");
			if (imageBaseDir != null)
			{
				imageBaseDir = imageBaseDir + GetBaseImagePath();
				fileSource = imageBaseDir + src;
				if (File.Exists(fileSource))
					return true;
			}

			// The last candidate is returned without checking that the file exists.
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
					// A node without the attribute throws a NullReferenceException here, which the
					// catch below also absorbs, so such nodes are skipped.
					if (actionNode.Attributes.GetNamedItem(attribute).Value != "")
					{
						actionNode.Attributes.GetNamedItem(attribute).Value = CreateImage(currentModel, actionNode.Attributes.GetNamedItem(attribute).Value).QualifiedName;
					}
				}
				catch (Exception) //ignore if the reference is already set to an image
				{
				}
			}
		}

		public void ConvertActions(XmlDocument instanceFile)
		{
			// Print and Excel actions, in either spelling, are removed first so that none of the
			// conversions below touch them.
			RemoveNodes(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");

			//Convert Actions
			ConvertAttribute(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);
			//  Convert images in actions
			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
			ConvertAttribute(instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);
			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
			ConvertAttribute(instanceFile.DocumentElement, "//actions/action", "disabledImage", ObjClass.Image);

			//Convert Actions Parameters Nodes 
			ConvertParameterAttribute(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
			ConvertAttributeNameAndValue(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
			ConvertCollectionNode(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
			ConvertCollectionNode(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");

			//Convert Combo Actions
			ConvertAttribute(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
			// After this rename, combo entries are addressed as comboAction/actionInCombo by the
			// following steps.
			ConvertCollectionNode(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");
			//Layout attribute has been renamed to layout
			ConvertAttributeNameAndValue(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
			ConvertAttributeNameAndValue(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");
			ConvertParameterAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
			ConvertAttributeNameAndValue(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
			ConvertCollectionNode(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
			ConvertCollectionNode(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");
			ConvertAttributeNameAndValue(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
		}

		/// <summary>
		/// Moves every match of path into one new formSection appended to the parent of the first
		/// match. If nothing matches, formSection stays null and the final loop does nothing.
		/// </summary>
		public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
		{
			bool addInFirst = true;
			int firstCount = 0;
			int lastCount = 0;
			IBaseCollection<XmlNode> nodes = new BaseCollection<XmlNode>();
			XmlNode formSection = null;
			foreach (XmlNode node in currentNode.SelectNodes(path))
			{
				if (addInFirst)
				{
					formSection = node.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", node.OwnerDocument.NamespaceURI);
					addInFirst = false;
					node.ParentNode.AppendChild(formSection);
				}
				// Web components get numbered names by layout; for layouts Top, Bottom, Top the
				// names are WebComponentTop, WebComponentBottom and WebComponentTop1. Any layout
				// other than Top counts as bottom.
				if ((node.Attributes.GetNamedItem("type").Value == "WebComponent"))
				{
					XmlAttribute attribute = node.OwnerDocument.CreateAttribute("name");
					node.Attributes.Append(attribute);
					if ((node.Attributes.GetNamedItem("layout").Value == "Top"))
					{
						node.Attributes.GetNamedItem("name").Value = "WebComponentTop" + (firstCount > 0 ? firstCount.ToString() : "");
						firstCount++;
					}
					else
					{
						node.Attributes.GetNamedItem("name").Value = "WebComponentBottom" + (lastCount > 0 ? lastCount.ToString() : "");
						lastCount++;
					}
				}
				nodes.Add(node);
			}
			// The matches are held in nodes before removal so they can be re-added under
			// formSection in their original order.
			RemoveNodes(currentNode, path);
			foreach (XmlNode node in nodes)
			{
				formSection.AppendChild(node);
			}
		}

		public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
		{
			// Only "<default>" alignments change: Bottom layouts become "Center" and all others
			// "Rigth", the spelling kept as the stored value. Nodes without align are left alone,
			// but a node with align must also have a layout attribute.
			foreach (XmlElement node in documentElement.SelectNodes(xpath))
			{
				if (node.Attributes["align"] == null)
				{
					continue;
				}

				if (node.Attributes["align"].Value == "<default>")
				{
					if (node.Attributes["layout"].Value == "Bottom")
					{
						node.Attributes["align"].Value = "Center";
					}
					else
					{
						node.Attributes["align"].Value = "Rigth";
					}
				}
			}
		}

		public void ConvertComponentSection(XmlDocument instanceFile)
		{
			// Parameters, attribute domains and the called object are converted while sections
			// still sit under their original parents, because these XPaths begin with
			// //componentSection.
			ConvertParameterAttribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
			ConvertAttributeNameAndValue(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
			ConvertCollectionNode(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
			ConvertCollectionNode(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");

			ConvertAttribute(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);
			ConvertAttributeNameAndValue(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");

			ConvertAttribute(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);

			ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");

			// Only componentSection children directly under selection and tab elements are
			// regrouped; sections elsewhere keep their place.
			foreach (XmlElement node in instanceFile.SelectNodes("//selection"))
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(node, "componentSection");
			}

			foreach (XmlElement node in instanceFile.SelectNodes("//tab"))
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(node, "componentSection");
			}

			// Runs after the regrouping, since these paths require a formSection parent. Sections
			// of any other type keep the componentSection element name.
			ConvertCollectionNode(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
			ConvertCollectionNode(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
		}
	}
}
