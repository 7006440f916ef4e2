/*
 * Converts an old pattern instance XML file into the current instance layout and updates the
 * knowledge base objects it refers to. ConvertDocument loads the file, opens the log and renames
 * objects using old-to-new name pairs read from the old settings. It then rewrites action object
 * references, moves each level's workWith and entityManager nodes under the transaction node, and
 * merges those nodes in from the instance held in patternInstanceToAppend. The helpers read state
 * shared with the base class, such as currentModel, mainTransactionName and
 * _mainTransactionObject. CreateLog must run before any Log call, and ReleaseLog runs last.
 */
using System;
using System.IO;
using System.Xml;
using Artech.Common.Collections;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.GenerationItems.Objects;
using Artech.Packages.Patterns;
using Jalnora.SELDAZO.Common.Factories;
using Jalnora.SELDAZO.Connectors.EntityService;
using LanviRa.Utils;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		#region OVERRIDED METHODS
		public override void ConvertDocument(OldInstanceFile oldInstanceFile)
		{
			instanceBasePath = Path.GetDirectoryName(oldInstanceFile.OldInstanceFileName);
			// Trims the path so it ends at the Templates folder; 9 is the length of "Templates".
			// For example, "C:\kb\Templates\Inst" has the word at index 6, so Substring(0, 15)
			// gives "C:\kb\Templates". A match at index 0 leaves the path unchanged.
			int templateFolderPos = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
			if (templateFolderPos > 0)
				instanceBasePath = instanceBasePath.Substring(0, templateFolderPos + 9);

			XmlDocument document = (XmlDocument)oldInstanceFile.LoadOldInstanceFile();

			CreateLog();
			Log("Converting instance: " + oldInstanceFile.OldInstanceFileName);

			FindOldSettingsFile();

			// oldSettingsFile is read only after FindOldSettingsFile has run, so these two calls
			// must stay in this order.
			BaseCollection<ObjectTransformation> objectTransformationList = GetObjectsTransformationFromOldInstance((XmlDocument)oldSettingsFile, K2BPattern.EntityServices.Instance.Settings, oldInstanceFile);

			//Rename objects
			foreach (ObjectTransformation objectTransformation in objectTransformationList)
			{
				KBObject objectToRename = Jalnora.Architecture.Common.Objects.KBObject.Get(currentModel, objectTransformation.Type, new Jalnora.Architecture.Common.Objects.QualifiedName(objectTransformation.OldName));
				// Skips the pair if the old object is absent or the new name is already used by an
				// object of the same type. A rename therefore never collides, and a rerun does
				// nothing for pairs already applied.
				if (objectToRename == null)
				{
					continue;
				}
				if (Jalnora.Architecture.Common.Objects.KBObject.Get(currentModel, objectTransformation.Type, new Jalnora.Architecture.Common.Objects.QualifiedName(objectTransformation.NewName)) != null)
				{
					continue;
				}
				objectToRename.Name = objectTransformation.NewName;
				// An SDT's collection item name follows its new name, so "Customers" gets
				// "CustomersItem".
				if (objectTransformation.Type == Jalnora.Genexus.Common.ObjClass.SDT)
				{
					(objectToRename as SDT).SDTStructure.Root.CollectionItemName = objectTransformation.NewName + "Item";
				}
				Log("Renaming object " + objectTransformation.OldName + " to " + objectTransformation.NewName);
				objectToRename.Save();
			}

			// The panel is looked up by name first, so it is created and saved at most once per
			// model.
			_dummyWebPanelObject = WebPanel.Get(currentModel, new Jalnora.Architecture.Common.Objects.QualifiedName("K2BConversionDummyObject"));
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

			GlobalPreInstanceValidation(document);

			// Runs after the renames, so ObjectInActionUpdate's lookups by name find objects under
			// their new names.
			ObjectsInActionsUpdate(document.DocumentElement, objectTransformationList);

			GlobalReplacement(document);

			XmlNode documentElement = document.DocumentElement.SelectSingleNode("//instance");
			XmlElement newTransactionNode = (XmlElement)documentElement.SelectSingleNode("transaction");

			UpdateTransactionNodeProperties(documentElement, newTransactionNode);

			// AppendChild moves a node that is already in this document, so each level's workWith
			// and entityManager end up under the transaction node rather than being copied. The
			// level node itself is removed at the end of each pass.
			foreach (XmlElement levelNode in documentElement.SelectNodes("level"))
			{
				ConvertLevelNode(documentElement, levelNode, Path.GetFileName(oldInstanceFile.OldInstanceFileName));
				XmlNode workWithNode = levelNode.SelectSingleNode("workWith");
				XmlNode entityManagerNode = levelNode.SelectSingleNode("entityManager");
				if (workWithNode != null)
				{
					newTransactionNode.AppendChild(workWithNode);
				}
				if (entityManagerNode != null)
				{
					newTransactionNode.AppendChild(entityManagerNode);
					XmlNode descriptionAttributeNode = levelNode.SelectSingleNode("descriptionAttribute");
					// A mismatch is only logged as a warning; the instance keeps its own
					// description attribute.
					if (descriptionAttributeNode != null && _mainTransactionObject.Structure.Root.DescriptionAttribute != null)
					{
						if (descriptionAttributeNode.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
						{
							LogInstanceWarning(newTransactionNode, "Description attribute in instance:{0} is different from transaction description attribute {1}".FormatWithInvariantCulture(descriptionAttributeNode.Attributes["name"].Value, _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
						}
					}
				}
				else if (mainTransactionName == levelNode.Attributes["name"].Value)
				{
					newTransactionNode.AppendChild(this.GenerateSingleEntityManager(levelNode));
				}
				RemoveNodes(levelNode, "descriptionAttribute");
				documentElement.RemoveChild(levelNode);
			}
			PostActionConversionFixReservedWords(documentElement);

			// Removes view and prompt elements at any depth, not just under the instance node.
			RemoveNodes(document.DocumentElement, "//view");
			RemoveNodes(document.DocumentElement, "//prompt");
			CleanUpNodes(document.DocumentElement, "//*");

			PostConversionMain(document, objectTransformationList);

			// Strips elements that came from this same file before the instance is serialized, so
			// earlier output from this file is not merged back in.
			FixPatternInstanceToAppend(patternInstanceToAppend, Path.GetFileName(oldInstanceFile.OldInstanceFileName));
			if (patternInstanceToAppend != null)
			{
				XmlDocument instanceToAppendDocument = patternInstanceToAppend.PatternPart.Instance.SerializeToXml().OwnerDocument;
				XmlNode workWithNode = newTransactionNode.SelectSingleNode("workWith");
				XmlNode entityManagerNode = newTransactionNode.SelectSingleNode("entityManager");

				// Settings from the target instance take precedence. If several workWith elements
				// are found, the first replaces the original node and the rest are appended, as all
				// are when that node is missing.
				foreach (XmlElement workWithElement in instanceToAppendDocument.DocumentElement.SelectNodes("//workWith"))
				{
					if (workWithNode != null)
					{
						newTransactionNode.ReplaceChild(document.ImportNode(workWithElement, true), workWithNode);
						// Clearing the reference means only the first imported workWith replaces
						// the original node; any later ones are appended.
						workWithNode = null;
					}
					else
						newTransactionNode.AppendChild(document.ImportNode(workWithElement, true));
				}

				// ImportNode is needed because these elements belong to another XmlDocument and
				// must be owned by this one before insertion.
				foreach (XmlElement entityManagerElement in instanceToAppendDocument.DocumentElement.SelectNodes("//entityManager"))
				{
					if (entityManagerNode != null)
						newTransactionNode.ReplaceChild(document.ImportNode(entityManagerElement, true), entityManagerNode);
					else
						newTransactionNode.AppendChild(document.ImportNode(entityManagerElement, true));
				}

				XmlNode transactionToAppendNode = instanceToAppendDocument.SelectSingleNode("//transaction");
				// Carries the "Apply ES Style" choice over from the appended instance; any other
				// value there leaves this node's setting as it is.
				if (transactionToAppendNode != null && transactionToAppendNode.Attributes["updateTransaction"].Value == "Apply ES Style")
				{
					newTransactionNode.Attributes["updateTransaction"].Value = "Apply ES Style";
				}
			}
			ReleaseLog();
		}

		#endregion
		#region TOOLS

		/// <summary>
		/// Removes children of the instance's transaction element whose ConvertedFrom90InstanceName
		/// is empty or equals the file name ignoring case, so "Customer.xml" matches
		/// "customer.XML". The two conversion marker elements are always kept. Removal runs in a
		/// second loop so the collection is not changed while it is being enumerated.
		/// </summary>
		private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
		{
			if (patternInstanceToAppend == null)
				return;
			PatternInstanceElement element = patternInstanceToAppend.PatternPart.Instance["transaction"];
			if (element == null)
				return;
			var elementsToRemove = new BaseCollection<PatternInstanceElement>();
			foreach (PatternInstanceElement instanceElement in element.Element)
			{
				if (instanceElement.Name == "GeneXus90ErrorToFixInConversion")
				{
					continue;
				}
				if (instanceElement.Name == "GeneXus90WaringInConversion")
				{
					continue;
				}
				string convertedFrom = instanceElement.Property["ConvertedFrom90InstanceName"].ToString();
				if (string.IsNullOrEmpty(convertedFrom) || convertedFrom.ToLowerInvariant() == instanceFileName.ToLowerInvariant())
				{
					elementsToRemove.Add(instanceElement);
				}
			}
			foreach (PatternInstanceElement instanceElement in elementsToRemove)
			{
				element.Element.Remove(instanceElement);
			}
		}

		public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// Covers both plain actions and actions nested in a comboAction.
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
		/// Acts only when the reference resolves to a non-empty name that matches no WebPanel,
		/// Transaction or Procedure. It then tries three fixes in order: the rename list, "View"
		/// replaced by "EntityManager", and then "WW" replaced by "WWT" with "EntityManager"
		/// replaced by "EntityManagerT". For example, "CustomerView" is tried as
		/// "CustomerEntityManager" and then "CustomerEntityManagerT". If none of these is a
		/// WebPanel, a warning and an instance error are logged.
		/// </summary>
		public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			if (actionNode.Attributes["gxobject"] != null && ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
			{
				string gxObject = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);
				if (gxObject != string.Empty)
				{
					if (Jalnora.Architecture.Common.Objects.KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel, new Jalnora.Architecture.Common.Objects.QualifiedName(gxObject)) == null &&
						Jalnora.Architecture.Common.Objects.KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.Transaction, new Jalnora.Architecture.Common.Objects.QualifiedName(gxObject)) == null &&
						Jalnora.Architecture.Common.Objects.KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.Procedure, new Jalnora.Architecture.Common.Objects.QualifiedName(gxObject)) == null &&
						Jalnora.Architecture.Common.Objects.KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.Procedure, new Jalnora.Architecture.Common.Objects.QualifiedName(gxObject)) == null
						)
					{
						bool found = false;
						// The match ignores case and the loop does not stop, so the last matching
						// pair wins; the new name is not checked for existence.
						foreach (ObjectTransformation objectTransformation in objectTransformationList)
						{
							if (objectTransformation.OldName.ToLower() == gxObject.ToLowerInvariant())
							{
								actionNode.Attributes["gxobject"].Value = objectTransformation.NewName;
								found = true;
							}
						}

						if (!found)
						{
							// String.Replace changes every occurrence, not just a suffix or
							// prefix.
							gxObject = gxObject.Replace("View", "EntityManager");
							if (Jalnora.Architecture.Common.Objects.KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel, new Jalnora.Architecture.Common.Objects.QualifiedName(gxObject)) != null)
							{
								actionNode.Attributes["gxobject"].Value = gxObject;
								return;
							}
							else
							{
								gxObject = gxObject.Replace("WW", "WWT");
								gxObject = gxObject.Replace("EntityManager", "EntityManagerT");
								if (Jalnora.Architecture.Common.Objects.KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel, new Jalnora.Architecture.Common.Objects.QualifiedName(gxObject)) != null)
								{
									actionNode.Attributes["gxobject"].Value = gxObject;
									return;
								}
							}
							// The message shows the last name tried, with any "T" suffixes added,
							// rather than the original reference.
							string logMessage = "Object " + gxObject + "referenced in property GXObject does not exists. " +
				   "Action " + actionNode.Attributes["name"].Value + ".";
							LogWarning(logMessage);
							// The error is attached to the action's grandparent node.
							LogInstanceError(actionNode.ParentNode.ParentNode, logMessage);
						}
					}
				}
			}
		}

		/// <summary>
		/// Rewrites the beginCode and endCode attributes of every eventOrSub element through
		/// UpdateUserCode, passing the rename list and the element's grandparent node. A missing
		/// attribute is skipped.
		/// </summary>
		public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			foreach (XmlElement eventOrsubNode in documentElement.SelectNodes("//eventOrSub"))
			{
				if (eventOrsubNode.Attributes["beginCode"] != null)
				{
					eventOrsubNode.Attributes["beginCode"].Value = UpdateUserCode(eventOrsubNode.Attributes["beginCode"].Value, objectTransformationList, eventOrsubNode.ParentNode.ParentNode);
				}
				if (eventOrsubNode.Attributes["endCode"] != null)
				{
					eventOrsubNode.Attributes["endCode"].Value = UpdateUserCode(eventOrsubNode.Attributes["endCode"].Value, objectTransformationList, eventOrsubNode.ParentNode.ParentNode);
				}
			}
		}

		#endregion
	}
}
