/*
 * Converts an older pattern instance XML document into the current instance layout and brings the
 * knowledge base along with it. ConvertDocument renames objects listed in the old settings,
 * ensures a placeholder web panel exists, and rewrites action references. It then moves each
 * level's workWith and entityManager nodes under the transaction node, removing the levels as it
 * goes. Finally, it merges in any existing pattern instance, after FixPatternInstanceToAppend has
 * stripped that instance's elements converted earlier from the same file. Logging is opened first
 * and released last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers;
using Artech.Common.Helpers.IO;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Common.Cryptography;
using Artech.Common;

using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects.Source;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Utilities;

using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Web;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Layout.Utilities;
using Artech.Genexus.Common.Consts;

using System.Diagnostics.CodeAnalysis;
using Artech.Common.Util;
using Artech.Architecture.UI.Framework.Services;

using TempWebPanel = Artech.Genexus.Common.Objects.WebPanel;

namespace GarmeLin.GarroTix
{
    class TalroVo : PatternImportHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ConvertDocument(OldInstanceFile oldInstanceFile)
		{
			// The path is trimmed so it ends right after "Templates", which is 9 characters long.
			// For example, "C:\KB\Templates\X" has the match at index 6, so it becomes
			// "C:\KB\Templates". A path with no match, or one that starts with "Templates", is
			// left unchanged.
			instanceBasePath = oldInstanceFile.BasePath;
			int num = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
			if (num > 0)
			{
				instanceBasePath = instanceBasePath.Substring(0, num + 9);
			}
			XmlDocument document = oldInstanceFile.Document;
			CreateLog();
			Log("Converting instance: " + oldInstanceFile.InstanceFileName);
			FindOldSettingsFile();
			// This reads oldSettingsFile, so it has to run after FindOldSettingsFile. The same
			// list is used again later for action references and for post-conversion updates.
			BaseCollection<ObjectTransformation> objectTransformationsFromOldInstance = GetObjectsTransformationFromOldInstance(oldSettingsFile, (PatternSettings)K2BPattern.EntityServices.Instance, oldInstanceFile);
			foreach (ObjectTransformation objectTransformation in objectTransformationsFromOldInstance)
			{
				KBObject kBObject = KBObject.Get(currentModel, objectTransformation.ObjectType, new QualifiedName(objectTransformation.OldName));
				// Renames are skipped when the old object is missing or the new name is already
				// taken. A repeated conversion therefore leaves objects that were renamed earlier
				// alone.
				if (kBObject == null)
				{
					continue;
				}
				if (KBObject.Get(currentModel, objectTransformation.ObjectType, new QualifiedName(objectTransformation.NewName)) != null)
				{
					continue;
				}
				kBObject.Name = objectTransformation.NewName;
				// For an SDT, the collection item name follows the new name, so "Customer" gives
				// "CustomerItem".
				if (objectTransformation.ObjectType == ObjClass.SDT)
				{
					(kBObject as Jalnora.Genexus.Common.Objects.SDT).SDTStructure.Root.CollectionItemName = objectTransformation.NewName + "Item";
				}
				Log("Renaming object " + objectTransformation.OldName + " to " + objectTransformation.NewName);
				kBObject.Save();
			}
			// The placeholder web panel is looked up by name and created and saved only when it is
			// absent, so every conversion reuses one object.
			_dummyWebPanelObject = TempWebPanel.Get(currentModel, new QualifiedName("K2BConversionDummyObject"));
			if (_dummyWebPanelObject == null)
			{
				_dummyWebPanelObject = new TempWebPanel(currentModel);
				_dummyWebPanelObject.Name = "K2BConversionDummyObject";
				_dummyWebPanelObject.Description = "Dummy Object using in 9.0 instance convertion process";
				((TempWebPanel)_dummyWebPanelObject).Rules.Source = string.Empty;
				((TempWebPanel)_dummyWebPanelObject).Events.Source = string.Empty;
				((TempWebPanel)_dummyWebPanelObject).SetProperty("Folder", "LanviRa");
				((TempWebPanel)_dummyWebPanelObject).SetProperty("WEB_COMP", "Yes");
				_dummyWebPanelObject.Save();
			}
			// Actions are updated only after the rename loop has saved its objects, so their KB
			// lookups already see the new names.
			GlobalPreInstanceValidation(document);
			ObjectsInActionsUpdate(document.DocumentElement, objectTransformationsFromOldInstance);
			GlobalReplacement(document);
			XmlNode xmlNode = document.DocumentElement.SelectSingleNode("//instance");
			// The transaction element becomes the container for every workWith and entityManager
			// node taken out of the levels.
			XmlElement newDocumentElement = (XmlElement)xmlNode.SelectSingleNode("transaction");
			UpdateTransactionNodeProperties(xmlNode, newDocumentElement);
			foreach (XmlElement item3 in xmlNode.SelectNodes("level"))
			{
				ConvertLevelNode(xmlNode, item3, oldInstanceFile.InstanceFileName);
				XmlNode xmlNode5 = item3.SelectSingleNode("workWith");
				XmlNode xmlNode4 = item3.SelectSingleNode("entityManager");
				if (xmlNode5 != null)
				{
					// AppendChild moves the node out of the level, because both nodes belong to
					// the same document.
					newDocumentElement.AppendChild(xmlNode5);
				}
				if (xmlNode4 != null)
				{
					newDocumentElement.AppendChild(xmlNode4);
					XmlNode refNode = item3.SelectSingleNode("descriptionAttribute");
					// This check only logs a warning on the instance. The instance's attribute
					// name is kept either way.
					if (refNode != null && _mainTransactionObject.Structure.Root.DescriptionAttribute != null)
					{
						string transactionDescriptionAttribute = _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name;
						if (refNode.Attributes["name"].Value != transactionDescriptionAttribute)
						{
							LogInstanceWarning(newDocumentElement, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}", refNode.Attributes["name"].Value, transactionDescriptionAttribute));
						}
					}
				}
				else if (mainTransactionName == item3.Attributes["name"].Value)
				{
					newDocumentElement.AppendChild(GenerateSingleEntityManager(item3));
				}
				ConvertNode(item3, "descriptionAttribute");
				// The level is removed only after its children were moved and its
				// descriptionAttribute converted, which leaves the instance with no level nodes.
				xmlNode.RemoveChild(item3);
			}
			PostActionConversionFixReservedWords(xmlNode);
			ConvertNode(document.DocumentElement, "//view");
			ConvertNode(document.DocumentElement, "//prompt");
			ConvertNodeAttributes(document.DocumentElement, "//*");
			PostConversionMain(document, objectTransformationsFromOldInstance);
			// Elements already converted from this same file are removed from the existing
			// instance before it is serialized, so the merge below does not bring them back.
			FixPatternInstanceToAppend((PatternInstance)patternInstanceToAppend, oldInstanceFile.InstanceFileName);
			if (patternInstanceToAppend != null)
			{
				// The serialized XML is cloned, and its nodes are brought in with ImportNode,
				// because nodes from another XmlDocument cannot be inserted directly.
				XmlDocument appendedDocument = (XmlDocument)patternInstanceToAppend.PatternPart.Instance.SerializeToXml().Clone();
				XmlNode xmlNode2 = newDocumentElement.SelectSingleNode("workWith");
				XmlNode xmlNode3 = newDocumentElement.SelectSingleNode("entityManager");
				foreach (XmlElement workWithElement in appendedDocument.DocumentElement.SelectNodes("//workWith"))
				{
					if (xmlNode2 != null)
					{
						// Every imported node goes before the same first converted workWith. If A
						// and B are inserted before X, the result is A, B, X, so merged nodes come
						// first and keep their order.
						newDocumentElement.InsertBefore(document.ImportNode(workWithElement, true), xmlNode2);
					}
					else
					{
						newDocumentElement.AppendChild(document.ImportNode(workWithElement, true));
					}
				}
				foreach (XmlElement entityManagerElement in appendedDocument.DocumentElement.SelectNodes("//entityManager"))
				{
					if (xmlNode3 != null)
					{
						newDocumentElement.InsertBefore(document.ImportNode(entityManagerElement, true), xmlNode3);
					}
					else
					{
						newDocumentElement.AppendChild(document.ImportNode(entityManagerElement, true));
					}
				}
				XmlNode appendedTransactionNode = appendedDocument.SelectSingleNode("//transaction");
				// The style setting only spreads from the existing instance to the converted one.
				// This assumes both transaction nodes carry an updateTransaction attribute.
				if (appendedTransactionNode != null && appendedTransactionNode.Attributes["updateTransaction"].Value == "Apply ES Style")
				{
					newDocumentElement.Attributes["updateTransaction"].Value = "Apply ES Style";
				}
			}
			ReleaseLog();
		}
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
		{
			// When there is nothing to append, or it has no transaction element, the method
			// returns without changes.
			if (patternInstanceToAppend == null)
			{
				return;
			}
			PatternInstanceElement patternInstanceElement = patternInstanceToAppend.PatternPart.Instance.GetElement("transaction");
			if (patternInstanceElement == null)
			{
				return;
			}
			BaseCollection<PatternInstanceElement> baseCollection = new BaseCollection<PatternInstanceElement>();
			foreach (PatternInstanceElement item in patternInstanceElement.Elements)
			{
				// Conversion error and warning entries are always kept, whatever file they came
				// from.
				if (item.Type == "GeneXus90ErrorToFixInConversion" || item.Type == "GeneXus90WaringInConversion")
				{
					continue;
				}
				string convertedFromInstanceName = item.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString();
				// An element is dropped when its source-file marker is empty or matches this file
				// name, compared without regard to case.
				if (string.IsNullOrEmpty(convertedFromInstanceName)
					|| convertedFromInstanceName.ToLower() == instanceFileName.ToLower())
				{
					baseCollection.Add(item);
				}
			}
			// Removal happens in a second pass because changing Elements while the foreach
			// enumerates it would disturb that enumeration.
			foreach (PatternInstanceElement item in baseCollection)
			{
				patternInstanceElement.Elements.Remove(item);
			}
		}
		#region User Code

		[MethodImpl(MethodImplOptions.NoInlining)]
        public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// Both plain actions and actions inside a comboAction are visited.
			foreach (XmlNode documentNode in documentElement.SelectNodes("//actions/action"))
			{
				ObjectInActionUpdate(documentNode, objectTransformationList);
			}
			foreach (XmlNode documentNode in documentElement.SelectNodes("//actions/comboAction/action"))
			{
				ObjectInActionUpdate(documentNode, objectTransformationList);
			}
		}
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// Nothing happens when the attribute is missing, resolves to null, or resolves to an
			// empty name. An action whose reference already names an existing web panel,
			// transaction or procedure is left as it is.
			if ((actionNode.Attributes["gxobject"] != null) && (this.ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null))
			{
				string gxObjectReference = this.ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);
				if (gxObjectReference != string.Empty)
				{
					if ((KBObject.Get(this.currentModel, ObjClass.WebPanel, new Jalnora.Architecture.Common.Objects.QualifiedName(gxObjectReference)) == null) &&
						(KBObject.Get(this.currentModel, ObjClass.Transaction, new Jalnora.Architecture.Common.Objects.QualifiedName(gxObjectReference)) == null) &&
						(KBObject.Get(this.currentModel, ObjClass.Procedure, new Jalnora.Architecture.Common.Objects.QualifiedName(gxObjectReference)) == null) &&
						(KBObject.Get(this.currentModel, ObjClass.Procedure, new Jalnora.Architecture.Common.Objects.QualifiedName(gxObjectReference)) == null))
					{
						bool objectHasBeenReplaced = false;
						foreach (ObjectTransformation objectTransformation in objectTransformationList)
						{
							// Matching ignores case. If several transformations match, each one
							// writes the attribute, so the last match in the list wins.
							if (objectTransformation.OldName.ToLower() == gxObjectReference.ToLowerInvariant())
							{
								actionNode.Attributes["gxobject"].Value = objectTransformation.NewName;
								objectHasBeenReplaced = true;
							}
						}
						if (!objectHasBeenReplaced)
						{
							// Replace changes every occurrence, so "CustomerView" is tried as
							// "CustomerEntityManager".
							gxObjectReference = gxObjectReference.Replace("View", "EntityManager");
							if (KBObject.Get(this.currentModel, ObjClass.WebPanel, new Jalnora.Architecture.Common.Objects.QualifiedName(gxObjectReference)) != null)
							{
								actionNode.Attributes["gxobject"].Value = gxObjectReference;
								return;
							}
							// The second guess adds a "T" to both patterns. For example,
							// "WWCustomer" becomes "WWTCustomer", and "CustomerEntityManager"
							// becomes "CustomerEntityManagerT".
							gxObjectReference = gxObjectReference.Replace("WW", "WWT");
							gxObjectReference = gxObjectReference.Replace("EntityManager", "EntityManagerT");
							if (KBObject.Get(this.currentModel, ObjClass.WebPanel, new Jalnora.Architecture.Common.Objects.QualifiedName(gxObjectReference)) != null)
							{
								actionNode.Attributes["gxobject"].Value = gxObjectReference;
								return;
							}
							// The message names the last rewritten guess, not the original
							// reference. The error is attached to the action's grandparent, the
							// node that holds the actions element.
							string logMessage = "Object " + gxObjectReference + "referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";
							LogWarning(logMessage);
							LogInstanceError(actionNode.ParentNode.ParentNode, logMessage);
						}
					}
				}
			}
		}
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// The begin and end code of every eventOrSub node is passed through UpdateUserCode
			// with the transformation list and the node's grandparent. Each attribute is rewritten
			// only when it is present.
			foreach (XmlElement eventOrSubNode in documentElement.SelectNodes("//eventOrSub"))
			{
				if (eventOrSubNode.Attributes["beginCode"] != null)
				{
					eventOrSubNode.Attributes["beginCode"].Value = this.UpdateUserCode(eventOrSubNode.Attributes["beginCode"].Value, objectTransformationList, eventOrSubNode.ParentNode.ParentNode);
				}
				if (eventOrSubNode.Attributes["endCode"] != null)
				{
					eventOrSubNode.Attributes["endCode"].Value = this.UpdateUserCode(eventOrSubNode.Attributes["endCode"].Value, objectTransformationList, eventOrSubNode.ParentNode.ParentNode);
				}
			}
		}
		#endregion
    }
}
