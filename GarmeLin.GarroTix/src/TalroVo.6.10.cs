/*
 * Converts a pattern instance XML document during import. It rewrites action and componentSection
 * elements through base-class helpers called in a fixed order, and turns image file paths found in
 * attributes into the keys of Image objects it creates in the model. It then regroups the
 * componentSection children of each selection and tab under a new formSection element. The
 * regrouping has to run before the final element renames, because those renames only select
 * componentSection elements that sit inside a formSection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework.Exceptions;
using Artech.Common.Framework.Services;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Creates a new Image object in the model, with file content when GetFileSource resolves a
		/// path. It sets FileName to the raw src and saves the object through KBModel.ActiveModel,
		/// then returns it so the caller can read its Key.
		/// </summary>
		private Image CreateImage(KBModel model, string src)
		{
			string fileSource = null;
			Image lvImageHandler = null;
			if (GetFileSource(model, src, out fileSource))
				lvImageHandler = model.Objects.Add(Guid.NewGuid(), ObjClass.Image, fileSource) as Image;
			else
				lvImageHandler = model.Objects.Add(Guid.NewGuid(), ObjClass.Image) as Image;

			lvImageHandler.FileName = src;
			
			// If the save rejects the name, FileName is replaced by KBObjectHelper.MakeValidName,
			// built from the rejected descriptor's key, and the save is retried once. A second
			// failure propagates to the caller.
			try
			{
				KBModel.ActiveModel.Objects.Update(lvImageHandler);
			}
			catch (EntityInvalidNameException eine)
			{
				var report = eine.Report;
				var kbObjectDescriptor = report.InvalidObject as KBObjectDescriptor;
				
				lvImageHandler.FileName = KBObjectHelper.MakeValidName(kbObjectDescriptor.Key, lvImageHandler, kbObjectDescriptor);
				KBModel.ActiveModel.Objects.Update(lvImageHandler);
			}
			
			return lvImageHandler;
		}

		/// <summary>
		/// Resolves src against three bases in order and returns the first candidate that exists on
		/// disk. If neither of the first two exists, it returns the third without any existence
		/// check. Paths are joined by plain concatenation, so every base must end with a separator.
		/// </summary>
		private bool GetFileSource(KBModel model, string src, out string fileSource)
		{
			string modelPath = KBModel.ModelLocation;
			string baseImagePath;

			if (!string.IsNullOrEmpty(modelPath))
			{
				baseImagePath = modelPath;
				// For example, a model location "C:\KB\M\" with src "img\a.gif" and
				// ConvertingFrom90 set gives "C:\KB\M\..\img\a.gif".
				if (model.GetIntroPanelProperties().GetPropertyValue<bool>("ConvertingFrom90"))
					baseImagePath = baseImagePath + @"..\";

				fileSource = baseImagePath + src;
				if (File.Exists(fileSource))
					return true;
			}

			// Only reached when the model location is empty or the file is missing there.
			baseImagePath = model.GetIntroPanelProperties().GetPropertyValue<string>("IMAGE_PATH");
			if (baseImagePath != null)
			{
				baseImagePath = baseImagePath + GetBaseImagePath();
				fileSource = baseImagePath + src;
				if (File.Exists(fileSource))
					return true;
			}

			fileSource = instanceBasePath + GetBaseImagePath();
			fileSource = fileSource + src;
			return true;
		}
		/// <summary>
		/// For every node matched by xpath, a non-empty value of the named attribute is replaced
		/// with the Key of a newly created Image. Empty values are left unchanged.
		/// </summary>
		public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
		{
			IEnumerator ienum = documentElement.SelectNodes(xpath).GetEnumerator();
			while (ienum.MoveNext())
			{
				XmlNode node = (XmlNode)ienum.Current;

				// A node without the attribute throws on the Value access, as does any failure
				// inside CreateImage. Either way the node is skipped and its value is kept.
				try
				{
					if (node.Attributes[attribute].Value != "")
					{
						node.Attributes[attribute].Value = CreateImage(currentModel, node.Attributes[attribute].Value).Key.ToString();
					}
				}
				catch (Exception)
				{
					continue;
				}
			}
		}
		public void ConvertActions(XmlDocument instanceFile)
		{
			// Print and Excel actions are dropped first, so no Image objects are ever created for
			// them.
			RemoveNodes(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");
			ConvertVariablesToString(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);
			// The image value becomes an Image key before the following ConvertVariablesToString
			// call sees the same attribute with ObjClass.Image.
			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
			ConvertVariablesToString(instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);
			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
			ConvertVariablesToString(instanceFile.DocumentElement, "//actions/action", "disabledImage", ObjClass.Image);
			SetRootNodeReference(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
			ConvertAttributeName(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
			ConvertNodeName(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
			ConvertNodeName(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");
			ConvertVariablesToString(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
			ConvertNodeName(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");
			ConvertAttributeName(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
			// This selects actionInCombo, so it must run after the rename that produces that
			// element name.
			ConvertAttributeName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");
			SetRootNodeReference(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
			ConvertAttributeName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
			ConvertNodeName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
			ConvertNodeName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");
			ConvertAttributeName(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
		}

		/// <summary>
		/// Moves every node matched by path (relative to currentNode) into one new formSection
		/// element appended to the first match's parent. WebComponent nodes get generated names.
		/// When nothing matches, no formSection is created.
		/// </summary>
		public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
		{
			
			bool firstContainerInForm = true;
			int WebComponentTopIDs = 0;
			int WebComponentBottomIDs = 0;

			XmlNode webComponentInFormNode = null;

			IBaseCollection<XmlNode> nodesToRemove = new BaseCollection<XmlNode>();
			IEnumerator ienum = currentNode.SelectNodes(path).GetEnumerator();
			while (ienum.MoveNext())
			{
				XmlNode node = (XmlNode)ienum.Current;
				if (firstContainerInForm)
				{
					webComponentInFormNode = node.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", node.OwnerDocument.NamespaceURI);
					node.ParentNode.AppendChild(webComponentInFormNode);
					firstContainerInForm = false;
				}

				// Every matched node needs a type attribute, and WebComponent nodes also need
				// layout. Otherwise this throws, and the exception is not caught.
				if (node.Attributes["type"].Value == "WebComponent")
				{
					XmlAttribute webComponentNodeName = node.OwnerDocument.CreateAttribute("name");
					node.Attributes.Append(webComponentNodeName);

					// Top and Bottom keep separate counters, and any layout other than "Top"
					// counts as Bottom. Three Top components are named WebComponentTop,
					// WebComponentTop1 and WebComponentTop2.
					if (node.Attributes["layout"].Value == "Top")
					{
						node.Attributes["name"].Value = @"WebComponentTop" + (WebComponentTopIDs > 0 ? WebComponentTopIDs.ToString() : "");
						WebComponentTopIDs++;
					}
					else
					{
						node.Attributes["name"].Value = @"WebComponentBottom" + (WebComponentBottomIDs > 0 ? WebComponentBottomIDs.ToString() : "");
						WebComponentBottomIDs++;
					}
				}

				// Matches are collected before the removal, so they can be re-attached under the
				// formSection in document order.
				nodesToRemove.Add(node);
			}
			RemoveNodes(currentNode, path);
			foreach(XmlNode nodeToRemove in nodesToRemove)
			{
				if (webComponentInFormNode!=null)
					webComponentInFormNode.AppendChild(nodeToRemove);
			}
		}

		/// <summary>
		/// Resolves an align of "&lt;default&gt;" to Center for Bottom layout and to Right
		/// otherwise. Missing align attributes and other align values are left as they are.
		/// </summary>
		public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
		{
			IEnumerator ienum = documentElement.SelectNodes(xpath).GetEnumerator();
			while (ienum.MoveNext())
			{
				XmlElement node = (XmlElement)ienum.Current;
				if (node.Attributes["align"]!=null)
				{
					if (node.Attributes["align"].Value == @"<default>")
					{
						if (node.Attributes["layout"].Value == @"Bottom")
						{
							node.Attributes["align"].Value = @"Center";
							continue;
						}

						node.Attributes["align"].Value = @"Right";
					}
				}
			}
		}
		public void ConvertComponentSection(XmlDocument instanceFile)
		{
			SetRootNodeReference(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
			ConvertAttributeName(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
			ConvertNodeName(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
			ConvertNodeName(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");
			ConvertVariablesToString(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);
			ConvertAttributeName(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");
			ConvertVariablesToString(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);
			// Align is settled while the elements are still named componentSection and sit at
			// their original positions.
			ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, @"//componentSection");

			// Each selection and each tab gets its own formSection containing only its direct
			// componentSection children.
			IEnumerator selectionsEnumerator = instanceFile.SelectNodes("//selection").GetEnumerator();
			while (selectionsEnumerator.MoveNext())
			{
				XmlElement currentNode = (XmlElement)selectionsEnumerator.Current;
				CreateAttributeInFormAndWebComponentInFormFromPath(currentNode, @"componentSection");
			}

			IEnumerator tabsEnumerator = instanceFile.SelectNodes("//tab").GetEnumerator();
			while (tabsEnumerator.MoveNext())
			{
				XmlElement currentNode = (XmlElement)tabsEnumerator.Current;
				CreateAttributeInFormAndWebComponentInFormFromPath(currentNode, @"componentSection");
			}

			// Only sections that were moved into a formSection are renamed. Types other than
			// WebComponent, Attributes and FreeStyleGrid keep the componentSection name.
			ConvertNodeName(instanceFile.DocumentElement, @"//formSection/componentSection[@type = ""WebComponent""]", "webComponent");
			ConvertNodeName(instanceFile.DocumentElement, @"//formSection/componentSection[@type = ""Attributes"" or @type = ""FreeStyleGrid""]", "attributesSection");
		}
	}
}
