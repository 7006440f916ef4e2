/*
 * Converts an entity manager node of a pattern instance into the structure the import expects,
 * changing the XML in place. ConvertEntityManagerNode drives the work: it tags the node with the
 * instance name, rewrites the caption and master page, and compares the node's parameter names
 * with the primary keys of the main transaction's levels. That comparison decides whether
 * parameters are converted, copied into tabs, or left alone. Each tab is then passed to a
 * converter chosen by its type attribute. Finally the tabs and the node get part types, and a
 * general component is added if none exists.
 */
using System;
using System.Xml;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.ResourceWizard;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Architecture.Common.Helpers;
using Artech.Genexus.Common.Layers;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Parts.UserControl;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Architecture.Common.Packages;
using System.Windows.Forms;
using Artech.Common.Collections;
using LanviRa.Utils.Helpers;
using Artech.Common;
using Artech.Architecture.Common;
using LanviRa.Resources;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertEntityManagerNode(XmlNode instanceNode, XmlElement levelElement, XmlElement entityManagerNode, bool isSubordLevel, string instanceName)
		{
			
			XmlAttribute conversionAtt = entityManagerNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			conversionAtt.Value = instanceName;
			entityManagerNode.Attributes.Append(conversionAtt);

			ConvertCaptionProperty(entityManagerNode, "caption");
			ConvertMasterPageProperty(entityManagerNode);

			if (entityManagerNode != null)
			{
				// If the caption text names an attribute in the current model, it moves to
				// captionAtt and is checked as an attribute reference; otherwise it moves to
				// captionValue as literal text. In both cases caption is left empty, so a caption
				// "CustomerName" that matches an attribute ends as captionAtt="CustomerName",
				// caption="".
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, entityManagerNode.Attributes["caption"].Value) != null)
				{
					XmlAttribute captionAttAttribute = entityManagerNode.OwnerDocument.CreateAttribute("captionAtt");
					captionAttAttribute.Value = entityManagerNode.Attributes["caption"].Value;
					entityManagerNode.Attributes.Append(captionAttAttribute);
					entityManagerNode.Attributes["caption"].Value = string.Empty;
					VerifyAttributeExists(entityManagerNode, "captionAtt", ObjClass.Attribute);
				}
				else
				{
					XmlAttribute captionAttribute = entityManagerNode.OwnerDocument.CreateAttribute("captionValue");
					captionAttribute.Value = entityManagerNode.Attributes["caption"].Value;
					entityManagerNode.Attributes.Append(captionAttribute);
					entityManagerNode.Attributes["caption"].Value = string.Empty;
				}

				RenameAttribute(entityManagerNode, "backToSelection", "backToWorkWith");

				Transaction tran = (Transaction)_mainTransactionObject;

				bool convertParameters = true;
				bool hasDefaultComponents = false;
				bool paramsList = false;

				// There are three outcomes. If this is a subordinate level, or the parameters
				// exactly match a non-root level's key, the parameters stay as they are, are
				// copied to tabs and set useParametersToCreateComponents. If they exactly match
				// the root key, ConvertParametersNode runs. Otherwise neither happens.
				if (isSubordLevel || EntityManagerParametersEqualToSubordinatedLevel(entityManagerNode, tran))
				{
					convertParameters = false;
					hasDefaultComponents = true;
					paramsList = true;
				}
				else if (!EntityManagerParametersEqualToLevel(entityManagerNode, tran.Structure.Root))
				{
					// This is reached only when the parameters differ from the root key. Extra
					// parameters are tolerated, so root key {CustId} with parameters {CustId,
					// Extra} logs nothing, but a missing key attribute logs both an instance error
					// and a warning.
					if (!EntityManagerParametersContainsLevelPK(entityManagerNode, tran.Structure.Root))
					{
						string errorMessage = "An EntityManager parameter is not part of primary key. Remove this node, or obtain transaction key value with user code placed in event start node.";
						LogInstanceError(entityManagerNode, errorMessage);
						LogWarning(errorMessage + "EntityManager: " + entityManagerNode.Attributes["name"].Value);
					}
					convertParameters = false;
				}

				if (convertParameters)
				{
					ConvertParametersNode((XmlElement)entityManagerNode.SelectSingleNode("parameters"));
				}

				if (paramsList)
				{
					XmlAttribute useParametersToCreateComponentsAttribute = entityManagerNode.OwnerDocument.CreateAttribute("useParametersToCreateComponents");
					useParametersToCreateComponentsAttribute.Value = "True";
					entityManagerNode.Attributes.Append(useParametersToCreateComponentsAttribute);
				}

				bool hasDefaultTabs = false;

				foreach (XmlNode tabNode in entityManagerNode.SelectNodes("tabs/tab"))
				{
					// Only tabs with no parameter children receive deep copies of every entity
					// manager parameter. An existing empty parameters element is reused rather
					// than adding a second one.
					if (hasDefaultComponents && tabNode.SelectNodes("parameters/parameter").Count == 0)
					{
						XmlNode tabParameter = (XmlElement)tabNode.SelectSingleNode("parameters");
							
						if (tabParameter == null)
						{
							tabParameter = (XmlElement)entityManagerNode.OwnerDocument.CreateElement("parameters");
							tabNode.AppendChild(tabParameter);
						}
							
						foreach (XmlNode parameterNode in entityManagerNode.SelectNodes("parameters/parameter"))
						{
							tabParameter.AppendChild(parameterNode.CloneNode(true));
						}
					}

					// The type is compared in lower case; tabs with any other type are left
					// unconverted.
					if (tabNode.Attributes["type"].Value.ToLower() == "tabular")
					{
						// The current flag is passed into each call, and once any tabular
						// conversion returns true it stays true for the rest of the loop.
						hasDefaultTabs = ConvertTabularNode(levelElement, (XmlElement)tabNode, false, hasDefaultTabs) || hasDefaultTabs;
					}
					else if (tabNode.Attributes["type"].Value.ToLower() == "grid")
					{
						ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
					}
					else if (tabNode.Attributes["type"].Value.ToLower() == "defaultgrid")
					{
						// A defaultgrid tab goes through both the default-grid and the grid
						// conversion, in that order.
						ConvertDefaultGridTab(levelElement, (XmlElement)tabNode);
						ConvertGridTab(levelElement, (XmlElement)tabNode, entityManagerNode);
					}
					else if (tabNode.Attributes["type"].Value.ToLower() == "userdefined" || tabNode.Attributes["type"].Value.ToLower() == "referencedtab")
					{
						ConvertUserDefinedTab(levelElement, (XmlElement)tabNode);
					}
				}
			}

			// This runs after all tabs are converted.
			SetPartTypeToNode((XmlElement)entityManagerNode.SelectSingleNode("tabs"), "components");
			GenerateGeneralNodeIfNotGenerated(entityManagerNode, levelElement);
			SetPartTypeToNode(entityManagerNode, "entityManager");
		}

		/// <summary>
		/// Returns true on the first non-root level whose primary key matches the parameters
		/// exactly; the root level is skipped because the caller tests it separately.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToSubordinatedLevel(XmlNode entityManagerNode, Transaction mainTransactionObject)
		{
			
			bool result = false;
			foreach (TransactionLevel transactionLevel in mainTransactionObject.Structure.GetLevels())
			{
				if (transactionLevel != mainTransactionObject.Structure.Root)
				{
					if (EntityManagerParametersEqualToLevel(entityManagerNode, transactionLevel))
					{
						result = true;

						break;
					}
				}
			}

			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersEqualToLevel(XmlNode entityManagerNode, TransactionLevel transactionLevel)
		{
			// The match is checked both ways: every parameter name must be a key attribute, and
			// every key attribute must be a parameter. For key {A,B}, parameters {A,B} match, {A}
			// fails on the second loop and {A,B,C} fails on the first. An empty parameter list
			// matches only an empty key.
			XmlNodeList parameterNodes = entityManagerNode.SelectNodes("parameters/parameter");

			foreach (XmlNode parameterNode in parameterNodes)
			{
				if (transactionLevel.PrimaryKey.Find(x => x.Name == parameterNode.Attributes["name"].Value) == null)
				{
					return false;
				}
			}

			foreach (TransactionAttribute transactionAttribute in transactionLevel.PrimaryKey)
			{
				bool found = false;
				foreach (XmlNode parameter in parameterNodes)
				{
					if (parameter.Attributes["name"].Value == transactionAttribute.Name)
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					return false;
				}
			}
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool EntityManagerParametersContainsLevelPK(XmlNode entityManagerNode,
			TransactionLevel transactionLevel)
		{
			// This is a one-way check: every key attribute must appear among the parameters, and
			// extra parameters are allowed. A level with an empty key always returns true.
			XmlNodeList parameterNodes = entityManagerNode.SelectNodes("parameters/parameter");

			foreach (TransactionAttribute transactionAttribute in transactionLevel.PrimaryKey)
			{
				bool found = false;
				foreach (XmlNode parameter in parameterNodes)
				{
					if (parameter.Attributes["name"].Value == transactionAttribute.Name)
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					return false;
				}
			}
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ConvertMasterPageProperty(XmlElement masterPageNode)
		{
			if (masterPageNode.Attributes["masterPage"].Value != "<default>")
			{
				if (masterPageNode.Attributes["masterPage"].Value != "<none>")
				{
					masterPageNode.Attributes["masterPage"].Value =
						"H" + masterPageNode.Attributes["masterPage"].Value;
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void GenerateGeneralNodeIfNotGenerated(XmlNode entityManagerNode, XmlNode levelElement)
		{
			// A general element is added only when none exists. Both code and description are
			// "General", and the name is the level name plus "General", so level "Customer" gives
			// "CustomerGeneral". The node must already have a components child, or the append
			// throws.
			if (entityManagerNode.SelectSingleNode("components/general") == null)
			{
				XmlElement xmlElement =
					(XmlElement)entityManagerNode.OwnerDocument.CreateElement("general");
				XmlAttribute attStrForm = entityManagerNode.OwnerDocument.CreateAttribute("code");
				XmlAttribute attForm = entityManagerNode.OwnerDocument.CreateAttribute("description");
				XmlAttribute attGralName = entityManagerNode.OwnerDocument.CreateAttribute("name");
				attStrForm.Value = "General";
				attForm.Value = "General";
				attGralName.Value = levelElement.Attributes["name"].Value + "General";
				xmlElement.Attributes.Append(attStrForm);
				xmlElement.Attributes.Append(attForm);
				xmlElement.Attributes.Append(attGralName);

				entityManagerNode.SelectSingleNode("components").AppendChild(xmlElement);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetTabTransactionName(XmlElement tabElement)
		{
			// Returns the formatted name of the tab's transaction child, or an empty string when
			// the tab has none.
			var tabTransactionElement = (XmlElement)tabElement.SelectSingleNode("transaction");
			if (tabTransactionElement != null)
			{
				return FormatTransactionName(tabTransactionElement.Attributes["name"].Value);
			}
			return "";
		}
	}
}
