/*
 * Converts an old pattern instance XML file into the newer single-transaction layout and brings
 * the knowledge base objects it names into line with it. ConvertDocument drives everything in a
 * fixed order: it renames objects from the transformation list and makes sure the dummy web panel
 * exists. It then rewrites references in the XML and moves each level's workWith and entityManager
 * children under the transaction element. Last, it merges elements from patternInstanceToAppend.
 * The log is created before any logging and released at the end, and objects are renamed before
 * the XML is touched so that later lookups by name find the new names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Utils;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common.Components;
using GarmeLin.GarroTix.v4._1.Instance;
using GarmeLin.GarroTix.v4._1.Settings;
using GarmeLin.WorkWithDevices.Panels;
using Artech.Architecture.Common.Collections;

namespace GarmeLin.GarroTix
{
	class TalroVo : Jalnora.Packages.Patterns.Custom.PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void ConvertDocument(OldInstanceFile oldInstanceFile)
		{
			instanceBasePath = Path.GetDirectoryName(oldInstanceFile.Path);
			// Keeps the path only up to the end of the "Templates" folder; 9 is the length of
			// "Templates", so "C:\Kb\Templates\Old" becomes "C:\Kb\Templates", while a match at
			// position 0 or no match leaves the path unchanged.
			int templatesPos = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
			if (templatesPos > 0)
				instanceBasePath = instanceBasePath.Substring(0, templatesPos + 9);

			var xmlDocument = (XmlDocument)oldInstanceFile.XmlDocument;

			CreateLog();
			Log("Converting instance: " + oldInstanceFile.Path);

			FindOldSettingsFile();
			BaseCollection<ObjectTransformation> objectTransformationList = GetObjectsTransformationFromOldInstance(oldSettingsFile, K2BPattern.EntityServices.Instance.Settings, oldInstanceFile);

			foreach (ObjectTransformation objectTransformation in objectTransformationList)
			{
				// Transformations whose old object is absent from the model are skipped.
				KBObject obj = KBObject.Get(currentModel, objectTransformation.OldType, new QualifiedName(objectTransformation.OldName));
				if (obj == null)
					continue;

				// Skips the rename when an object of the same type already has the new name, so
				// two objects never collide.
				if (KBObject.Get(currentModel, objectTransformation.OldType, new QualifiedName(objectTransformation.NewName)) != null)
					continue;

				obj.Name = objectTransformation.NewName;
				// An SDT's collection item name follows the new name, e.g. "Customer" gives
				// "CustomerItem".
				if (objectTransformation.OldType == ObjClass.SDT)
					(obj as SDT).SDTStructure.Root.CollectionItemName = objectTransformation.NewName + "Item";

				Log("Renaming object " + objectTransformation.OldName + " to " + objectTransformation.NewName);
				obj.Save();
			}

			// The dummy web panel is looked up first and created only when missing, so repeated
			// conversions reuse one object.
			_dummyWebPanelObject = WebPanel.Get(currentModel, new QualifiedName("K2BConversionDummyObject"));
			if (_dummyWebPanelObject == null)
			{
				var dummyWebPanel = new WebPanel(currentModel);
				_dummyWebPanelObject = dummyWebPanel;
				dummyWebPanel.Name = "K2BConversionDummyObject";
				dummyWebPanel.Description = "Dummy Object using in 9.0 instance convertion process";
				dummyWebPanel.Rules.Source = string.Empty;
				dummyWebPanel.Events.Source = string.Empty;
				dummyWebPanel.SetPropertyValue("Folder", "LanviRa");
				dummyWebPanel.SetPropertyValue("WEB_COMP", "Yes");
				dummyWebPanel.Save();
			}

			GlobalPreInstanceValidation(xmlDocument);
			// Action references are resolved against the renamed objects before the general name
			// replacement runs.
			ObjectsInActionsUpdate(xmlDocument.DocumentElement, objectTransformationList);

			// Replaces all name references in instance file
			GlobalReplacement(xmlDocument);

			XmlNode instanceNode = xmlDocument.DocumentElement.SelectSingleNode("//instance");

			// The transaction element is the target that receives the moved children of every
			// level.
			XmlElement hierarchyElement = (XmlElement)instanceNode.SelectSingleNode("transaction");
			UpdateTransactionNodeProperties(instanceNode, hierarchyElement);

			foreach (XmlElement levelNode in instanceNode.SelectNodes("level"))
			{
				ConvertLevelNode(instanceNode, levelNode, Path.GetFileName(oldInstanceFile.Path));

				XmlNode workWithNodeFromInstance = levelNode.SelectSingleNode("workWith");
				XmlNode entityManagerNode = levelNode.SelectSingleNode("entityManager");

				// AppendChild on a node from the same document moves it out of the level rather
				// than copying it.
				if (workWithNodeFromInstance != null)
					hierarchyElement.AppendChild(workWithNodeFromInstance);

				if (entityManagerNode != null)
				{
					hierarchyElement.AppendChild(entityManagerNode);

					XmlNode descriptionAttribute = levelNode.SelectSingleNode("descriptionAttribute");
					// The warning fires only when both description attributes exist and their
					// names differ; the comparison is case-sensitive.
					if (descriptionAttribute != null &&
						_mainTransactionObject.Structure.Root.DescriptionAttribute != null &&
						descriptionAttribute.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
					{
						LogInstanceWarning(
							hierarchyElement,
							string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}",
								descriptionAttribute.Attributes["name"].Value,
								_mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
					}
				}
				else if (mainTransactionName == levelNode.Attributes["name"].Value)
				{
					// A main-transaction level with no entityManager of its own gets a generated
					// one, so the main transaction always ends up with one.
					hierarchyElement.AppendChild(GenerateSingleEntityManager(levelNode));
				}

				RemoveNodes(levelNode, "descriptionAttribute");
				// The level is removed only after its useful children have been moved out.
				instanceNode.RemoveChild(levelNode);
			}

			PostActionConversionFixReservedWords(instanceNode);

			// Views and prompts are removed wherever they occur in the document, not only under
			// the instance node.
			RemoveNodes(xmlDocument.DocumentElement, "//view");
			RemoveNodes(xmlDocument.DocumentElement, "//prompt");
			CleanNodes(xmlDocument.DocumentElement, "//*");

			PostConversionMain(xmlDocument, objectTransformationList);

			// Prunes the existing instance's elements before they are merged below.
			FixPatternInstanceToAppend(patternInstanceToAppend, Path.GetFileName(oldInstanceFile.Path));

			if (patternInstanceToAppend != null)
			{
				XmlDocument entityManagerFromPackage = patternInstanceToAppend.PatternPart.Instance.Xml.OwnerDocument;

				XmlNode workWithNode = hierarchyElement.SelectSingleNode("workWith");
				XmlNode entityManagerNode = hierarchyElement.SelectSingleNode("entityManager");

				// Package nodes belong to another document, so ImportNode makes deep copies. Each
				// copy is inserted before the same original workWith node, so the package order is
				// kept and all copies come first.
				foreach (XmlElement workWithFromPackage in entityManagerFromPackage.DocumentElement.SelectNodes("//workWith"))
				{
					if (workWithNode != null)
						hierarchyElement.InsertBefore(xmlDocument.ImportNode(workWithFromPackage, true), workWithNode);
					else
						hierarchyElement.AppendChild(xmlDocument.ImportNode(workWithFromPackage, true));
				}

				foreach (XmlElement entityManagerFromPackageNode in entityManagerFromPackage.DocumentElement.SelectNodes("//entityManager"))
				{
					if (entityManagerNode != null)
						hierarchyElement.InsertBefore(xmlDocument.ImportNode(entityManagerFromPackageNode, true), entityManagerNode);
					else
						hierarchyElement.AppendChild(xmlDocument.ImportNode(entityManagerFromPackageNode, true));
				}

				// The transaction's updateTransaction value is overwritten only when the package
				// sets it to "Apply ES Style"; any other package value leaves it as it is.
				XmlNode transactionFromPackage = entityManagerFromPackage.SelectSingleNode("//transaction");
				if (transactionFromPackage != null && transactionFromPackage.Attributes["updateTransaction"].Value == "Apply ES Style")
					hierarchyElement.Attributes["updateTransaction"].Value = "Apply ES Style";
			}

			ReleaseLog();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
		{
			// Does nothing when there is no instance to append or it has no transaction element.
			if (patternInstanceToAppend == null) return;
			PatternInstanceElement patternInstanceTransaction = patternInstanceToAppend.PatternPart.Instance.GetElement("transaction");
			if (patternInstanceTransaction == null) return;

			// Removals are collected first and applied after the loop, so the element collection
			// is not changed while it is being enumerated.
			BaseCollection<PatternInstanceElement> elementsToRemove = new BaseCollection<PatternInstanceElement>();

			foreach (PatternInstanceElement wic in patternInstanceTransaction.Elements)
			{
				// The two conversion error and warning elements are always kept.
				if (wic.Name == "GeneXus90ErrorToFixInConversion")
					continue;

				if (wic.Name == "GeneXus90WaringInConversion")
					continue;

				string convertedFrom = wic.Attributes["ConvertedFrom90InstanceName"].ToString();
				// Removes elements with no source instance name, or elements converted from this
				// same file (compared case-insensitively), so a reconversion does not duplicate
				// them.
				if (string.IsNullOrEmpty(convertedFrom) || convertedFrom.ToLower() == instanceFileName.ToLower())
				{
					elementsToRemove.Add(wic);
				}
			}

			foreach (PatternInstanceElement wic in elementsToRemove)
			{
				patternInstanceTransaction.Elements.Remove(wic);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// Runs two passes: one over actions listed directly under actions, and one over
			// actions nested in combo actions.
			foreach (XmlNode bcActionNode in documentElement.SelectNodes("//actions/action"))
			{
				ObjectInActionUpdate(bcActionNode, objectTransformationList);
			}

			foreach (XmlNode bcActionNode in documentElement.SelectNodes("//actions/comboAction/action"))
			{
				ObjectInActionUpdate(bcActionNode, objectTransformationList);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// First let's see the GXObject reference
			if (actionNode.Attributes["gxobject"] != null)
			{
				if (ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
				{
					string referenceName = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);
					// An empty name resolves nothing, so no lookup is done for it.
					if (referenceName != string.Empty)
					{
						// Let's see if the reference exists as it is
						if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(referenceName)) == null &&
							KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(referenceName)) == null &&
							KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(referenceName)) == null &&
							KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(referenceName)) == null)
						{
							// An existing object keeps its reference. Otherwise the name is first
							// matched case-insensitively against the old names in the list, and
							// when several match, the last one wins.
							bool found = false;
							foreach (ObjectTransformation transformation in objectTransformationList)
							{
								if (transformation.OldName.ToLower() == referenceName.ToLowerInvariant())
								{
									actionNode.Attributes["gxobject"].Value = transformation.NewName;
									found = true;
								}
							}

							if (!found)
							{
								// We suppose it's a webpanel with name ending in EntityManager or EntityManagerT
								referenceName = referenceName.Replace("View", "EntityManager");

								if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(referenceName)) != null)
								{
									actionNode.Attributes["gxobject"].Value = referenceName;
									return;
								}

								// The second attempt adds the T suffix, e.g.
								// "CustomerEntityManager" becomes "CustomerEntityManagerT" and
								// "CustomerWW" becomes "CustomerWWT".
								referenceName = referenceName.Replace("WW", "WWT");
								referenceName = referenceName.Replace("EntityManager", "EntityManagerT");

								if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(referenceName)) != null)
								{
									actionNode.Attributes["gxobject"].Value = referenceName;
									return;
								}

								// The message shows the name after both replacements, not the
								// original reference.
								string message = $"Object {referenceName}referenced in property GXObject does not exists. Action {actionNode.Attributes["name"].Value}.";
								LogWarning(message);
								// The error is attached to the element that owns the action list,
								// two levels above the action.
								LogInstanceError(actionNode.ParentNode.ParentNode, message);

							}
						}
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// Each event or subroutine has its begin and end code rewritten through
			// UpdateUserCode, with the element that owns the events list passed as context; a
			// missing attribute is simply skipped.
			foreach (XmlElement eventNode in documentElement.SelectNodes("//eventOrSub"))
			{
				if (eventNode.Attributes["beginCode"] != null)
				{
					eventNode.Attributes["beginCode"].Value = UpdateUserCode(eventNode.Attributes["beginCode"].Value, objectTransformationList, eventNode.ParentNode.ParentNode);
				}

				if (eventNode.Attributes["endCode"] != null)
				{
					eventNode.Attributes["endCode"].Value = UpdateUserCode(eventNode.Attributes["endCode"].Value, objectTransformationList, eventNode.ParentNode.ParentNode);
				}
			}
		}
	}
}
