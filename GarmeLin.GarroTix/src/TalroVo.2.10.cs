/*
 * Converts an older pattern instance XML document into the current instance layout, working on the
 * current model through the members it inherits from PatternImportHelper. ConvertDocument first
 * renames KB objects from the transformation list and makes sure a shared dummy web panel exists.
 * It then runs the validation and replacement passes and moves each level's workWith and
 * entityManager nodes under the transaction element before deleting the levels. Finally it merges
 * in the nodes of an existing instance to append, when there is one. Action gxobject references
 * and event user code are rewritten with the same transformation list, and everything between
 * CreateLog and ReleaseLog goes to that log.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using System;
using System.IO;
using Artech.Packages.Patterns.Objects;
using System.Xml;
using Artech.Common.Collections;
using Artech.Packages.Patterns.Custom;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using System.Collections.Generic;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Diagnostics;
using LanviRa.Utils.Common;
using Jalnora.SELDAZO.Common.Utils;
using Artech.Common.XmlModel;
using LanviRa.Utils.Common.UI;
using Jalnora.SELDAZO.Common.Utils.UI;
using GarmeLin.K2B.Common;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Import helper whose ConvertDocument edits the given XML in place; the other methods are
	/// steps it calls or that can be called with the same transformation list.
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{
		#region Public Methods
		/// <summary>
		/// The steps run in a fixed order: renames happen before action references are remapped,
		/// and levels are emptied into the transaction before nodes are pruned and merged.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void ConvertDocument(OldInstanceFile oldInstanceFile)
		{
			// Example: a file in ".../Templates/Sub" gives a base path cut back to
			// ".../Templates"; a match at index 0 or no match leaves the directory unchanged.
			instanceBasePath = Path.GetDirectoryName(oldInstanceFile.Path);
			int templatesIndex = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
			if (templatesIndex > 0)
			{
				instanceBasePath = instanceBasePath.Substring(0, templatesIndex + "Templates".Length);
			}

			XmlDocument xmlInstanceDoc = oldInstanceFile.Content;

			CreateLog();
			Log("Converting instance: " + oldInstanceFile.Path);
			// Must run before the transformation list is built, because that call reads
			// oldSettingsFile.
			FindOldSettingsFile();

			BaseCollection<ObjectTransformation> objectsTransformation = GetObjectsTransformationFromOldInstance(oldSettingsFile, Jalnora.SELDAZO.Common.K2BPattern.EntityServices.Instance, oldInstanceFile);

			foreach (ObjectTransformation objectTransformation in objectsTransformation)
			{
				// An entry is skipped when its old object is gone or its new name is already
				// taken, so a rename never collides with an existing object.
				KBObject actualObject = KBObject.Get(currentModel, objectTransformation.ObjClass, new QualifiedName(objectTransformation.OldName));
				if (actualObject == null)
				{
					continue;
				}

				KBObject targetObject = KBObject.Get(currentModel, objectTransformation.ObjClass, new QualifiedName(objectTransformation.NewName));
				if (targetObject != null)
				{
					continue;
				}

				actualObject.Name = objectTransformation.NewName;
				// SDT collection item names follow the new name, e.g. "Customer" gets item name
				// "CustomerItem".
				if (objectTransformation.ObjClass == ObjClass.SDT)
				{
					(actualObject as SDT).SDTStructure.Root.CollectionItemName = objectTransformation.NewName + "Item";
				}

				Log("Renaming object " + objectTransformation.OldName + " to " + objectTransformation.NewName);
				actualObject.Save();
			}

			// Looked up by name first, so later conversions reuse the panel instead of creating
			// another.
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

			GlobalPreInstanceValidation(xmlInstanceDoc);
			ObjectsInActionsUpdate(xmlInstanceDoc.DocumentElement, objectsTransformation);
			GlobalReplacement(xmlInstanceDoc);

			// Only the first instance element is converted; a transaction child is expected, since
			// its properties and the moved nodes depend on it.
			XmlNode instanceNode = xmlInstanceDoc.DocumentElement.SelectSingleNode("//instance");
			XmlElement transactionElement = (XmlElement)instanceNode.SelectSingleNode("transaction");
			UpdateTransactionNodeProperties(instanceNode, transactionElement);

			// AppendChild on a node already in this document moves it, so each level's nodes leave
			// the level before the level itself is removed.
			foreach (XmlElement levelElement in instanceNode.SelectNodes("level"))
			{
				ConvertLevelNode(instanceNode, levelElement, Path.GetFileNameWithoutExtension(oldInstanceFile.Path));

				XmlNode workWithNode = levelElement.SelectSingleNode("workWith");
				XmlNode entityManagerNode = levelElement.SelectSingleNode("entityManager");

				if (workWithNode != null)
				{
					transactionElement.AppendChild(workWithNode);
				}

				if (entityManagerNode != null)
				{
					transactionElement.AppendChild(entityManagerNode);

					// A mismatch between the instance and transaction description attributes only
					// adds a warning to the instance; nothing is changed.
					XmlNode descriptionAttributeNode = levelElement.SelectSingleNode("descriptionAttribute");
					if (descriptionAttributeNode != null && _mainTransactionObject.Structure.Root.DescriptionAttribute != null)
					{
						string instanceDescriptionName = descriptionAttributeNode.Attributes["name"].Value;
						string transactionDescriptionName = _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name;
						if (instanceDescriptionName != transactionDescriptionName)
						{
							LogInstanceWarning(transactionElement, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}", instanceDescriptionName, transactionDescriptionName));
						}
					}
				}
				else if (mainTransactionName == levelElement.Attributes["name"].Value)
				{
					transactionElement.AppendChild(GenerateSingleEntityManager(levelElement));
				}

				RemoveNodes(levelElement, "descriptionAttribute");
				instanceNode.RemoveChild(levelElement);
			}

			PostActionConversionFixReservedWords(instanceNode);
			// view and prompt nodes are dropped anywhere in the document, then empty elements are
			// pruned.
			RemoveNodes(xmlInstanceDoc.DocumentElement, "//view");
			RemoveNodes(xmlInstanceDoc.DocumentElement, "//prompt");
			RemoveEmptyNodes(xmlInstanceDoc.DocumentElement, "//*");
			PostConversionMain(xmlInstanceDoc, objectsTransformation);
			// Called before the null check below; the method returns at once for a null instance.
			FixPatternInstanceToAppend((PatternInstance)patternInstanceToAppend, Path.GetFileNameWithoutExtension(oldInstanceFile.Path));

			if (patternInstanceToAppend != null)
			{
				// The existing instance is serialized and reparsed so its nodes can be imported
				// into this document.
				XmlDocument existingInstanceDoc = new XmlDocument();
				existingInstanceDoc.LoadXml(((PatternInstance)patternInstanceToAppend).PatternPart.Instance.Serialize());

				XmlNode transactionWorkWithNode = transactionElement.SelectSingleNode("workWith");
				XmlNode transactionEntityManagerNode = transactionElement.SelectSingleNode("entityManager");

				foreach (XmlElement existingWorkWith in existingInstanceDoc.DocumentElement.SelectNodes("//workWith"))
				{
					if (transactionWorkWithNode != null)
					{
						// Every import goes directly after the same converted node, so existing
						// nodes A then B end up as converted, B, A.
						transactionElement.InsertAfter(xmlInstanceDoc.ImportNode(existingWorkWith, true), transactionWorkWithNode);
					}
					else
					{
						transactionElement.AppendChild(xmlInstanceDoc.ImportNode(existingWorkWith, true));
					}
				}

				foreach (XmlElement existingEntityManager in existingInstanceDoc.DocumentElement.SelectNodes("//entityManager"))
				{
					if (transactionEntityManagerNode != null)
					{
						transactionElement.InsertAfter(xmlInstanceDoc.ImportNode(existingEntityManager, true), transactionEntityManagerNode);
					}
					else
					{
						transactionElement.AppendChild(xmlInstanceDoc.ImportNode(existingEntityManager, true));
					}
				}

				XmlNode existingTransactionNode = existingInstanceDoc.SelectSingleNode("//transaction");
				// The existing instance's "Apply ES Style" choice wins over the converted value;
				// other values leave it as converted.
				if (existingTransactionNode != null && existingTransactionNode.Attributes["updateTransaction"].Value == "Apply ES Style")
				{
					transactionElement.Attributes["updateTransaction"].Value = "Apply ES Style";
				}
			}

			ReleaseLog();
		}

		/// <summary>
		/// Prunes the existing instance's transaction children so that only the two conversion
		/// error and warning entries and entries converted from other instance files remain.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
		{
			if (patternInstanceToAppend == null)
			{
				return;
			}

			// Validate Conversion reported errors
			PatternInstanceElement errorsNode = (PatternInstanceElement)patternInstanceToAppend.PatternPart.Instance.GetElement("transaction");
			if (errorsNode != null)
			{
				BaseCollection<PatternInstanceElement> errorsToRemove = new BaseCollection<PatternInstanceElement>();
				// Elements to drop are collected first and removed afterwards, so the children
				// collection is not changed while it is enumerated.
				foreach (PatternInstanceElement errorElement in (BaseCollection<PatternInstanceElement>)errorsNode.Children)
				{
					if (errorElement.Name == "GeneXus90ErrorToFixInConversion")
					{
						continue;
					}
					if (errorElement.Name == "GeneXus90WaringInConversion")
					{
						continue;
					}
					// The file name compare ignores case: for file "Customer", an entry marked
					// "CUSTOMER" or left empty is removed, while "Product" is kept.
					if (!string.IsNullOrEmpty(errorElement.Attributes["ConvertedFrom90InstanceName"].ToString()) &&
						errorElement.Attributes["ConvertedFrom90InstanceName"].ToString().ToLower() != instanceFileName.ToLower())
					{
						continue;
					}

					errorsToRemove.Add(errorElement);
				}

				foreach (PatternInstanceElement eleToRemove in errorsToRemove)
				{
					((BaseCollection<PatternInstanceElement>)errorsNode.Children).Remove(eleToRemove);
				}
			}
		}

		/// <summary>
		/// Handles both direct actions and actions nested in a comboAction, with the same rules.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			XmlNodeList actions = documentElement.SelectNodes("//actions/action");
			foreach (XmlNode action in actions)
			{
				ObjectInActionUpdate(action, objectTransformationList);
			}

			XmlNodeList comboActions = documentElement.SelectNodes("//actions/comboAction/action");
			foreach (XmlNode comboAction in comboActions)
			{
				ObjectInActionUpdate(comboAction, objectTransformationList);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			bool found;

			// References are remapped only when no web panel, transaction or procedure with that
			// name exists in the model.
			if ((actionNode.Attributes["gxobject"] != null) && (this.ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null))
			{
				string actionObjectName = this.ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);
				if (actionObjectName != string.Empty)
				{
					if ((KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel, new QualifiedName(actionObjectName)) == null) &&
					   (KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.Transaction, new QualifiedName(actionObjectName)) == null) &&
					   (KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.Procedure, new QualifiedName(actionObjectName)) == null) &&
					   (KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.Procedure, new QualifiedName(actionObjectName)) == null))
					{
						found = false;

						foreach (ObjectTransformation objectInTransformationList in objectTransformationList)
						{
							// Every matching entry is applied, so with duplicate old names the
							// last match wins.
							if (objectInTransformationList.OldName.ToLower() == actionObjectName.ToLowerInvariant())
							{
								actionNode.Attributes["gxobject"].Value = objectInTransformationList.NewName;
								found = true;
							}
						}

						if (!found)
						{
							// Example: "CustomerView" becomes "CustomerEntityManager" and is used
							// if such a web panel exists.
							actionObjectName = actionObjectName.Replace("View", "EntityManager");
							if (KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel, new QualifiedName(actionObjectName)) != null)
							{
								actionNode.Attributes["gxobject"].Value = actionObjectName;
								return;
							}

							// Both replacements work on the already rewritten name, so
							// "WWCustomerView" is tried as "WWTCustomerEntityManagerT".
							actionObjectName = actionObjectName.Replace("WW", "WWT");
							actionObjectName = actionObjectName.Replace("EntityManager", "EntityManagerT");

							if (KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel, new QualifiedName(actionObjectName)) != null)
							{
								actionNode.Attributes["gxobject"].Value = actionObjectName;
								return;
							}

							// The message names the last tried form of the name, not the original
							// reference.
							string logMessage = "Object " + actionObjectName + "referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";
							LogWarning(logMessage);
							// The error is attached to the action's grandparent, the node that
							// holds its actions element.
							LogInstanceError(actionNode.ParentNode.ParentNode, logMessage);
						}
					}
				}
			}
		}

		/// <summary>
		/// Rewrites beginCode and endCode of every eventOrSub with UpdateUserCode, passing the
		/// grandparent node as the context for messages.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			foreach (XmlElement eventOrSub in documentElement.SelectNodes("//eventOrSub"))
			{
				if (eventOrSub.Attributes["beginCode"] != null)
				{
					eventOrSub.Attributes["beginCode"].Value = UpdateUserCode(eventOrSub.Attributes["beginCode"].Value, objectTransformationList, eventOrSub.ParentNode.ParentNode);
				}
				if (eventOrSub.Attributes["endCode"] != null)
				{
					eventOrSub.Attributes["endCode"].Value = UpdateUserCode(eventOrSub.Attributes["endCode"].Value, objectTransformationList, eventOrSub.ParentNode.ParentNode);
				}
			}
		}
		#endregion
	}
}
