/*
 * Rewrites a pattern instance XML document in place into a newer layout. It folds Print and Excel
 * actions into a modes element, and it renames link, selection, view, tab, attribute, order and
 * filter nodes and attributes. Names and domain or attribute references are converted with shared
 * helpers such as ConvertNames and ConvertReferences. Many steps select nodes by their old names,
 * so each method renames parent elements only after the steps that still need them.
 * PostConversionConvertLink also checks link targets against the current model.
 */
using System;
using System.Collections;
using System.Xml;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Objects;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Reuses the object's modes element or appends a new one. It then records whether any
		/// Print or Excel action exists, keeping the condition of the last matching action of each
		/// kind.
		/// </summary>
		public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
		{
			XmlNode modesNode;
			bool report;
			bool hasExcel;
			string reportCondition;
			string excelCondition;

			if (isTabular)
			{
				modesNode = objectNode.SelectSingleNode("modes");
				if (modesNode == null)
				{
					modesNode = objectNode.OwnerDocument.CreateElement("modes");
					objectNode.AppendChild(modesNode);
				}
			}
			else
			{
				modesNode = objectNode.SelectSingleNode("modes");
				if (modesNode == null)
				{
					modesNode = objectNode.OwnerDocument.CreateElement("modes");
					objectNode.AppendChild(modesNode);
				}
			}

			reportCondition = string.Empty;
			excelCondition = string.Empty;
			report = false;
			hasExcel = false;

			// The enumerator is walked by hand and disposed in the finally block, which matches
			// what a foreach loop would do.
			IEnumerator actionsEnumerator = objectNode.SelectNodes("actions/action").GetEnumerator();

			try
			{
				while (actionsEnumerator.MoveNext())
				{
					XmlNode action = (XmlNode)actionsEnumerator.Current;
					if (action.Attributes["name"].Value == "Excel")
					{
						hasExcel = true;
						if (action.Attributes["condition"] != null)
						{
							excelCondition = action.Attributes["condition"].Value;
						}
					}

					if (action.Attributes["name"].Value == "Print")
					{
						report = true;
						if (action.Attributes["condition"] != null)
						{
							reportCondition = action.Attributes["condition"].Value;
						}
					}
				}
			}
			finally
			{
				IDisposable disposable = actionsEnumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			// For example, a single Print action with condition "X" and no Excel action gives
			// Report="<default>" ReportCondition="X" Export="False".
			AddStandardMode(modesNode, "Report", report, reportCondition);
			AddStandardMode(modesNode, "Export", hasExcel, excelCondition);
		}


		/// <summary>
		/// Writes the mode flag as "&lt;default&gt;" when the action was found and as "False"
		/// otherwise. XmlAttributeCollection.Append replaces an attribute of the same name, so
		/// calling this again for a mode overwrites the earlier value.
		/// </summary>
		public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
		{
			XmlAttribute modeNode;

			modeNode = modesNode.OwnerDocument.CreateAttribute(mode);
			if (hasMode)
			{
				modeNode.Value = "<default>";
			}
			else
			{
				modeNode.Value = "False";
			}

			modesNode.Attributes.Append(modeNode);

			// An empty condition adds no Condition attribute at all.
			if (condition != string.Empty)
			{
				XmlAttribute conditionAttribute = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
				conditionAttribute.Value = condition;
				modesNode.Attributes.Append(conditionAttribute);
			}
		}

		/// <summary>
		/// Names are converted while the attribute is still called name, then the attribute becomes
		/// value. The parameter elements are renamed before their parameters parent, because the
		/// earlier paths still select through parameters.
		/// </summary>
		public void ConvertLink(XmlDocument instanceFile)
		{
			ConvertNames(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
			RenameAttribute(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
			RenameElement(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
			RenameElement(instanceFile.DocumentElement, "//link/parameters", "arguments");
		}

		/// <summary>
		/// Looks up each link's web panel as "H" plus the converted name. When the panel is
		/// missing, a warning is logged and an error is recorded on the node three levels above the
		/// link. The webpanel is then pointed at the dummy web panel, so ConvertReference still
		/// resolves to an existing object.
		/// </summary>
		public void PostConversionConvertLink(XmlDocument instanceFile)
		{
			string message;

			foreach (XmlElement instanceElement in instanceFile.SelectNodes("//link"))
			{
				if (currentModel.GetObject(ObjClass.WebPanel, new QualifiedName("H" + ConvertName(instanceElement.Attributes["webpanel"].Value.ToString()))) == null)
				{
					message = "Link to web panel " + instanceElement.Attributes["webpanel"].Value.ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
					LogWarning(message);
					LogInstanceError(instanceElement.ParentNode.ParentNode.ParentNode, message);
					instanceElement.Attributes["webpanel"].Value = _dummyWebPanelObject.FullyQualifiedName;
				}
				ConvertReference(instanceElement, "webpanel", ObjClass.WebPanel);
			}
		}

		/// <summary>
		/// The same three steps run for each parameter container. Domain becomes basedOn first, so
		/// the reference conversion finds basedOn.
		/// </summary>
		public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
		{
			RenameAttribute(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
			ConvertReferences(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
			ConvertNames(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");

			RenameAttribute(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
			ConvertReferences(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
			ConvertNames(instanceFile.DocumentElement, "//view/parameters/parameter", "name");

			RenameAttribute(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
			ConvertReferences(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
			ConvertNames(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
		}

		/// <summary>
		/// Elements whose name starts with "&amp;" become variable elements, lose the leading
		/// "&amp;" and copy a non-empty value into onLoadValue. For example, attribute
		/// name="&amp;Count" value="0" becomes variable name="Count" value="0" onLoadValue="0".
		/// </summary>
		public void ConvertAttributesAndVariables(XmlDocument instanceFile)
		{
			RenameAttribute(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
			ConvertReferences(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
			RenameElement(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");

			foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
			{
				if (node.Attributes["name"].Value.StartsWith("&"))
				{
					node.Attributes["name"].Value = node.Attributes["name"].Value.Substring(1);
				}

				if (node.Attributes["value"] != null && !string.IsNullOrEmpty(node.Attributes["value"].Value))
				{
					XmlAttribute onLoadValue = node.OwnerDocument.CreateAttribute("onLoadValue");
					onLoadValue.Value = node.Attributes["value"].Value;
					node.Attributes.Append(onLoadValue);
				}
			}

			// Variables are already renamed at this point, so only real attributes get their name
			// moved to attribute and converted as attribute references.
			RenameAttribute(instanceFile.DocumentElement, "//attribute", "name", "attribute");
			ConvertReferences(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
		}

		public void ConvertOrderAttributes(XmlDocument instanceFile)
		{
			RenameAttribute(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
			ConvertReferences(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
			RenameElement(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
		}

		public void ConvertFilters(XmlDocument instanceFile)
		{
			// Each filter attribute gets saveState "True" when the value is either default marker.
			// Its name is converted, and an Enable value of "false" in any case adds
			// readOnly="True".
			foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
			{
				if (node.Attributes["saveState"].Value == "<default>")
				{
					node.Attributes["saveState"].Value = "True";
				}

				if (node.Attributes["saveState"].Value == "<defautl>")
				{
					node.Attributes["saveState"].Value = "True";
				}

				node.Attributes["name"].Value = ConvertName(node.Attributes["name"].Value);

				if (node.Attributes["Enable"].Value.ToLower() == "false")
				{
					XmlAttribute readOnly = node.OwnerDocument.CreateAttribute("readOnly");
					readOnly.Value = "True";
					node.Attributes.Append(readOnly);
				}

				ConvertFilterControlInfo(node);
			}

			// The basedOn fix selects through filterAttributes, so it must run before that element
			// is renamed to attributes.
			RenameAttribute(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
			ConvertReferences(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
			RenameElement(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
		}

		/// <summary>
		/// Does nothing when there is no controlInfo child. Otherwise itemValues is renamed to
		/// itemValue first, so both item attributes are converted as attribute references.
		/// </summary>
		public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
		{
			if (filterAttributeNode.SelectSingleNode("controlInfo") != null)
			{
				XmlElement controlInfo = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
				RenameAttribute(controlInfo, "itemValues", "itemValue");
				ConvertReference(controlInfo, "itemValue", ObjClass.Attribute);
				ConvertReference(controlInfo, "itemDescription", ObjClass.Attribute);
			}
		}
	}
}
