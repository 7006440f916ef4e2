/*
 * Rewrites a pattern instance XML document in place during an import: parameter names are
 * adjusted, variable definitions are renamed and retyped by looking them up as SDTs, domains,
 * transactions and attributes in the current model, and Print/Excel actions become Report/Export
 * modes. Each public method is a separate pass over the same XmlDocument. ChangeVariableDefinition
 * runs its own ordered sequence of attribute renames, deletions, a per-variable type-resolution
 * loop and two cleanup passes. The model used for lookups and the list of SDT names resolved as
 * domains are inherited from the base helper.
 */
using System;
using System.Linq;
using System.Xml;

using System.Runtime.CompilerServices;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Common.Performance;
using Artech.Architecture.Common.Model.Resolvers;
using Artech.Udm.Framework;
using Artech.Common.Framework;
using Artech.Genexus.Common;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Services;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Helpers;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Helpers.If_Helpers;
using Artech.Packages.Patterns;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Helpers.IO;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using GarmeLin.K2B.Common;
using GarmeLin.K2B.Common.Utilities;
using Jalnora.SELDAZO.Common.Model;
using Jalnora.SELDAZO.Common.Parsers;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)] 
		public void ReplaceTrnNodeWithK2BTrnNode(System.Xml.XmlDocument instanceFile) 
		{ 
			foreach (System.Xml.XmlNode node in instanceFile.SelectNodes("//parameter")) 
			{ 
				// The check needs "TrnMode." with the dot, but Replace rewrites every "TrnMode" in
				// the name, so "TrnMode.Insert" becomes "K2BTrnMode.Insert".
				if (node.Attributes["name"].InnerText.Contains("TrnMode.")) 
				{ 
					node.Attributes["name"].InnerText = node.Attributes["name"].InnerText.Replace("TrnMode", "K2BTrnMode");
				} 
			} 
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)] 
		public void ReplaceEmptyValueParametersWithEmptyString(System.Xml.XmlDocument instanceFile) 
		{ 
			foreach (System.Xml.XmlNode node in instanceFile.SelectNodes("//parameter")) 
			{ 
				// A blank or whitespace-only name becomes the two-character text '' rather than
				// staying empty.
				if (string.IsNullOrWhiteSpace(node.Attributes["name"].InnerText)) 
				{ 
					node.Attributes["name"].InnerText = "''";
				} 
			} 
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)] 
		public void ChangeVariableDefinition(System.Xml.XmlDocument instanceFile) 
		{ 
			this.RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");
			this.RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");
			this.RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
			this.RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");
			this.DeleteLocalVariablesWithNameEmpty(instanceFile.DocumentElement, "//variables/variable", "name");
			this.DeleteLocalVariablesWithNameEmpty(instanceFile.DocumentElement, "//variables/variable", "SDT");
			
			// Each variable is resolved in a fixed order: a model SDT first, then a GeneXus.Common
			// SDT, then a domain, then a transaction. Only if none of these match is the first
			// dot-separated segment tried as an SDT.
			foreach (System.Xml.XmlNode variable in instanceFile.DocumentElement.SelectNodes("//variables/variable")) 
			{ 
				string sdtFullName = ((string)(variable.Attributes["SDT"].Value)); 
				
				if ((sdtFullName != string.Empty)) 
				{ 
					Jalnora.Architecture.Common.Objects.KBObject kbObject = currentModel.Objects.Get(Jalnora.Genexus.Common.ObjClass.SDT, new QualifiedName(sdtFullName)); 
					// Both lookups always run, even when the first one already found the SDT.
					Jalnora.Architecture.Common.Objects.KBObject gxCommonObject = currentModel.Objects.Get(Jalnora.Genexus.Common.ObjClass.SDT, new QualifiedName("GeneXus.Common", sdtFullName)); 
					if (kbObject != null) 
					{ 
						this.ReplaceStringAttributeValue(((System.Xml.XmlElement)(variable)), "SDT", Jalnora.Genexus.Common.ObjClass.SDT); 
						this.RemovePropertyFromNode(((System.Xml.XmlElement)(variable)), "sdt"); 
					} 
					else if (gxCommonObject != null) 
					{ 
						// The module qualifier is appended as a suffix, e.g. "Messages" becomes
						// "Messages, GeneXus.Common".
						variable.Attributes["SDT"].Value = (sdtFullName + ", GeneXus.Common"); 
						this.ReplaceStringAttributeValue(((System.Xml.XmlElement)(variable)), "SDT", Jalnora.Genexus.Common.ObjClass.SDT); 
						this.RemovePropertyFromNode(((System.Xml.XmlElement)(variable)), "sdt"); 
					} 
					else if (currentModel.Objects.Get<Jalnora.Genexus.Common.Objects.Domain>(new QualifiedName(sdtFullName)) != null) 
					{ 
						variable.Attributes["basedOn"].Value = sdtFullName;
						this.ReplaceStringAttributeValue(((System.Xml.XmlElement)(variable)), "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
						// Records the name so later steps can tell that this SDT reference was
						// turned into a domain.
						sdtConvertedToDomain.Add(sdtFullName); 
					} 
					else 
					{ 
						Jalnora.Genexus.Common.Objects.Transaction trnObj = currentModel.Objects.Get<Jalnora.Genexus.Common.Objects.Transaction>(new QualifiedName(sdtFullName)); 
						if (trnObj != null) 
						{ 
							// Only transactions marked as business components get the transaction
							// type; other transactions leave the variable unchanged.
							if (trnObj.GetPropertyValue<bool>("idISBUSINESSCOMPONENT")) 
							{ 
								this.ExistsNodeWithProperty(((System.Xml.XmlElement)(variable)), "SDT", "transaction"); 
								this.ReplaceStringAttributeValue(((System.Xml.XmlElement)(variable)), "transaction", Jalnora.Genexus.Common.ObjClass.Transaction); 
								this.RemovePropertyFromNode(((System.Xml.XmlElement)(variable)), "businessComponent"); 
							} 
						} 
						else 
						{ 
							// Checks if the SDT was created in the Knowledge Base. If not, then considers that it is "GeneXus.Common". 
							string[] fullNameArray = sdtFullName.Split('.'); 
							// For "Customer.Item" only "Customer" is looked up, so an item path
							// inside an existing SDT still resolves.
							SDT kbSdt = currentModel.Objects.Get<SDT>(new QualifiedName(fullNameArray[0])); 
							SDT gxCommonSdt = currentModel.Objects.Get<SDT>(new QualifiedName("GeneXus.Common", fullNameArray[0])); 
							// if the SDT has namespace and is stored in the knowledge base, then the Type attribute doesn't need to be updated. 
							if (kbSdt != null) 
							{ 
								this.ExistsNodeWithProperty(((System.Xml.XmlElement)(variable)), "SDT", "sdtItem"); 
								this.RemovePropertyFromNode(((System.Xml.XmlElement)(variable)), "sdtItem"); 
							} 
							else if (gxCommonSdt != null) 
							{ 
								variable.Attributes["SDT"].Value = (sdtFullName + ", GeneXus.Common"); 
								this.ExistsNodeWithProperty(((System.Xml.XmlElement)(variable)), "SDT", "sdtItem"); 
								this.RemovePropertyFromNode(((System.Xml.XmlElement)(variable)), "sdtItem"); 
							} 
						} 
					} 
				} 
			} 
			// These passes run after the loop: blank basedOn values are filled from matching
			// attributes while names still hold any trailing spaces, and only then are the names
			// trimmed.
			this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn"); 
			this.DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
		} 
		
		[MethodImpl(MethodImplOptions.NoInlining)] 
		public void DeleteWhiteSpaceAtEndOfVariable(System.Xml.XmlElement documentElement, string xpath, string property) 
		{ 
			var variables = documentElement.SelectNodes(xpath); 
			foreach (System.Xml.XmlElement var in variables) 
			{ 
				// The attribute may be missing, so it is checked for null before its value is
				// read.
				if (((var.Attributes[property] != null) && var.Attributes[property].Value.EndsWith(" ")))
				{
					// Once the value ends in a space, every space in it is removed, not only the
					// last one, e.g. "My Var " becomes "MyVar".
					var.Attributes[property].Value = var.Attributes[property].Value.Replace(" ", string.Empty);
				}
			} 
		} 
		
		[MethodImpl(MethodImplOptions.NoInlining)] 
		public void ValidateDomainProperty(System.Xml.XmlElement rootElement, string xpath) 
		{ 
			var variables = rootElement.SelectNodes(xpath); 
			foreach (System.Xml.XmlElement var in variables) 
			{ 
				// Only validates and changes nothing. Variables with no domain or a blank domain
				// are skipped, and the first unknown domain throws, naming the domain and the
				// XPath.
				if ((var.Attributes["domain"] != null) && !string.IsNullOrWhiteSpace(var.Attributes["domain"].Value))
				{
					QualifiedName domainFullName = new QualifiedName(this.GetDomainQualifiedName(var.Attributes["domain"].Value));
					
					Jalnora.Genexus.Common.Objects.Domain variableDomain = currentModel.Objects.Get<Jalnora.Genexus.Common.Objects.Domain>(domainFullName);
					if (variableDomain == null)
					{
						throw new ApplicationException("domain " + var.Attributes["domain"].Value + " does not exist in knowledge base. OldInstanceXPath =" +xpath);
					}
				}
			} 
		} 
		
		[MethodImpl(MethodImplOptions.NoInlining)] 
		public void FixVariableBasedOnProperty(System.Xml.XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute) 
		{ 
			var variables = rootElement.SelectNodes(xpath); 
			foreach (System.Xml.XmlElement variable in variables) 
			{ 
				// Acts only when both attributes exist and basedOn is blank, so an explicit
				// basedOn value is never overwritten.
				if ((((variable.Attributes[nameAttribute] != null) && (variable.Attributes[basedOnAttribute] != null)) && string.IsNullOrWhiteSpace(variable.Attributes[basedOnAttribute].Value)))
				{ 
					// A type name is derived from the variable name, and basedOn is set only if an
					// Attribute of that name exists in the model. Otherwise basedOn stays blank.
					if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, GXtypeInfo.GetVariableType(variable.Attributes[nameAttribute].Value)) != null) 
					{ 
						variable.Attributes[basedOnAttribute].Value = GXtypeInfo.GetVariableType(variable.Attributes[nameAttribute].Value);
						this.ReplaceStringAttributeValue(variable, "basedOn", Jalnora.Genexus.Common.ObjClass.Attribute);
					} 
				} 
			} 
		} 
		
		[MethodImpl(MethodImplOptions.NoInlining
		)] 
		public void ConvertStandardActionPrintAndExcelToModes(System.Xml.XmlDocument instanceFile)
		{
			// convert standard actions Print and Excel, to Reporting modes with export optoins (of the original report objec).
			foreach (System.Xml.XmlNode node in instanceFile.SelectNodes("/instance/level/selection"))
			{
				// Selection nodes are always handled as non-tabular.
				ConvertStandardActionPrintAndExcelToModes(node, false);
			}
			foreach (System.Xml.XmlNode tabNode in instanceFile.SelectNodes("/instance/level/view/tabs/tab"))
			{
				// The comparison is exact and case-sensitive, so only type "Tabular" takes the
				// tabular path.
				if (tabNode.Attributes["type"].InnerText.ToString() == "Tabular")
				{
					ConvertStandardActionPrintAndExcelToModes(tabNode, true);
					continue;
				}
				// non tabular tabs
				ConvertStandardActionPrintAndExcelToModes(tabNode, false);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertStandardActionPrintAndExcelToModes(System.Xml.XmlNode objectNode, bool isTabular)
		{
			// add the modes node not exists
			System.Xml.XmlNode modesNode = null;

			if (isTabular)
			{
				// Lookups are relative to this node, so only a direct "modes" child counts; if
				// none exists, an empty "modes" node is appended here.
				modesNode = (System.Xml.XmlNode)objectNode.SelectSingleNode("modes");

				if (modesNode == null)
				{
					modesNode = objectNode.OwnerDocument.CreateElement("modes");
					objectNode.AppendChild(modesNode);
				}
			}
			else
			{
				// Non-tabular nodes are handled the same way: a direct "modes" child is reused, or
				// an empty one is appended.
				modesNode = (System.Xml.XmlNode)objectNode.SelectSingleNode("modes");

				if (modesNode == null)
				{
					modesNode = objectNode.OwnerDocument.CreateElement("modes");
					objectNode.AppendChild(modesNode);
				}
			}

			// check if print action exists
			bool reportMode = false;
			// These defaults mean that when no Print action exists, AddStandardMode receives false
			// and an empty condition.
			string reportModeCondition = string.Empty;

			bool exportMode = false;
			string exportModeCondition = string.Empty;

			// Only direct "actions/action" children of this node are read. If Print appears twice,
			// a later condition overwrites an earlier one, but a later Print without a condition
			// keeps the earlier condition.
			foreach (System.Xml.XmlNode node in objectNode.SelectNodes("actions/action"))
			{
				if ((node.Attributes["name"].InnerText.ToString() == "Print"))
				{
					reportMode = true;
					if (node.Attributes["condition"] != null)
					{
						reportModeCondition = node.Attributes["condition"].InnerText.ToString();
					}
				}
				else if (node.Attributes["name"].InnerText.ToString() == "Excel")
				{
					exportMode = true;
					if (node.Attributes["condition"] != null)
					{
						exportModeCondition = node.Attributes["condition"].InnerText.ToString();
					}
				}
			}

			// add the report mode
			AddStandardMode(modesNode, "Report", reportMode, reportModeCondition);
			// Both modes are always passed on, whether or not the matching action was found, so
			// AddStandardMode decides from the flag what to add to the modes node.
			AddStandardMode(modesNode, "Export", exportMode, exportModeCondition);

		}
	}
}
