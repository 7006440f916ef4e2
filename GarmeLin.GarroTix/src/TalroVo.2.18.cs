/*
 * Converts an old pattern instance file into the new instance layout inside the current model,
 * writing progress to a log that is opened at the start and released at the end. ConvertDocument
 * renames model objects from a transformation list, makes sure a dummy web panel exists, and
 * rewrites object references in actions. It then moves each level's workWith and entityManager
 * nodes under the instance's transaction element and removes the levels. After post-conversion, it
 * merges the workWith and entityManager elements of patternInstanceToAppend into that same
 * element. Inherited state such as currentModel, patternInstanceToAppend and mainTransactionName
 * is shared by every step.
 */
using System;
using System.Xml;
using Artech.Common.Collections;
using Artech.Common.Framework.Instance;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Objects;
using GarmeLin.K2B.Common;
using Artech.Common.Helpers.Structure;
using System.Collections.Generic;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using System.IO;
using Artech.Common.Helpers.Errors;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Descriptors;
using LanviRa.PropertiesConversion;
using Artech.Common.Xml;
using LanviRa.ConvertPropertiesData;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		override public void ConvertDocument(OldInstanceFile oldInstanceFile)
		{
			instanceBasePath = Path.GetDirectoryName(oldInstanceFile.FileName);
			// "Templates" has 9 characters, so index + 9 keeps the path up to and including that
			// folder: "C:\KB\Templates\X" gives index 6 and "C:\KB\Templates". A match at position
			// 0 is ignored because of the index > 0 test.
			int index = instanceBasePath.LastIndexOf("Templates", StringComparison.InvariantCulture);

			if (index > 0)
			{
				instanceBasePath = instanceBasePath.Substring(0, index + 9);
			}

			XmlDocument oldXmlInstance = oldInstanceFile.GetDocument();
			string oldInstanceFileName = Path.GetFileNameWithoutExtension(oldInstanceFile.FileName);

			// The log must exist before the first Log call, and FindOldSettingsFile sets
			// oldSettingsFile, which the transformation lookup below reads.
			CreateLog();
			Log("Converting instance: " + oldInstanceFile.FileName);
			FindOldSettingsFile();

			// Objects Transformation
			BaseCollection<ObjectTransformation> objectTransformationList = GetObjectsTransformationFromOldInstance(oldSettingsFile, Jalnora.SELDAZO.Common.K2BPattern.EntityServices.Instance.Settings, oldInstanceFile);

			foreach (ObjectTransformation objectTransformation in objectTransformationList)
			{
				KBObject oldObject = KBObject.Get(currentModel, objectTransformation.Type, new QualifiedName(objectTransformation.OldName));
				// An object is renamed only when it exists and no object of the same type already
				// has the new name, so an existing target is never overwritten.
				if (oldObject != null && KBObject.Get(currentModel, objectTransformation.Type, new QualifiedName(objectTransformation.NewName)) == null)
				{
					oldObject.Name = objectTransformation.NewName;
					// For SDTs the collection item name follows the new name, so a new name
					// "Customers" gives the item "CustomersItem".
					if (objectTransformation.Type == ObjClass.SDT)
					{
						(oldObject as SDT).SDTStructure.Root.CollectionItemName = objectTransformation.NewName + "Item";
					}
					Log("Renaming object " + objectTransformation.OldName + " to " + objectTransformation.NewName);
					oldObject.Save();
				}
			}

			// Fix Pattern Instance Generator Bug adding LanviRa in a Dummy WebPanel.
			_dummyWebPanelObject = WebPanel.Get(currentModel, new QualifiedName("K2BConversionDummyObject"));
			// The panel is looked up by name first, so later conversions reuse it instead of
			// creating it again.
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

			// Validation, then action reference updates against the transformation list, then
			// global replacement all edit the old XML before its instance node is restructured.
			GlobalPreInstanceValidation(oldXmlInstance);

			// Bug 63233 
			ObjectsInActionsUpdate(oldXmlInstance.DocumentElement, objectTransformationList);

			GlobalReplacement(oldXmlInstance);

			//11_Instance_Conversion
			XmlNode instanceNode = oldXmlInstance.DocumentElement.SelectSingleNode("//instance");
			// The code expects the instance node to have a transaction child; every level's nodes
			// are moved under this element.
			XmlElement instanceElementToAppend = (XmlElement)instanceNode.SelectSingleNode("transaction");
			UpdateTransactionNodeProperties(instanceNode, instanceElementToAppend);

			#region Entity Manager generation

			Transaction mainTransaction = _mainTransactionObject as Transaction;
			XmlNode workWithNode = null;
			XmlNode entityManagerNode = null;
			XmlNode descriptionAttributeXml = null;

			foreach (XmlElement currentLevel in instanceNode.SelectNodes("level"))
			{
				ConvertLevelNode(instanceNode, currentLevel, oldInstanceFileName);

				workWithNode = currentLevel.SelectSingleNode("workWith");
				entityManagerNode = currentLevel.SelectSingleNode("entityManager");
				if (workWithNode != null)
				{
					// The node already belongs to this document, so AppendChild moves it out of
					// the level instead of copying it.
					instanceElementToAppend.AppendChild(workWithNode);
				}

				if (entityManagerNode != null)
				{
					instanceElementToAppend.AppendChild(entityManagerNode);

					descriptionAttributeXml = currentLevel.SelectSingleNode("descriptionAttribute");
					// The names are compared only when both the level and the main transaction
					// define a description attribute, and a mismatch only adds a warning to the
					// instance.
					if (descriptionAttributeXml != null && mainTransaction.Structure.Root.DescriptionAttribute != null)
					{
						//bug 66443 - validating default description attribute name
						string descriptionAttributeInInstanceName = descriptionAttributeXml.Attributes["name"].Value;
						string descriptionAttributeInTransaction = mainTransaction.Structure.Root.DescriptionAttribute.Attribute.Name;
						if (descriptionAttributeInInstanceName != descriptionAttributeInTransaction)
						{
							LogInstanceWarning(instanceElementToAppend, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}", descriptionAttributeInInstanceName, descriptionAttributeInTransaction));
						}
					}
				}
				else if (mainTransactionName == currentLevel.Attributes["name"].Value)
				{
					instanceElementToAppend.AppendChild(GenerateSingleEntityManager(currentLevel));
				}

				RemoveNodes(currentLevel, "descriptionAttribute");
				// The level is removed only after its workWith and entityManager children have
				// been moved out.
				instanceNode.RemoveChild(currentLevel);
			}
			PostActionConversionFixReservedWords(instanceNode);

			#endregion

			RemoveNodes(oldXmlInstance.DocumentElement, "//view");
			RemoveNodes(oldXmlInstance.DocumentElement, "//prompt");

			// Rename reserved words
			RenameReservedWords(oldXmlInstance.DocumentElement, "//*");

			PostConversionMain(oldXmlInstance, objectTransformationList);

			// Pruning runs before the instance is serialized below, so removed children are never
			// merged.
			FixPatternInstanceToAppend((PatternInstance)patternInstanceToAppend, oldInstanceFileName);

			if (patternInstanceToAppend != null)
			{
				XmlDocument newXmlInstance = ((PatternInstance)patternInstanceToAppend).PatternPart.Instance.Serialize().OwnerDocument;

				XmlNode workWithToReplace = instanceElementToAppend.SelectSingleNode("workWith");
				XmlNode entityManagerToReplace = instanceElementToAppend.SelectSingleNode("entityManager");

				// The first workWith from the new instance replaces the one moved in from a level,
				// and any later ones are appended; ImportNode is needed because the nodes come
				// from another document.
				foreach (XmlElement currentElementToAppendWorkWith in newXmlInstance.DocumentElement.SelectNodes("//workWith"))
				{
					if (workWithToReplace != null)
					{
						instanceElementToAppend.ReplaceChild(oldXmlInstance.ImportNode(currentElementToAppendWorkWith, true), workWithToReplace);
						workWithToReplace = null;
					}
					else
					{
						instanceElementToAppend.AppendChild(oldXmlInstance.ImportNode(currentElementToAppendWorkWith, true));
					}
				}

				foreach (XmlElement currentElementToAppendEntityManager in newXmlInstance.DocumentElement.SelectNodes("//entityManager"))
				{
					if (entityManagerToReplace != null)
					{
						instanceElementToAppend.ReplaceChild(oldXmlInstance.ImportNode(currentElementToAppendEntityManager, true), entityManagerToReplace);
						entityManagerToReplace = null;
					}
					else
					{
						instanceElementToAppend.AppendChild(oldXmlInstance.ImportNode(currentElementToAppendEntityManager, true));
					}
				}

				XmlNode entityManagerTransactionToAppendXml = newXmlInstance.SelectSingleNode("//transaction");
				// The transaction style is copied only when the new instance asks for "Apply ES
				// Style"; the updateTransaction attribute is read on both sides without a null
				// check.
				if (entityManagerTransactionToAppendXml != null && entityManagerTransactionToAppendXml.Attributes["updateTransaction"].Value == "Apply ES Style")
				{
					instanceElementToAppend.Attributes["updateTransaction"].Value = "Apply ES Style";
				}
			}

			ReleaseLog();
		}

		#region Pattern Instance Conversion methods

		/// <summary>
		/// NoInlining keeps the JIT from inlining this method into its caller.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
		{
			if (patternInstanceToAppend == null)
				return;
			
			PatternInstanceElement transactionElement;
			transactionElement = patternInstanceToAppend.PatternPart.Instance.GetChild("transaction");
			if (transactionElement == null)
				return;

			BaseCollection<PatternInstanceElement> childsToRemove = new BaseCollection<PatternInstanceElement>();
			// Matching children are collected first and removed in a second loop, so the Children
			// collection is not changed while it is being enumerated.
			foreach (PatternInstanceElement child in transactionElement.Children)
			{
				if (child.Type == "GeneXus90ErrorToFixInConversion")
					continue;

				if (child.Type == "GeneXus90WaringInConversion")
					continue;

				// A child tagged for another instance file is kept, and one tagged for this file
				// (compared case-insensitively) or left untagged is removed: with file "Customer",
				// a tag "customer" is removed and a tag "Invoice" is kept. Error and warning
				// children are always kept.
				if (!string.IsNullOrEmpty(child.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString()))
				{
					if (child.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString().ToLower() != instanceFileName.ToLower())
						continue;
				}

				childsToRemove.Add(child);
			}

			foreach (PatternInstanceElement childToRemove in childsToRemove)
			{
				transactionElement.Children.Remove(childToRemove);
			}
		}

		#endregion region


		#region Helper Methods
		/// <summary>
		/// Actions nested in combo actions are not matched by the first path, so they are visited
		/// in a second pass.
		/// </summary>
		public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			foreach (XmlNode actionNode in documentElement.SelectNodes(@"//actions/action"))
			{
				ObjectInActionUpdate(actionNode, objectTransformationList);
			}
			foreach (XmlNode actionNode in documentElement.SelectNodes(@"//actions/comboAction/action"))
			{
				ObjectInActionUpdate(actionNode, objectTransformationList);
			}
		}

		/// <summary>
		/// Only references that resolve to a non-empty name and match no existing web panel,
		/// transaction or procedure are rewritten. The transformation list is checked first, then
		/// name substitutions, and only if every step fails is the reference reported.
		/// </summary>
		public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			if (actionNode.Attributes["gxobject"] != null)
			{
				if (ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
				{
					string objectName = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);

					if (objectName != string.Empty
						&& KBObject.Get(currentModel, ObjClass.WebPanel, new Jalnora.Architecture.Common.Objects.QualifiedName(objectName)) == null
						&& KBObject.Get(currentModel, ObjClass.Transaction, new Jalnora.Architecture.Common.Objects.QualifiedName(objectName)) == null
						&& KBObject.Get(currentModel, ObjClass.Procedure, new Jalnora.Architecture.Common.Objects.QualifiedName(objectName)) == null
						&& KBObject.Get(currentModel, ObjClass.Procedure, new Jalnora.Architecture.Common.Objects.QualifiedName(objectName)) == null
						)
					{
						bool converted = false;
						// The loop does not stop at the first match, so if several entries share
						// an old name the last one wins.
						foreach (var objectTranformation in objectTransformationList)
						{
							if (objectTranformation.OldName.ToLower() == objectName.ToLowerInvariant())
							{
								actionNode.Attributes["gxobject"].Value = objectTranformation.NewName;
								converted = true;
							}
						}

						if (!converted)
						{
							// View or Entity with no WW 
							objectName = objectName.Replace("View", "EntityManager");

							if (KBObject.Get(currentModel, ObjClass.WebPanel, new Jalnora.Architecture.Common.Objects.QualifiedName(objectName)) != null)
							{
								actionNode.Attributes["gxobject"].Value = objectName;
								return;
							}

							// View with WW						
							objectName = objectName.Replace("WW", "WWT");
							objectName = objectName.Replace("EntityManager", "EntityManagerT");
							if (KBObject.Get(currentModel, ObjClass.WebPanel, new Jalnora.Architecture.Common.Objects.QualifiedName(objectName)) != null)
							{
								actionNode.Attributes["gxobject"].Value = objectName;
								return;
							}

							// No conversion made log the issue
							string warningMessage = "Object " + objectName + "referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";
							LogWarning(warningMessage);
							// The error is attached to the action's grandparent, the element that
							// holds the actions list.
							LogInstanceError(actionNode.ParentNode.ParentNode, warningMessage);
						}
					}
				}
			}
		}

		/// <summary>
		/// Each eventOrSub's beginCode and endCode, when present, is rewritten by UpdateUserCode
		/// with the transformation list, and the eventOrSub's grandparent is passed as the node for
		/// reporting.
		/// </summary>
		public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			foreach (XmlElement eventOrSubNode in documentElement.SelectNodes(@"//eventOrSub"))
			{
				if (eventOrSubNode.Attributes["beginCode"] != null)
					eventOrSubNode.Attributes["beginCode"].Value = UpdateUserCode(eventOrSubNode.Attributes["beginCode"].Value, objectTransformationList, eventOrSubNode.ParentNode.ParentNode);
				if (eventOrSubNode.Attributes["endCode"] != null)
					eventOrSubNode.Attributes["endCode"].Value = UpdateUserCode(eventOrSubNode.Attributes["endCode"].Value, objectTransformationList, eventOrSubNode.ParentNode.ParentNode);
			}
		}

		#endregion region
	}
}
