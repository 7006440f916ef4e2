/*
 * Converts an imported pattern instance XML document in place by rewriting its action and
 * component-section nodes. Image attributes are resolved to image objects in the knowledge base:
 * an existing image is reused by name, or a new one is created from a local file or a URL and
 * saved under a valid name. Action and component-section conversion run a fixed sequence of
 * removals, reference conversions and parameter rewrites. Component sections under each selection
 * or tab element are then regrouped under a new formSection element, and generated names are given
 * to web components.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Packages.Patterns;
using Jalnora.Packages.Patterns.Custom;
using GarmeLin.SELDAZO.Common;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Exceptions;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		/************/
		/* IMAGES   */
		/************/
		private Image CreateImage(KBModel model, string src)
		{
			String objectName = Path.GetFileNameWithoutExtension(src);

			Image rImage = Image.Get(model, objectName);

			if (rImage == null)
			{
				String fileSource;
				if (GetFileSource(model, src, out fileSource))
				{
					rImage = Image.CreateFromFile(model, fileSource);
				}
				else
				{
					rImage = Image.CreateFromUrl(model, src);
				}

				rImage.Name = objectName;

				try
				{
					rImage.Save();
				}
				catch (EntityInvalidNameException)
				{
					KBObjectDescriptor objDesc = (KBObjectDescriptor)rImage.GetDescriptor();
					rImage.Name = ObjectNameHelper.MakeValidName(objDesc.Name, rImage.Name, objDesc);
					rImage.Save();
				}
			}
			return rImage;
		}

		/// <summary>
		/// Looks in three places in turn: the default package folder, then IMAGE_PATH plus the base
		/// image path, then the instance base path plus the base image path. fileSource is assigned
		/// on every path, so callers can read it even when false is returned.
		/// </summary>
		private bool GetFileSource(KBModel model, string src, out string fileSource)
		{
			string packageDir = model.DefaultPackage;

			if (!string.IsNullOrEmpty(packageDir))
			{
				packageDir = PathHelper.IncludeTrailingBackslash(packageDir);

				// For a model converted from an older format, the package folder's parent is
				// searched instead. For example, "C:\pkg" becomes "C:\pkg\..\" before src is
				// appended.
				if (model.Properties.GetPropertyValue<bool>("ConvertingFrom90"))
				{
					packageDir = packageDir + "..\\";
				}

				fileSource = packageDir + src;

				if (File.Exists(fileSource))
				{
					return true;
				}
			}

			string imagePath = model.Properties.GetPropertyValue<string>("IMAGE_PATH");

			if (imagePath != null)
			{
				imagePath = imagePath + GetBaseImagePath();

				fileSource = imagePath + src;

				if (File.Exists(fileSource))
				{
					return true;
				}
			}

			// When neither the package folder nor the image path holds the file, this path under
			// the instance base is returned as the source, and the result tells whether it exists.
			fileSource = instanceBasePath + GetBaseImagePath() + src;
			return File.Exists(fileSource);
		}

		/// <summary>
		/// Each node's attribute value is replaced by the name of the image object that CreateImage
		/// returns for it, which may differ from the file name once made valid. Empty values are
		/// left unchanged. Any exception on a node, including a missing attribute, skips only that
		/// node.
		/// </summary>
		public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
		{
			foreach (XmlNode xmln in documentElement.SelectNodes(xpath))
			{
				try
				{
					if (((xmln.Attributes[attribute].Value) != ((string)("")))) xmln.Attributes[attribute].Value = CreateImage((KBModel)currentModel, xmln.Attributes[attribute].Value).Name;
				}
				catch (Exception)
				{
					continue;
				}
			}
		}

		public void ConvertActions(XmlDocument instanceFile)
		{
			// Print and Excel actions are removed before any conversion, so none of the later
			// steps touch them.
			RemoveNodes(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");

			//PropGxObj
			ConvertToObjectReference(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);

			//ImageGXObj
			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");

			//Actions
			ConvertToObjectReference(instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);

			//DisableImageGXobj
			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
			ConvertToObjectReference(instanceFile.DocumentElement, "//actions/action", "disabledImage", ObjClass.Image);

			//Parameters
			MakeParameterIndependent(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
			MakeAttributeIndependent(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");

			RemoveAttribute(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
			RemoveAttribute(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");

			ConvertToObjectReference(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
			RemoveAttribute(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");

			MakeAttributeIndependent(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
			MakeAttributeIndependent(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");

			MakeParameterIndependent(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
			MakeAttributeIndependent(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");

			RemoveAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
			RemoveAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");

			MakeAttributeIndependent(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
		}
		#region Sections Conversion
		/// <summary>
		/// Moves every node matching path under currentNode into one new formSection element. That
		/// element is appended to the first match's parent. Web components are named by layout with
		/// a separate counter for each layout. Three Top components become WebComponentTop,
		/// WebComponentTop1 and WebComponentTop2, and any layout other than Top counts as Bottom.
		/// </summary>
		public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
		{
			bool firstWebComponent;
			int topCountWC;
			int bottomCountWC;
			XmlNode webComponent;
			IBaseCollection<System.Xml.XmlNode> webComponentsCollection;
			firstWebComponent = true;
			topCountWC = 0;
			bottomCountWC = 0;
			webComponent = null;
			webComponentsCollection = new Jalnora.Common.Collections.BaseCollection<System.Xml.XmlNode>();
			foreach (XmlNode nd in currentNode.SelectNodes(path) ) {
				if (firstWebComponent)
				{
					firstWebComponent = false;

					webComponent = nd.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", nd.OwnerDocument.NamespaceURI);
					nd.ParentNode.AppendChild(webComponent);
				}
				if (((nd.Attributes["type"].Value) == ("WebComponent")))
				{
					XmlAttribute xmlProperty = nd.OwnerDocument.CreateAttribute("name");
					nd.Attributes.Append(xmlProperty);

					if (((nd.Attributes["layout"].Value) == ("Top")))
					{
						nd.Attributes["name"].Value = String.Format("{0}{1}", "WebComponentTop", (topCountWC>0)? topCountWC.ToString() : "");
						topCountWC++;
					}
					else
					{
						nd.Attributes["name"].Value = String.Format("{0}{1}", "WebComponentBottom", (bottomCountWC > 0) ? bottomCountWC.ToString() : "");
						bottomCountWC++;
					}
				}
				// Every matched node is collected, not only web components, so all of them end up
				// in the formSection.
				webComponentsCollection.Add(nd);
			}
			// The nodes are collected first and moved only after the loop, so the node list being
			// iterated is not changed during iteration.
			RemoveNodes(currentNode, path);
			if (webComponent != null)
				foreach (XmlNode wcChild in webComponentsCollection)
					webComponent.AppendChild(wcChild);
		}
		/// <summary>
		/// Only align values equal to "&lt;default&gt;" are changed. A Bottom layout gets Center,
		/// and any other layout gets the value written in the first branch. Nodes without an align
		/// attribute are skipped.
		/// </summary>
		public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
		{
			foreach (XmlNode xmln in documentElement.SelectNodes(xpath))
			{
				if (xmln.Attributes["align"] == null)
					continue;

				if (xmln.Attributes["align"].Value != "<default>")
					continue;

				if (xmln.Attributes["layout"].Value != "Bottom")
				{
					xmln.Attributes["align"].Value = "Rigth";
				}
				else
				{
					xmln.Attributes["align"].Value = "Center";
				}
			}
		}
		public void ConvertComponentSection(XmlDocument instanceFile)
		{
			//Component Sections
			MakeParameterIndependent(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
			MakeAttributeIndependent(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
			RemoveAttribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
			RemoveAttribute(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");

			ConvertToObjectReference(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);
			MakeAttributeIndependent(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");

			ConvertToObjectReference(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);

			// DefaultFormat modifications: align
			ConvertComponentSectionAlignProperty((XmlElement)instanceFile.DocumentElement, "//componentSection");

			// If we have attribute ordering by section
			{
				// Grouping is done separately for each selection and each tab element, so each one
				// gets its own formSection and its own web component name counters.
				System.Collections.IEnumerator xmlnIterator = ((System.Xml.XmlNodeList)instanceFile.SelectNodes("//selection")).GetEnumerator();
				while (xmlnIterator.MoveNext())
				{
					System.Xml.XmlElement xmln = (System.Xml.XmlElement)xmlnIterator.Current;
					{
						CreateAttributeInFormAndWebComponentInFormFromPath(xmln, "componentSection");
					}
				}

				// If we have tab ordering
				xmlnIterator = ((System.Xml.XmlNodeList)instanceFile.SelectNodes("//tab")).GetEnumerator();
				while (xmlnIterator.MoveNext())
				{
					System.Xml.XmlElement xmln = (System.Xml.XmlElement)xmlnIterator.Current;
					{
						CreateAttributeInFormAndWebComponentInFormFromPath(xmln, "componentSection");
					}
				}
			}

			// These paths only match after the regrouping above has placed component sections
			// under formSection, so this step must stay last.
			RemoveAttribute(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
			RemoveAttribute(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
		}
		#endregion
	}
}
