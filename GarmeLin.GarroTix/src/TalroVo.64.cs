/*
 * Converts an older pattern instance XML document into the current instance layout and renames the
 * knowledge base objects it refers to. ConvertDocument drives the whole run and works through
 * inherited state (currentModel, instanceBasePath, oldSettingsFile, mainTransactionName,
 * _mainTransactionObject, patternInstanceToAppend), so its helpers only work when called in its
 * order. It builds the list of object renames first, applies them, and then reuses that list to
 * rewrite references held in actions. Each level element's workWith and entityManager nodes are
 * moved under the single transaction node, and the levels are dropped. Elements from a previously
 * existing instance are then merged back in ahead of the moved nodes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using Artech.Common.Collections;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Properties;
using Artech.Packages.Patterns.Connectors;
using Artech.Packages.Patterns.Resources;
using System.Linq;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.Common.Model.Transaction;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Import helper whose ConvertDocument is the entry point; the public methods below rewrite
	/// object references in actions and user code using the same list of renames.
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{
		public override void ConvertDocument(OldInstanceFile oldInstanceFile)
		{

			XmlDocument doc;

			BaseCollection<ObjectTransformation> objectTransformationCollection;


			// Keeps the base path only up to the end of "Templates" (9 characters), e.g.
			// "C:\KB\Templates\Sales" gives pos 6 and is cut to "C:\KB\Templates"; paths without
			// it are kept whole.
			instanceBasePath = Path.GetDirectoryName(oldInstanceFile.Path);

			int pos = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
			if (pos > 0)
			{
				instanceBasePath = instanceBasePath.Substring(0, pos + 9);
			}


			doc = (XmlDocument)oldInstanceFile.OpenDocument();


			CreateLog();

			Log("Converting instance: " + oldInstanceFile.Path);


			FindOldSettingsFile();


			// Runs after FindOldSettingsFile, because the rename list is built from
			// oldSettingsFile, which is cast to XmlDocument here.
			objectTransformationCollection = GetObjectsTransformationFromOldInstance((XmlDocument)oldSettingsFile, (PatternSettings)Jalnora.SELDAZO.Common.K2BPattern.EntityServices.Instance.Settings, oldInstanceFile);

			foreach (ObjectTransformation objectTransformation in objectTransformationCollection)
			{

				KBObject objectToRename = KBObject.Get(currentModel, objectTransformation.Class, new QualifiedName(objectTransformation.OldName));

				// Renames only when the old object exists and the new name is still free, so a
				// second run or a name clash leaves the object as it is.
				if (objectToRename != null &&
					KBObject.Get(currentModel, objectTransformation.Class, new QualifiedName(objectTransformation.NewName)) == null)
				{

					objectToRename.Name = objectTransformation.NewName;

					// For SDTs, the root element is renamed to follow the object, e.g. Customer
					// gives CustomerItem.
					if (objectTransformation.Class == ObjClass.SDT)
					{
						(objectToRename as SDT).StructureDefinition.RootElement.Name = objectTransformation.NewName + "Item";
					}

					Log("Renaming object " + objectTransformation.OldName + " to " + objectTransformation.NewName);

					objectToRename.Save();
				}
			}

			// The dummy web panel is looked up by name and created only if missing, so repeated
			// conversions reuse one object.
			_dummyWebPanelObject = WebPanel.Get(currentModel, new QualifiedName("K2BConversionDummyObject"));
			if (_dummyWebPanelObject == null)
			{
				_dummyWebPanelObject = new WebPanel(currentModel);
				_dummyWebPanelObject.Name = "K2BConversionDummyObject";
				_dummyWebPanelObject.Description = "Dummy Object using in 9.0 instance convertion process";
				((WebPanel)_dummyWebPanelObject).Rules.Source = string.Empty;
				((WebPanel)_dummyWebPanelObject).Events.Source = string.Empty;
				((WebPanel)_dummyWebPanelObject).SetPropertyValue("Folder", "LanviRa");
				((WebPanel)_dummyWebPanelObject).SetPropertyValue("WEB_COMP", "Yes");
				_dummyWebPanelObject.Save();
			}

			// Renames are saved before this point, so in ObjectsInActionsUpdate an action that
			// still names an old object fails the existence lookups and is mapped to its new name.
			GlobalPreInstanceValidation(doc);

			ObjectsInActionsUpdate(doc.DocumentElement, objectTransformationCollection);

			GlobalReplacement(doc);


			XmlNode instanceNode = doc.DocumentElement.SelectSingleNode("//instance");
			XmlElement transactionNode = (XmlElement)instanceNode.SelectSingleNode("transaction");


			UpdateTransactionNodeProperties(instanceNode, transactionNode);


			// Appending a node that already sits in this document moves it, so each level's
			// workWith and entityManager end up under the transaction node before the level itself
			// is removed.
			foreach (XmlElement levelNode in instanceNode.SelectNodes("level"))
			{
				ConvertLevelNode(instanceNode, levelNode, Path.GetFileNameWithoutExtension(oldInstanceFile.Path));

				XmlNode workWithNode = levelNode.SelectSingleNode("workWith");
				XmlNode entityManagerTransactionNode = levelNode.SelectSingleNode("entityManager");

				if (workWithNode != null)
				{
					transactionNode.AppendChild(workWithNode);
				}

				if (entityManagerTransactionNode != null)
				{
					transactionNode.AppendChild(entityManagerTransactionNode);

					XmlNode descriptionAttribute = levelNode.SelectSingleNode("descriptionAttribute");
					// A mismatched description attribute is only logged as a warning; the
					// transaction's own description attribute is not changed.
					if (descriptionAttribute != null && _mainTransactionObject.Structure.Root.DescriptionAttribute != null)
					{
						if (descriptionAttribute.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
						{
							LogInstanceWarning(transactionNode, String.Format("Description attribute in instance:{0} is different from transaction description attribute {1}", descriptionAttribute.Attributes["name"].Value, _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
						}
					}
				}
				else if (mainTransactionName == levelNode.Attributes["name"].Value)
				{
					XmlElement entityManagerElement = GenerateSingleEntityManager(levelNode);
					transactionNode.AppendChild(entityManagerElement);
				}

				RemoveNodes(levelNode, "descriptionAttribute");

				instanceNode.RemoveChild(levelNode);
			}

			// These passes run after every level has been removed, so they only see the merged
			// transaction layout.
			PostActionConversionFixReservedWords(instanceNode);

			RemoveNodes(doc.DocumentElement, "//view");
			RemoveNodes(doc.DocumentElement, "//prompt");
			UpdateNodes(doc.DocumentElement, "//*");

			PostConversionMain(doc, objectTransformationCollection);

			// Called even when patternInstanceToAppend is null, because the method returns early
			// on null.
			FixPatternInstanceToAppend((PatternInstance)patternInstanceToAppend, Path.GetFileNameWithoutExtension(oldInstanceFile.Path));

			if (patternInstanceToAppend != null)
			{
				XmlDocument instanceToAppendDocument = (XmlDocument)patternInstanceToAppend.PatternPart.Instance.ToXml().OwnerDocument;

				XmlNode workWithNode = transactionNode.SelectSingleNode("workWith");
				XmlNode entityManagerNode = transactionNode.SelectSingleNode("entityManager");

				// Imported workWith elements are inserted before the first workWith already
				// present, so merged elements come ahead of those converted from this file.
				foreach (XmlElement workWithElement in instanceToAppendDocument.DocumentElement.SelectNodes("//workWith"))
				{
					if (workWithNode != null)
					{
						transactionNode.InsertBefore(doc.ImportNode(workWithElement, true), workWithNode);
					}
					else
					{
						transactionNode.AppendChild(doc.ImportNode(workWithElement, true));
					}
				}

				foreach (XmlElement entityManagerElement in instanceToAppendDocument.DocumentElement.SelectNodes("//entityManager"))
				{
					if (entityManagerNode != null)
					{
						transactionNode.InsertBefore(doc.ImportNode(entityManagerElement, true), entityManagerNode);
					}
					else
					{
						transactionNode.AppendChild(doc.ImportNode(entityManagerElement, true));
					}
				}

				XmlNode transactionToAppendNode = instanceToAppendDocument.SelectSingleNode("//transaction");

				// The "Apply ES Style" value is only copied in; an existing value on this
				// transaction is never reset.
				if (transactionToAppendNode != null &&
					transactionToAppendNode.Attributes["updateTransaction"].Value == "Apply ES Style")
				{
					transactionNode.Attributes["updateTransaction"].Value = "Apply ES Style";
				}
			}


			// Pairs with CreateLog at the start of the conversion.
			ReleaseLog();

		}

		/// <summary>
		/// Removes from the appended instance's transaction every child whose
		/// ConvertedFrom90InstanceName is empty or matches this file name ignoring case, e.g.
		/// "CUSTOMER" against file "Customer"; the two conversion message types are always kept.
		/// Matches are collected first and removed afterwards, so the collection is not changed
		/// while it is being enumerated.
		/// </summary>
		private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
		{
			if (patternInstanceToAppend == null)
			{
				return;
			}

			PatternInstanceElement transactionInJustAddedInstance = patternInstanceToAppend.PatternInstanceElements.Resolve("transaction");

			if (transactionInJustAddedInstance == null)
			{
				return;
			}

			BaseCollection<PatternInstanceElement> elementToDelete = new BaseCollection<PatternInstanceElement>();

			foreach (PatternInstanceElement childPatternInstanceElement in transactionInJustAddedInstance.PatternInstanceElements)
			{
				if (childPatternInstanceElement.Type == "GeneXus90ErrorToFixInConversion")
				{
					continue;
				}
				if (childPatternInstanceElement.Type == "GeneXus90WaringInConversion")
				{
					continue;
				}
				if (String.IsNullOrEmpty(childPatternInstanceElement.Properties.GetProperty("ConvertedFrom90InstanceName").ToString()) ||
					childPatternInstanceElement.Properties.GetProperty("ConvertedFrom90InstanceName").ToString().ToLower() == instanceFileName.ToLower())
				{
					elementToDelete.Add(childPatternInstanceElement);
				}
			}

			foreach (PatternInstanceElement element in elementToDelete)
			{
				transactionInJustAddedInstance.PatternInstanceElements.Remove(element);
			}

		}

		/// <summary>
		/// Covers plain actions as well as actions nested in comboAction elements.
		/// </summary>
		public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			foreach (XmlNode actionNode in documentElement.SelectNodes("//actions/action"))
			{
				ObjectInActionUpdate(actionNode, objectTransformationList);
			}
			foreach (XmlNode actionNode in documentElement.SelectNodes("//actions/comboAction/action"))
			{
				ObjectInActionUpdate(actionNode, objectTransformationList);
			}
		}

		/// <summary>
		/// Leaves gxobject untouched when the name resolves to an existing web panel, transaction
		/// or procedure. Otherwise it tries the rename list, matched without regard to case, where
		/// the last matching entry wins. Failing that, it replaces "View" with "EntityManager"
		/// (CustomerView gives CustomerEntityManager), and then "WW" with "WWT" and "EntityManager"
		/// with "EntityManagerT".
		/// </summary>
		public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
		{

			if (actionNode.Attributes["gxobject"] != null &&
				ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
			{

				String gxObjectValue = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);


				if (gxObjectValue != string.Empty &&
					KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxObjectValue)) == null &&
					KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(gxObjectValue)) == null &&
					KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(gxObjectValue)) == null &&
					KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(gxObjectValue)) == null)
				{

					bool found = false;

					foreach (ObjectTransformation objectTransformation in objectTransformationList)
					{

						if (objectTransformation.OldName.ToLower() == gxObjectValue.ToLowerInvariant())
						{

							actionNode.Attributes["gxobject"].Value = objectTransformation.NewName;

							found = true;

						}
					}

					if (found == false)
					{

						gxObjectValue = gxObjectValue.Replace("View", "EntityManager");


						if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxObjectValue)) != null)
						{
							actionNode.Attributes["gxobject"].Value = gxObjectValue;
						}
						else
						{

							gxObjectValue = gxObjectValue.Replace("WW", "WWT");
							gxObjectValue = gxObjectValue.Replace("EntityManager", "EntityManagerT");

							if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxObjectValue)) != null)
							{
								actionNode.Attributes["gxobject"].Value = gxObjectValue;
							}
							else
							{

								String str;

								// The message uses the last name tried, not the one originally
								// written in the instance.
								str = "Object " + gxObjectValue + "referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";

								LogWarning(str);

								// The error is attached to the action's grandparent node.
								LogInstanceError(actionNode.ParentNode.ParentNode, str);

							}
						}


					}
				}

			}

		}



		/// <summary>
		/// Runs UpdateUserCode on the beginCode and endCode attributes of every eventOrSub, passing
		/// its grandparent as context; a missing attribute is skipped.
		/// </summary>
		public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			foreach (XmlElement eventOrSubNode in documentElement.SelectNodes("//eventOrSub"))
			{
				if (eventOrSubNode.Attributes["beginCode"] != null)
				{
					eventOrSubNode.Attributes["beginCode"].Value = UpdateUserCode(eventOrSubNode.Attributes["beginCode"].Value, objectTransformationList, eventOrSubNode.ParentNode.ParentNode);
				}
				if (eventOrSubNode.Attributes["endCode"] != null)
				{
					eventOrSubNode.Attributes["endCode"].Value = UpdateUserCode(eventOrSubNode.Attributes["endCode"].Value, objectTransformationList, eventOrSubNode.ParentNode.ParentNode);
				}
			}
		}


	}
}
