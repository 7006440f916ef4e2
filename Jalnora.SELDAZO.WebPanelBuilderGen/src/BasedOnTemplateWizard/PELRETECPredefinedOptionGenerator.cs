/*
 * Turns a predefined option chosen in a wizard into form-designer nodes on a web panel. The static
 * constructor reads an XML metadata file once into the shared Metadata object, and the accessor
 * methods hand out its lists. ApplyOption picks the list that matches the result's interaction
 * kind, finds the option by name and passes it to ApplyListOption, ApplyDetailOption,
 * ApplyEditDataOption or ApplyWizardOption. Each of these adds structure under the web form root
 * node and then adjusts titles, cards, layouts, filters, ordering, paging, actions or rules. Order
 * matters: a grid or attributes node must be generated before it is fetched and configured.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Utils;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
using LanviRa.Utils.PredefinedOptionsWizard;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.BasedOnTemplateWizard
{
	/// <summary>
	/// Instances keep no fields of their own; every instance reads the same static Metadata, so any
	/// instance gives the same results.
	/// </summary>
	public sealed class PELRETECPredefinedOptionGenerator
	{
		/// <summary>
		/// Only the static constructor assigns this field, and it sets it to null, so
		/// OptionGenerator builds a new instance on every access.
		/// </summary>
		private static PELRETECPredefinedOptionGenerator m_predefinedOptionGenerator;
		/// <summary>
		/// Path to the metadata XML under the tools directory; it must be set before LoadMetadata
		/// runs, because LoadMetadata reads it.
		/// </summary>
		private static readonly string PredefinedOptionsMetadataPath;
		/// <summary>
		/// Deserialized option metadata, loaded once per process and shared by every instance and
		/// accessor.
		/// </summary>
		private static readonly PELRETECPredefinedOptionMetadata Metadata;

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static PELRETECPredefinedOptionMetadata LoadMetadata()
		{
			// Deserializes the whole file into one metadata object; `as` yields null if the root
			// is not that type, and a missing or unreadable file throws from the static
			// constructor, which leaves the type unusable.
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(PELRETECPredefinedOptionMetadata));
			using (TextReader textReader = new StreamReader(PredefinedOptionsMetadataPath))
			{
				return xmlSerializer.Deserialize(textReader) as PELRETECPredefinedOptionMetadata;
			}
		}

		public static PELRETECPredefinedOptionGenerator OptionGenerator
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return m_predefinedOptionGenerator ?? new PELRETECPredefinedOptionGenerator();
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<ListPredefinedOptionMetadata> ListPredefinedOptions()
		{
			// Returns the list held in Metadata itself, not a copy, so a caller that changes it
			// changes what every later lookup sees.
			return Metadata.ListPredefinedOptionMetadata;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<DetailPredefinedOptionMetadata> DetailPredefinedOptions()
		{
			return Metadata.DetailPredefinedOptionMetadata;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<EditDataPredefinedOptionMetadata> EditDataPredefinedOptions()
		{
			return Metadata.EditPredefinedOptionMetadata;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<WizardPredefinedOptionMetadata> WizardPredefinedOptions()
		{
			return Metadata.WizardPredefinedOptionMetadata;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<PELRETECInteraction> InteractionsToShow()
		{
			return Metadata.PELRETECInteraction;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyOption(string optionCode, PELRETECResult result, FormDesignerPart fdPart)
		{
			WebFormNode webFormNode = (WebFormNode)fdPart.RootElement;
			if (result.Interaction == LanviRa.Utils.PredefinedOptionsWizard.InteractionType.List)
			{
				// Find returns the first option with this name, so if names repeat, later entries
				// are never applied.
				ListPredefinedOptionMetadata predefinedOptionMetadata = ListPredefinedOptions().Find((ListPredefinedOptionMetadata po) => po.Name == optionCode);
				if (predefinedOptionMetadata != null)
				{
					ApplyListOption(predefinedOptionMetadata, (KBObject)result.BaseObject, webFormNode);
				}
			}
			else if (result.Interaction == LanviRa.Utils.PredefinedOptionsWizard.InteractionType.Detail)
			{
				DetailPredefinedOptionMetadata predefinedOptionMetadata2 = DetailPredefinedOptions().Find((DetailPredefinedOptionMetadata po) => po.Name == optionCode);
				if (predefinedOptionMetadata2 != null)
				{
					ApplyDetailOption(predefinedOptionMetadata2, (KBObject)result.BaseObject, webFormNode);
				}
			}
			else if (result.Interaction == LanviRa.Utils.PredefinedOptionsWizard.InteractionType.Edit)
			{
				EditDataPredefinedOptionMetadata editPredefinedOptionMetadata = EditDataPredefinedOptions().Find((EditDataPredefinedOptionMetadata po) => po.Name == optionCode);
				if (editPredefinedOptionMetadata != null)
				{
					ApplyEditDataOption(editPredefinedOptionMetadata, (KBObject)result.BaseObject, webFormNode);
				}
			}
			else if (result.Interaction == LanviRa.Utils.PredefinedOptionsWizard.InteractionType.Wizard)
			{
				WizardPredefinedOptionMetadata wizardPredefinedOption = WizardPredefinedOptions().Find((WizardPredefinedOptionMetadata po) => po.Name == optionCode);
				if (wizardPredefinedOption != null)
				{
					ApplyWizardOption(wizardPredefinedOption, (KBObject)result.BaseObject, webFormNode);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ApplyListOption(ListPredefinedOptionMetadata predefinedOption, KBObject baseObject, WebFormNode webFormNode)
		{
			// The dynamic layout is resolved first because grid generation takes it as input; a
			// null name or unknown object gives null.
			DynamicLayoutDefinition dynamicLayoutDefinition = GetDynamicLayoutDefinition(predefinedOption.DynamicLayoutQualifiedName, webFormNode.Model);
			GridAdditionActionHelper.GenerateGridStructure(webFormNode, GetDataSource(baseObject), baseObject, true, predefinedOption.GridControlRender, dynamicLayoutDefinition);
			// The grid node is fetched only after GenerateGridStructure has created it; every
			// following step configures this node.
			BaseGridNode baseGridNode = GetBaseGridNode(webFormNode);
			if (predefinedOption.WebPanelBasicLayoutQualifiedName != null)
			{
				SetBasicLayout(webFormNode, predefinedOption.WebPanelBasicLayoutQualifiedName);
			}
			KBObject layoutObject = null;
			// The grid layout object is kept because AddSelectionSummaryRender needs it below;
			// without a grid layout name it stays null and no summary render is added.
			if (predefinedOption.GridBasicLayoutQualifiedName != null)
			{
				layoutObject = SetBasicLayout(baseGridNode, predefinedOption.GridBasicLayoutQualifiedName);
			}
			// The description becomes a title in one of two places: on the grid when it is shown
			// as a card, otherwise on the web form.
			if (predefinedOption.GenerateInsideCard)
			{
				SetGridAsCard(baseGridNode, baseObject, predefinedOption);
			}
			else
			{
				webFormNode.Title = baseObject.Description;
			}
			// GenerateGridSettings is nullable, so the grid's own value is kept unless the option
			// sets one explicitly.
			if (predefinedOption.GenerateGridSettings.HasValue)
			{
				baseGridNode.GenerateGridSettings = predefinedOption.GenerateGridSettings.Value;
			}
			// Horizontal scrolling applies only to a GridNode, through its GridColumnsNode child;
			// other BaseGridNode kinds are skipped.
			if (predefinedOption.SetHorizontalScroll && baseGridNode is GridNode gridNode)
			{
				gridNode.GetChildByType<GridColumnsNode>().HorizontalScroll = HorizontalScrollEnum.Auto;
			}
			if (predefinedOption.HasRowSelection)
			{
				baseGridNode.ForceMultirow = true;
				// The selection summary is considered only when row selection is on, so
				// HasSelectionSummary alone has no effect.
				if (predefinedOption.HasSelectionSummary)
				{
					baseGridNode.GenerateSelectionSummary = true;
					AddSelectionSummaryRender(baseGridNode, layoutObject);
				}
			}
			if (predefinedOption.RemoveDetailedFilters)
			{
				RemoveDetailedFilters(baseGridNode);
			}
			if (predefinedOption.RemoveGenericFilter)
			{
				RemoveGenericFilter(baseGridNode);
			}
			// The enum's default value means that ordering is left as generated; any other value
			// replaces it.
			if (predefinedOption.SortOnlyBy != default(ListPredefinedOptionMetadata.SortOnlyByValue))
			{
				SetSortOnlyBy(baseGridNode, baseObject, predefinedOption.SortOnlyBy);
			}
			if (predefinedOption.DisablePaging)
			{
				DisableGridPaging(baseGridNode);
			}
		}
		/// <summary>
		/// Writes 0 to the grid's content page Page property; a grid without content page
		/// properties is left unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DisableGridPaging(BaseGridNode gridNode)
		{
			if (gridNode.GetContentPageProperties() != null)
			{
				gridNode.GetContentPageProperties().Page = 0;
			}
		}

		/// <summary>
		/// Acts only on transactions. Any existing orders are cleared first, so the grid ends with
		/// at most one order. If no OrdersNode exists, one is created and attached even when no
		/// attribute qualifies, which leaves an empty OrdersNode.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetSortOnlyBy(BaseGridNode gridNode, KBObject baseObject, ListPredefinedOptionMetadata.SortOnlyByValue sortOnlyBy)
		{
			if (!(baseObject is Transaction))
			{
				return;
			}
			Transaction transaction = baseObject as Transaction;
			OrdersNode ordersNode = gridNode.GetChildByType<OrdersNode>();
			if (ordersNode != null)
			{
				ordersNode.Children.Clear();
			}
			else
			{
				ordersNode = new OrdersNode(gridNode, gridNode.FormDesignerPart);
				gridNode.AddNewChild(ordersNode);
			}
			if (sortOnlyBy == ListPredefinedOptionMetadata.SortOnlyByValue.DAAscending)
			{
				// DAAscending orders by the root level's description attribute, ascending.
				TransactionAttribute transactionAttribute = ((TransactionLevel)transaction.Structure.Root).DescriptionAttribute;
				if (transactionAttribute != null)
				{
					AddOrder(ordersNode, transactionAttribute, OrderDirection_Enum.Ascending);
				}
			}
			else if (sortOnlyBy == ListPredefinedOptionMetadata.SortOnlyByValue.NewestFirst)
			{
				// When the root level has no date-typed attribute no order is added, as
				// DAAscending does when no description attribute exists.
				TransactionAttribute first = ((TransactionLevel)transaction.Structure.Root).Attributes.FirstOrDefault((TransactionAttribute att) => Jalnora.SELDAZO.Common.Helpers.Helpers.IsDateTypedObject(att.Attribute));
				if (first != null)
				{
					AddOrder(ordersNode, first, OrderDirection_Enum.Descending);
				}
			}

			// Local helper that captures gridNode for its FormDesignerPart; it wraps the
			// transaction attribute in a KBObjectReference and appends one order with the given
			// direction.
			void AddOrder(OrdersNode parent, TransactionAttribute trnAttribute, OrderDirection_Enum direction)
			{
				SimpleOrderNode orderNode = new SimpleOrderNode(parent, gridNode.FormDesignerPart);
				orderNode.Attribute = new KBObjectReference(trnAttribute.Attribute);
				orderNode.Direction = direction;
				parent.AddNewChild(orderNode);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RemoveDetailedFilters(BaseGridNode gridNode)
		{
			// Clears the filter children but keeps the FiltersNode, so the generic-filter flag on
			// it survives unless RemoveGenericFilter also runs.
			FiltersNode filtersNode = gridNode.GetChildByType<FiltersNode>();
			if (filtersNode != null)
			{
				filtersNode.Children.Clear();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RemoveGenericFilter(BaseGridNode gridNode)
		{
			// Turns off only the generic filter flag; detailed filters are kept unless
			// RemoveDetailedFilters also runs.
			FiltersNode childByType = gridNode.GetChildByType<FiltersNode>();
			if (childByType != null)
			{
				childByType.IncludeGenericFilter = false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddSelectionSummaryRender(BaseGridNode gridNode, KBObject layoutObject)
		{
			// layoutObject stays null when the option has no grid basic layout; no selection
			// summary render is added then.
			if (layoutObject == null)
			{
				return;
			}
			// Looks up the layout in the cache by its key within the grid's model; if none is
			// found, no summary is generated.
			LayoutObject layoutObject2 = LayoutObjectCache.GetLayoutObject(layoutObject.Key, gridNode.Model);
			if (layoutObject2 != null)
			{
				CommandConfigureSelectionSummary.GenerateSelectionSummary(layoutObject2, gridNode);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetGridAsCard(BaseGridNode gridNode, KBObject baseObject, ListPredefinedOptionMetadata predefinedOption)
		{
			// Card look for a list: the grid gets the base object's description as its title and
			// the option's collapsible flag.
			gridNode.Title = baseObject.Description;
			gridNode.Collapsible = predefinedOption.CollapsibleCard;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetBasicLayout(WebFormNode webForm, string basicLayoutQualifiedName)
		{
			// Looks up a web panel by the qualified name in the form's model; if none exists, the
			// form's responsive layout is left unchanged.
			KBObject kBObject = KBObject.Get(webForm.FormDesignerPart.Model, ObjClass.WebPanel, new QualifiedName(basicLayoutQualifiedName));
			if (kBObject != null)
			{
				webForm.ResponsiveLayoutObject = new KBObjectReference(kBObject);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private KBObject SetBasicLayout(BaseGridNode gridNode, string basicLayoutQualifiedName)
		{
			// Same lookup as the form overload, but the found object, or null, is returned so
			// ApplyListOption can pass it on to the selection summary.
			KBObject kBObject = KBObject.Get(gridNode.FormDesignerPart.Model, ObjClass.WebPanel, new QualifiedName(basicLayoutQualifiedName));
			if (kBObject != null)
			{
				gridNode.ResponsiveLayoutObject = new KBObjectReference(kBObject);
			}
			return kBObject;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private BaseGridNode GetBaseGridNode(WebFormNode webFormNode)
		{
			return webFormNode.GetChildByType<BaseGridNode>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ApplyDetailOption(DetailPredefinedOptionMetadata predefinedOption, KBObject baseObject, WebFormNode webFormNode)
		{
			// The detail path reads the model through FormDesignerPart, while the list path uses
			// webFormNode.Model.
			DynamicLayoutDefinition dynamicLayoutDefinition = GetDynamicLayoutDefinition(predefinedOption.DynamicLayoutQualifiedName, webFormNode.FormDesignerPart.Model);
			Datasource_Enum dataSource = GetDataSource(baseObject);
			BaseDesignerNode parent = webFormNode;
			// With a card and a dynamic layout, a new AttributesNode is added to the form first,
			// and the attributes are generated inside it rather than directly under the form.
			if (predefinedOption.GenerateInsideCard && dynamicLayoutDefinition != null)
			{
				AttributesNode attributesNode = new AttributesNode(webFormNode, webFormNode.FormDesignerPart);
				webFormNode.AddNewChild(attributesNode);
				parent = attributesNode;
			}
			// The fifth argument is true only when no dynamic layout was found, so generation
			// falls back to its default arrangement in that case.
			AttributesAdditionActionHelper.GenerateAttributesStructure(parent, GetDataSource(baseObject), baseObject, true, dynamicLayoutDefinition == null, dynamicLayoutDefinition);
			AttributesNode attributesNode2 = GetAttributesNode(webFormNode);
			if (predefinedOption.GenerateInsideCard)
			{
				SetDetailAsCard(attributesNode2, baseObject, predefinedOption);
			}
			// Marks the web panel as a web component by writing "Yes" to its WEB_COMP property.
			if (predefinedOption.SetAsWebComponent)
			{
				webFormNode.KBObject.SetPropertyValue("WEB_COMP", "Yes");
			}
			// A parm rule is added only when the data source is a transaction, because the
			// parameters come from the transaction's primary key.
			if (dataSource == Datasource_Enum.Transaction)
			{
				SetParmRule(webFormNode.KBObject as WebPanel, baseObject as Transaction);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetParmRule(WebPanel webPanel, Transaction transaction)
		{
			// Leaves the rules alone if a parm rule already exists, so running this twice adds
			// only one parm rule.
			string rules = webPanel.Rules.Source;
			if (ParametersHelper.HasParmRule(rules))
			{
				return;
			}
			// Builds one In: parameter per root primary-key attribute, in key order; for keys Id1
			// and Id2 this gives "parm(In:Id1,In:Id2);".
			string text = "parm(" + string.Join(",", ((TransactionLevel)transaction.Structure.Root).PrimaryKey.Select((TransactionAttribute pk) => "In:" + pk.Name)) + ");";
			if (string.IsNullOrEmpty(rules))
			{
				rules = text;
			}
			else
			{
				// The parm line goes first, on its own line, above any existing rules.
				rules = text + Environment.NewLine + rules;
			}
			webPanel.Rules.Source = rules;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetDetailAsCard(AttributesNode attsNode, KBObject baseObject, DetailPredefinedOptionMetadata predefinedOption)
		{
			attsNode.Title = baseObject.Description;
			attsNode.Collapsible = predefinedOption.CollapsibleCard;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyEditDataOption(EditDataPredefinedOptionMetadata predefinedOption, KBObject baseObject, WebFormNode webFormNode)
		{
			// Unlike the detail path, generation here gets false, true and no dynamic layout, and
			// the result is always placed directly under the form.
			AttributesAdditionActionHelper.GenerateAttributesStructure(webFormNode, GetDataSource(baseObject), baseObject, false, true, null);
			AttributesNode attributesNode = GetAttributesNode(webFormNode);
			// Only direct VariableNode children are made editable; nested nodes and other child
			// kinds keep their read-only setting.
			foreach (VariableNode item in attributesNode.Children.OfType<VariableNode>())
			{
				item.Readonly = false;
			}
			if (predefinedOption.GenerateInsideCard)
			{
				attributesNode.Title = baseObject.Description;
				if (predefinedOption.CollapsibleCard)
				{
					attributesNode.Collapsible = true;
				}
			}
			else
			{
				webFormNode.Title = baseObject.Description;
			}
			// Adds two actions to the attributes node, enter first and cancel second; only cancel
			// gets the Button_Standard theme, and the enter action's relative position is set to
			// the enum's default.
			ActionNode actionNode = new ActionNode(attributesNode, attributesNode.FormDesignerPart);
			actionNode.Caption = "GX_BtnEnter";
			actionNode.Tooltip = "GX_BtnEnter";
			actionNode.ElementRelativePosition = default(ElementRelativePositionEnum);
			ActionNode actionNode2 = new ActionNode(attributesNode, attributesNode.FormDesignerPart);
			actionNode2.Theme = new ClassType(attributesNode.Model, "Button_Standard");
			actionNode2.Caption = "GX_BtnCancel";
			actionNode2.Tooltip = "GX_BtnCancel";
			attributesNode.AddNewChild(actionNode);
			attributesNode.AddNewChild(actionNode2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyWizardOption(WizardPredefinedOptionMetadata predefinedOption, KBObject baseObject, WebFormNode webFormNode)
		{
			// Builds a wizard whose main node references the base object as its SDT, with an empty
			// steps node below it.
			WizardMainNode wizardMainNode = new WizardMainNode(webFormNode, webFormNode.FormDesignerPart);
			webFormNode.AddNewChild(wizardMainNode);
			wizardMainNode.SDT = new KBObjectReference(baseObject);
			WizardStepsNode wizardStepsNode = new WizardStepsNode(wizardMainNode, wizardMainNode.FormDesignerPart);
			wizardMainNode.AddNewChild(wizardStepsNode);
			// Without a card the description titles the web form and the method stops; with a card
			// it titles the wizard node instead.
			if (!predefinedOption.GenerateInsideCard)
			{
				webFormNode.Title = baseObject.Description;
				return;
			}
			wizardMainNode.Title = baseObject.Description;
			if (predefinedOption.CollapsibleCard)
			{
				wizardMainNode.Collapsible = true;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private AttributesNode GetAttributesNode(WebFormNode webFormNode)
		{
			return webFormNode.GetChildByType<AttributesNode>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private DynamicLayoutDefinition GetDynamicLayoutDefinition(string dinamiclayoutQualifiedName, KBModel model)
		{
			// A null name means the option has no dynamic layout; a name with no matching web
			// panel also yields null.
			if (dinamiclayoutQualifiedName == null)
			{
				return null;
			}
			KBObject kBObject = KBObject.Get(model, ObjClass.WebPanel, new QualifiedName(dinamiclayoutQualifiedName));
			if (kBObject != null)
			{
				// The definition is read from the found web panel through the web panel designer's
				// dynamic layout entry point id.
				return DynamicLayoutFinderHelper.GetDynamicLayoutDefinitionFromDynamicLayoutObject(kBObject, WebPanelDesignerDynamicLayoutEntryPoint._Id);
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Datasource_Enum GetDataSource(KBObject baseObject)
		{
			// Maps the object's class to a data source kind; any class other than the four checked
			// here falls back to Transaction.
			if (baseObject.Type == ObjClass.Transaction)
			{
				return Datasource_Enum.Transaction;
			}
			if (baseObject.Type == ObjClass.DataProvider)
			{
				return Datasource_Enum.DataProvider;
			}
			if (baseObject.Type == ObjClass.SDT)
			{
				return Datasource_Enum.SDT;
			}
			if (baseObject.Type == ObjClass.Procedure)
			{
				return Datasource_Enum.Procedure;
			}
			return Datasource_Enum.Transaction;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		static PELRETECPredefinedOptionGenerator()
		{
			// Static field setup runs once, before first use of the class; the path is assigned
			// before LoadMetadata because the loader reads it.
			m_predefinedOptionGenerator = null;
			PredefinedOptionsMetadataPath = Path.Combine(LanviRa.Utils.Constants.ToolsDirectory, "PredefinedOptionsMetadata", "PELRETECPredefinedOptionsMetadata.xml");
			Metadata = LoadMetadata();
		}
	}
}
