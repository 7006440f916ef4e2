/*
 * Rewrites an imported pattern instance XML document in place so that its parameters and variables
 * point at objects that exist in the current model. The parameter passes rename names that start
 * with TrnMode and put a quoted empty literal in place of empty names. ChangeVariableDefinition
 * runs a fixed chain of attribute renames, link checks and reference-name updates, then resolves
 * each variable's SDT value against currentModel, falls back to attributes for empty basedOn
 * values and trims names. Domain fallbacks are recorded in the sdtConvertedToDomain collection
 * that the partial class shares.
 */
using System;
using System.Xml;
using System.Runtime.CompilerServices;
using Artech.Common;
using Artech.Common.Util;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Reflection;
using Artech.Common.Framework;
using Artech.Common.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Organization;
using Artech.Common.Framework.Selection;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Agents;
using Artech.Architecture.BL.Framework.Services;
using Artech.Udm.Framework;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Shared;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WinForms;
using Artech.Genexus.Common.Parts.WebForms;
using Artech.Udm.Framework.References.ItemContract;
using Artech.Genexus.Common.Controls.GxTree;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Parts.Panels;
using Artech.Common.Properties;
using Connector;
using Artech.Common.Converters;
using LanviRa.Utils;
using LanviRa.Resources;
using K2BPatterns = GarmeLin.K2B.Common;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
		{
			// Every parameter element must carry a name attribute, because it is read without a
			// null check; for example "TrnMode.Insert" becomes "K2BTrnMode.Insert".
			foreach (XmlNode currentNode in instanceFile.SelectNodes("//parameter"))
			{
				if (currentNode.Attributes["name"].Value.StartsWith("TrnMode."))
				{
					// Replace rewrites every occurrence of TrnMode in the name, not only the
					// leading prefix.
					currentNode.Attributes["name"].Value = currentNode.Attributes["name"].Value.Replace("TrnMode", "K2BTrnMode");

					continue;
				}
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
		{
			foreach (XmlNode currentNode in instanceFile.SelectNodes("//parameter"))
			{
				// An empty name becomes the two-character literal '' so that later steps see an
				// explicit empty string value.
				if (String.IsNullOrEmpty(currentNode.Attributes["name"].Value))
				{
					currentNode.Attributes["name"].Value = "''";

					continue;
				}
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ChangeVariableDefinition(XmlDocument instanceFile)
		{
			// The order matters: domain must become basedOn before ValidateBrokenLink checks
			// basedOn, and sdt must become SDT before UpdateReferenceNames and the loop below read
			// SDT.
			RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");
			RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");
			ValidateBrokenLink(instanceFile.DocumentElement, "//variables/variable", "basedOn", ObjClass.Domain);
			RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");
			UpdateReferenceNames(instanceFile.DocumentElement, "//variables/variable", "name");
			UpdateReferenceNames(instanceFile.DocumentElement, "//variables/variable", "SDT");
			
			// For each variable the first match wins, in this order: an SDT in the model, an SDT
			// in GeneXus.Common, a domain, a transaction, and then an SDT named by the part before
			// the first dot.
			foreach (XmlNode currentNode in instanceFile.SelectNodes("//variables/variable"))
			{
                // This expects an SDT attribute on every variable after the renames above, and a
                // variable with an empty value is left as it is.
                string sdt = currentNode.Attributes["SDT"].Value;
				if (sdt == String.Empty)
				{
					continue;
				}

				KBObject sdtObject = currentModel.Objects.Get(ObjClass.SDT, new QualifiedName(sdt));
				// Both lookups run up front, but the common-module result is used only when the
				// plain lookup finds nothing.
				KBObject commonSdtObject = currentModel.Objects.Get(ObjClass.SDT, new QualifiedName("GeneXus.Common", sdt));
				if (sdtObject != null)
				{
					ConvertToReference((XmlElement)currentNode, "SDT", ObjClass.SDT);
					SetVariableType((XmlElement)currentNode, "sdt");
				}
				else if (commonSdtObject != null)
				{
                    // Modify definition of SDT to point to new SD with GeneXus.Common model
                    currentNode.Attributes["SDT"].Value = sdt + ", GeneXus.Common";
					ConvertToReference((XmlElement)currentNode, "SDT", ObjClass.SDT);
					SetVariableType((XmlElement)currentNode, "sdt");
				}
				else if (currentModel.Objects.Get(ObjClass.Domain, new QualifiedName(sdt)) != null)
				{
					// The basedOn attribute must already exist, because it is assigned and not
					// created here.
					currentNode.Attributes["basedOn"].Value = sdt;
					ConvertToReference((XmlElement)currentNode, "basedOn", ObjClass.Domain);

					// This records that the name resolved to a domain rather than an SDT.
					sdtConvertedToDomain.Add(sdt);
				}
				else
				{
					Transaction transaction = Transaction.Get(currentModel, new QualifiedName(sdt));
					if (transaction != null)
					{
						// Only business component transactions change the variable, so a plain
						// transaction leaves the SDT attribute untouched.
						if (transaction.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
						{
							RenameAttribute((XmlElement)currentNode, "SDT", "transaction");
							ConvertToReference((XmlElement)currentNode, "transaction", ObjClass.Transaction);
							SetVariableType((XmlElement)currentNode, "businessComponent");
						}
					}
					else
					{
						// For example, "Customer.Item" splits into "Customer" for the lookup,
						// while the sdtItem attribute keeps the full "Customer.Item".
						string[] splitted = sdt.Split('.');
						SDT itemSdt = SDT.Get(currentModel, new QualifiedName(splitted[0]));
						SDT commonItemSdt = SDT.Get(currentModel, new QualifiedName("GeneXus.Common", splitted[0]));
						if (itemSdt != null)
						{
							RenameAttribute((XmlElement)currentNode, "SDT", "sdtItem");
							SetVariableType((XmlElement)currentNode, "sdtItem");
						}
						else if (commonItemSdt != null)
						{
							// The module suffix is added before the rename, so sdtItem holds a
							// value such as "Customer.Item, GeneXus.Common".
							currentNode.Attributes["SDT"].Value = sdt + ", GeneXus.Common";
							RenameAttribute((XmlElement)currentNode, "SDT", "sdtItem");
							SetVariableType((XmlElement)currentNode, "sdtItem");
						}
					}
				}
            }
			
			// This runs after the loop, so only variables whose basedOn is still empty are filled
			// from an attribute with the same name.
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");
			DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
		{
			foreach (XmlElement currentNode in documentElement.SelectNodes(xpath))
			{
				// Only values that end in a space are touched, and Replace then removes every
				// space in the value, so "My Var " becomes "MyVar".
				if (currentNode.Attributes[property] != null && currentNode.Attributes[property].Value.EndsWith(" "))
				{
					currentNode.Attributes[property].Value = currentNode.Attributes[property].Value.Replace(" ", String.Empty);
				}
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ValidateDomainProperty(XmlElement rootElement, string xpath)
		{
			foreach (XmlElement currentNode in rootElement.SelectNodes(xpath))
			{
				if (currentNode.Attributes["domain"] != null)
				{
					if (!String.IsNullOrEmpty(currentNode.Attributes["domain"].Value))
					{
						//validate Domain exists
						Domain d = Domain.Get(currentModel, new QualifiedName(GetNewReferenceName(currentNode.Attributes["domain"].Value)));
						
						if (d == null)
						{
							// The exception stops processing at the first domain that cannot be
							// found, so variables after it are not checked.
							throw new System.ApplicationException("domain " + currentNode.Attributes["domain"].Value
								+ " does not exist in knowledge base. OldInstanceXPath =" + xpath);
						}
					}
				}
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
		{
			foreach (XmlElement currentNode in rootElement.SelectNodes(xpath))
			{
				// All four conditions must hold: both attributes are present, basedOn is empty,
				// and the trimmed name matches a model attribute; for example " CustomerId" sets
				// basedOn to "CustomerId".
				if (currentNode.Attributes[nameAttribute] != null &&
					currentNode.Attributes[basedOnAttribute] != null &&
					String.IsNullOrEmpty(currentNode.Attributes[basedOnAttribute].Value) && 
					Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, currentNode.Attributes[nameAttribute].Value.Trim()) != null)
				{
					//set the name and basedOn to the variable
					currentNode.Attributes[basedOnAttribute].Value = currentNode.Attributes[nameAttribute].Value.Trim();

					// The reference is always made on the literal basedOn attribute, whatever
					// basedOnAttribute names.
					ConvertToReference(currentNode, "basedOn", ObjClass.Attribute);
				}
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
		{
			//Convert Print & Excel to Modes
			foreach (XmlNode currentNode in instanceFile.SelectNodes("/instance/level/selection"))
			{
				// Selection nodes always pass false for the tabular flag.
				ConvertStandardActionPrintAndExcelToModes(currentNode, false);
			}
            foreach (XmlNode currentNode in instanceFile.SelectNodes("/instance/level/view/tabs/tab"))
			{
                // Each tab needs a type attribute; only the exact value "Tabular" passes true to
                // the per-node overload.
                if (currentNode.Attributes["type"].Value == "Tabular"  )
                {
                    ConvertStandardActionPrintAndExcelToModes(currentNode, true);
                }
                else
                {
                    ConvertStandardActionPrintAndExcelToModes(currentNode, false);
                }
			}
		}
	}
}
