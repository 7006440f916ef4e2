/*
 * Converts pattern instance XML documents in place during an import, then resolves image objects
 * for the model. Most methods are fixed sequences of whole-document passes through inherited
 * helpers, each selecting nodes by XPath, so the order of calls matters: a rename must come before
 * any later pass that selects by the new name, and element renames come last because earlier
 * XPaths use the old element names. PostConversionConvertLink checks each link target against
 * currentModel and points missing ones at _dummyWebPanelObject. CreateImage reuses or creates an
 * Image, loading it from the path that GetFileSource resolves.
 */
using System;
using System.Linq;
using System.Xml;
using System.IO;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Framework.Constants;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts.WebForm.Dynamic;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Packages.Patterns.Recipes.WebFeatures.DynamicForms;
using Jalnora.Architecture.Common.Projections.XmlDocument;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Udm.Framework;
using Jalnora.Common.Properties.PropertiesDataProviders;
using Jalnora.Genexus.Common.Types;
using Jalnora.Udm.Framework.Exceptions;



namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Writes a mode attribute named after mode, set to "&lt;default&gt;" when enabled and
		/// "False" otherwise, plus "&lt;mode&gt;Condition" only for a non-empty condition; for
		/// example mode "Insert", hasMode false and condition "" yields just Insert="False".
		/// </summary>
		public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
		{
			XmlAttribute attrMode;
			XmlAttribute attrCondition;
			attrMode = modesNode.OwnerDocument.CreateAttribute(mode);
			if (hasMode)
				attrMode.InnerText = "<default>";
			else
				attrMode.InnerText = "False";
			modesNode.Attributes.Append(attrMode);
			if (condition != string.Empty)
			{
				attrCondition = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
				attrCondition.InnerText = condition;
				modesNode.Attributes.Append(attrCondition);
			}
		}

		/// <summary>
		/// The parameter's "name" is converted and renamed to "value" first, then parameter and
		/// parameters elements become argument and arguments, because the first two XPaths match
		/// the old element names.
		/// </summary>
		public void ConvertLink(XmlDocument instanceFile)
		{
			base.ConvertMultipleAttributes(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
			base.RenameNodeAttribute(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
			base.RenameNodeElements(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
			base.RenameNodeElements(instanceFile.DocumentElement, "//link/parameters", "arguments");
		}

		public void PostConversionConvertLink(XmlDocument instanceFile)
		{
			foreach (XmlElement node in instanceFile.SelectNodes("//link"))
			{
				// The name is trimmed with wpgTrimAtr and prefixed with "H" before the lookup; an
				// unknown web panel is logged as a warning and on the node three levels up, then
				// replaced by the dummy object so the instance still names an existing object.
				if (currentModel.GetObject(ObjClass.WebPanel, new QualifiedName("H" + this.wpgTrimAtr(node.Attributes["webpanel"].InnerText))) == null)
				{
					String msg = "Link to web panel " + node.Attributes["webpanel"].InnerText + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
					LogWarning(msg);
					LogInstanceError(node.ParentNode.ParentNode.ParentNode, msg);
					node.Attributes["webpanel"].InnerText = _dummyWebPanelObject.ToString();
				}
				// Runs for every link, including ones just redirected to the dummy.
				base.PrefixSingleNodeElements(node, "webpanel", ObjClass.WebPanel);
			}

		}

		/// <summary>
		/// The same three passes run for selection, view and tab parameters; "domain" must become
		/// "basedOn" before prefixing, which selects by "basedOn".
		/// </summary>
		public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
		{
			base.RenameNodeAttribute(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
			base.PrefixMultipleAttributeElements(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
			base.ConvertMultipleAttributes(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");

			base.RenameNodeAttribute(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
			base.PrefixMultipleAttributeElements(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
			base.ConvertMultipleAttributes(instanceFile.DocumentElement, "//view/parameters/parameter", "name");

			base.RenameNodeAttribute(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
			base.PrefixMultipleAttributeElements(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
			base.ConvertMultipleAttributes(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
		}


		public void ConvertAttributesAndVariables(XmlDocument instanceFile)
		{
			base.RenameNodeAttribute(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
			base.PrefixMultipleAttributeElements(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
			// Attributes whose name starts with "&" become variable elements here, so the later
			// "name" rename on //attribute no longer reaches them and variables keep "name".
			base.RenameNodeElements(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");

			foreach (XmlNode attribute in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
			{
				// Strips the leading "&", for example "&Count" becomes "Count", and copies a
				// non-empty "value" into a new "onLoadValue" attribute.
				if (attribute.Attributes["name"].InnerText.StartsWith("&"))
					attribute.Attributes["name"].InnerText = attribute.Attributes["name"].InnerText.Substring(1);

				if (attribute.Attributes["value"] != null)
				{
					if (!string.IsNullOrEmpty(attribute.Attributes["value"].InnerText))
					{
						XmlAttribute onLoadValue = attribute.OwnerDocument.CreateAttribute("onLoadValue");
						onLoadValue.InnerText = attribute.Attributes["value"].InnerText;
						attribute.Attributes.Append(onLoadValue);
					}
				}
			}

			base.RenameNodeAttribute(instanceFile.DocumentElement, "//attribute", "name", "attribute");
			base.PrefixMultipleAttributeElements(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
			// Runs last, after variables have their final names and basedOn values.
			this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
		}

		public void ConvertOrderAttributes(XmlDocument instanceFile)
		{
			base.RenameNodeAttribute(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
			base.PrefixMultipleAttributeElements(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
			base.RenameNodeElements(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
		}


		public void ConvertFilters(XmlDocument instanceFile)
		{
			// Assumes each filterAttribute carries saveState, name and Enable attributes; a
			// missing one makes the indexer return null and the access throw.
			foreach(XmlNode filterAttributeNode in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
			{
				// Both "<default>" and "<defautl>" are turned into "True".
				if (filterAttributeNode.Attributes["saveState"].InnerText == "<default>")
					filterAttributeNode.Attributes["saveState"].InnerText = "True";
				if (filterAttributeNode.Attributes["saveState"].InnerText == "<defautl>")
					filterAttributeNode.Attributes["saveState"].InnerText = "True";

				filterAttributeNode.Attributes["name"].InnerText = this.wpgTrimAtr(filterAttributeNode.Attributes["name"].InnerText);

				// Compared in lower case, so "False" or "FALSE" both add readOnly="True".
				if (filterAttributeNode.Attributes["Enable"].InnerText.ToLower() == "false")
				{
					XmlAttribute readOnlyAttribute = filterAttributeNode.OwnerDocument.CreateAttribute("readOnly");
					readOnlyAttribute.InnerText = "True";
					filterAttributeNode.Attributes.Append(readOnlyAttribute);
				}

				ConvertFilterControlInfo(filterAttributeNode);
			}

			// Runs after the loop, which still reads "name"; the filterAttributes rename comes
			// after the FixVariableBasedOnProperty pass because that XPath uses the old element
			// name.
			base.RenameNodeAttribute(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
			base.PrefixMultipleAttributeElements(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);
			this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
			base.RenameNodeElements(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
		}

		public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
		{
			// Filters without a controlInfo child are left unchanged.
			if(filterAttributeNode.SelectSingleNode("controlInfo") == null)
				return;

			XmlElement controlInfo = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");

			base.PrefixMultipleNodeElements(controlInfo, "itemValues", "itemValue");
			base.PrefixSingleNodeElements(controlInfo, "itemValue", ObjClass.Attribute);
			base.PrefixSingleNodeElements(controlInfo, "itemDescription", ObjClass.Attribute);
		}

		private Image CreateImage(KBModel model, string src)
		{
			Image image;
			// Drops directory and extension, so "img\logo.gif" gives the object name "logo".
			string fileName = System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetFileName(src));
			string iconPath;
			image = Image.Get(model, fileName);
			// An existing image with that name is reused; only a missing one is created and saved.
			if (image == null)
			{
				// Loads from the resolved file when GetFileSource reports success, otherwise
				// creates the image from src directly.
				if (GetFileSource(model, src, out iconPath))
					image = (Image) model.CreateObject(iconPath);
				else
					image = Image.Create(model, src);
				image.Name = fileName;
				try
				{
					image.Save();
				}
				catch (EntityInvalidNameException)
				{
					// An invalid name is replaced by one generated from the image type's namespace
					// and saved once more; a second failure propagates to the caller.
					KBObjectDescriptor outDescriptor = KBObjectDescriptor.Get(image.Type);
					image.Name = outDescriptor.Namespace.GetNewName(image.Name, outDescriptor);
					image.Save();
				}
			}
			return image;
		}

		/// <summary>
		/// Tries locations in order and returns the first existing file: the KB location, then
		/// IMAGE_PATH plus the base image path, then a fallback under instanceBasePath.
		/// </summary>
		private bool GetFileSource(KBModel model, string src, out string fileSource)
		{
			string kbLocation = model.KB.Location;
			string newSrcPath;
			string imagePath;
			if (!string.IsNullOrEmpty(kbLocation))
			{
				// Paths are joined by string concatenation, so the KB location must end with a
				// separator; with the "ConvertingFrom90" property set, "..\" is appended to look
				// one folder up.
				newSrcPath = System.IO.Path.GetFullPath(kbLocation);
				if (((PropertiesObject)model.KB.DesignModel.Properties).GetPropertyValue<bool>("ConvertingFrom90"))
					newSrcPath = newSrcPath + "..\\";
				fileSource = newSrcPath + src;
				if (File.Exists(fileSource))
					return true;
			}

			imagePath = ((PropertiesObject)model.Environment.Properties).GetPropertyValue<string>("IMAGE_PATH");
			if (imagePath != null)
			{
				imagePath = imagePath + GetBaseImagePath();
				fileSource = imagePath + src;
				if (File.Exists(fileSource))
					return true;
			}

			// Fallback path returned as found without checking that the file exists.
			fileSource = instanceBasePath + GetBaseImagePath();
			fileSource = fileSource + src;
			return true;

		}
	}
}
