/*
 * Rewrites an XML pattern instance document, using the current knowledge base model to decide how
 * names become references. ChangeVariableDefinition walks every variables/variable element. It
 * renames and normalizes attributes, then resolves each SDT value against SDTs, domains, business
 * component transactions and SDT items. It finishes with FixVariableBasedOnProperty and
 * DeleteWhiteSpaceAtEndOfVariable. ConvertStandardActionPrintAndExcelToModes turns Print and Excel
 * actions of selections and tabs into Report and Export entries under a modes child, and
 * ValidateDomainProperty throws when a domain attribute names no domain in the model.
 */
using System;
using System.Xml;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Extends PatternImportHelper, from which it uses currentModel, sdtConvertedToDomain and the
	/// attribute and reference helper methods.
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
		{
			// Matches parameter elements at any depth and expects each to carry a name attribute;
			// a name that is empty or only whitespace becomes the two-character text ''.
			foreach (XmlNode parameterNode in instanceFile.DocumentElement.SelectNodes("//parameter"))
			{
				if (String.IsNullOrWhiteSpace(parameterNode.Attributes["name"].Value))
				{
					parameterNode.Attributes["name"].Value = "''";
				}
			}
		}


		#region FixVariableDescription
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ChangeVariableDefinition(XmlDocument instanceFile)
		{
			XmlElement rootElement = instanceFile.DocumentElement;

			// domain is renamed to basedOn before ChangeNamesToReferences reads basedOn, and sdt
			// is renamed to SDT before the loop below reads SDT, so this order matters.
			RenameAttributes(rootElement, "//variables/variable", "domain", "basedOn");
			RenameAttributes(rootElement, "//variables/variable", "value", "onStartValue");
			ChangeNamesToReferences(rootElement, "//variables/variable", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
			RenameAttributes(rootElement, "//variables/variable", "sdt", "SDT");
			NormalizeAttributeValues(rootElement, "//variables/variable", "name");
			NormalizeAttributeValues(rootElement, "//variables/variable", "SDT");

			#region Fix sdt attribute
			// For each variable, the first match wins, in this order: an SDT with the plain name,
			// the same SDT in the GeneXus.Common module, a domain, a transaction, and finally the
			// text before the first dot as an SDT.
			foreach (XmlNode node in rootElement.SelectNodes("//variables/variable"))
			{
				XmlElement variable = (XmlElement)node;
				string txtSDTName = (string)node.Attributes["SDT"].Value;
				// Variables with an empty SDT attribute are left untouched.
				if (txtSDTName == string.Empty)
					continue;

				KBObject txtSDT = currentModel.Objects.Get(Jalnora.Genexus.Common.ObjClass.SDT, new QualifiedName(txtSDTName));
				KBObject txtSDTInCommon = currentModel.Objects.Get(Jalnora.Genexus.Common.ObjClass.SDT, new QualifiedName("GeneXus.Common", txtSDTName));
				if (txtSDT != null)
				{
					ChangeNameToReference(variable, "SDT", Jalnora.Genexus.Common.ObjClass.SDT);
					SetVariableType(variable, "sdt");
				}
				else if (txtSDTInCommon != null)
				{
					// The module is appended after a comma, so Customer becomes "Customer,
					// GeneXus.Common" before it is turned into a reference.
					node.Attributes["SDT"].Value = txtSDTName + ", GeneXus.Common";
					ChangeNameToReference(variable, "SDT", Jalnora.Genexus.Common.ObjClass.SDT);
					SetVariableType(variable, "sdt");
				}
				else if (currentModel.Objects.Get(Jalnora.Genexus.Common.ObjClass.Domain, new QualifiedName(txtSDTName)) != null)
				{
					// A name that is a domain rather than an SDT is copied to basedOn and recorded
					// in sdtConvertedToDomain; the SDT attribute keeps its value.
					node.Attributes["basedOn"].Value = txtSDTName;
					ChangeNameToReference(variable, "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
					sdtConvertedToDomain.Add(txtSDTName);
				}
				else
				{
					Transaction txtTRN = Transaction.Get(currentModel, new QualifiedName(txtSDTName));
					if (txtTRN != null)
					{
						// Only transactions whose idISBUSINESSCOMPONENT property is true are
						// converted; any other transaction leaves the variable unchanged.
						if (txtTRN.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
						{
							RenameAttribute(variable, "SDT", "transaction");
							ChangeNameToReference(variable, "transaction", Jalnora.Genexus.Common.ObjClass.Transaction);
							SetVariableType(variable, "businessComponent");
						}
					}
					else
					{
						// For a value such as Customer.Item only Customer is looked up; when no
						// SDT matches in either place, the variable is left as it is.
						string[] possibleBusinesscomponents = txtSDTName.Split('.');
						SDT itemSDT = SDT.Get(currentModel, new QualifiedName(possibleBusinesscomponents[0]));
						SDT itemSDTInCommon = SDT.Get(currentModel, new QualifiedName("GeneXus.Common", possibleBusinesscomponents[0]));
						if (itemSDT != null)
						{
							RenameAttribute(variable, "SDT", "sdtItem");
							SetVariableType(variable, "sdtItem");
						}
						else if (itemSDTInCommon != null)
						{
							node.Attributes["SDT"].Value = txtSDTName + ", GeneXus.Common";
							RenameAttribute(variable, "SDT", "sdtItem");
							SetVariableType(variable, "sdtItem");
						}
					}
				}
			}
			#endregion
			// Runs after the loop, so basedOn values set for domains are already present and only
			// still-blank basedOn attributes can receive an attribute reference.
			FixVariableBasedOnProperty(rootElement, "//variables/variable", "name", "basedOn");
			DeleteWhiteSpaceAtEndOfVariable(rootElement, "//variables/variable", "name");
		}
		#endregion

		#region ConvertWhiteSpaces

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
		{
			foreach (XmlElement node in documentElement.SelectNodes(xpath))
			{
				// When the value ends with a space, Replace removes every space in it, so "a b "
				// becomes "ab".
				if (node.Attributes[property] != null && node.Attributes[property].Value.EndsWith(" "))
				{
					node.Attributes[property].Value = node.Attributes[property].Value.Replace(" ", string.Empty);
				}
			}
		}

		#endregion


		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ValidateDomainProperty(XmlElement rootElement, string xpath)
		{
			foreach (XmlElement node in rootElement.SelectNodes(xpath))
			{
				if (node.Attributes["domain"] != null)
				{
					// Blank domains pass. Otherwise the name goes through
					// ConvertToProperObjectName and is looked up, and a missing domain aborts with
					// an exception naming the value and the XPath.
					if (!String.IsNullOrWhiteSpace((string)node.Attributes["domain"].Value))
					{
						Jalnora.Genexus.Common.Objects.Domain txtDomainName = Jalnora.Genexus.Common.Objects.Domain.Get(this.currentModel, new QualifiedName(ConvertToProperObjectName(node.Attributes["domain"].Value)));
						if (txtDomainName == null)
						    throw new ApplicationException("domain " + node.Attributes["domain"].Value + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
					}
				}
			}

		}

		#region FixvariableValueProperty

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
		{
			foreach (XmlElement node in rootElement.SelectNodes(xpath))
			{
				if (node.Attributes[nameAttribute] != null)
				{
					// Only an existing but blank basedOn is filled. If the variable name, after
					// TryGetVariableNameWithoutAmppersandAtTheStart, matches an attribute in the
					// model, that name is stored and turned into an attribute reference.
					if (node.Attributes[basedOnAttribute] != null && String.IsNullOrWhiteSpace((string)node.Attributes[basedOnAttribute].Value))
					{
						if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, TryGetVariableNameWithoutAmppersandAtTheStart(node.Attributes[nameAttribute].Value)) != null)
						{
							node.Attributes[basedOnAttribute].Value = TryGetVariableNameWithoutAmppersandAtTheStart(node.Attributes[nameAttribute].Value);
							ChangeNameToReference(node, "basedOn", Jalnora.Genexus.Common.ObjClass.Attribute);
						}
					}
				}

			}
		}

		#endregion

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
		{
			// Selections are always handled as non-tabular; tabs pass true only when their type
			// attribute is exactly Tabular.
			foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("/instance/level/selection"))
			{
				ConvertStandardActionPrintAndExcelToModes(node, false);
			}

			foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("/instance/level/view/tabs/tab"))
			{
				var isTabular = node.Attributes["type"].Value.Equals("Tabular");

				if (isTabular)
				{
					ConvertStandardActionPrintAndExcelToModes(node, true);
				}
				else
					ConvertStandardActionPrintAndExcelToModes(node, false);
			}

		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
		{
			// In either branch an existing modes child is reused or a new empty one is appended,
			// so modes is never null below.
			var modes = (XmlNode)null;

			if (isTabular)
			{
				modes = objectNode.SelectSingleNode("modes");
				if (modes == null)
				{
					modes = objectNode.OwnerDocument.CreateElement("modes");
					objectNode.AppendChild(modes);
				}
			}
			else
			{
				modes = objectNode.SelectSingleNode("modes");
				if (modes == null)
				{
					modes = objectNode.OwnerDocument.CreateElement("modes");
					objectNode.AppendChild(modes);
				}
			}

			var excel = false;
			var print = false;
			var printCondition = string.Empty;
			var excelCondition = string.Empty;

			// With several Excel or Print actions, the last condition found wins, and a later
			// action without a condition keeps the earlier value.
			foreach (XmlNode action in objectNode.SelectNodes("actions/action"))
			{
				if (action.Attributes["name"].Value.Equals("Excel"))
				{
					excel = true;
					if (action.Attributes["condition"] != null)
						excelCondition = action.Attributes["condition"].Value;
				}
				if (action.Attributes["name"].Value.Equals("Print"))
				{
					print = true;
					if (action.Attributes["condition"] != null)
						printCondition = action.Attributes["condition"].Value;
				}
			}

			// Both modes are always passed on, with a false flag and an empty condition when the
			// matching action was absent.
			AddStandardMode(modes, "Report", print, printCondition);
			AddStandardMode(modes, "Export", excel, excelCondition);
		}
	}
}
