/*
 * Converts an older XML pattern instance file into the newer instance format and updates related
 * knowledge base objects along the way. ConvertDocument drives the whole process: it renames
 * objects listed in the transformation list, makes sure a placeholder web panel exists, and runs
 * global validation and replacement on the XML. It then moves each level's workWith and
 * entityManager nodes under the single transaction node, drops the level, view and prompt nodes,
 * and finally merges workWith and entityManager elements from an existing instance held in
 * patternInstanceToAppend. The log opened at the start is used by every step and released at the
 * end, so the steps must run in this order inside one call.
 */
using System;
using System.Xml;
using System.Windows.Forms;

using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Objects;
using Artech.Architecture.Common.Packages;
using GarmeLin.K2BWorkWithCommon;
using Artech.Udm.Framework;
using Artech.Packages.Patterns;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Common.Collections;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Parts.Layout;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Types;
using Artech.Architecture.UI.Framework.Package;
using Artech.Common.Diagnostics;
using Artech.Common.Exceptions;
using Artech.Architecture.UI.Framework.PackagesView.Items;
using Artech.Common.IO;
using Artech.Architecture.UI.Framework.Backup;
using System.IO;
using Artech.Packages.Patterns.IO;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.Common.Diagnostics;
using Artech.Genexus.Common.Parts.WebForm;

