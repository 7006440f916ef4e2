/*
 * Converts an old pattern instance XML file to the newer instance layout and updates knowledge
 * base objects along the way. ConvertDocument opens a log, renames objects listed in the
 * transformation list read from the old settings file, makes sure a helper web panel exists, then
 * runs ordered rewrite passes over the XML: action object references, global replacements,
 * transaction properties, and per-level conversion that moves workWith and entityManager nodes
 * under the transaction node. It then strips view and prompt nodes and merges elements from
 * patternInstanceToAppend, after FixPatternInstanceToAppend has removed the ones that would
 * duplicate this file's output. Fields such as currentModel, mainTransactionName and
 * _mainTransactionObject come from the PatternImportHelper base and are shared with its helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void ConvertDocument(OldInstanceFile oldInstanceFile)
		{
			instanceBasePath = Path.GetDirectoryName(oldInstanceFile.FileName);
			// Cuts the folder path back to end at the first "Templates", e.g.
			// "C:\kb\Templates\Sub" becomes "C:\kb\Templates"; a match at index 0 or no match
			// leaves the path unchanged.
			int templatesIndex = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
			if (templatesIndex > 0)
			{
				instanceBasePath = instanceBasePath.Substring(0, templatesIndex + "Templates".Length);
			}

			XmlDocument document = (XmlDocument)oldInstanceFile.GetDocument();
			// The log must exist before any Log call below; it is released only at the very end of
			// the method.
			CreateLog();
			Log("Converting instance: " + oldInstanceFile.FileName);

			// Set old settings file
			FindOldSettingsFile();
			BaseCollection<ObjectTransformation> objectTransformationList = GetObjectsTransformationFromOldInstance(oldSettingsFile, SELDAZOPattern.EntityServices.Instance.Settings, oldInstanceFile);

			// Rename needed Objects on KB
			using (IEnumerator<ObjectTransformation> transformationEnum = objectTransformationList.GetEnumerator())
			{
				while (transformationEnum.MoveNext())
				{
					ObjectTransformation TypeTransformationItem = transformationEnum.Current;
					KBObject actualObject = KBObject.Get(currentModel, TypeTransformationItem.ObjClass, new QualifiedName(TypeTransformationItem.OldName));
					// Renames only when the old object exists and the new name is still free, so a
					// second run finds the old name gone and skips the rename.
					if (actualObject != null && KBObject.Get(currentModel, TypeTransformationItem.ObjClass, new QualifiedName(TypeTransformationItem.NewName)) == null)
					{
						actualObject.Name = TypeTransformationItem.NewName;
						// An SDT's collection item name is rebuilt from the new name, e.g.
						// "Customer" gives "CustomerItem".
						if (TypeTransformationItem.ObjClass == ObjClass.SDT)
						{
							(actualObject as SDT).SDTStructure.Root.CollectionItemName = TypeTransformationItem.NewName + "Item";
						}

						Log("Renaming object " + TypeTransformationItem.OldName + " to " + TypeTransformationItem.NewName);
						actualObject.Save();
					}
				}
			}

			// Reuses a helper web panel under this fixed name, or creates it once in the
			// LanviRa folder as a web component.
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

			// Action references are rewritten before the global replacement pass, and both run
			// while the level nodes are still in place.
			GlobalPreInstanceValidation(document);

			ObjectsInActionsUpdate(document.DocumentElement, objectTransformationList);

			GlobalReplacement(document);

			// Takes the first instance element anywhere in the document; a transaction child
			// element is expected inside it.
			XmlNode instanceNode = document.DocumentElement.SelectSingleNode("//instance");
			XmlElement transactionNode = (XmlElement)instanceNode.SelectSingleNode("transaction");

			UpdateTransactionNodeProperties(instanceNode, transactionNode);

			foreach (XmlElement levelNode in instanceNode.SelectNodes("level"))
			{
				ConvertLevelNode(instanceNode, levelNode, Path.GetFileName(oldInstanceFile.FileName));

				XmlNode workWithNode = levelNode.SelectSingleNode("workWith");
				XmlNode entityManagerNode = levelNode.SelectSingleNode("entityManager");
				if (workWithNode != null)
				{
					// AppendChild moves the existing node out of the level, so it survives the
					// level's removal below.
					transactionNode.AppendChild(workWithNode);
				}

				if (entityManagerNode != null)
				{
					transactionNode.AppendChild(entityManagerNode);

					XmlNode descriptionNode = levelNode.SelectSingleNode("descriptionAttribute");
					// The description mismatch is only logged as a warning; neither name is
					// changed.
					if (descriptionNode != null && _mainTransactionObject.Structure.Root.DescriptionAttribute != null)
					{
						if (descriptionNode.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
						{
							LogInstanceWarning(transactionNode, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}", descriptionNode.Attributes["name"].Value, _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
						}
					}
				}
				else if (mainTransactionName == levelNode.Attributes["name"].Value)
				{
					transactionNode.AppendChild(GenerateSingleEntityManager(levelNode));
				}

				RemoveNodes(levelNode, "descriptionAttribute");
				// The level is dropped once its workWith and entityManager nodes have been moved
				// out.
				instanceNode.RemoveChild(levelNode);
			}

			PostActionConversionFixReservedWords(instanceNode);

			RemoveNodes(document.DocumentElement, "//view");
			RemoveNodes(document.DocumentElement, "//prompt");
			ConvertNodes(document.DocumentElement, "//*");

			PostConversionMain(document, objectTransformationList);

			// Must run before the append below, so elements already produced from this same file
			// are not merged twice.
			FixPatternInstanceToAppend(patternInstanceToAppend, Path.GetFileName(oldInstanceFile.FileName));

			if (patternInstanceToAppend != null)
			{
				XmlDocument appendDocument = patternInstanceToAppend.PatternPart.Instance.Serialize().OwnerDocument;
				XmlNode workWithNode = transactionNode.SelectSingleNode("workWith");
				XmlNode entityManagerNode = transactionNode.SelectSingleNode("entityManager");

				foreach (XmlElement objectNode in appendDocument.DocumentElement.SelectNodes("//workWith"))
				{
					if (workWithNode != null)
					{
						// Each imported node goes before the same existing workWith node, so
						// imports A and B keep their order: A, B, then the converted node.
						transactionNode.InsertBefore(document.ImportNode(objectNode, true), workWithNode);
					}
					else
					{
						transactionNode.AppendChild(document.ImportNode(objectNode, true));
					}
				}

				foreach (XmlElement objectNode in appendDocument.DocumentElement.SelectNodes("//entityManager"))
				{
					if (entityManagerNode != null)
					{
						transactionNode.InsertBefore(document.ImportNode(objectNode, true), entityManagerNode);
					}
					else
					{
						transactionNode.AppendChild(document.ImportNode(objectNode, true));
					}
				}

				XmlNode updateTransactionNode = appendDocument.SelectSingleNode("//transaction");
				if (updateTransactionNode != null)
				{
					// Only the "Apply ES Style" value is carried over; any other value leaves the
					// converted attribute as it is.
					if (updateTransactionNode.Attributes["updateTransaction"].Value == "Apply ES Style")
					{
						transactionNode.Attributes["updateTransaction"].Value = "Apply ES Style";
					}
				}
			}

			ReleaseLog();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
		{
			// Does nothing when there is no instance to append or it has no transaction element.
			if (patternInstanceToAppend == null)
				return;

			PatternInstanceElement transactionElement = patternInstanceToAppend.PatternPart.Instance.GetElement("transaction");
			if (transactionElement == null)
				return;

			BaseCollection<PatternInstanceElement> lstElementsToRemove = new BaseCollection<PatternInstanceElement>();

			foreach (PatternInstanceElement element in transactionElement.Children)
			{
				// Error and warning marker elements are always kept.
				if (element.Type == "GeneXus90ErrorToFixInConversion")
				{
					continue;
				}
				else if (element.Type == "GeneXus90WaringInConversion")
				{
					continue;
				}
				else if (string.IsNullOrEmpty(element.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString()))
				{
					lstElementsToRemove.Add(element);
				}
				else if (element.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString().ToLower() == instanceFileName.ToLower())
				{
					lstElementsToRemove.Add(element);
				}
			}

			// Removal happens in a second loop so Children is not modified while it is being
			// enumerated.
			foreach (PatternInstanceElement element in lstElementsToRemove)
			{
				transactionElement.Children.Remove(element);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// Two passes: actions directly under an actions element, then actions nested in a
			// comboAction.
			foreach (XmlNode actionNode in documentElement.SelectNodes("//actions/action"))
			{
				ObjectInActionUpdate(actionNode, objectTransformationList);
			}

			foreach (XmlNode actionNode in documentElement.SelectNodes("//actions/comboAction/action"))
			{
				ObjectInActionUpdate(actionNode, objectTransformationList);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			if (actionNode.Attributes["gxobject"] != null)
			{
				if (ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
				{
					string gxObject = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);
					// Rewriting is attempted only for a non-empty name that is not found as a web
					// panel, transaction or procedure.
					if (gxObject != string.Empty && KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxObject)) == null && KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(gxObject)) == null && KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(gxObject)) == null && KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(gxObject)) == null)
					{
						bool found = false;
						foreach (ObjectTransformation transformation in objectTransformationList)
						{
							// Matching ignores case, and each match overwrites the value, so the
							// last matching transformation in the list wins.
							if (transformation.OldName.ToLower() == gxObject.ToLowerInvariant())
							{
								actionNode.Attributes["gxobject"].Value = transformation.NewName;
								found = true;
							}
						}
						if (!found)
						{
							// First fallback, e.g. "CustomerView" becomes "CustomerEntityManager",
							// used if such a web panel exists.
							gxObject = gxObject.Replace("View", "EntityManager");
							if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxObject)) != null)
							{
								actionNode.Attributes["gxobject"].Value = gxObject;
								return;
							}
							// Second fallback, e.g. "CustomerEntityManager" becomes
							// "CustomerEntityManagerT" and "WWCustomer" becomes "WWTCustomer".
							gxObject = gxObject.Replace("WW", "WWT");
							gxObject = gxObject.Replace("EntityManager", "EntityManagerT");
							if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxObject)) != null)
							{
								actionNode.Attributes["gxobject"].Value = gxObject;
								return;
							}
							// The message names the last candidate tried, not the original
							// reference.
							string message = "Object " + gxObject + "referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";
							LogWarning(message);
							// The instance error is attached to the action's grandparent, the node
							// that holds the actions element.
							LogInstanceError(actionNode.ParentNode.ParentNode, message);
						}
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// Rewrites both code attributes of each eventOrSub through UpdateUserCode, passing its
			// grandparent node along; an absent attribute is skipped.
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
