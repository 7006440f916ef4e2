/*
 * Converts an old-format pattern instance file into the current XML layout and renames the
 * matching knowledge-base objects. ConvertDocument renames objects from a transformation list and
 * makes sure a placeholder web panel exists. It then rewrites the XML so each level's workWith and
 * entityManager nodes move under the transaction node, and finally merges elements from an
 * existing instance to append, if there is one. ObjectsInActionsUpdate and ObjectInActionUpdate
 * remap action object references using the same transformation list. The log is opened at the
 * start of ConvertDocument and released at its end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Reads inherited state such as currentModel, oldSettingsFile, mainTransactionName,
	/// _mainTransactionObject and patternInstanceToAppend.
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void ConvertDocument(OldInstanceFile oldInstanceFile)
		{
			instanceBasePath = Path.GetDirectoryName(oldInstanceFile.FileName);
			// Cuts the base path so it ends at "Templates", e.g. "C:\kb\Templates\Old" becomes
			// "C:\kb\Templates"; a match at index 0 is left uncut because the test is num > 0.
			int num = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
			if (num > 0)
			{
				instanceBasePath = instanceBasePath.Substring(0, num + "Templates".Length);
			}
			XmlDocument xmlDocument = oldInstanceFile.XmlDocument;
			CreateLog();
			Log("Converting instance: " + oldInstanceFile.FileName);
			FindOldSettingsFile();
			BaseCollection<ObjectTransformation> objectTransformationFromOldInstance = GetObjectsTransformationFromOldInstance(oldSettingsFile, K2BPattern.EntityServices.Instance.Settings, oldInstanceFile);
			foreach (ObjectTransformation item in objectTransformationFromOldInstance)
			{
				KBObject kBObject = KBObject.Get(currentModel, item.GetNewObjectType(), new QualifiedName(item.OldName));
				// A rename is skipped when the old object is absent or an object of that type
				// already has the new name, so existing objects are never overwritten.
				if (kBObject == null || KBObject.Get(currentModel, item.GetNewObjectType(), new QualifiedName(item.NewName)) != null)
				{
					continue;
				}
				kBObject.Name = item.NewName;
				// For an SDT the root item is renamed too, e.g. new name "Customer" gives root
				// "CustomerItem".
				if (item.GetNewObjectType() == ObjClass.SDT)
				{
					(kBObject as SDT).SDTStructure.Root.Name = item.NewName + "Item";
				}
				Log("Renaming object " + item.OldName + " to " + item.NewName);
				kBObject.Save();
			}
			// The placeholder web panel is looked up by name and created only when missing, so
			// repeated conversions reuse one object.
			_dummyWebPanelObject = WebPanel.Get(currentModel, new QualifiedName("K2BConversionDummyObject"));
			if (_dummyWebPanelObject == null)
			{
				_dummyWebPanelObject = new WebPanel(currentModel);
				_dummyWebPanelObject.Name = "K2BConversionDummyObject";
				_dummyWebPanelObject.Description = "Dummy Object using in 9.0 instance convertion process";
				((WebPanel)_dummyWebPanelObject).Rules.Source = string.Empty;
				((WebPanel)_dummyWebPanelObject).Events.Source = string.Empty;
				_dummyWebPanelObject.SetPropertyValue("Folder", "LanviRa");
				_dummyWebPanelObject.SetPropertyValue("WEB_COMP", "Yes");
				_dummyWebPanelObject.Save();
			}
			GlobalPreInstanceValidation(xmlDocument);
			// Actions are remapped while they still hold old references, before GlobalReplacement
			// rewrites the document.
			ObjectsInActionsUpdate(xmlDocument.DocumentElement, objectTransformationFromOldInstance);
			GlobalReplacement(xmlDocument);
			// Expects an instance element with a transaction child; the later moves append into
			// that transaction element.
			XmlNode xmlNode = xmlDocument.DocumentElement.SelectSingleNode("//instance");
			XmlElement xmlElement = xmlNode.SelectSingleNode("transaction") as XmlElement;
			UpdateTransactionNodeProperties(xmlNode, xmlElement);
			// Each level is converted, its workWith and entityManager nodes are moved under the
			// transaction, and then the level itself is removed from the instance.
			foreach (XmlElement item2 in xmlNode.SelectNodes("level"))
			{
				ConvertLevelNode(xmlNode, item2, Path.GetFileNameWithoutExtension(oldInstanceFile.FileName));
				XmlNode xmlNode2 = item2.SelectSingleNode("workWith");
				XmlNode xmlNode3 = item2.SelectSingleNode("entityManager");
				if (xmlNode2 != null)
				{
					xmlElement.AppendChild(xmlNode2);
				}
				if (xmlNode3 != null)
				{
					xmlElement.AppendChild(xmlNode3);
					XmlNode xmlNode4 = item2.SelectSingleNode("descriptionAttribute");
					// Warns when the level's description attribute name differs from the main
					// transaction's description attribute.
					if (xmlNode4 != null && _mainTransactionObject.Structure.Root.DescriptionAttribute != null && xmlNode4.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
					{
						LogInstanceWarning(xmlElement, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}", xmlNode4.Attributes["name"].Value, _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
					}
				}
				else if (mainTransactionName == item2.Attributes["name"].Value)
				{
					xmlElement.AppendChild(GenerateSingleEntityManager(item2));
				}
				RemoveNodes(item2, "descriptionAttribute");
				xmlNode.RemoveChild(item2);
			}
			PostActionConversionFixReservedWords(xmlNode);
			// Cleanup after conversion removes every view and prompt node and strips empty
			// attributes from all elements.
			RemoveNodes(xmlDocument.DocumentElement, "//view");
			RemoveNodes(xmlDocument.DocumentElement, "//prompt");
			RemoveEmptyAttributes(xmlDocument.DocumentElement, "//*");
			PostConversionMain(xmlDocument, objectTransformationFromOldInstance);
			// Drops elements of the instance to append that came from this same file, so they are
			// not merged twice.
			FixPatternInstanceToAppend(patternInstanceToAppend, Path.GetFileNameWithoutExtension(oldInstanceFile.FileName));
			if (patternInstanceToAppend != null)
			{
				XmlDocument xmlDocument2 = patternInstanceToAppend.PatternPart.RootElement.Node.OwnerDocument;
				XmlNode xmlNode5 = xmlElement.SelectSingleNode("workWith");
				XmlNode xmlNode6 = xmlElement.SelectSingleNode("entityManager");
				// Each import goes directly after the first existing workWith, so imports A then B
				// end up as workWith, B, A; with no workWith they are appended in order.
				foreach (XmlElement item3 in xmlDocument2.DocumentElement.SelectNodes("//workWith"))
				{
					if (xmlNode5 != null)
					{
						xmlElement.InsertAfter(xmlDocument.ImportNode(item3, deep: true), xmlNode5);
					}
					else
					{
						xmlElement.AppendChild(xmlDocument.ImportNode(item3, deep: true));
					}
				}
				foreach (XmlElement item4 in xmlDocument2.DocumentElement.SelectNodes("//entityManager"))
				{
					if (xmlNode6 != null)
					{
						xmlElement.InsertAfter(xmlDocument.ImportNode(item4, deep: true), xmlNode6);
					}
					else
					{
						xmlElement.AppendChild(xmlDocument.ImportNode(item4, deep: true));
					}
				}
				XmlNode xmlNode7 = xmlDocument2.SelectSingleNode("//transaction");
				// Only the "Apply ES Style" value is carried over from the appended instance; any
				// other value keeps the converted one.
				if (xmlNode7 != null && xmlNode7.Attributes["updateTransaction"].Value == "Apply ES Style")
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
			// Works on the transaction element's children; without a transaction element nothing
			// is removed.
			PatternInstanceElement patternInstanceElement = (PatternInstanceElement)patternInstanceToAppend.PatternPart.RootElement["transaction"];
			if (patternInstanceElement == null)
			{
				return;
			}
			BaseCollection<PatternInstanceElement> baseCollection = new BaseCollection<PatternInstanceElement>();
			foreach (PatternInstanceElement item in patternInstanceElement.ChildrenCollection)
			{
				// Conversion error and warning elements are always kept.
				if (item.Type == "GeneXus90ErrorToFixInConversion" || item.Type == "GeneXus90WaringInConversion")
				{
					continue;
				}
				// Children with no origin name, or whose origin matches this file name ignoring
				// case, are marked for removal.
				if (string.IsNullOrEmpty(item.Properties["ConvertedFrom90InstanceName"].ToString()) || item.Properties["ConvertedFrom90InstanceName"].ToString().ToLower() == instanceFileName.ToLower())
				{
					baseCollection.Add(item);
				}
			}
			// Removal happens after enumeration so that ChildrenCollection is not changed while it
			// is being iterated.
			IEnumerator<PatternInstanceElement> enumerator = baseCollection.GetEnumerator();
			while (enumerator.MoveNext())
			{
				PatternInstanceElement current = enumerator.Current;
				patternInstanceElement.ChildrenCollection.Remove(current);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// Covers top-level actions and actions nested in combo actions.
			XmlNodeList xmlNodeList = documentElement.SelectNodes("//actions/action");
			if (xmlNodeList != null)
			{
				foreach (XmlNode item in xmlNodeList)
				{
					ObjectInActionUpdate(item, objectTransformationList);
				}
			}
			xmlNodeList = documentElement.SelectNodes("//actions/comboAction/action");
			if (xmlNodeList == null)
			{
				return;
			}
			foreach (XmlNode item2 in xmlNodeList)
			{
				ObjectInActionUpdate(item2, objectTransformationList);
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
			// Returns when the name is empty or already resolves to an existing web panel,
			// transaction or procedure, so valid references are left unchanged.
			if (!(text != string.Empty) || !(KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(text)) == null) || !(KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(text)) == null) || !(KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(text)) == null) || !(KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(text)) == null))
			{
				return;
			}
			bool flag = false;
			// Old names are matched ignoring case; if several entries match, the last one written
			// wins.
			foreach (ObjectTransformation objectTransformation in objectTransformationList)
			{
				if (objectTransformation.OldName.ToLower() == text.ToLowerInvariant())
				{
					actionNode.Attributes["gxobject"].Value = objectTransformation.NewName;
					flag = true;
				}
			}
			if (flag)
			{
				return;
			}
			// String.Replace changes every occurrence, e.g. "CustomerView" becomes
			// "CustomerEntityManager".
			text = text.Replace("View", "EntityManager");
			if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(text)) != null)
			{
				actionNode.Attributes["gxobject"].Value = text;
				return;
			}
			// The second attempt builds on the first rewrite, e.g. "WWCustomer" becomes
			// "WWTCustomer" and "CustomerEntityManager" becomes "CustomerEntityManagerT".
			text = text.Replace("WW", "WWT");
			text = text.Replace("EntityManager", "EntityManagerT");
			if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(text)) != null)
			{
				actionNode.Attributes["gxobject"].Value = text;
				return;
			}
			string text2 = "Object " + text + "referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";
			LogWarning(text2);
			// The error is attached to the action's grandparent node, above the actions container.
			LogInstanceError(actionNode.ParentNode.ParentNode, text2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// Rewrites the beginCode and endCode of each eventOrSub through UpdateUserCode,
			// passing the element's grandparent as context.
			foreach (XmlElement item in documentElement.SelectNodes("//eventOrSub"))
			{
				if (item.Attributes["beginCode"] != null)
				{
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
