/*
 * Converts an old pattern instance XML file into a layout where each level's workWith and
 * entityManager sit under the transaction element. ConvertDocument drives the work in a fixed
 * order: it renames knowledge-base objects from a transformation list and makes sure a dummy web
 * panel exists. It then rewrites action object references and runs global replacements, moves
 * level content under the transaction and strips leftover nodes. Last, it merges content from an
 * existing instance when one is being appended to. The helpers share inherited state such as
 * currentModel, patternInstanceToAppend, mainTransactionName, _mainTransactionObject and the log
 * opened by CreateLog and closed by ReleaseLog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Collections;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Conversion helper whose entry point, ConvertDocument, works on the instance document in
	/// place, relying on the fields and helpers of PatternImportHelper.
	/// </summary>
	class TalroVo : PatternImportHelper
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void ConvertDocument(OldInstanceFile oldInstanceFile)
		{            
			#region Common conversion process

			instanceBasePath = Path.GetDirectoryName(oldInstanceFile.FileName);
			// Takes the position of "Templates" in the instance's folder; only a match after
			// position 0 shortens the path.
			int lastIndexOf = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
			if (lastIndexOf > 0)
			{
				// Adding 9, the length of "Templates", keeps the path up to and including that
				// folder, e.g. "C:\KB\Templates\Old" becomes "C:\KB\Templates".
				instanceBasePath = instanceBasePath.Substring(0, lastIndexOf + 9);
			}
			XmlDocument instanceDoc = oldInstanceFile.Document;
			CreateLog();
			Log("Converting instance: " + oldInstanceFile.FileName);
			FindOldSettingsFile();
			// The renames come from the old settings file that FindOldSettingsFile has just
			// located, so that call must come first.
			BaseCollection<ObjectTransformation> objectNameList = GetObjectsTransformationFromOldInstance(oldSettingsFile, K2BPattern.EntityServices.Instance.Settings, oldInstanceFile);
			foreach (ObjectTransformation objectTransformation in objectNameList)
			{
				// An object is renamed only if its old name exists and no object of the same type
				// already has the new name, so running the conversion twice leaves objects
				// untouched.
				KBObject item = KBObject.Get(currentModel, objectTransformation.Type, new QualifiedName(objectTransformation.OldName));
				if (item == null)
					continue;
				if (KBObject.Get(currentModel, objectTransformation.Type, new QualifiedName(objectTransformation.NewName)) != null)
					continue;
				item.Name = objectTransformation.NewName;
				// An SDT's collection item name follows the new name, e.g. "Customer" gets
				// "CustomerItem".
				if (objectTransformation.Type == ObjClass.SDT)
				{
					(item as SDT).SDTStructure.Root.CollectionItemName = objectTransformation.NewName + "Item";
				}
				Log("Renaming object " + objectTransformation.OldName + " to " + objectTransformation.NewName);
				item.Save();
			}

			// The dummy web panel is looked up by name and created only when missing, so repeated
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

			GlobalPreInstanceValidation(instanceDoc);
			// Action gxobject references are checked against the same rename list used above, so
			// renamed objects stay reachable from actions.
			ObjectsInActionsUpdate(instanceDoc.DocumentElement, objectNameList);
			GlobalReplacement(instanceDoc);

			XmlNode instanceNode = instanceDoc.DocumentElement.SelectSingleNode("//instance");
			XmlElement transactionNode = (XmlElement)instanceNode.SelectSingleNode("transaction");
			UpdateTransactionNodeProperties(instanceNode, transactionNode);
			// Each level is converted, its workWith and entityManager are moved under the
			// transaction element, and the level itself is then removed from the instance.
			foreach (XmlElement levelNode in instanceNode.SelectNodes("level"))
			{
				ConvertLevelNode(instanceNode, levelNode, Path.GetFileName(oldInstanceFile.FileName));
				XmlNode workWithNode = levelNode.SelectSingleNode("workWith");
				XmlNode entityManagerNode = levelNode.SelectSingleNode("entityManager");
				if (workWithNode != null)
				{
					transactionNode.AppendChild(workWithNode);
				}
				if (entityManagerNode != null)
				{
					transactionNode.AppendChild(entityManagerNode);
					XmlNode descriptionAttribute = levelNode.SelectSingleNode("descriptionAttribute");
					// Only warns; the conversion keeps going when the level's description
					// attribute differs from the main transaction's.
					if (descriptionAttribute != null
						&& _mainTransactionObject.Structure.Root.DescriptionAttribute != null
						&& descriptionAttribute.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
					{
						LogInstanceWarning(transactionNode, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}", descriptionAttribute.Attributes["name"].Value, _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
					}
				}
				else if (mainTransactionName == levelNode.Attributes["name"].Value)
				{
					transactionNode.AppendChild(GenerateSingleEntityManager(levelNode));
				}
				RemoveNodes(levelNode, "descriptionAttribute");
				instanceNode.RemoveChild(levelNode);
			}
			PostActionConversionFixReservedWords(instanceNode);
			// Every view and prompt element anywhere in the document is dropped before the general
			// clean-up and final post-conversion pass.
			RemoveNodes(instanceDoc.DocumentElement, "//view");
			RemoveNodes(instanceDoc.DocumentElement, "//prompt");
			CleanUpNodes(instanceDoc.DocumentElement, "//*");
			PostConversionMain(instanceDoc, objectNameList);
			// Clears stale elements from the instance being appended to before its workWith and
			// entityManager are merged below.
			FixPatternInstanceToAppend(patternInstanceToAppend, Path.GetFileName(oldInstanceFile.FileName));

			// When merging into an existing instance, its workWith and entityManager replace the
			// converted ones; if several exist, only the first one replaces and later matches are
			// appended.
			if (patternInstanceToAppend != null)
			{
				XmlDocument appendDocument = patternInstanceToAppend.PatternPart.RootElement.ToXml().OwnerDocument;
				XmlNode workWithForTxtConditions = transactionNode.SelectSingleNode("workWith");
				XmlNode entityManagerForTextConditions = transactionNode.SelectSingleNode("entityManager");
				foreach (XmlElement workWithNode in appendDocument.DocumentElement.SelectNodes("//workWith"))
				{
					if (workWithForTxtConditions != null)
					{
						transactionNode.ReplaceChild(instanceDoc.ImportNode(workWithNode, true), workWithForTxtConditions);
						workWithForTxtConditions = null;
					}
					else
						transactionNode.AppendChild(instanceDoc.ImportNode(workWithNode, true));
				}
				foreach (XmlElement entityManagerNode in appendDocument.DocumentElement.SelectNodes("//entityManager"))
				{
					if (entityManagerForTextConditions != null)
					{
						transactionNode.ReplaceChild(instanceDoc.ImportNode(entityManagerNode, true), entityManagerForTextConditions);
						entityManagerForTextConditions = null;
					}
					else
						transactionNode.AppendChild(instanceDoc.ImportNode(entityManagerNode, true));
				}
				// Assumes both transaction elements carry an updateTransaction attribute; only the
				// "Apply ES Style" value is carried over.
				XmlNode appendTransactionNode = appendDocument.SelectSingleNode("//transaction");
				if (appendTransactionNode != null && appendTransactionNode.Attributes["updateTransaction"].Value == "Apply ES Style")
				{
					transactionNode.Attributes["updateTransaction"].Value = "Apply ES Style";
				}
			}
			// Closes the log opened by CreateLog at the start of the conversion.
			ReleaseLog();
			#endregion
		}

		/// <summary>
		/// Removes from the appended instance's transaction every child converted from this same
		/// file (compared case-insensitively) or with no ConvertedFrom value, while keeping error
		/// and warning elements. For example, with file "Customer.xml", a child whose ConvertedFrom
		/// is "customer.XML" is removed. Matches are gathered first and removed afterwards, because
		/// removing children while enumerating the same collection would break the loop.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
		{
			if (patternInstanceToAppend == null)
				return;
			PatternInstanceElement instances = patternInstanceToAppend.PatternPart.RootElement.GetChild("transaction");
			if (instances == null)
				return;
			BaseCollection<PatternInstanceElement> instanceToRemove = new BaseCollection<PatternInstanceElement>();
			foreach (PatternInstanceElement patternInstanceElement in instances.Children)
			{
				if (patternInstanceElement.Type == "GeneXus90ErrorToFixInConversion")
					continue;
				if (patternInstanceElement.Type == "GeneXus90WaringInConversion")
					continue;
				string convertedFrom = patternInstanceElement.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString();
				if (string.IsNullOrEmpty(convertedFrom) || convertedFrom.ToLower() == instanceFileName.ToLower())
				{
					instanceToRemove.Add(patternInstanceElement);
				}
			}
			foreach (PatternInstanceElement element in instanceToRemove)
			{
				instances.Children.Remove(element);
			}
		}
		/// <summary>
		/// Plain actions and actions nested in a comboAction go through the same reference update.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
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
		/// Leaves gxobject alone when it names an existing web panel, transaction or procedure.
		/// Otherwise it applies the rename list, then tries naming fallbacks, and logs an error if
		/// nothing resolves.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			if (actionNode.Attributes["gxobject"] != null)
			{
				if (ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
				{
					String objectName = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);
					if ((objectName != String.Empty) && ((objectName != null) && (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) == null)))
					{
						if (KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(objectName)) == null)
						{
							if (KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(objectName)) == null)
							{
								if (KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(objectName)) == null)
								{
									Boolean renamed = false;
									foreach (
										ObjectTransformation
											ObjectTransformation
										in objectTransformationList)
									{
										// Compares case-insensitively; the loop does not stop at
										// the first match, so with several matches the last one's
										// new name wins.
										if (ObjectTransformation.OldName.ToLower() == objectName.ToLowerInvariant())
										{
											actionNode.Attributes["gxobject"].Value = ObjectTransformation.NewName;
											renamed = true;
										}
									}
									if (!renamed)
									{
										// First fallback: "CustomerView" becomes
										// "CustomerEntityManager" and is used if such a web panel
										// exists.
										objectName = objectName.Replace("View", "EntityManager");
										if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) != null)
										{
											actionNode.Attributes["gxobject"].Value = objectName;
											return;
										}
										// Second fallback adds a "T": "WWCustomer" becomes
										// "WWTCustomer" and "CustomerEntityManager" becomes
										// "CustomerEntityManagerT".
										objectName = objectName.Replace("WW", "WWT");
										objectName = objectName.Replace("EntityManager", "EntityManagerT");
										if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) != null)
										{
											actionNode.Attributes["gxobject"].Value = objectName;
											return;
										}
										string logMessage = "Object " + objectName + "referenced in property GXObject does not exists. Action " +
										                    actionNode.Attributes["name"].Value + ".";
										LogWarning(logMessage);
										// The error is attached to the action's grandparent, the
										// element holding the actions list, so it shows in the
										// converted instance as well as the log.
										LogInstanceError(actionNode.ParentNode.ParentNode, logMessage);
									}
								}
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Rewrites the beginCode and endCode of every eventOrSub element through UpdateUserCode
		/// with the rename list, passing the element's grandparent along; a missing attribute is
		/// simply skipped.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			foreach (XmlElement pomc in documentElement.SelectNodes("//eventOrSub"))
			{
				if (pomc.Attributes["beginCode"] != null)
				{
					pomc.Attributes["beginCode"].Value = UpdateUserCode(pomc.Attributes["beginCode"].Value, objectTransformationList, pomc.ParentNode.ParentNode);
				}
				if (pomc.Attributes["endCode"] != null)
				{
					pomc.Attributes["endCode"].Value = UpdateUserCode(pomc.Attributes["endCode"].Value, objectTransformationList, pomc.ParentNode.ParentNode);
				}
			}
		}
	}
}
