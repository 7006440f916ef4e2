/*
 * Converts one tab element of the imported settings XML into the new tab layout and records side
 * effects in state shared through the base helper (currentModel, mainTransactionName,
 * obsoleteObjects, _autoLinkTransactionAttribute, oldSettingsFile). ConvertTabularNode folds
 * built-in update and delete actions into a modes element and marks the tab's web panel obsolete.
 * It then classifies the tab as the general tab or a parallel-transaction tab.
 * ConvertParametersNodeToString builds the argument text for auto-link entries, and
 * SetPropertyInTransactionAttribute sets a property on one attribute of a transaction structure.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{

	internal class TalroVo : PatternImportHelper
	{

		/// <summary>
		/// Returns true when the tab becomes the general tab, which needs no general tab yet and an
		/// empty or main transaction name, and false when it becomes a parallel-transaction tab.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
			if (!useTransactionInTabularAttributes)
			{
				XmlAttribute multilevelsTransaction = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				multilevelsTransaction.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(multilevelsTransaction);
			}

			// Copies name into description before name is overwritten below with "<default>" or an
			// "H"-prefixed name, so the original label survives.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			string TransactionName = GetTabTransactionName(entityManagerTab);

			// An existing modes element is reused; AppendChild at the end moves an existing child
			// to the last position instead of duplicating it.
			XmlElement modes = (XmlElement)entityManagerTab.SelectSingleNode("modes");
			if (modes == null)
			{
				modes = entityManagerTab.OwnerDocument.CreateElement("modes");
			}

			bool hasUpdate = false;
			bool hasDelete = false;
			string updateCondition = "";
			string deleteCondition = "";

			// Update or delete actions without a gxobject become built-in modes: the flag is set,
			// the condition captured and the action removed. Those with a gxobject are kept and
			// renamed UserUpdate or UserDelete.
			foreach (XmlNode actionNode in entityManagerTab.SelectNodes("actions/action"))
			{
				if (actionNode.Attributes["name"].Value.ToLower() == "update")
				{
					if (string.IsNullOrEmpty(actionNode.Attributes["gxobject"].Value))
					{
						hasUpdate = true;
						updateCondition = actionNode.Attributes["condition"].Value;
						RemoveAction((XmlElement)actionNode);
					}
					else
					{
						actionNode.Attributes["name"].Value = "UserUpdate";
					}
				}

				// A just-renamed UserUpdate action no longer matches "delete" here, so it simply
				// continues.
				if (actionNode.Attributes["name"].Value.ToLower() != "delete")
				{
					continue;
				}

				if (string.IsNullOrEmpty(actionNode.Attributes["gxobject"].Value))
				{
					hasDelete = true;
					deleteCondition = actionNode.Attributes["condition"].Value;
					RemoveAction((XmlElement)actionNode);
				}
				else
				{
					actionNode.Attributes["name"].Value = "UserDelete";
				}
			}

			// Both attributes start empty, and XmlAttributeCollection.Append replaces any
			// same-named attribute. Only a mode with no built-in action found is set to "False".
			modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("Update"));
			modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("Delete"));
			if (!hasUpdate)
			{
				modes.Attributes["Update"].Value = "False";
			}
			if (!hasDelete)
			{
				modes.Attributes["Delete"].Value = "False";
			}
			// Written only when non-empty; an update action with condition "&Flag" yields
			// UpdateCondition="&Flag".
			if (updateCondition != "")
			{
				modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("UpdateCondition"));
				modes.Attributes["UpdateCondition"].Value = updateCondition;
			}
			if (deleteCondition != "")
			{
				modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("DeleteCondition"));
				modes.Attributes["DeleteCondition"].Value = deleteCondition;
			}
			entityManagerTab.AppendChild(modes);

			// The web panel named by wcname is marked obsolete in both the general and parallel
			// branches.
			obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

			if ((TransactionName == "" || TransactionName == mainTransactionName) && !hasGeneralTab)
			{
				// "<default>" when wcname equals the general-tab component recorded for the main
				// transaction; otherwise wcname "Orders" becomes "HOrders".
				if (oldSettingsFile.GetGeneralTabWebComponentName(mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
				{
					entityManagerTab.Attributes["name"].Value = "<default>";
				}
				else
				{
					entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
				}

				string wpPart = null;
				// A link adds an auto-link entry to web panel "H" plus the converted name, with
				// its arguments; a missing panel or attribute is logged instead.
				foreach (XmlNode wpNode in entityManagerTab.SelectNodes("attributes/attribute"))
				{
					XmlNode linkNode = wpNode.SelectSingleNode("link");
					if (linkNode != null)
					{
						wpPart = linkNode.Attributes["webpanel"].Value;
						WebPanel lvl2WebPanel = null;
						if (wpPart != null)
						{
							lvl2WebPanel = WebPanel.Get(currentModel, new QualifiedName("H" + ConvertToGenexusNamingRestrictions(wpPart)));
						}

						if (wpPart == null || lvl2WebPanel == null)
						{
							LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", wpPart, wpNode.Attributes["attribute"].Value));
						}
						else
						{
							Jalnora.Genexus.Common.Objects.Attribute linkedAttribute = Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, wpNode.Attributes["attribute"].Value);
							if (linkedAttribute != null)
							{
								_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(linkedAttribute.Name, new KBObjectReference(lvl2WebPanel.Key), ConvertParametersNodeToString(linkNode.SelectNodes("arguments/argument"))));
							}
							else
							{
								LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", wpNode.Attributes["attribute"].Value));
							}
						}
					}

					// autolink="false" adds a "False" entry; an attribute not found in the model
					// is skipped without logging.
					if (wpNode.Attributes["autolink"].Value.ToLower() == "false")
					{
						Jalnora.Genexus.Common.Objects.Attribute autolinkAttribute = Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, wpNode.Attributes["attribute"].Value);
						if (autolinkAttribute != null)
						{
							_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(autolinkAttribute.Name, "False"));
						}
					}
				}

				// Remaining actions are limited to display mode: condition "X" becomes "(X) and
				// (&Mode = K2BTrnMode.Display)", and an empty one becomes just the mode test.
				foreach (XmlNode condNode in entityManagerTab.SelectNodes("actions/action"))
				{
					if (!string.IsNullOrEmpty(condNode.Attributes["condition"].Value))
					{
						XmlAttribute condition = condNode.Attributes["condition"];
						condition.Value = "(" + condition.Value + ") and (&Mode = K2BTrnMode.Display)";
					}
					else
					{
						condNode.Attributes["condition"].Value = "&Mode = K2BTrnMode.Display";
					}
				}

				SetTabType(entityManagerTab, "general");
				return true;
			}

			// An empty name reaches this branch only when hasGeneralTab is true, and it then
			// defaults to the main transaction.
			if (TransactionName == string.Empty)
			{
				TransactionName = mainTransactionName;
			}

			// With main "Customer" and tab transaction "Invoice", wcname "CustomerInvoice" gets
			// "<default>".
			string defaultWebComponentName = mainTransactionName + TransactionName;
			if (entityManagerTab.Attributes["wcname"].Value == defaultWebComponentName)
			{
				entityManagerTab.Attributes["name"].Value = "<default>";
			}
			else
			{
				entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
			}

			// The name is resolved through GetTransactionNameInKB before it is stored as the
			// related transaction.
			TransactionName = GetTransactionNameInKB(TransactionName);
			SetRelatedTransactionInTab(entityManagerTab, TransactionName);
			SetTabType(entityManagerTab, "paralelTransaction");
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
			// Joins the non-empty value attributes with ", ", so "&A", "" and "&B" give "&A, &B";
			// an empty list gives an empty string.
			if (0 == xmlNodeList.Count)
			{
				return string.Empty;
			}

			return string.Join(", ", from XmlNode nd in xmlNodeList where nd.Attributes["value"].Value != string.Empty select nd.Attributes["value"].Value);
		}

		/// <summary>
		/// Returns false and changes nothing when the structure lacks the attribute; otherwise it
		/// sets the property and returns true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
		{
			TransactionAttribute transactionAttribute = trn.Structure.GetAttribute(attributeName);
			if (transactionAttribute == null)
			{
				return false;
			}

			transactionAttribute.Properties.SetPropertyValue(propertyName, value);
			return true;
		}
	}

}