using System.Collections.Generic;
using Artech.Architecture.Language.Services;
using GarmeLin.K2B.Common;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// This class is responsible to convert old instance of the intelligent Transaction 
	/// model to Entity Services instance.
	/// </summary>
	class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Works on the XML returned by GetDocumentAsXML and on shared inherited state such as
		/// currentModel, oldSettingsFile, patternInstanceToAppend and the main transaction fields,
		/// which the helper calls read or fill in.
		/// </summary>
		public override void ConvertDocument(OldInstanceFile oldInstanceFile)
		{
			int index;
			XmlDocument xmlNewInstance;
			BaseCollection<ObjectTransformation> objectTransformationList;
			XmlNode instanceNode;
			XmlElement transactionNode;
			XmlDocument xmlOldInstance;
			XmlNode workWithNode, entityManagerNode, oldTransactionNode;

			instanceBasePath = Path.GetDirectoryName(oldInstanceFile.Name);
			// "Templates" has 9 characters, so cutting at index + 9 keeps the path up to and
			// including that folder, for example "C:\x\Templates\Sub" becomes "C:\x\Templates". An
			// index of 0 or a missing folder leaves the directory unchanged.
			index = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
			if (index > 0)
			{
				instanceBasePath = instanceBasePath.Substring(0, index + 9);
			}

			xmlNewInstance = oldInstanceFile.GetDocumentAsXML();

			// The log must be created before the first Log call and is released at the end of the
			// method.
			CreateLog();
			Log("Converting instance: " + oldInstanceFile.Name);

			FindOldSettingsFile();

			objectTransformationList = GetObjectsTransformationFromOldInstance(oldSettingsFile, K2BPattern.EntityServices.Instance.Settings, oldInstanceFile);
			foreach (ObjectTransformation objTransformation in objectTransformationList)
			{
				KBObject oldObject = KBObject.Get(currentModel, objTransformation.Type, new QualifiedName(objTransformation.OldName));
				// An object is renamed only when it exists under its old name and no object of the
				// same type already has the new name, so running the conversion again causes no
				// name clash.
				if ((oldObject != null) && (KBObject.Get(currentModel, objTransformation.Type, new QualifiedName(objTransformation.NewName)) == null))
				{
					oldObject.Name = objTransformation.NewName;
					// A renamed SDT also gets its collection item name rebuilt from the new name,
					// for example "Customers" gives "CustomersItem".
					if (objTransformation.Type == ObjClass.SDT)
					{
						(oldObject as SDT).SDTStructure.Root.CollectionItemName = objTransformation.NewName + "Item";
					}
					Log("Renaming object " + objTransformation.OldName + " to " + objTransformation.NewName);
					oldObject.Save();
				}
			}

			// The placeholder web panel is looked up by name and created only when it is missing,
			// so repeated conversions reuse one object.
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

			GlobalPreInstanceValidation(xmlNewInstance);

			ObjectsInActionsUpdate(xmlNewInstance.DocumentElement, objectTransformationList);

			GlobalReplacement(xmlNewInstance);

			instanceNode = xmlNewInstance.DocumentElement.SelectSingleNode("//instance");
			transactionNode = (XmlElement)instanceNode.SelectSingleNode("transaction");

			UpdateTransactionNodeProperties(instanceNode, transactionNode);

			// ConvertLevelNode runs first, and the workWith and entityManager children are read
			// after it, so they reflect the converted level.
			foreach (XmlElement levelNode in instanceNode.SelectNodes("level"))
			{
				ConvertLevelNode(instanceNode, levelNode, Path.GetFileNameWithoutExtension(oldInstanceFile.Name));

				XmlNode levelWorkWithNode = levelNode.SelectSingleNode("workWith");
				XmlNode levelEntityManagerNode = levelNode.SelectSingleNode("entityManager");

				if (levelWorkWithNode != null)
				{
					// AppendChild on a node from the same document moves it, which takes it out of
					// the level before the level is removed below.
					transactionNode.AppendChild(levelWorkWithNode);
				}

				if (levelEntityManagerNode != null)
				{
					transactionNode.AppendChild(levelEntityManagerNode);

					XmlNode descriptionAttributeNode = levelNode.SelectSingleNode("descriptionAttribute");
					// When the level's description attribute differs from the transaction's, only
					// a warning is logged and the instance value is not changed.
					if ((descriptionAttributeNode != null) && (_mainTransactionObject.Structure.Root.DescriptionAttribute != null))
					{
						if (descriptionAttributeNode.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
						{
							LogInstanceWarning(transactionNode, String.Format("Description attribute in instance:{0} is different from transaction description attribute {1}",
								descriptionAttributeNode.Attributes["name"].Value,
								_mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
						}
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

			// The view and prompt nodes are removed at every depth of the document, not only under
			// the instance.
			RemoveNodes(xmlNewInstance.DocumentElement, "//view");
			RemoveNodes(xmlNewInstance.DocumentElement, "//prompt");
			UpdateNodes(xmlNewInstance.DocumentElement, "//*");

			// In this point we fix all its references to workwith, entity managers and style
			// name properties (all level)
			PostConversionMain(xmlNewInstance, objectTransformationList);

			// Elements that came from this same file are cleared from the instance to append
			// before its nodes are imported, so converting a file again does not duplicate them.
			FixPatternInstanceToAppend(patternInstanceToAppend, Path.GetFileNameWithoutExtension(oldInstanceFile.Name));

			if (patternInstanceToAppend != null)
			{
				xmlOldInstance = patternInstanceToAppend.PatternPart.RootElement.ToXml().OwnerDocument;

				workWithNode = transactionNode.SelectSingleNode("workWith");
				entityManagerNode = transactionNode.SelectSingleNode("entityManager");

				foreach (XmlElement oldWorkWithElement in xmlOldInstance.DocumentElement.SelectNodes("//workWith"))
				{
					if (workWithNode != null)
					{
						// Each imported node goes directly after the same first workWith node, so
						// old elements A then B end up as B, A after it.
						transactionNode.InsertAfter(xmlNewInstance.ImportNode(oldWorkWithElement, true), workWithNode);
					}
					else
					{
						transactionNode.AppendChild(xmlNewInstance.ImportNode(oldWorkWithElement, true));
					}
				}

				foreach (XmlElement oldEntityManagerElement in xmlOldInstance.DocumentElement.SelectNodes("//entityManager"))
				{
					if (entityManagerNode != null)
					{
						transactionNode.InsertAfter(xmlNewInstance.ImportNode(oldEntityManagerElement, true), entityManagerNode);
					}
					else
					{
						transactionNode.AppendChild(xmlNewInstance.ImportNode(oldEntityManagerElement, true));
					}
				}

				oldTransactionNode = xmlOldInstance.SelectSingleNode("//transaction");
				if (oldTransactionNode != null)
				{
					// Only the "Apply ES Style" value is carried over, and any other old value
					// leaves the new attribute as it is.
					if (oldTransactionNode.Attributes["updateTransaction"].Value == "Apply ES Style")
					{
						transactionNode.Attributes["updateTransaction"].Value = "Apply ES Style";
					}
				}
			}

			ReleaseLog();
		}

		/// <summary>
		/// Leaves nothing to do when there is no instance or no transaction element. Error and
		/// warning marker elements are always kept.
		/// </summary>
		private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
		{
			if (patternInstanceToAppend == null)
			{
				return;
			}

			PatternInstanceElement transactionElement = patternInstanceToAppend.PatternPart.RootElement.GetChild("transaction");
			if (transactionElement == null)
			{
				return;
			}

			// Matches are collected first and removed in a second loop, because removing from
			// Children while looping over it would change the collection during enumeration.
			BaseCollection<PatternInstanceElement> elementsToRemove = new BaseCollection<PatternInstanceElement>();
			foreach (PatternInstanceElement childElement in transactionElement.Children)
			{
				if (childElement.Type == "GeneXus90ErrorToFixInConversion")
					continue;
				if (childElement.Type == "GeneXus90WaringInConversion")
					continue;

				string convertedFromInstanceName = childElement.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString();
				// A child is removed when it has no ConvertedFrom90InstanceName or when that name
				// matches the file name, ignoring case.
				if (string.IsNullOrEmpty(convertedFromInstanceName) || (convertedFromInstanceName.ToLower() == instanceFileName.ToLower()))
				{
					elementsToRemove.Add(childElement);
				}
			}

			foreach (PatternInstanceElement childElement in elementsToRemove)
			{
				transactionElement.Children.Remove(childElement);
			}
		}

		#region Objects Used in the Actions

		/// <summary>
		/// The two queries cover actions placed directly under an actions node and actions nested
		/// inside a comboAction.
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

		public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			if ((actionNode.Attributes["gxobject"] != null) && (ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null))
			{
				string gxobject = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);
				// The reference is rewritten only when it names no existing web panel, transaction
				// or procedure.
				if ((gxobject != string.Empty) && (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxobject)) == null) &&
				   (KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(gxobject)) == null) &&
				   (KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(gxobject)) == null) &&
				   (KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(gxobject)) == null))
				{
					bool transformationFound = false;
					// Names are compared without regard to case, and the loop does not stop at a
					// match, so the last matching transformation wins.
					foreach (ObjectTransformation objTransformation in objectTransformationList)
					{
						if (objTransformation.OldName.ToLower() == gxobject.ToLowerInvariant())
						{
							actionNode.Attributes["gxobject"].Value = objTransformation.NewName;
							transformationFound = true;
						}
					}

					if (!transformationFound)
					{
						// The first fallback swaps "View" for "EntityManager", for example
						// "CustomerView" becomes "CustomerEntityManager", and is used if that web
						// panel exists.
						gxobject = gxobject.Replace("View", "EntityManager");
						if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxobject)) != null)
						{
							actionNode.Attributes["gxobject"].Value = gxobject;
							return;
						}
						// The second fallback adds a "T", for example "WWCustomer" becomes
						// "WWTCustomer" and "CustomerEntityManager" becomes
						// "CustomerEntityManagerT".
						gxobject = gxobject.Replace("WW", "WWT");
						gxobject = gxobject.Replace("EntityManager", "EntityManagerT");
						if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxobject)) != null)
						{
							actionNode.Attributes["gxobject"].Value = gxobject;
							return;
						}

						string warningMessage = "Object " + gxobject + "referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";
						LogWarning(warningMessage);
						// The error is attached to the action's grandparent node, which is the
						// node that holds the actions element, or the actions node itself for an
						// action inside a comboAction.
						LogInstanceError(actionNode.ParentNode.ParentNode, warningMessage);
					}
				}
			}
		}

		#endregion

		#region Global User Code

		/// <summary>
		/// Rewrites the beginCode and endCode attributes of every eventOrSub node through
		/// UpdateUserCode, passing the node's grandparent so that any problems found are reported
		/// against it.
		/// </summary>
		public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			foreach (XmlElement eventOrSubNodeElement in documentElement.SelectNodes("//eventOrSub"))
			{
				if (eventOrSubNodeElement.Attributes["beginCode"] != null)
				{
					eventOrSubNodeElement.Attributes["beginCode"].Value = UpdateUserCode(eventOrSubNodeElement.Attributes["beginCode"].Value, objectTransformationList, eventOrSubNodeElement.ParentNode.ParentNode);
				}
				if (eventOrSubNodeElement.Attributes["endCode"] != null)
				{
					eventOrSubNodeElement.Attributes["endCode"].Value = UpdateUserCode(eventOrSubNodeElement.Attributes["endCode"].Value, objectTransformationList, eventOrSubNodeElement.ParentNode.ParentNode);
				}
			}
		}
		#endregion
	}
}
