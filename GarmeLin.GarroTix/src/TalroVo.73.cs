/*
 * Converts one old pattern instance XML file into the current instance layout and applies the
 * matching object renames to the model. ConvertDocument drives the whole run: it works out the
 * templates base path and opens the log. It renames knowledge base objects from the computed
 * transformation list and makes sure a shared dummy web panel exists. It then rewrites action
 * object references, moves each level's workWith and entityManager nodes under the transaction
 * node, and drops the levels. Finally it merges in the elements of any pattern instance held in
 * patternInstanceToAppend, after pruning those already converted from this same file.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.Packages.Patterns;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void ConvertDocument(OldInstanceFile oldInstanceFile)
		{
			instanceBasePath = Path.GetDirectoryName(oldInstanceFile.FilePath);
			// Cuts the directory back to just after "Templates" (9 characters), so
			// "C:\x\Templates\Sub" becomes "C:\x\Templates"; a match at index 0 or no match leaves
			// the directory unchanged.
			int num = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
			if (num > 0)
			{
				instanceBasePath = instanceBasePath.Substring(0, num + 9);
			}
			XmlDocument xmlDocument = oldInstanceFile.XmlDocument;
			CreateLog();
			Log("Converting instance: " + oldInstanceFile.FilePath);
			FindOldSettingsFile();
			// The returned list drives both the object renames below and the later rewriting of
			// action references and user code.
			BaseCollection<ObjectTransformation> objectTransformationList = GetObjectsTransformationFromOldInstance(oldSettingsFile, SELDAZOPattern.EntityServices.Instance.Settings, oldInstanceFile);
			foreach (ObjectTransformation current2 in objectTransformationList)
			{
				KBObject kBObject = currentModel.Objects.Get(current2.ClassType, new QualifiedName(current2.OldName));
				// Renames only when the old object exists and the new name is still free, so
				// running the conversion twice does not rename again or collide.
				if (kBObject != null && currentModel.Objects.Get(current2.ClassType, new QualifiedName(current2.NewName)) == null)
				{
					kBObject.Name = current2.NewName;
					// The collection item name follows the new SDT name, e.g. "CustomerList" gets
					// the item name "CustomerListItem".
					if (current2.ClassType == ObjClass.SDT)
					{
						((SDT)kBObject).SDTStructure.Root.CollectionItemName = current2.NewName + "Item";
					}
					Log("Renaming object " + current2.OldName + " to " + current2.NewName);
					kBObject.Save();
				}
			}
			// Reused when it already exists, so the model gets at most one dummy panel with this
			// name.
			_dummyWebPanelObject = WebPanel.Get(currentModel, new QualifiedName("SELDAZOConversionDummyObject"));
			if (_dummyWebPanelObject == null)
			{
				_dummyWebPanelObject = new WebPanel(currentModel);
				_dummyWebPanelObject.Name = "SELDAZOConversionDummyObject";
				_dummyWebPanelObject.Description = "Dummy Object using in 9.0 instance convertion process";
				((WebPanel)_dummyWebPanelObject).Rules.Source = string.Empty;
				((WebPanel)_dummyWebPanelObject).Events.Source = string.Empty;
				((WebPanel)_dummyWebPanelObject).SetPropertyValue("Folder", "LanviRa");
				((WebPanel)_dummyWebPanelObject).SetPropertyValue("WEB_COMP", "Yes");
				_dummyWebPanelObject.Save();
			}
			GlobalPreInstanceValidation(xmlDocument);
			ObjectsInActionsUpdate(xmlDocument.DocumentElement, objectTransformationList);
			GlobalReplacement(xmlDocument);
			XmlNode xmlNode = xmlDocument.DocumentElement.SelectSingleNode("//instance");
			// The instance node and its transaction child are taken as present; the cast and the
			// later calls depend on both.
			XmlElement xmlElement = (XmlElement)xmlNode.SelectSingleNode("transaction");
			UpdateTransactionNodeProperties(xmlNode, xmlElement);
			foreach (XmlElement item in xmlNode.SelectNodes("level"))
			{
				ConvertLevelNode(xmlNode, item, Path.GetFileName(oldInstanceFile.FilePath));
				XmlNode workWithNode = item.SelectSingleNode("workWith");
				XmlNode entityManagerNode = item.SelectSingleNode("entityManager");
				if (workWithNode != null)
				{
					// The node already belongs to this document, so AppendChild moves it out of
					// the level; that keeps it once the level is removed below.
					xmlElement.AppendChild(workWithNode);
				}
				if (entityManagerNode != null)
				{
					xmlElement.AppendChild(entityManagerNode);
					XmlNode descriptionAttributeNode = item.SelectSingleNode("descriptionAttribute");
					// A warning is logged only when both the instance and the main transaction
					// have a description attribute and their names differ.
					if (descriptionAttributeNode != null && _mainTransactionObject.Structure.Root.DescriptionAttribute != null && descriptionAttributeNode.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
					{
						LogInstanceWarning(xmlElement, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}", descriptionAttributeNode.Attributes["name"].Value, _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
					}
				}
				else if (mainTransactionName == item.Attributes["name"].Value)
				{
					xmlElement.AppendChild(GenerateSingleEntityManager(item));
				}
				RemoveNodes(item, "descriptionAttribute");
				// Removing the level last leaves only the nodes moved onto the transaction
				// element.
				xmlNode.RemoveChild(item);
			}
			PostActionConversionFixReservedWords(xmlNode);
			RemoveNodes(xmlDocument.DocumentElement, "//view");
			RemoveNodes(xmlDocument.DocumentElement, "//prompt");
			UpdateNodes(xmlDocument.DocumentElement, "//*");
			PostConversionMain(xmlDocument, objectTransformationList);
			FixPatternInstanceToAppend(patternInstanceToAppend, Path.GetFileName(oldInstanceFile.FilePath));
			if (patternInstanceToAppend != null)
			{
				XmlDocument xmlDocument2 = (XmlDocument)patternInstanceToAppend.PatternPart.Instance.XmlDocument.Clone();
				// Both anchors are taken before the loops, so every imported workWith goes right
				// after the same node and several imports end up in reverse order; the same holds
				// for entityManager.
				XmlNode xmlNode5 = xmlElement.SelectSingleNode("workWith");
				XmlNode xmlNode6 = xmlElement.SelectSingleNode("entityManager");
				foreach (XmlElement item2 in xmlDocument2.DocumentElement.SelectNodes("//workWith"))
				{
					if (xmlNode5 != null)
					{
						// ImportNode is required because the nodes come from the cloned document,
						// not this one.
						xmlElement.InsertAfter(xmlDocument.ImportNode(item2, deep: true), xmlNode5);
					}
					else
					{
						xmlElement.AppendChild(xmlDocument.ImportNode(item2, deep: true));
					}
				}
				foreach (XmlElement item3 in xmlDocument2.DocumentElement.SelectNodes("//entityManager"))
				{
					if (xmlNode6 != null)
					{
						xmlElement.InsertAfter(xmlDocument.ImportNode(item3, deep: true), xmlNode6);
					}
					else
					{
						xmlElement.AppendChild(xmlDocument.ImportNode(item3, deep: true));
					}
				}
				XmlNode xmlNode4 = xmlDocument2.SelectSingleNode("//transaction");
				// Carries over the "Apply ES Style" setting from the appended instance; any other
				// value there leaves this instance's setting unchanged.
				if (xmlNode4 != null && xmlNode4.Attributes["updateTransaction"].Value == "Apply ES Style")
				{
					xmlElement.Attributes["updateTransaction"].Value = "Apply ES Style";
				}
			}
			ReleaseLog();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
		{
			if (patternInstanceToAppend == null)
			{
				return;
			}
			PatternInstanceElement patternInstanceElement = patternInstanceToAppend.PatternPart.Instance.GetElement("transaction");
			if (patternInstanceElement != null)
			{
				// Matches are gathered first and removed in a second loop, so the Children
				// collection is not changed while it is being enumerated.
				BaseCollection<PatternInstanceElement> baseCollection = new BaseCollection<PatternInstanceElement>();
				foreach (PatternInstanceElement item in patternInstanceElement.Children)
				{
					// Error and warning marker elements are always kept.
					if (item.Type == "GeneXus90ErrorToFixInConversion" || item.Type == "GeneXus90WaringInConversion")
					{
						continue;
					}
					string convertedFrom = item.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString();
					// Removes elements with no source name or with one equal to this file name
					// regardless of case, e.g. "Customer.xml" matches "customer.XML"; elements
					// from other files stay.
					if (string.IsNullOrEmpty(convertedFrom) || convertedFrom.ToLowerInvariant() == instanceFileName.ToLowerInvariant())
					{
						baseCollection.Add(item);
					}
				}
				foreach (PatternInstanceElement item2 in baseCollection)
				{
					patternInstanceElement.Children.Remove(item2);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// Plain actions and actions nested in a comboAction are updated in two separate
			// passes.
			foreach (XmlNode current in documentElement.SelectNodes("//actions/action"))
			{
				ObjectInActionUpdate(current, objectTransformationList);
			}
			foreach (XmlNode current2 in documentElement.SelectNodes("//actions/comboAction/action"))
			{
				ObjectInActionUpdate(current2, objectTransformationList);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			if (actionNode.Attributes["gxobject"] == null || ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) == null)
			{
				return;
			}
			string text = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);
			// Nothing changes when the name is empty or already names an existing web panel,
			// transaction or procedure.
			if (!(text != string.Empty) || currentModel.Objects.Get(ObjClass.WebPanel, new QualifiedName(text)) != null || currentModel.Objects.Get(ObjClass.Transaction, new QualifiedName(text)) != null || currentModel.Objects.Get(ObjClass.Procedure, new QualifiedName(text)) != null || currentModel.Objects.Get(ObjClass.Procedure, new QualifiedName(text)) != null)
			{
				return;
			}
			bool flag = false;
			// The loop does not stop at a match, so if several transformations share the old name,
			// the last one wins.
			foreach (ObjectTransformation objectTransformation in objectTransformationList)
			{
				if (objectTransformation.OldName.ToLower() == text.ToLowerInvariant())
				{
					actionNode.Attributes["gxobject"].Value = objectTransformation.NewName;
					flag = true;
				}
			}
			if (!flag)
			{
				// As a fallback, e.g. "CustomerView" is tried as "CustomerEntityManager", and if
				// that is absent then as "CustomerEntityManagerT"; "WWCustomer" would be tried as
				// "WWTCustomer".
				text = text.Replace("View", "EntityManager");
				if (currentModel.Objects.Get(ObjClass.WebPanel, new QualifiedName(text)) != null)
				{
					actionNode.Attributes["gxobject"].Value = text;
					return;
				}
				text = text.Replace("WW", "WWT");
				text = text.Replace("EntityManager", "EntityManagerT");
				if (currentModel.Objects.Get(ObjClass.WebPanel, new QualifiedName(text)) != null)
				{
					actionNode.Attributes["gxobject"].Value = text;
				}
				else
				{
					string text2 = "Object " + text + "referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";
					LogWarning(text2);
					// The instance error is attached two levels above the action node.
					LogInstanceError(actionNode.ParentNode.ParentNode, text2);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			foreach (XmlElement item in documentElement.SelectNodes("//eventOrSub"))
			{
				if (item.Attributes["beginCode"] != null)
				{
					// Both code attributes are rewritten with the node two levels up as context; a
					// missing attribute is skipped.
					item.Attributes["beginCode"].Value = UpdateUserCode(item.Attributes["beginCode"].Value, objectTransformationList, item.ParentNode.ParentNode);
				}
				if (item.Attributes["endCode"] != null)
				{
					item.Attributes["endCode"].Value = UpdateUserCode(item.Attributes["endCode"].Value, objectTransformationList, item.ParentNode.ParentNode);
				}
			}
		}
	}
}
