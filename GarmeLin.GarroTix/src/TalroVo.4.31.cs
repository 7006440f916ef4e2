/*
 * Rewrites a pattern instance XML document, in place, during import. It renames elements and
 * attributes, turns names into object references, and creates image objects from file paths or
 * URLs. Each public Convert method handles one section: links, parameters, attributes and
 * variables, order attributes, filters or images. Within a method the order of steps matters,
 * because later XPath queries rely on the element names that earlier steps leave in place.
 * PostConversionConvertLink checks the finished links against the current model, and swaps any
 * missing web panel for a dummy reference.
 */
using System;
using System.Xml;

using Artech.Udm.Framework;
using Artech.Udm.Framework.Exceptions;
using Artech.Packages.Patterns;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using GarmeLin.K2B.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using System.IO;
using Artech.Common.Properties;
using LanviRa.Utils;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
		/// <summary>
		/// Adds an attribute named after the mode to modesNode. For example, mode "Insert" with
		/// hasMode false gives Insert="False", and hasMode true gives "&lt;default&gt;". A
		/// non-empty condition also adds InsertCondition with that text, while an empty string adds
		/// nothing more.
		/// </summary>
		public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
		{
			XmlAttribute attModeName;
			XmlAttribute attModeCondition;

			attModeName = modesNode.OwnerDocument.CreateAttribute(mode);
			if (!hasMode)
			{
				attModeName.Value = "False";
			}
			else
			{
				attModeName.Value = "<default>";
			}
			modesNode.Attributes.Append(attModeName);

			if (condition != string.Empty)
			{
				attModeCondition = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
				attModeCondition.Value = condition;
				modesNode.Attributes.Append(attModeCondition);
			}
		}

		/// <summary>
		/// The two renames come last because both XPath queries still use the old parameter and
		/// parameters names. Renaming the parameters container first would leave the parameter
		/// query with nothing to match.
		/// </summary>
		public void ConvertLink(XmlDocument instanceFile)
		{
            PageReplaceAttributeValue(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
            PageReplaceAttributeValue(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");

            PageRenameElement(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
            PageRenameElement(instanceFile.DocumentElement, "//link/parameters", "arguments");
        }

		/// <summary>
		/// Runs once the links are in their converted form and reads each link's webpanel
		/// attribute, so that attribute must be present on every link element.
		/// </summary>
		public void PostConversionConvertLink(XmlDocument instanceFile)
		{
			string msg;
			foreach (XmlElement linkNode in instanceFile.SelectNodes("//link"))
			{
				// The lookup name is the webpanel value with its pattern prefix removed and "H"
				// placed in front.
				if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName("H" + RemoveValidPatternPrefix(linkNode.Attributes["webpanel"].Value.ToString()))) == null)
				{
					msg = "Link to web panel " + linkNode.Attributes["webpanel"].Value.ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
					LogWarning(msg);
					// The error is logged against the link's great-grandparent node, three levels
					// up.
					LogInstanceError(linkNode.ParentNode.ParentNode.ParentNode, msg);
					// The value is swapped for the dummy web panel's reference, so the conversion
					// on the next line still has a value to work with.
					linkNode.Attributes["webpanel"].Value = GetImageReference(_dummyWebPanelObject);
				}
				PageConvertAttributeToReference(linkNode, "webpanel", ObjClass.WebPanel);
			}
			return;
		}

		#region Converion parameter
		/// <summary>
		/// The same three steps run for selection, view and tab parameters, and within each group
		/// the domain-to-basedOn step comes first. The reference conversion and the name
		/// replacement then run over the same parameter nodes.
		/// </summary>
		public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
		{
            PageReplaceAttributeValue(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
            PageConvertAttributeToReference(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
            PageReplaceAttributeValue(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");

            PageReplaceAttributeValue(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
            PageConvertAttributeToReference(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
            PageReplaceAttributeValue(instanceFile.DocumentElement, "//view/parameters/parameter", "name");

            PageReplaceAttributeValue(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
            PageConvertAttributeToReference(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
            PageReplaceAttributeValue(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
        }
        #endregion

        #region Conversion attribute variable
        public void ConvertAttributesAndVariables(XmlDocument instanceFile)
		{
            PageReplaceAttributeValue(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
            PageConvertAttributeToReference(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
            // Elements whose name starts with "&" become variable elements here. The //attribute
            // steps further down therefore skip them and never resolve variables as attributes.
            PageRenameElement(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");

            foreach (XmlNode variableNode in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
            {
                // Strips only the single leading "&", so "&Customer" becomes "Customer".
                if (variableNode.Attributes["name"].Value.StartsWith("&"))
                {
                    variableNode.Attributes["name"].Value = variableNode.Attributes["name"].Value.Substring(1);
                }

                if (variableNode.Attributes["value"] != null)
                {
                    // Empty values are skipped, so onLoadValue is only added when there is text to
                    // copy.
                    if (string.IsNullOrEmpty(variableNode.Attributes["value"].Value))
                        continue;

                    XmlAttribute onLoadValueAttribute = variableNode.OwnerDocument.CreateAttribute("onLoadValue");
                    onLoadValueAttribute.Value = variableNode.Attributes["value"].Value;
                    variableNode.Attributes.Append(onLoadValueAttribute);
                }
            }

            PageReplaceAttributeValue(instanceFile.DocumentElement, "//attribute", "name", "attribute");
            PageConvertAttributeToReference(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
            // Runs after the "&" has been stripped, so it sees the bare variable names.
            FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
        }

		/// <summary>
		/// The rename to attribute must stay last, because the two steps before it select elements
		/// by the name orderAttribute.
		/// </summary>
		public void ConvertOrderAttributes(XmlDocument instanceFile)
		{
            PageReplaceAttributeValue(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
            PageConvertAttributeToReference(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
            PageRenameElement(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
        }
		
		public void ConvertFilters(XmlDocument instanceFile)
		{
			// Each filterAttribute must carry saveState, name and Enable attributes. If one is
			// missing, reading its Value throws a NullReferenceException.
			foreach (XmlNode filterAttributeNode in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
			{
				if (filterAttributeNode.Attributes["saveState"].Value == "<default>")
				{
                    filterAttributeNode.Attributes["saveState"].Value = "True";
                }
				if (filterAttributeNode.Attributes["saveState"].Value == "<defautl>")
				{
                    filterAttributeNode.Attributes["saveState"].Value = "True";
                }

				filterAttributeNode.Attributes["name"].Value = RemoveValidPatternPrefix(filterAttributeNode.Attributes["name"].Value);

				// The test ignores case, so both "False" and "false" add readOnly="True".
				if (filterAttributeNode.Attributes["Enable"].Value.ToLower() == "false")
				{
                    XmlAttribute readOnlyAttribute = filterAttributeNode.OwnerDocument.CreateAttribute("readOnly");
                    readOnlyAttribute.Value = "True";
                    filterAttributeNode.Attributes.Append(readOnlyAttribute);
                }

                ConvertFilterControlInfo(filterAttributeNode);
			}

			PageReplaceAttributeValue(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
			PageConvertAttributeToReference(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);
            // This XPath still names filterAttributes, so it has to run before the rename on the
            // next line.
            FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
            PageRenameElement(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
		}

        /// <summary>
        /// Does nothing when there is no controlInfo child. When there is one, its item value and
        /// description are converted to attribute references.
        /// </summary>
        public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
		{
            XmlElement _controlInfo;
            if (filterAttributeNode.SelectSingleNode("controlInfo") != null)
            {
                _controlInfo = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");

                PageConvertAttributeToReference((XmlElement)_controlInfo, "itemValues", "itemValue");
                PageConvertAttributeToReference(_controlInfo, "itemValue", ObjClass.Attribute);
                PageConvertAttributeToReference(_controlInfo, "itemDescription", ObjClass.Attribute);
            }
        }
        #endregion

        #region Images
        /// <summary>
        /// Takes the image name from the file name without its extension, so "img/logo.gif" gives
        /// "logo". An image that already exists in the model under that name is returned as is.
        /// </summary>
        private Image CreateImage(KBModel model, string src)
		{
			string _imageName;
			Image referencedItem;
			string fileSource;

            _imageName = Path.GetFileNameWithoutExtension(Path.GetFileName(src));
            referencedItem = Image.Get(model, _imageName);
            if (referencedItem != null)
                return referencedItem;

            // When GetFileSource returns false, the image is built from src treated as a URL. When
            // it returns true, the image is built from the resolved file path.
            if (!GetFileSource(model, src, out fileSource))
            {
                referencedItem = Image.CreateFromUrl(model, src);
            }
            else
            {
                referencedItem = Image.CreateFromFile(model, fileSource);
            }
            referencedItem.Name = _imageName;
            // If the name is rejected as invalid, a valid name is built from the type's descriptor
            // and the save is tried once more. A second failure is passed on to the caller.
            try
            {
                referencedItem.Save();
            }
            catch (EntityInvalidNameException)
            {
                KBObjectDescriptor kBObjectDescriptor = KBObjectDescriptor.Get(referencedItem.Type);
                referencedItem.Name = ObjectNameHelper.MakeValidName(kBObjectDescriptor.Name, referencedItem.Name, kBObjectDescriptor);
                referencedItem.Save();
            }
            return referencedItem;
		}

		/// <summary>
		/// Tries candidate paths in order and stops at the first file that exists. The first
		/// candidate is the import base path, and the second is the IMAGE_PATH environment property
		/// plus GetBaseImagePath(). If neither exists, it falls back to instanceBasePath plus
		/// GetBaseImagePath() without checking that the file exists.
		/// </summary>
		private bool GetFileSource(KBModel model, string src, out string fileSource)
		{
			string importPath = GetImportBasePath(model);
			string imgPath;
			string basePath;

			if (!string.IsNullOrEmpty(importPath))
			{
				basePath = Path.GetFullPath(importPath);
				// Adds a trailing separator so that src is joined as a child path. For example,
				// "imp" becomes "imp\" and then "imp\logo.gif".
				if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
					basePath = basePath + Path.DirectorySeparatorChar;
				// When the ConvertingFrom90 design property is true, the search moves up one
				// directory from the import base path.
				if (model.KB.DesignModel.Properties.GetPropertyValue<bool>("ConvertingFrom90"))
				{
					basePath = basePath + "..\\";
				}
				fileSource = basePath + src;
				if (File.Exists(fileSource))
					return true;
			}

			imgPath = model.Environment.Properties.GetPropertyValue<string>("IMAGE_PATH");
			// The IMAGE_PATH candidate is only built when that property returns a non-null value.
			if (imgPath != null)
			{
				imgPath = imgPath + GetBaseImagePath();
				fileSource = imgPath + src;
				if (File.Exists(fileSource))
					return true;
			}

			fileSource = instanceBasePath + GetBaseImagePath();
			fileSource = fileSource + src;
			return true;
		}
        #endregion

        #region Convert Image URL
        /// <summary>
        /// Replaces each non-empty image path on the nodes matched by xpath with a reference to an
        /// image object, creating the image when needed. Nodes whose attribute value is empty are
        /// left unchanged.
        /// </summary>
        public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
        {
            foreach (XmlNode node in documentElement.SelectNodes(xpath))
            {
                try
                {
                    if (node.Attributes[attribute].Value != "")
                    {
                        //create image and insert src into attribute
                        node.Attributes[attribute].Value = GetImageReference(CreateImage(currentModel, node.Attributes[attribute].Value));
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        #endregion
    }
}
