/*
 * Converts an old pattern instance XML document in place into the newer instance layout and keeps
 * the model in step with it. ConvertDocument drives the whole pass. It renames model objects from
 * a transformation list, makes sure a placeholder web panel exists, and rewrites action object
 * references. It then moves each level's workWith and entityManager nodes under the transaction
 * element, strips obsolete nodes, and merges in elements from an existing instance. State is
 * shared through inherited fields such as currentModel, instanceBasePath, patternInstanceToAppend,
 * _mainTransactionObject and mainTransactionName. The log must be opened before any Log call and
 * is released at the end.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Language.Mappings;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers.IO;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Common.Util;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Parts.WebPanel;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.GeneXusCustomizations;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Relies on the PatternImportHelper base for the model, logging, the settings lookup and most
	/// conversion steps; only orchestration and action/user-code rewriting live here.
	/// </summary>
	class TalroVo : PatternImportHelper
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void ConvertDocument(OldInstanceFile oldInstanceFile)
		{
			instanceBasePath = Path.GetDirectoryName(oldInstanceFile.FileName);
			// Trims the path to end right after "Templates" (9 characters). For example,
			// "C:\KB\Templates\Old" becomes "C:\KB\Templates". A match at position 0, or no match,
			// leaves the full directory.
			int index = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
			if (index > 0)
				instanceBasePath = instanceBasePath.Substring(0, index + 9);

			string instanceFileName = Path.GetFileNameWithoutExtension(oldInstanceFile.FileName);
			XmlDocument document = oldInstanceFile.Document;
			// CreateLog has to come first because every Log and LogInstance call below writes to
			// it.
			CreateLog();
			Log("Converting instance: " + oldInstanceFile.FileName);
			// Locates oldSettingsFile, which the next line reads, so these two calls must stay in
			// this order.
			FindOldSettingsFile();
			Jalnora.Common.Collections.BaseCollection<ObjectTransformation> objectTransformationList = GetObjectsTransformationFromOldInstance(oldSettingsFile, SELDAZOPattern.EntityServices.Instance.Settings, oldInstanceFile);

			// Rename objects whose new name is still free
			foreach (ObjectTransformation objectTransformation in objectTransformationList)
			{
				KBObject kbObject = KBObject.Get(currentModel, objectTransformation.ObjectType, new QualifiedName(objectTransformation.OldName));
				// Renames only when the old object exists and the new name is not yet taken;
				// otherwise the object is silently left alone.
				if (kbObject != null && KBObject.Get(currentModel, objectTransformation.ObjectType, new QualifiedName(objectTransformation.NewName)) == null)
				{
					kbObject.Name = objectTransformation.NewName;
					// Keeps the SDT collection item name tied to the new name, e.g. "Customers"
					// gets "CustomersItem".
					if (objectTransformation.ObjectType == ObjClass.SDT)
						(kbObject as SDT).SDTStructure.Root.CollectionItemName = objectTransformation.NewName + "Item";
					Log("Renaming object " + objectTransformation.OldName + " to " + objectTransformation.NewName);
					kbObject.Save();
				}
			}

			// Reuses the placeholder web panel by name, so it is created and saved only once per
			// model.
			_dummyWebPanelObject = WebPanel.Get(currentModel, new QualifiedName("SELDAZOConversionDummyObject"));
			if (_dummyWebPanelObject == null)
			{
				_dummyWebPanelObject = new WebPanel(currentModel);
				_dummyWebPanelObject.Name = "SELDAZOConversionDummyObject";
				_dummyWebPanelObject.Description = "Dummy Object using in 9.0 instance convertion process";
				((WebPanel)_dummyWebPanelObject).Rules.Source = string.Empty;
				((WebPanel)_dummyWebPanelObject).Events.Source = string.Empty;
				_dummyWebPanelObject.SetPropertyValue("Folder", "LanviRa");
				_dummyWebPanelObject.SetPropertyValue("WEB_COMP", "Yes");
				_dummyWebPanelObject.Save();
			}

			// Validation, action reference updates and global replacement run on the old layout,
			// before levels are reshaped below.
			GlobalPreInstanceValidation(document);
			ObjectsInActionsUpdate(document.DocumentElement, objectTransformationList);
			GlobalReplacement(document);

			XmlNode instanceNode = document.DocumentElement.SelectSingleNode("//instance");
			// Assumes the document has an instance node with a transaction child; either missing
			// would throw here or in the loop.
			XmlElement transactionElement = (XmlElement)instanceNode.SelectSingleNode("transaction");
			UpdateTransactionNodeProperties(instanceNode, transactionElement);

			foreach (XmlElement levelElement in instanceNode.SelectNodes("level"))
			{
				ConvertLevelNode(instanceNode, levelElement, instanceFileName);
				XmlNode workWithNode = levelElement.SelectSingleNode("workWith");
				XmlNode entityManagerNode = levelElement.SelectSingleNode("entityManager");
				// AppendChild on a node already in the document moves it, so the workWith leaves
				// the level and joins the transaction.
				if (workWithNode != null)
					transactionElement.AppendChild(workWithNode);

				if (entityManagerNode != null)
				{
					transactionElement.AppendChild(entityManagerNode);
					XmlNode descriptionAttributeNode = levelElement.SelectSingleNode("descriptionAttribute");
					// Compares description attributes only when both sides have one; a mismatch is
					// logged as a warning and conversion continues.
					if (descriptionAttributeNode != null && _mainTransactionObject.Structure.Root.DescriptionAttribute != null && descriptionAttributeNode.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
					{
						LogInstanceWarning(transactionElement, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}", descriptionAttributeNode.Attributes["name"].Value, _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
					}
				}
				else if (mainTransactionName == levelElement.Attributes["name"].Value)
				{
					transactionElement.AppendChild(GenerateSingleEntityManager(levelElement));
				}

				// The level has been emptied of what is kept, so its leftover descriptionAttribute
				// and the level itself are dropped.
				RemoveNodes(levelElement, "descriptionAttribute");
				instanceNode.RemoveChild(levelElement);
			}

			PostActionConversionFixReservedWords(instanceNode);
			// Views and prompts have no place in the new layout and are removed document-wide.
			RemoveNodes(document.DocumentElement, "//view");
			RemoveNodes(document.DocumentElement, "//prompt");
			RemoveObsoleteAttributes(document.DocumentElement, "//*");
			PostConversionMain(document, objectTransformationList);
			// Prunes the appended instance before it is serialized below; a null instance is
			// handled inside.
			FixPatternInstanceToAppend((Jalnora.Packages.Patterns.Objects.PatternInstance)patternInstanceToAppend, instanceFileName);

			if (patternInstanceToAppend != null)
			{
				XmlDocument appendDocument = new XmlDocument();
				// Serializes the existing instance elements and reparses them so their nodes can
				// be imported into this document.
				appendDocument.LoadXml(patternInstanceToAppend.PatternInstanceStructure.PatternInstanceElements.ToXml());
				// Anchors are captured before any insertion, so merged elements land ahead of the
				// converted ones, or at the end when none exist.
				XmlNode firstWorkWithNode = transactionElement.SelectSingleNode("workWith");
				XmlNode firstEntityManagerNode = transactionElement.SelectSingleNode("entityManager");

				foreach (XmlElement workWithElement in appendDocument.DocumentElement.SelectNodes("//workWith"))
				{
					if (firstWorkWithNode != null)
						transactionElement.InsertBefore(document.ImportNode(workWithElement, true), firstWorkWithNode);
					else
						transactionElement.AppendChild(document.ImportNode(workWithElement, true));
				}

				foreach (XmlElement entityManagerElement in appendDocument.DocumentElement.SelectNodes("//entityManager"))
				{
					if (firstEntityManagerNode != null)
						transactionElement.InsertBefore(document.ImportNode(entityManagerElement, true), firstEntityManagerNode);
					else
						transactionElement.AppendChild(document.ImportNode(entityManagerElement, true));
				}

				XmlNode appendTransactionNode = appendDocument.SelectSingleNode("//transaction");
				// Only the "Apply ES Style" value is carried over; any other appended value leaves
				// the converted transaction's setting unchanged.
				if (appendTransactionNode != null && appendTransactionNode.Attributes["updateTransaction"].Value == "Apply ES Style")
					transactionElement.Attributes["updateTransaction"].Value = "Apply ES Style";
			}

			// Closes the log opened by CreateLog at the start.
			ReleaseLog();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void FixPatternInstanceToAppend(Jalnora.Packages.Patterns.Objects.PatternInstance patternInstanceToAppend, string instanceFileName)
		{
			if (patternInstanceToAppend == null)
				return;

			Jalnora.Packages.Patterns.Objects.PatternInstanceElement transactionElement = patternInstanceToAppend.PatternInstanceStructure.PatternInstanceElements.Find("transaction");
			if (transactionElement == null)
				return;

			// Collects first and removes afterwards, so the element collection is not changed
			// while it is being enumerated.
			Jalnora.Common.Collections.BaseCollection<Jalnora.Packages.Patterns.Objects.PatternInstanceElement> elementListToRemove = new Jalnora.Common.Collections.BaseCollection<Jalnora.Packages.Patterns.Objects.PatternInstanceElement>();
			foreach (Jalnora.Packages.Patterns.Objects.PatternInstanceElement workWithInstanceElement in transactionElement.PatternInstanceElements)
			{
				// Keeps the error and warning marker elements and anything converted from another
				// instance file. It removes elements with no ConvertedFrom90InstanceName or one
				// equal to this file name ignoring case. For example, with file "Customer",
				// "customer" is removed and "Invoice" kept, so a rerun does not merge stale copies
				// beside the fresh ones.
				if (workWithInstanceElement.Name != "GeneXus90ErrorToFixInConversion" &&  workWithInstanceElement.Name != "GeneXus90WaringInConversion" &&  (string.IsNullOrEmpty(Convert.ToString(workWithInstanceElement.Properties.GetPropertyValueOrNull("ConvertedFrom90InstanceName"))) || Convert.ToString(workWithInstanceElement.Properties.GetPropertyValueOrNull("ConvertedFrom90InstanceName")).ToLower() == instanceFileName.ToLower()))
				{
					elementListToRemove.Add(workWithInstanceElement);
				}
			}

			foreach (Jalnora.Packages.Patterns.Objects.PatternInstanceElement elementToRemove in elementListToRemove)
			{
				transactionElement.PatternInstanceElements.Remove(elementToRemove);
			}
		}


		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ObjectsInActionsUpdate(System.Xml.XmlElement documentElement, Jalnora.Common.Collections.BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// Covers plain actions and actions nested in a comboAction.
			foreach (XmlNode nodeAction in documentElement.SelectNodes("//actions/action"))
			{
				ObjectInActionUpdate(nodeAction, objectTransformationList);
			}

			foreach (XmlNode nodeAction in documentElement.SelectNodes("//actions/comboAction/action"))
			{
				ObjectInActionUpdate(nodeAction, objectTransformationList);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ObjectInActionUpdate(XmlNode actionNode, Jalnora.Common.Collections.BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// Works only when gxobject is present and resolves to a non-empty name.
			if (actionNode.Attributes["gxobject"] != null && ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
			{
				String objectName = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);
				if (objectName != string.Empty)
				{
					// If object not found and not mark for rename, rename with view
					if (Jalnora.Architecture.Common.Objects.KBObject.Get (currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel , new Jalnora.Architecture.Common.Objects.QualifiedName(objectName)) == null && Jalnora.Architecture.Common.Objects.KBObject.Get (currentModel, Jalnora.Genexus.Common.ObjClass.Transaction , new Jalnora.Architecture.Common.Objects.QualifiedName(objectName)) == null && Jalnora.Architecture.Common.Objects.KBObject.Get (currentModel, Jalnora.Genexus.Common.ObjClass.Procedure , new Jalnora.Architecture.Common.Objects.QualifiedName(objectName)) == null && Jalnora.Architecture.Common.Objects.KBObject.Get (currentModel, Jalnora.Genexus.Common.ObjClass.Procedure , new Jalnora.Architecture.Common.Objects.QualifiedName(objectName)) == null)
					{
						bool found = false;
						// First try object rename in instance
						foreach (ObjectTransformation objectTransformation in objectTransformationList)
						{
							// Every matching transformation is applied, so with duplicates the
							// last match wins.
							if (objectTransformation.OldName.ToLower() == objectName.ToLowerInvariant())
							{
								actionNode.Attributes["gxobject"].Value = objectTransformation.NewName;
								found = true;
							}
						}
						// "View" replaced with EntityManager
						if (!found)
						{
							// e.g. "CustomerView" becomes "CustomerEntityManager"; Replace changes
							// every occurrence.
							objectName = objectName.Replace("View", "EntityManager");
							if (Jalnora.Architecture.Common.Objects.KBObject.Get (currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel , new Jalnora.Architecture.Common.Objects.QualifiedName(objectName)) != null)
							{
								actionNode.Attributes["gxobject"].Value = objectName;
								return;
							}

							// Second fallback, e.g. "WWCustomer" becomes "WWTCustomer" and
							// "CustomerEntityManager" becomes "CustomerEntityManagerT".
							objectName = objectName.Replace("WW", "WWT");
							objectName = objectName.Replace("EntityManager", "EntityManagerT");
							if (Jalnora.Architecture.Common.Objects.KBObject.Get (currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel , new Jalnora.Architecture.Common.Objects.QualifiedName(objectName)) != null)
							{
								actionNode.Attributes["gxobject"].Value = objectName;
								return;
							}

							// Logged both to the general log and on the action's grandparent,
							// which for combo actions is the actions element.
							string errorMessage = "Object " + objectName + "referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";
							LogWarning (errorMessage);
							LogInstanceError(actionNode.ParentNode.ParentNode, errorMessage);
						}
					}
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionGlobalUserCodeUpdate(System.Xml.XmlElement documentElement, Jalnora.Common.Collections.BaseCollection<ObjectTransformation> objectTransformationList)
		{
			foreach (XmlElement eventOrSubNode in documentElement.SelectNodes("//eventOrSub"))
			{
				// Each code attribute is rewritten through UpdateUserCode, with the eventOrSub's
				// grandparent as the context for any reported problem.
				if (eventOrSubNode.Attributes["beginCode"] != null)
					eventOrSubNode.Attributes["beginCode"].Value = UpdateUserCode(eventOrSubNode.Attributes["beginCode"].Value, objectTransformationList, eventOrSubNode.ParentNode.ParentNode);
				if (eventOrSubNode.Attributes["endCode"] != null)
					eventOrSubNode.Attributes["endCode"].Value = UpdateUserCode(eventOrSubNode.Attributes["endCode"].Value, objectTransformationList, eventOrSubNode.ParentNode.ParentNode);
			}
		}
	}
}
