/*
 * Rewrites the XML of an imported pattern instance in place so that its links, parameters,
 * attributes, variables, order and filter nodes fit the current knowledge base. Each Convert
 * method selects nodes by XPath and passes them to inherited helpers, editing attributes in place.
 * PostConversionConvertLink then checks web panel references against the inherited currentModel
 * and points any missing ones at _dummyWebPanelObject. Image references are turned into names of
 * Image objects, which are found or created in the model. The inherited currentModel and
 * instanceBasePath are the state these methods share.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Udm.Framework.Exceptions;
using System;
using System.IO;
using System.Xml;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Writes the mode as an attribute of modesNode, then adds a "&lt;mode&gt;Condition"
		/// attribute only when condition is not empty. For example, mode "Insert", hasMode false
		/// and condition "X" give Insert="False" and InsertCondition="X".
		/// </summary>
		public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
		{
			XmlAttribute modeAttribute, conditionAttribute;
			modeAttribute = modesNode.OwnerDocument.CreateAttribute(mode);
			if (hasMode)
			{
				modeAttribute.InnerText = "<default>";
			}
			else
			{
				modeAttribute.InnerText = "False";
			}
			modesNode.Attributes.Append(modeAttribute);

			if (condition != string.Empty)
			{
				conditionAttribute = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
				conditionAttribute.InnerText = condition;
				modesNode.Attributes.Append(conditionAttribute);
			}
		}

		public void ConvertLink(XmlDocument instanceFile)
		{
			FixPathInParameter(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
			FixNameInParameter(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
			FixPathInLink(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
			FixPathInLink(instanceFile.DocumentElement, "//link/parameters", "arguments");
		}

		/// <summary>
		/// Works on links that the earlier conversion has already rewritten. A web panel is missing
		/// when no WebPanel named "H" plus the fixed panel name exists in currentModel.
		/// </summary>
		public void PostConversionConvertLink(XmlDocument instanceFile)
		{
			string webPanelFixedName = "";
			foreach (XmlElement linkNode in instanceFile.SelectNodes("//link"))
			{
				if (currentModel.Get(ObjClass.WebPanel, new QualifiedName("H" + FixTypeInVariableName(linkNode.Attributes.GetNamedItem("webpanel").InnerText))) == null)
				{
					// webPanelFixedName holds the warning text. It is logged and then attached to
					// the node three levels above the link.
					webPanelFixedName = "Link to web panel " + linkNode.Attributes.GetNamedItem("webpanel").InnerText + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
					LogWarning(webPanelFixedName);
					LogInstanceError(linkNode.ParentNode.ParentNode.ParentNode, webPanelFixedName);
					// Pointing the link at the dummy panel lets FixTargetObjectInAttribute below
					// still resolve a real object.
					linkNode.Attributes.GetNamedItem("webpanel").InnerText = _dummyWebPanelObject.Name;
				}
				FixTargetObjectInAttribute(linkNode, "webpanel", ObjClass.WebPanel);
			}
		}

		public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
		{
			FixNameInParameter(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
			FixTargetObjectInParameter(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
			FixPathInParameter(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");

			FixNameInParameter(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
			FixTargetObjectInParameter(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
			FixPathInParameter(instanceFile.DocumentElement, "//view/parameters/parameter", "name");

			FixNameInParameter(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
			FixTargetObjectInParameter(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
			FixPathInParameter(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
		}

		/// <summary>
		/// Helper calls run in a set order. Attributes whose names start with "&amp;" go through
		/// FixPathInLink before the name is copied into the "attribute" property and resolved as an
		/// Attribute object.
		/// </summary>
		public void ConvertAttributesAndVariables(XmlDocument instanceFile)
		{
			FixNameInParameter(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
			FixTargetObjectInParameter(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
			FixPathInLink(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");

			foreach (XmlNode variable in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
			{
				XmlAttribute eventAttribute;
				// Variable names lose a leading "&", so "&CustomerId" becomes "CustomerId". The
				// later FixVariableBasedOnProperty call then sees the bare name.
				if (variable.Attributes.GetNamedItem("name").InnerText.StartsWith("&"))
				{
					variable.Attributes.GetNamedItem("name").InnerText = variable.Attributes.GetNamedItem("name").InnerText.Substring(1);
				}
				// A non-empty value is copied into a new onLoadValue attribute, and the original
				// value attribute is kept. A missing or empty value adds nothing.
				if (variable.Attributes.GetNamedItem("value") != null && !string.IsNullOrEmpty(variable.Attributes.GetNamedItem("value").InnerText))
				{
					eventAttribute = variable.OwnerDocument.CreateAttribute("onLoadValue");
					eventAttribute.InnerText = variable.Attributes.GetNamedItem("value").InnerText;
					variable.Attributes.Append(eventAttribute);
				}
			}
			FixNameInParameter(instanceFile.DocumentElement, "//attribute", "name", "attribute");
			FixTargetObjectInParameter(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
		}

		public void ConvertOrderAttributes(XmlDocument instanceFile)
		{
			FixNameInParameter(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
			FixTargetObjectInParameter(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
			FixPathInLink(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
		}

		public void ConvertFilters(XmlDocument instanceFile)
		{
			foreach (XmlNode filter in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
			{
				XmlAttribute filterControlInfo;
				// Either default marker on saveState becomes the explicit "True". Any other value
				// is left as it is.
				if (filter.Attributes.GetNamedItem("saveState").InnerText.Equals("<default>"))
				{
					filter.Attributes.GetNamedItem("saveState").InnerText = "True";
				}
				else if (filter.Attributes.GetNamedItem("saveState").InnerText.Equals("<defautl>"))
				{
					filter.Attributes.GetNamedItem("saveState").InnerText = "True";
				}
				filter.Attributes.GetNamedItem("name").InnerText = FixTypeInVariableName(filter.Attributes.GetNamedItem("name").InnerText);
				// The comparison ignores case, so "False" and "FALSE" both add readOnly="True".
				if (filter.Attributes.GetNamedItem("Enable").InnerText.ToLower().Equals("false"))
				{
					filterControlInfo = filter.OwnerDocument.CreateAttribute("readOnly");
					filterControlInfo.InnerText = "True";
					filter.Attributes.Append(filterControlInfo);
				}
				// This runs for each filter before the domain and basedOn fixes that follow the
				// loop.
				ConvertFilterControlInfo(filter);
			}

			FixNameInParameter(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
			FixTargetObjectInParameter(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);

			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");

			FixPathInLink(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
		}

		/// <summary>
		/// Looks only at the first controlInfo child. When there is none, the node is left
		/// unchanged.
		/// </summary>
		public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
		{
			XmlElement controlInfoElement;
			if (filterAttributeNode.SelectSingleNode("controlInfo") != null)
			{
				controlInfoElement = ((XmlElement)filterAttributeNode.SelectSingleNode("controlInfo"));
				FixNameInLink(controlInfoElement, "itemValues", "itemValue");
				FixTargetObjectInAttribute(controlInfoElement, "itemValue", ObjClass.Attribute);
				FixTargetObjectInAttribute(controlInfoElement, "itemDescription", ObjClass.Attribute);
			}
		}

		/// <summary>
		/// Returns an existing Image whose name comes from the file name without its extension. For
		/// example, "img/logo.png" gives ToValidObjectName("logo"). Only when no such Image exists
		/// is one built, from a local file if GetFileSource finds it, otherwise from src as a URL.
		/// </summary>
		private Image CreateImage(KBModel model, string src)
		{
			string imageName;
			Image traductionImageObject;
			string fileSource;

			imageName = ToValidObjectName(Path.GetFileNameWithoutExtension(src));
			traductionImageObject = Image.Get(model, imageName);
			if (traductionImageObject == null)
			{
				if (GetFileSource(model, src, out fileSource))
				{
					traductionImageObject = ImportImage(model, fileSource);
				}
				else
				{
					traductionImageObject = CreateImageFromUrl(model, src);
				}
				traductionImageObject.Name = imageName;
				try
				{
					traductionImageObject.Save();
				}
				catch (EntityInvalidNameException)
				{
					KBObjectDescriptor objectDescriptor = KBObjectDescriptor.Get(traductionImageObject.Type);
					traductionImageObject.Name = SuggestFixedNamed(objectDescriptor.Width, traductionImageObject.Name, objectDescriptor);
					traductionImageObject.Save();
				}
			}
			return traductionImageObject;
		}

		/// <summary>
		/// Checks candidate paths in order, and the first one that exists wins. First is the photo
		/// object's directory plus src, then IMAGE_PATH plus the base image path plus src.
		/// </summary>
		private bool GetFileSource(KBModel model, string src, out string fileSource)
		{
			string imagePath;
			string photoObjectName = GetPhotoObjectName(model);

			if (!string.IsNullOrEmpty(photoObjectName))
			{
				string photoPath = GetDirectory(photoObjectName);
				// When converting from 9.0, the photo path gains "..\\". For example,
				// "C:\\kb\\photos\\" becomes "C:\\kb\\photos\\..\\" before src is appended.
				if (((PropertiesObject)model.KB.DesignModel.Properties).GetPropertyValue<bool>("ConvertingFrom90"))
				{
					photoPath = photoPath + "..\\";
				}
				fileSource = photoPath + src;
				if (File.Exists(fileSource))
				{
					return true;
				}
			}

			// A null IMAGE_PATH skips this candidate entirely.
			imagePath = ((PropertiesObject)model.Environment.Properties).GetPropertyValue<string>("IMAGE_PATH");
			if (imagePath != null)
			{
				imagePath = imagePath + GetBaseImagePath();
				fileSource = imagePath + src;
				if (File.Exists(fileSource))
				{
					return true;
				}
			}

			// The last candidate, under the instance base path, is returned, and the result tells
			// whether it exists.
			fileSource = instanceBasePath + GetBaseImagePath();
			fileSource = fileSource + src;
			return File.Exists(fileSource);
		}

		/// <summary>
		/// Replaces each non-empty attribute value with the name of the Image that CreateImage
		/// finds or creates for it.
		/// </summary>
		public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
		{
			foreach (XmlNode node in documentElement.SelectNodes(xpath))
			{
				try
				{
					if (!node.Attributes.GetNamedItem(attribute).InnerText.Equals(""))
					{
						node.Attributes.GetNamedItem(attribute).InnerText = CreateImage(currentModel, node.Attributes.GetNamedItem(attribute).InnerText).Name;
					}
				}
				catch (Exception) { }
			}
		}
	}
}
