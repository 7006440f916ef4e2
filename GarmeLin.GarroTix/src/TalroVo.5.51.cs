/*
 * Rewrites a pattern instance XML document during import. Action and component section elements
 * and attributes are renamed, parameters become arguments, and image paths are replaced by the
 * GUIDs of Image objects found in or added to the model. ConvertActions and
 * ConvertComponentSection each run a fixed sequence of XPath-driven edits, mostly through
 * inherited helpers. Later XPaths in a sequence rely on names produced by earlier steps, so the
 * order matters. Image files are located by GetFileSource and turned into model objects by
 * CreateImage.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Udm.Framework.Exceptions;
using System.Xml;
using Artech.Architecture.Common.Descriptors;
using System.IO;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Looks up an Image by the file name of src without its extension, and creates and saves
		/// one only when none exists. For example, src " icons/add.png " becomes the name "add", so
		/// every reference to add.png resolves to the same Image.
		/// </summary>
		private Image CreateImage(KBModel model, string src)
		{
			string imageName = Path.GetFileNameWithoutExtension(src.Trim());

			Image la_return = Image.Get(model, imageName);

			if (la_return == null)
			{
				// GetFileSource supplies a candidate local path for the file; the URL branch
				// passes the raw src.
				if (GetFileSource(model, src, out string fileSource))
				{
					la_return = ImageHelper.CreateImageFromFile(model, fileSource);
				}
				else
				{
					la_return = ImageHelper.CreateImageFromUrl(model, src);
				}
				la_return.Name = imageName;
				// If saving fails with EntityInvalidNameException, the name is replaced by the
				// descriptor's validator suggestion and the save is retried once. A second failure
				// propagates to the caller.
				try
				{
					la_return.Save();
				}
				catch (EntityInvalidNameException)
				{
					var descriptor = KBObjectDescriptor.Get(la_return.Type);
					la_return.Name = descriptor.NameValidator.GetValidName(la_return.Name, descriptor);
					la_return.Save();
				}
			}
			return la_return;
		}

		/// <summary>
		/// Builds the candidate path by plain string concatenation with src as given, in this
		/// order: the model's KB directory, then the environment IMAGE_PATH plus the base image
		/// path, then the instance base path. The first candidate that exists on disk is returned.
		/// </summary>
		private bool GetFileSource(KBModel model, string src, out string fileSource)
		{
			string modelLocation = model.KB.Location;

			if (!string.IsNullOrEmpty(modelLocation))
			{
				//Try the relative path to the model
				string modelDirectory = Path.GetDirectoryName(modelLocation);
				// Models converted from the older layout keep images one level up, so "..\\" is
				// combined onto the directory name as a separate path segment.
				if (((PropertiesObject)model.KB.DesignModel.Properties).GetPropertyValue<bool>("ConvertingFrom90"))
				{
					modelDirectory = Path.Combine(modelDirectory, "..\\");
				}
				fileSource = modelDirectory + src;
				if (File.Exists(fileSource))
					return true;
			}

			// When the environment has no IMAGE_PATH, this candidate is skipped entirely.
			string patternImagePath = ((PropertiesObject)model.Environment.Properties).GetPropertyValue<string>("IMAGE_PATH");

			if (patternImagePath != null)
			{
				patternImagePath = patternImagePath + GetBaseImagePath();
				fileSource = patternImagePath + src;
				if (File.Exists(fileSource))
					return true;
			}

			fileSource = instanceBasePath + GetBaseImagePath();
			fileSource = fileSource + src;
			return true;
		}

		/// <summary>
		/// For each matched node, a non-empty attribute value is replaced by the GUID of its Image.
		/// Any exception, such as a missing attribute or a failed save, is swallowed, and that node
		/// keeps its old value while the loop continues.
		/// </summary>
		public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
		{
			foreach (XmlNode node in documentElement.SelectNodes(xpath))
			{
				try
				{
					if (node.Attributes[attribute].Value != "")
					{
						string image = node.Attributes[attribute].Value;
						node.Attributes[attribute].Value = CreateImage((KBModel)currentModel, image).Guid.ToString();
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Print and Excel actions are deleted first so that no later step converts them. Image
		/// paths become GUIDs before the image attributes are passed to ChangeObjAttToImgOrDomain.
		/// </summary>
		public void ConvertActions(XmlDocument instanceFile)
		{
			DeleteCurrentNodeOrChildrenOrDescendantElement(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");

			ChangeObjAttToImgOrDomain(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);

			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
			ChangeObjAttToImgOrDomain(instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);

			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
			ChangeObjAttToImgOrDomain(instanceFile.DocumentElement, "//actions/action", "disabledImage", ObjClass.Image);

			ConvertAttributesAndVariables(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
			// The "name" attribute is renamed only after ConvertAttributesAndVariables has
			// processed it under its old name.
			RenameCurrentNodeOrChildrenOrDescendantAttribute(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
			// The child parameter elements are renamed before their parent parameters element,
			// because renaming the parent first would stop the ".../parameters/parameter" XPath
			// from matching.
			RenameCurrentNodeOrChildrenOrDescendantElement(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
			RenameCurrentNodeOrChildrenOrDescendantElement(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");

			ChangeObjAttToImgOrDomain(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
			// This rename must come before the steps below, whose XPaths select actionInCombo.
			RenameCurrentNodeOrChildrenOrDescendantElement(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");

			RenameCurrentNodeOrChildrenOrDescendantAttribute(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
			RenameCurrentNodeOrChildrenOrDescendantAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");

			ConvertAttributesAndVariables(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
			RenameCurrentNodeOrChildrenOrDescendantAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
			RenameCurrentNodeOrChildrenOrDescendantElement(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
			RenameCurrentNodeOrChildrenOrDescendantElement(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");

			RenameCurrentNodeOrChildrenOrDescendantAttribute(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
		}

		/// <summary>
		/// Moves every node matched by path under currentNode into one new formSection. Each
		/// WebComponent gets a name numbered per layout: the first Top is "WebComponentTop", the
		/// next "WebComponentTop1", and so on. Any layout other than Top uses the Bottom counter.
		/// When nothing matches, no formSection is created.
		/// </summary>
		public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
		{
			bool newSection = true;
			int componetTopIndex = 0;
			int componetBottomIndex = 0;
			XmlNode newComponent = null;

			var componentSectionNodesToMove = new BaseCollection<XmlNode>();
			foreach (XmlNode componentSectionChild in currentNode.SelectNodes(path))
			{
				if (newSection)
				{
					// The formSection is created only on the first match and appended to that
					// node's parent.
					newComponent = componentSectionChild.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", componentSectionChild.OwnerDocument.NamespaceURI);
					newSection = false;
					componentSectionChild.ParentNode.AppendChild(newComponent);
				}

				// Remember Component Section
				if (componentSectionChild.Attributes["type"].Value == "WebComponent")
				{
					var nameAttribute = componentSectionChild.OwnerDocument.CreateAttribute("name");
					componentSectionChild.Attributes.Append(nameAttribute);
					// A WebComponent without a layout attribute throws here.
					if (componentSectionChild.Attributes["layout"].Value == "Top")
					{
						componentSectionChild.Attributes["name"].Value = "WebComponentTop" + (componetTopIndex > 0 ? componetTopIndex.ToString() : "");
						componetTopIndex++;
					}
					else
					{
						componentSectionChild.Attributes["name"].Value = "WebComponentBottom" + (componetBottomIndex > 0 ? componetBottomIndex.ToString() : "");
						componetBottomIndex++;
					}
				}
				componentSectionNodesToMove.Add(componentSectionChild);
			}
			DeleteCurrentNodeOrChildrenOrDescendantElement(currentNode, path);

			// The nodes were collected before the delete helper ran. Appending them moves each one
			// into the formSection in document order.
			foreach (XmlNode componentSectionNode in componentSectionNodesToMove)
			{
				newComponent.AppendChild(componentSectionNode);
			}
		}

		/// <summary>
		/// Only an align value of "&lt;default&gt;" is rewritten: Bottom layout gets "Center", and
		/// any other layout gets "Rigth". Sections without align and explicit values are left
		/// unchanged.
		/// </summary>
		public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
		{
			foreach (XmlElement componentSection in documentElement.SelectNodes(xpath))
			{
				if (componentSection.Attributes["align"] == null)
					continue;

				if (componentSection.Attributes["align"].Value == "<default>")
				{
					if (componentSection.Attributes["layout"].Value == "Bottom")
					{
						componentSection.Attributes["align"].Value = "Center";
					}
					else
					{
						componentSection.Attributes["align"].Value = "Rigth";
					}
				}
			}
		}

		/// <summary>
		/// Parameters are handled the same way as in ConvertActions. Attribute domains are
		/// converted and then renamed to basedOn.
		/// </summary>
		public void ConvertComponentSection(XmlDocument instanceFile)
		{
			ConvertAttributesAndVariables(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");

			//Name property of attribute
			RenameCurrentNodeOrChildrenOrDescendantAttribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");

			RenameCurrentNodeOrChildrenOrDescendantElement(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
			RenameCurrentNodeOrChildrenOrDescendantElement(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");

			ChangeObjAttToImgOrDomain(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);
			RenameCurrentNodeOrChildrenOrDescendantAttribute(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");

			ChangeObjAttToImgOrDomain(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);

			// Align must be converted while the elements are still named componentSection, before
			// the renames at the end.
			ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");

			// Seccion in webcomponents
			var selectionList = instanceFile.SelectNodes("//selection");

			foreach (XmlElement selection in selectionList)
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(selection, "componentSection");
			}

			// Tabs with component sections
			var documentElementList = instanceFile.SelectNodes("//tab");
			foreach (XmlElement documentElement in documentElementList)
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(documentElement, "componentSection");
			}

			// Grouping has already placed the sections under formSection. Each is renamed by its
			// type: WebComponent becomes webComponent, and Attributes or FreeStyleGrid becomes
			// attributesSection.
			RenameCurrentNodeOrChildrenOrDescendantElement(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
			RenameCurrentNodeOrChildrenOrDescendantElement(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
		}
	}
}
