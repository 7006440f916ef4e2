/*
 * Rewrites an imported pattern instance XML document in place so that its parameters and variable
 * definitions fit the current model. Parameter names are renamed or filled in. Variable attributes
 * are renamed and turned into references to domains, SDTs, business-component transactions or
 * attributes found through currentModel. Print and Excel standard actions are converted per
 * selection and per tab. Each method walks XPath matches and edits attributes directly. The steps
 * in ChangeVariableDefinition must run in order, because later lookups read attributes that
 * earlier renames create.
 */
using System;
using System.Xml;
using System.Runtime.CompilerServices;
using Artech.Architecture.UI.Framework;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common.Types.Transform;
using Jalnora.SELDAZO.Common.Helpers;
using System.Xml.XPath;
using Artech.GXplorer;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using System.Windows.Forms;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Expressions.Dependencies;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Packages.Patterns.Custom.MasterDetail;
using Artech.Packages.Patterns.Custom.MultiData;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Parts.Delegated;
using Artech.Genexus.Common.Parts.Layout;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
		{
			// The XPath "//parameter" matches parameter elements at any depth, not only direct
			// children of the root.
			foreach (XmlNode interfaceNode in instanceFile.DocumentElement.SelectNodes("//parameter"))
			{
                if (interfaceNode.Attributes["name"].Value.StartsWith("TrnMode."))
				{
                    // Only names that start with "TrnMode." are changed, and Replace rewrites
                    // every occurrence, so "TrnMode.Insert" becomes "K2BTrnMode.Insert".
                    interfaceNode.Attributes["name"].Value = interfaceNode.Attributes["name"].Value.Replace("TrnMode", "K2BTrnMode");
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
		{
			foreach (XmlNode interfaceNode in instanceFile.DocumentElement.SelectNodes("//parameter"))
			{
				if (string.IsNullOrEmpty(interfaceNode.Attributes["name"].Value))
				{
					// An empty name becomes two single quotes, which reads as an empty string
					// literal in the parameter expression.
					interfaceNode.Attributes["name"].Value = "''";
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ChangeVariableDefinition(XmlDocument instanceFile)
		{
			// The domain attribute is renamed to basedOn before the reference conversion below, so
			// that the conversion finds it under its new name.
			RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");
			RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");
			ConvertAttributeToReference(instanceFile.DocumentElement, "//variables/variable", "basedOn", ObjClass.Domain);
			RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");
			FixAttributeValue(instanceFile.DocumentElement, "//variables/variable", "name");
			FixAttributeValue(instanceFile.DocumentElement, "//variables/variable", "SDT");

			foreach (XmlElement DAOvariableNode in instanceFile.DocumentElement.SelectNodes("//variables/variable"))
			{
				var SDTname = DAOvariableNode.Attributes["SDT"].Value;

				string[] splitSDT;

				if (SDTname == string.Empty)
				{
					continue;
				}

				// Lookups are tried in order and the first hit wins: an SDT by plain name, an SDT
				// in GeneXus.Common, a domain, a transaction, then an SDT item by its first dotted
				// segment.
				if (currentModel.GetObjectFromQualifiedName(ObjClass.SDT, new QualifiedName(SDTname)) != null)
				{
					ConvertAttributeToReference(DAOvariableNode, "SDT", ObjClass.SDT);
					SetVariableType(DAOvariableNode, "sdt");
				}
				else if (currentModel.GetObjectFromQualifiedName(ObjClass.SDT, new QualifiedName("GeneXus.Common", SDTname)) != null)
				{
					// The module is appended before conversion, so "Messages" becomes "Messages,
					// GeneXus.Common" and resolves in that module.
					DAOvariableNode.Attributes["SDT"].Value = SDTname + ", GeneXus.Common";
					ConvertAttributeToReference(DAOvariableNode, "SDT", ObjClass.SDT);
					SetVariableType(DAOvariableNode, "sdt");
				}
				else if (currentModel.GetObjectFromQualifiedName(ObjClass.Domain, new QualifiedName(SDTname)) != null)
				{
					// When the name is a domain, basedOn takes the name and the SDT attribute is
					// left as it is. The name is also recorded in sdtConvertedToDomain.
					DAOvariableNode.Attributes["basedOn"].Value = SDTname;
					ConvertAttributeToReference(DAOvariableNode, "basedOn", ObjClass.Domain);
					sdtConvertedToDomain.Add(SDTname);
				}
				else
				{
					Jalnora.Genexus.Common.Objects.Transaction trn = Jalnora.Genexus.Common.Objects.Transaction.Get(currentModel, new QualifiedName(SDTname));
					if (trn != null)
					{
						// Only business-component transactions are converted. A transaction
						// without that property leaves the variable unchanged.
						if (trn.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
						{
							RenameAttribute(DAOvariableNode, "SDT", "transaction");
							ConvertAttributeToReference(DAOvariableNode, "transaction", ObjClass.Transaction);
							SetVariableType(DAOvariableNode, "businessComponent");
						}
					}
					else
					{
						// For example, "Customer.Item" yields "Customer". If that SDT exists, the
						// attribute is renamed to sdtItem and keeps the full dotted value, with no
						// reference conversion.
						splitSDT = SDTname.Split('.');
						if (Jalnora.Genexus.Common.Objects.SDT.Get(currentModel, new QualifiedName(splitSDT[0])) != null)
						{
							RenameAttribute(DAOvariableNode, "SDT", "sdtItem");
							SetVariableType(DAOvariableNode, "sdtItem");
						}
						else if (Jalnora.Genexus.Common.Objects.SDT.Get(currentModel, new QualifiedName("GeneXus.Common", splitSDT[0])) != null)
						{
							DAOvariableNode.Attributes["SDT"].Value = SDTname + ", GeneXus.Common";
							RenameAttribute(DAOvariableNode, "SDT", "sdtItem");
							SetVariableType(DAOvariableNode, "sdtItem");
						}
					}
				}
			}

			// This runs after the loop so that it only sees variables whose basedOn is still empty
			// after the SDT and domain handling.
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");
			// Cleanup of names runs last, after every lookup that reads the name.
			DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
		{
			foreach (XmlElement oldVariableNode in documentElement.SelectNodes(xpath))
			{
				if (oldVariableNode.Attributes[property] == null || !oldVariableNode.Attributes[property].Value.EndsWith(" "))
				{
					continue;
				}
				// Replace removes every space in the value, not only trailing ones, so "My Var "
				// becomes "MyVar".
				oldVariableNode.Attributes[property].Value = oldVariableNode.Attributes[property].Value.Replace(" ", string.Empty);
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ValidateDomainProperty(XmlElement rootElement, string xpath)
		{
			foreach (XmlElement oldVariableNode in rootElement.SelectNodes(xpath))
			{
                if (oldVariableNode.Attributes["domain"] == null)
                {
                    continue;
                }
                if (!String.IsNullOrEmpty(oldVariableNode.Attributes["domain"].Value))
                {
                    // The domain name is mapped through getNewSTDName before the lookup. The first
                    // missing domain throws and stops the walk, and the document is never modified
                    // here.
                    if (currentModel.GetObjectFromQualifiedName(new QualifiedName(this.getNewSTDName(oldVariableNode.Attributes["domain"].Value))) == null)
                    {
                        throw new ApplicationException("domain " + oldVariableNode.Attributes["domain"].Value + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
                    }
                }
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
		{
			foreach (XmlElement varElement in rootElement.SelectNodes(xpath))
			{
				if (varElement.Attributes[nameAttribute] == null || varElement.Attributes[basedOnAttribute] == null)
				{
					continue;
				}
				// Only empty basedOn values are filled, so an explicit domain set earlier is kept.
				if (!String.IsNullOrEmpty(varElement.Attributes[basedOnAttribute].Value))
				{
					continue;
				}
				// A name whose mapped form matches a model object becomes an attribute reference
				// in basedOn.
				if (currentModel.GetObjectFromNameAndPrefix(this.getNewSTDName(varElement.Attributes[nameAttribute].Value)) != null)
				{
					varElement.Attributes[basedOnAttribute].Value = this.getNewSTDName(varElement.Attributes[nameAttribute].Value);
					this.ConvertAttributeToReference(varElement, "basedOn", ObjClass.Attribute);
				}
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
		{
			// Selections are always converted with false. Tabs pass true only when their type
			// contains "Tabular".
			foreach (XmlNode eventNode in instanceFile.DocumentElement.SelectNodes("/instance/level/selection"))
			{
				this.ConvertStandardActionPrintAndExcelToModes(eventNode, false);
			}

			foreach (XmlNode eventNode in instanceFile.DocumentElement.SelectNodes("/instance/level/view/tabs/tab"))
			{
				if (eventNode.Attributes["type"].Value.Contains("Tabular"))
				{
					this.ConvertStandardActionPrintAndExcelToModes(eventNode, true);
				}
				else
				{
					this.ConvertStandardActionPrintAndExcelToModes(eventNode, false);
				}
			}
		}
	}
}
