/*
 * Rewrites the XML of a pattern instance into a newer layout by renaming XML attributes, turning
 * names into object references and adding attributes such as onLoadValue, readOnly and mode flags.
 * Each public Convert method handles one kind of element: links, selection/view/tab parameters,
 * attributes and variables, orders, filters or images. These methods edit the document returned by
 * GetBaseXmlDocument in place through inherited helpers. PostConversionConvertLink instead works
 * on the passed document directly and checks link targets against currentModel. Image values are
 * resolved by finding or creating Image objects in the model, which CreateImage saves as a side
 * effect.
 */
using System;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Entities;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects.Types;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Properties;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Objects.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Interfaces;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Helpers;
using System.Xml;
using System.Xml.XPath;
using System.IO;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Uses inherited state and helpers: currentModel, instanceBasePath, _dummyWebPanelObject, the
	/// logging methods and the rename/convert helpers.
	/// </summary>
	class TalroVo : PatternImportHelper
	{
		
		/// <summary>
		/// Adds an attribute named after the mode, set to "&lt;default&gt;" when the mode is
		/// enabled and "False" otherwise; a non-empty condition adds a second attribute named mode
		/// plus "Condition". For example, mode "Insert" with hasMode false and condition "X&gt;0"
		/// gives Insert="False" and InsertCondition="X&gt;0".
		/// </summary>
		public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
		{
			XmlAttribute modeAttribute = null, modeConditionAttribute = null;
			modeAttribute = modesNode.OwnerDocument.CreateAttribute(mode);
			if (hasMode)
				modeAttribute.Value = "<default>";
			else
				modeAttribute.Value = "False";
			modesNode.Attributes.Append(modeAttribute);
			if (condition != string.Empty)
			{
				modeConditionAttribute = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
				modeConditionAttribute.Value = condition;
				modesNode.Attributes.Append(modeConditionAttribute);
			}
		}

		
		public void ConvertLink(XmlDocument instanceFile)
		{
			//Link parameters 
			PostConversionFixAttribute(GetBaseXmlDocument(instanceFile), "//link/parameters/parameter", "name");
			// The name attribute is fixed first, while it still has its old name, and only then
			// renamed to value.
			RenameAttribute(GetBaseXmlDocument(instanceFile), "//link/parameters/parameter", "name", "value");
			NormalizeObjectName(GetBaseXmlDocument(instanceFile), "//link/parameters/parameter", "argument");
			NormalizeObjectName(GetBaseXmlDocument(instanceFile), "//link/parameters", "arguments");
		}

		
		public void PostConversionConvertLink(XmlDocument instanceFile)
		{
			string error;
			// Each webpanel name is looked up as a WebPanel named "H" plus the converted name. A
			// missing panel is logged as a warning and as an instance error on the link's third
			// ancestor, then replaced by the dummy web panel's qualified name. The message is
			// built before the replacement, so it shows the name that was not found.
			foreach (XmlElement linkElem in instanceFile.SelectNodes("//link"))
			{
				if (currentModel.Objects.Get(ObjClass.WebPanel, new QualifiedName("H" + ConvertObjectName(linkElem.Attributes["webpanel"].Value).ToString())) == null)
				{
					error = "Link to web panel " + linkElem.Attributes["webpanel"].Value + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
					LogWarning(error);
					LogInstanceError(linkElem.ParentNode.ParentNode.ParentNode, error);
					linkElem.Attributes["webpanel"].Value = _dummyWebPanelObject.QualifiedName.ToString();
				}

				// Runs for every link, so it converts either the original name or the dummy's
				// name.
				ConvertOutputValue(linkElem, "webpanel", ObjClass.WebPanel);
			}

		}

		
		public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
		{
			// For selection, view and tab parameters alike, domain is renamed to basedOn first so
			// the Domain reference conversion finds it under its new name.
			RenameAttribute(GetBaseXmlDocument(instanceFile), "//selection/parameters/parameter", "domain", "basedOn");
			ConvertOutputValue(GetBaseXmlDocument(instanceFile), "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
			PostConversionFixAttribute(GetBaseXmlDocument(instanceFile), "//selection/parameters/parameter", "name");

			RenameAttribute(GetBaseXmlDocument(instanceFile), "//view/parameters/parameter", "domain", "basedOn");
			ConvertOutputValue(GetBaseXmlDocument(instanceFile), "//view/parameters/parameter", "basedOn", ObjClass.Domain);
			PostConversionFixAttribute(GetBaseXmlDocument(instanceFile), "//view/parameters/parameter", "name");

			RenameAttribute(GetBaseXmlDocument(instanceFile), "//tab/parameters/parameter", "domain", "basedOn");
			ConvertOutputValue(GetBaseXmlDocument(instanceFile), "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
			PostConversionFixAttribute(GetBaseXmlDocument(instanceFile), "//tab/parameters/parameter", "name");
		}

		
		public void ConvertAttributesAndVariables(XmlDocument instanceFile)
		{
			RenameAttribute(GetBaseXmlDocument(instanceFile), "//attribute", "domain", "basedOn");
			ConvertOutputValue(GetBaseXmlDocument(instanceFile), "//attribute", "basedOn", ObjClass.Domain);

			//Simple variables
			NormalizeObjectName(GetBaseXmlDocument(instanceFile), "//attribute[starts-with(@name, \"&\")]", "variable");

			XmlAttribute onLoadValueAttribute;
			foreach (XmlNode variable in GetBaseXmlDocument(instanceFile).SelectNodes("//attributes/variable"))
			{
				// A leading ampersand is dropped, e.g. "&Count" becomes "Count"; other names are
				// left as they are.
				if (variable.Attributes["name"].Value.StartsWith("&"))
				{
					variable.Attributes["name"].Value = variable.Attributes["name"].Value.Substring(1);
				}
				// A non-empty value is copied into a new onLoadValue attribute; the value
				// attribute itself stays on the node.
				if (variable.Attributes["value"] != null && !string.IsNullOrEmpty(variable.Attributes["value"].Value))
				{
					onLoadValueAttribute = variable.OwnerDocument.CreateAttribute("onLoadValue");
					onLoadValueAttribute.Value = variable.Attributes["value"].Value;
					variable.Attributes.Append(onLoadValueAttribute);
				}
			}

			//attribute name
			RenameAttribute(GetBaseXmlDocument(instanceFile), "//attribute", "name", "attribute");
			ConvertOutputValue(GetBaseXmlDocument(instanceFile), "//attribute", "attribute", ObjClass.Attribute);

			FixVariableBasedOnProperty((XmlElement)GetBaseXmlDocument(instanceFile), "//attributes/variable", "name", "basedOn");
		}

		
		public void ConvertOrderAttributes(XmlDocument instanceFile)
		{
			// name becomes attribute before the conversion, which reads the new attribute name.
			RenameAttribute(GetBaseXmlDocument(instanceFile), "//orderAttribute", "name", "attribute");
			ConvertOutputValue(GetBaseXmlDocument(instanceFile), "//orderAttribute", "attribute", ObjClass.Attribute);
			NormalizeObjectName(GetBaseXmlDocument(instanceFile), "//order/orderAttribute", "attribute");
		}

		
		public void ConvertFilters(XmlDocument instanceFile)
		{
			XmlAttribute readOnlyFilterAttribute;
			// Each filterAttribute must carry saveState, name and Enable; if one is missing, the
			// indexer returns null and the access throws NullReferenceException.
			foreach (XmlNode filterAttributeNode in GetBaseXmlDocument(instanceFile).SelectNodes("//filterAttribute"))
			{
				if (filterAttributeNode.Attributes["saveState"].Value == "<default>")
					filterAttributeNode.Attributes["saveState"].Value = "True";
				if (filterAttributeNode.Attributes["saveState"].Value == "<defautl>")
					filterAttributeNode.Attributes["saveState"].Value = "True";

				//Fix attribute names
				filterAttributeNode.Attributes["name"].Value = ConvertObjectName(filterAttributeNode.Attributes["name"].Value);

				// Enable is compared case-insensitively, so "False" or "FALSE" also add
				// readOnly="True"; any other value adds nothing.
				if (filterAttributeNode.Attributes["Enable"].Value.ToLower() == "false")
				{
					readOnlyFilterAttribute = filterAttributeNode.OwnerDocument.CreateAttribute("readOnly");
					readOnlyFilterAttribute.Value = "True";
					filterAttributeNode.Attributes.Append(readOnlyFilterAttribute);
				}
				//control info
				ConvertFilterControlInfo(filterAttributeNode);
			}

			// The domain rename and Domain conversion run after the loop, over every
			// filterAttribute in the document.
			RenameAttribute(GetBaseXmlDocument(instanceFile), "//filterAttribute", "domain", "basedOn");
			ConvertOutputValue(GetBaseXmlDocument(instanceFile), "//filterAttribute", "basedOn", ObjClass.Domain);
			FixVariableBasedOnProperty((XmlElement)GetBaseXmlDocument(instanceFile), "//filter/filterAttributes/filterAttribute", "name", "basedOn");
			NormalizeObjectName(GetBaseXmlDocument(instanceFile), "//filter/filterAttributes", "attributes");
		}

		public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
		{
			// Only a direct controlInfo child is handled; without one the node is unchanged.
			// itemValues is renamed to itemValue before itemValue and itemDescription become
			// Attribute references.
			if (filterAttributeNode.SelectSingleNode("controlInfo") != null)
			{
				XmlElement controlInfo = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
				RenameAttribute(controlInfo, "itemValues", "itemValue");
				ConvertOutputValue(controlInfo, "itemValue", ObjClass.Attribute);
				ConvertOutputValue(controlInfo, "itemDescription", ObjClass.Attribute);
			}

		}

		private Image CreateImage(KBModel model, string src)
		{
			string imageName;
			imageName = src;
			// The name is the text after the last backslash, e.g. "images\logo.gif" gives
			// "logo.gif"; with no backslash, or only one at index 0, src is used whole.
			if (imageName.LastIndexOf('\\') > 0)
				imageName = imageName.Substring(imageName.LastIndexOf('\\') + 1);
			// An existing Image with that name is returned as it is, so repeated references share
			// one object and nothing new is saved.
			Image image = (Image)model.Objects.Get(ObjClass.Image, new QualifiedName(imageName));
			if (image != null)
				return image;

			string fileSource;
			if (GetFileSource(model, src, out fileSource))
				image = (Image)Image.CreateFromSource(model, fileSource);
			else
				image = Image.CreateFromResource(model, src);

			image.Description = imageName;
			// On EntityInvalidNameException the image is renamed with the descriptor's T method,
			// given "New_OR_0_1" and the current name, then saved once more; a second failure
			// propagates to the caller.
			try
			{
				image.Save();
			}
			catch (Jalnora.Udm.Framework.Exceptions.EntityInvalidNameException)
			{
				KBObjectDescriptor objDescriptor = image.Model.Domain.GetDescriptor(image.TypeDescriptor.KBType);
				image.Name = objDescriptor.T("New_OR_0_1", image.Name, objDescriptor);
				image.Save();
			}

			return image;
		}


		private bool GetFileSource(KBModel model, string src, out string fileSource)
		{
			//try first {Knowledge Base Dir}
			string kbPath = model.Environment.KnowledgeBase.Location;
			// First looks for src relative to the directory holding the knowledge base location,
			// one level higher when the ConvertingFrom90 property is true.
			if (!string.IsNullOrEmpty(kbPath))
			{
				string imageDir = Path.GetDirectoryName(kbPath);
				if (((PropertiesObject)model.Environment.KnowledgeBase).GetPropertyValue<bool>("ConvertingFrom90"))
					imageDir = Path.Combine(imageDir, "..\\");
				fileSource = Path.Combine(imageDir, src);
				if (File.Exists(fileSource))
					return true;
			}
			//then, try the IMAGE PATH
			string globalModulePath = ((PropertiesObject)model.GetService<IGlobalModuleService>().GlobalModule).GetPropertyValue<string>("IMAGE_PATH");
			if (globalModulePath != null)
			{
				globalModulePath = Path.Combine(globalModulePath, GetBaseImagePath());
				fileSource = Path.Combine(globalModulePath, src);
				if (File.Exists(fileSource))
					return true;
			}
			// The last candidate, under instanceBasePath and GetBaseImagePath(), is returned with
			// true without checking that the file exists.
			fileSource = Path.Combine(instanceBasePath, GetBaseImagePath());
			fileSource = Path.Combine(fileSource, src);
			return true;
		}


		//******************************************************************************************
		// Convert Images from SDT attribute value to Resource reference
		//******************************************************************************************

		public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
		{

			// Each matching node with a non-empty value gets it replaced by the qualified name of
			// the found or created Image.
			foreach (XmlNode attributeNode in documentElement.SelectNodes(xpath))
			{
				// Any exception, including one from a node lacking the attribute, is swallowed;
				// that node keeps its value and the loop goes on.
				try
				{
					if (((string)attributeNode.Attributes[attribute].Value) != String.Empty)
					{
						attributeNode.Attributes[attribute].Value = ((Image)CreateImage((KBModel)currentModel, attributeNode.Attributes[attribute].Value)).QualifiedName.ToString();
					}
				}
				catch (Exception) { }
			}

		}
	}

}
