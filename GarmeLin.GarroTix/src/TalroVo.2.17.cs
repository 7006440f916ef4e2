/*
 * Converts an older pattern instance XML document into the newer layout. It first renames
 * knowledge base objects listed in the transformations read from the old settings and makes sure a
 * helper web panel exists. Next it rewrites gxobject references in actions, then moves each
 * level's workWith and entityManager nodes under the instance's transaction element. It then
 * strips view, prompt and obsolete markup and merges workWith and entityManager nodes from
 * patternInstanceToAppend, when set. The log is opened with CreateLog before any Log call and
 * released with ReleaseLog at the end.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Xml;
using System.Runtime.CompilerServices;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework.Expressions;
using System.IO;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		public override void ConvertDocument(OldInstanceFile oldInstanceFile)
		{
			int tmplIndx;
			XmlDocument documentElement;
			BaseCollection<ObjectTransformation> objectTransformations;
			XmlNode levelNode;
			XmlElement transactionCtrlElement;
			KBObject renamedObject;
			XmlNode workWithNode;
			XmlNode entityManagerNode;
			XmlNode descriptionAttributeNode;
			XmlDocument appendDocument;
			XmlNode appendTransactionNode;

			instanceBasePath = Path.GetDirectoryName(oldInstanceFile.FileName);
			// "Templates" has 9 characters, so the base path is cut just after it, e.g.
			// "C:\KB\Templates\Sub" becomes "C:\KB\Templates"; a match at index 0 or no match
			// leaves the directory unchanged.
			tmplIndx = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
			if (tmplIndx > 0)
				instanceBasePath = instanceBasePath.Substring(0, tmplIndx + 9);

			documentElement = oldInstanceFile.Document;
			CreateLog();
			Log("Converting instance: " + oldInstanceFile.FileName);
			FindOldSettingsFile();
			// FindOldSettingsFile is called first, and oldSettingsFile is then passed here with
			// the instance file to build the rename list used throughout the conversion.
			objectTransformations = GetObjectsTransformationFromOldInstance(oldSettingsFile, K2BPattern.EntityServices.Instance.Settings, oldInstanceFile);

			foreach (ObjectTransformation transformation in objectTransformations)
			{
				renamedObject = KBObject.Get(currentModel, transformation.Type, new QualifiedName(transformation.OldName));
				// An object is renamed only if it exists under its old name and the new name is
				// still free, so a repeated run or a name clash leaves both objects untouched.
				if (renamedObject != null &&
					KBObject.Get(currentModel, transformation.Type, new QualifiedName(transformation.NewName)) == null)
				{
					renamedObject.Name = transformation.NewName;
					// For an SDT the collection item name follows the new name, e.g. renaming to
					// "Customer" sets the item name to "CustomerItem".
					if (transformation.Type == ObjClass.SDT)
					{
						(renamedObject as SDT).SDTStructure.Root.CollectionItemName = transformation.NewName + "Item";
					}
					Log("Renaming object " + transformation.OldName + " to " + transformation.NewName);
					renamedObject.Save();
				}
			}

			// The dummy web panel is looked up first and created and saved only when missing, so
			// repeated conversions reuse one object.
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

			GlobalPreInstanceValidation(documentElement);
			// Action references are rewritten with the rename list before GlobalReplacement runs
			// on the whole document.
			ObjectsInActionsUpdate(documentElement.DocumentElement, objectTransformations);
			GlobalReplacement(documentElement);

			levelNode = documentElement.DocumentElement.SelectSingleNode("//instance");
			transactionCtrlElement = (XmlElement)levelNode.SelectSingleNode("transaction");

			UpdateTransactionNodeProperties(levelNode, transactionCtrlElement);

			foreach (XmlElement levelElement in levelNode.SelectNodes("level"))
			{
				ConvertLevelNode(levelNode, levelElement, Path.GetFileNameWithoutExtension(oldInstanceFile.FileName));
				workWithNode = levelElement.SelectSingleNode("workWith");
				entityManagerNode = levelElement.SelectSingleNode("entityManager");
				if (workWithNode != null)
				{
					// AppendChild moves the node, taking it out of the level element that is
					// removed further down.
					transactionCtrlElement.AppendChild(workWithNode);
				}
				if (entityManagerNode != null)
				{
					transactionCtrlElement.AppendChild(entityManagerNode);
					descriptionAttributeNode = levelElement.SelectSingleNode("descriptionAttribute");
					// The warning is raised only when both the instance and the main transaction
					// have a description attribute and their names differ.
					if (descriptionAttributeNode != null &&
						_mainTransactionObject.Structure.Root.DescriptionAttribute != null &&
						descriptionAttributeNode.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
					{
						LogInstanceWarning(transactionCtrlElement, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}",
							descriptionAttributeNode.Attributes["name"].Value,
							_mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
					}
				}
				else if (mainTransactionName == levelElement.Attributes["name"].Value)
				{
					// A level with no entityManager of its own gets a generated one, but only when
					// it is the main transaction's level.
					transactionCtrlElement.AppendChild(GenerateSingleEntityManager(levelElement));
				}
				RemoveNodes(levelElement, "descriptionAttribute");
				levelNode.RemoveChild(levelElement);
			}

			PostActionConversionFixReservedWords(levelNode);
			RemoveNodes(documentElement.DocumentElement, "//view");
			RemoveNodes(documentElement.DocumentElement, "//prompt");
			RemoveObsoleteAttributes(documentElement.DocumentElement, "//*");
			PostConversionMain(documentElement, objectTransformations);
			// Runs before the merge below; it returns at once when there is no instance to append.
			FixPatternInstanceToAppend(patternInstanceToAppend, Path.GetFileNameWithoutExtension(oldInstanceFile.FileName));

			if (patternInstanceToAppend != null)
			{
				appendDocument = patternInstanceToAppend.PatternPart.RootElement.ToXml().OwnerDocument;
				workWithNode = transactionCtrlElement.SelectSingleNode("workWith");
				entityManagerNode = transactionCtrlElement.SelectSingleNode("entityManager");

				// Every appended node is inserted right after the same original workWith node, so
				// several of them end up in reverse order: with original W, appending A then B
				// gives W, B, A.
				foreach (XmlElement appendWorkWith in appendDocument.DocumentElement.SelectNodes("//workWith"))
				{
					if (workWithNode != null)
					{
						// ImportNode is needed because these nodes belong to the append document,
						// not to the one being converted.
						transactionCtrlElement.InsertAfter(documentElement.ImportNode(appendWorkWith, true), workWithNode);
					}
					else
					{
						transactionCtrlElement.AppendChild(documentElement.ImportNode(appendWorkWith, true));
					}
				}
				foreach (XmlElement appendEntityManager in appendDocument.DocumentElement.SelectNodes("//entityManager"))
				{
					if (entityManagerNode != null)
					{
						transactionCtrlElement.InsertAfter(documentElement.ImportNode(appendEntityManager, true), entityManagerNode);
					}
					else
					{
						transactionCtrlElement.AppendChild(documentElement.ImportNode(appendEntityManager, true));
					}
				}

				appendTransactionNode = appendDocument.SelectSingleNode("//transaction");
				// The updateTransaction setting is copied only when the appended instance has
				// exactly the value "Apply ES Style".
				if (appendTransactionNode != null &&
					appendTransactionNode.Attributes["updateTransaction"].Value == "Apply ES Style")
				{
					transactionCtrlElement.Attributes["updateTransaction"].Value = "Apply ES Style";
				}
			}

			ReleaseLog();
		}

		/// <summary>
		/// Rewrites the beginCode and endCode attributes of every eventOrSub element through
		/// UpdateUserCode, passing the event's grandparent node as context; events without these
		/// attributes are left as they are.
		/// </summary>
		public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{

			XmlNodeList tmp1;

			tmp1 = documentElement.SelectNodes("//eventOrSub");

			foreach (XmlElement eventNode in tmp1)
			{
				if (eventNode.Attributes["beginCode"] != null)
				{
					eventNode.Attributes["beginCode"].Value =
						UpdateUserCode(eventNode.Attributes["beginCode"].Value, objectTransformationList, eventNode.ParentNode.ParentNode);
				}
				if (eventNode.Attributes["endCode"] != null)
				{
					eventNode.Attributes["endCode"].Value =
						 UpdateUserCode(eventNode.Attributes["endCode"].Value, objectTransformationList, eventNode.ParentNode.ParentNode);
				}
			}

		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{

			XmlNodeList actionNodes;

			// Actions placed directly under actions are handled first, then actions nested inside
			// comboAction elements.
			actionNodes = documentElement.SelectNodes("//actions/action");

			foreach (XmlNode actionNode in actionNodes)
			{
				ObjectInActionUpdate(actionNode, objectTransformationList);
			}
			actionNodes = documentElement.SelectNodes("//actions/comboAction/action");
			foreach (XmlNode actionNode in actionNodes)
			{
				ObjectInActionUpdate(actionNode, objectTransformationList);

			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			bool flag;

			// Nothing is changed when the action has no gxobject attribute or its value yields no
			// name.
			if (actionNode.Attributes["gxobject"] != null &&
			   ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
			{
				string attributeName = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);
				//if the object does not exist

				if (attributeName != string.Empty &&
					KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(attributeName)) == null
					&& KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(attributeName)) == null
					&& KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(attributeName)) == null
					&& KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(attributeName)) == null
					)
				{
					//update with parent view
					flag = false;
					// The comparison ignores case; if several transformations match, the last
					// one's NewName is the value that stays.
					foreach (ObjectTransformation transformation in objectTransformationList)
					{
						if (transformation.OldName.ToLower() == attributeName.ToLowerInvariant())
						{
							actionNode.Attributes["gxobject"].Value = transformation.NewName;
							flag = true;
						}
					}
					//update with related entity manager
					if (!flag)
					{
						// Fallback when no rename applies: every "View" is replaced, e.g.
						// "CustomerView" becomes "CustomerEntityManager", and that name is used if
						// a web panel with it exists.
						attributeName = attributeName.Replace("View", "EntityManager");
						if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(attributeName)) != null)
						{
							actionNode.Attributes["gxobject"].Value = attributeName;
						}
						else
						{
							// Second guess: "WW" becomes "WWT" and "EntityManager" becomes
							// "EntityManagerT", e.g. "WWCustomerEntityManager" becomes
							// "WWTCustomerEntityManagerT".
							attributeName = attributeName.Replace("WW", "WWT");
							attributeName = attributeName.Replace("EntityManager", "EntityManagerT");
							if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(attributeName)) != null)
							{
								actionNode.Attributes["gxobject"].Value = attributeName;
							}
							else
							{
								// When no candidate exists, a warning goes to the log and an error
								// is attached to the element holding the actions list.
								string msg = "Object " + attributeName + "referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";
								LogWarning(msg);
								LogInstanceError(actionNode.ParentNode.ParentNode, msg);
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Strips from the appended instance's transaction element every child that is not a
		/// conversion warning or error marker, provided its ConvertedFrom90InstanceName is empty or
		/// matches the current file name, ignoring case. What remains are the markers and elements
		/// converted from other instances.
		/// </summary>
		private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
		{
			PatternInstanceElement transactionCtrlElementAppend;
			BaseCollection<PatternInstanceElement> patternInstanceElements;
			IEnumerator enumerator;

			if (patternInstanceToAppend == null)
			{
				return;
			}

			transactionCtrlElementAppend = patternInstanceToAppend.PatternPart.RootElement.Find("transaction");

			if (transactionCtrlElementAppend != null)
			{
				// Matches are gathered in a separate list and removed in a second pass, so the
				// collection being enumerated is not changed during the loop.
				patternInstanceElements = new BaseCollection<PatternInstanceElement>();
				foreach (PatternInstanceElement element in transactionCtrlElementAppend.PatternInstanceElements)
				{
					if (element.Type != "GeneXus90ErrorToFixInConversion" &&
						element.Type != "GeneXus90WaringInConversion")
					{
						if (string.IsNullOrEmpty(element.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString()))
						{
							patternInstanceElements.Add(element);
						}
						else if (element.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString().ToLower() == instanceFileName.ToLower())
						{
							patternInstanceElements.Add(element);
						}
					}

				}
				enumerator = patternInstanceElements.GetEnumerator();
				while (enumerator.MoveNext())
				{
					PatternInstanceElement element = (PatternInstanceElement)enumerator.Current;
					transactionCtrlElementAppend.PatternInstanceElements.Remove(element);
				}
			}

		}
	}

}
