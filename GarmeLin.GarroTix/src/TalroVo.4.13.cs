/*
 * Upgrades a pattern instance XML document in place by rewriting its parameter, variable,
 * selection and tab elements, resolving names against the knowledge base held in currentModel.
 * Variable elements pass through a fixed sequence of attribute helpers. Each variable's SDT value
 * is then classified as an SDT, a domain, a business-component transaction or an SDT item by model
 * lookups, and names turned into domains are recorded in sdtConvertedToDomain. Print and Excel
 * actions found on selections and tabs are passed to AddStandardMode as Report and Export. Domain
 * references can also be checked, and the check throws on the first domain the model lacks.
 */
using Artech.Architecture.Common.Errors;
using Artech.Packages.Patterns.Custom;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Artech.Genexus.Common;

namespace GarmeLin.GarroTix
{
	using Artech.Architecture.Common.Collections;
	using Artech.Architecture.Common.Objects;
	using Artech.Common.Properties;
	using Artech.Genexus.Common.Objects;
	using Artech.Packages.Patterns;
	using Artech.Packages.Patterns.Objects;

	internal partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Scans every parameter element at any depth and replaces an empty name with two single
		/// quotes. A parameter with no name attribute at all makes Attributes["name"] null, so
		/// reading Value throws a NullReferenceException.
		/// </summary>
		public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
		{
			IEnumerator enumerator = instanceFile.DocumentElement.SelectNodes("//parameter").GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					XmlNode parameterNode = (XmlNode)enumerator.Current;
					if (string.IsNullOrEmpty(parameterNode.Attributes["name"].Value))
					{
						parameterNode.Attributes["name"].Value = "''";
					}
				}
			}
			finally
			{
				// Disposes the enumerator when it implements IDisposable, even if the loop body
				// throws.
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		public void ChangeVariableDefinition(XmlDocument instanceFile)
		{
			// These helpers run before the loop, which depends on their results: the loop reads
			// "SDT" (not "sdt") and writes "basedOn" (not "domain").
			RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");
			RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");
			ConvertNamesToKeys(instanceFile.DocumentElement, "//variables/variable", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
			RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");
			NormalizeAttributeValue(instanceFile.DocumentElement, "//variables/variable", "name");
			NormalizeAttributeValue(instanceFile.DocumentElement, "//variables/variable", "SDT");
			IEnumerator enumerator = instanceFile.DocumentElement.SelectNodes("//variables/variable").GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					XmlNode variableNode = (XmlNode)enumerator.Current;
					// Every variable must carry an SDT attribute by now, or Value throws; an empty
					// value means the variable has no SDT reference and is skipped.
					string value = variableNode.Attributes["SDT"].Value;
					if (value == string.Empty)
					{
						continue;
					}
					// The name is looked up both unqualified and inside the GeneXus.Common module;
					// an unqualified match takes precedence.
					var existingObject = currentModel.GetObjectByName(Jalnora.Genexus.Common.ObjClass.SDT, new QualifiedName(value));
					var objectByName = (KBObject)currentModel.GetObjectByName(Jalnora.Genexus.Common.ObjClass.SDT, new QualifiedName("GeneXus.Common", value));
					if (existingObject != null)
					{
						ConvertNameToKey((XmlElement)variableNode, "SDT", Jalnora.Genexus.Common.ObjClass.SDT);
						SetVariableKind((XmlElement)variableNode, "sdt");
					}
					else if (objectByName != null)
					{
						// Qualifies the name with its module before key conversion, so "Messages"
						// becomes "Messages, GeneXus.Common".
						variableNode.Attributes["SDT"].Value = value + ", GeneXus.Common";
						ConvertNameToKey((XmlElement)variableNode, "SDT", Jalnora.Genexus.Common.ObjClass.SDT);
						SetVariableKind((XmlElement)variableNode, "sdt");
					}
					else if (currentModel.GetObjectByName(Jalnora.Genexus.Common.ObjClass.Domain, new QualifiedName(value)) != null)
					{
						// The name resolved to a domain, so it moves into basedOn; the SDT
						// attribute keeps its old value.
						variableNode.Attributes["basedOn"].Value = value;
						ConvertNameToKey((XmlElement)variableNode, "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
						sdtConvertedToDomain.Add(value);
					}
					else
					{
						// A matching transaction becomes a businessComponent variable only if its
						// idISBUSINESSCOMPONENT property is true; otherwise the node is left as it
						// is.
						Transaction transaction = Transaction.Get(currentModel, new QualifiedName(value));
						if (transaction != null)
						{
							if (((PropertiesObject)transaction).GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
							{
								RenameAttribute((XmlElement)variableNode, "SDT", "transaction");
								ConvertNameToKey((XmlElement)variableNode, "transaction", Jalnora.Genexus.Common.ObjClass.Transaction);
								SetVariableKind((XmlElement)variableNode, "businessComponent");
							}
						}
						else
						{
							// For a dotted name such as "Order.Line", only the first segment
							// "Order" is looked up, while the full "Order.Line" stays as the
							// sdtItem value.
							string[] nameParts = value.Split(new char[] { '.' });
							SDT sdt = SDT.Get(currentModel, new QualifiedName(nameParts[0]));
							SDT commonSdt = SDT.Get(currentModel, new QualifiedName("GeneXus.Common", nameParts[0]));
							// If neither lookup finds an SDT, the variable is left unchanged.
							if (sdt != null)
							{
								RenameAttribute((XmlElement)variableNode, "SDT", "sdtItem");
								SetVariableKind((XmlElement)variableNode, "sdtItem");
							}
							else if (commonSdt != null)
							{
								variableNode.Attributes["SDT"].Value = value + ", GeneXus.Common";
								RenameAttribute((XmlElement)variableNode, "SDT", "sdtItem");
								SetVariableKind((XmlElement)variableNode, "sdtItem");
							}
						}
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			// Runs after the loop so it only sees variables whose basedOn is still empty, filling
			// it from an attribute of the same name.
			FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");
			DeleteWhiteSpaceAtEndOfVariable((XmlElement)instanceFile.DocumentElement, "//variables/variable", "name");
		}

		/// <summary>
		/// Only values that end with a space are changed, but Replace then strips every space, so
		/// "My Var " becomes "MyVar".
		/// </summary>
		public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
		{
			IEnumerator enumerator = documentElement.SelectNodes(xpath).GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					XmlElement xmlElement = (XmlElement)enumerator.Current;
					if (xmlElement.Attributes[property] != null && xmlElement.Attributes[property].Value.EndsWith(" "))
					{
						xmlElement.Attributes[property].Value = xmlElement.Attributes[property].Value.Replace(" ", string.Empty);
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		/// <summary>
		/// Elements with a missing or empty domain attribute are skipped. The first domain the
		/// model cannot find throws an ApplicationException naming the domain and xpath, which
		/// stops the scan.
		/// </summary>
		public void ValidateDomainProperty(XmlElement rootElement, string xpath)
		{
			IEnumerator enumerator = rootElement.SelectNodes(xpath).GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					XmlElement xmlElement = (XmlElement)enumerator.Current;
					if (xmlElement.Attributes["domain"] == null || string.IsNullOrEmpty(xmlElement.Attributes["domain"].Value))
					{
						continue;
					}
					if (Domain.Get(currentModel, new QualifiedName(GetScope(xmlElement.Attributes["domain"].Value))) == null)
					{
						throw new ApplicationException("domain " + xmlElement.Attributes["domain"].Value + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		/// <summary>
		/// An element needs both attributes present, and basedOn must be empty. Otherwise it is
		/// skipped.
		/// </summary>
		public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
		{
			IEnumerator enumerator = rootElement.SelectNodes(xpath).GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					XmlElement xmlElement = (XmlElement)enumerator.Current;
					if (xmlElement.Attributes[nameAttribute] == null || xmlElement.Attributes[basedOnAttribute] == null)
					{
						continue;
					}
					if (!string.IsNullOrEmpty(xmlElement.Attributes[basedOnAttribute].Value))
					{
						continue;
					}
					// The name is trimmed before lookup, so "Price " matches the attribute Price,
					// and the trimmed name is what gets written to basedOn.
					Jalnora.Genexus.Common.Objects.Attribute attribute = Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, xmlElement.Attributes[nameAttribute].Value.Trim());
					if (attribute != null)
					{
						xmlElement.Attributes[basedOnAttribute].Value = xmlElement.Attributes[nameAttribute].Value.Trim();
						ConvertNameToKey(xmlElement, "basedOn", Jalnora.Genexus.Common.ObjClass.Attribute);
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		/// <summary>
		/// Processes selections directly under level first, then every tab of each view. Each node
		/// gets its own modes child.
		/// </summary>
		public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
		{
			IEnumerator enumerator = instanceFile.DocumentElement.SelectNodes("/instance/level/selection").GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					XmlNode node = (XmlNode)enumerator.Current;
					ConvertStandardActionPrintAndExcelToModes(node, false);
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			enumerator = instanceFile.DocumentElement.SelectNodes("/instance/level/view/tabs/tab").GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					XmlNode tabNode = (XmlNode)enumerator.Current;
					// Every tab must have a type attribute, or Value throws. Only "Tabular" sets
					// the flag.
					if (tabNode.Attributes["type"].Value == "Tabular")
					{
						ConvertStandardActionPrintAndExcelToModes(tabNode, true);
					}
					else
					{
						ConvertStandardActionPrintAndExcelToModes(tabNode, false);
					}
				}
			}
			finally
			{
				IDisposable disposable2 = enumerator as IDisposable;
				if (disposable2 != null)
				{
					disposable2.Dispose();
				}
			}
		}

		/// <summary>
		/// Both branches do the same thing: reuse an existing modes child or append a new empty
		/// one, so repeated calls do not duplicate it.
		/// </summary>
		public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
		{
			XmlNode modesNode = null;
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
			// With several Excel or Print actions, the last condition read wins. An action without
			// a condition does not clear an earlier one, and the default is the empty string.
			bool hasExcel = false;
			bool hasPrint = false;
			string printCondition = string.Empty;
			string excelCondition = string.Empty;
			IEnumerator enumerator = objectNode.SelectNodes("actions/action").GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					XmlNode actionNode = (XmlNode)enumerator.Current;
					if (actionNode.Attributes["name"].Value == "Excel")
					{
						hasExcel = true;
						if (actionNode.Attributes["condition"] != null)
						{
							excelCondition = actionNode.Attributes["condition"].Value;
						}
					}
					else
					{
						if (actionNode.Attributes["name"].Value == "Print")
						{
							hasPrint = true;
							if (actionNode.Attributes["condition"] != null)
							{
								printCondition = actionNode.Attributes["condition"].Value;
							}
						}
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			// Called for both modes even when the action was absent, passing the presence flag and
			// condition so AddStandardMode decides what to write.
			AddStandardMode(modesNode, "Report", hasPrint, printCondition);
			AddStandardMode(modesNode, "Export", hasExcel, excelCondition);
		}
	}
}
