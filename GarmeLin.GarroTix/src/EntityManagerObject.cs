/*
 * Builds a web panel object for an entity manager element by handing the element's variables,
 * events and rules to the base WebObject. It then adds the generated variable definitions, start
 * and refresh code, hidden form items and tab markup. DefineVariables is the main path. It fills
 * one shared dictionary with fixed-data and form-section variables, tab option structures,
 * conditional-tab flags, lazy-loading and dynamic-title variables, layout variables, and comment
 * or subscription variables. Most properties forward to the held element or its instance settings.
 * Layout work goes either to the responsive helper or to the classic one, depending on whether the
 * instance generates responsive output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.Helpers.Arg_Par;
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;
using GarmeLin.SELDAZO.Common.Item;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using GarmeLin.GarroTix.Helpers.ObjectLayoutHelper;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.ElementInterfaces.IItem;
using Artech.Common.Properties;
using Strings = LanviRa.Utils.Helpers.Strings;
using WebForm = Artech.Genexus.Common.Helpers.WebForm;
using Variables = Artech.Genexus.Common.Helpers.Variables;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Implements IReplaceObjectLayoutObject by exposing both layout helpers: the classic one
	/// through ObjectLayoutHelper and the responsive one through AbstractWebFormLayoutHelper.
	/// </summary>
	public class EntityManagerObject : WebObject, IReplaceObjectLayoutObject
	{
		public const string BackToWorkWithAction = "BackToWorkWith";

		/// <summary>
		/// Set once in the constructor; every override below reads from it, directly or through the
		/// EntityManagerElement and EntityManager properties.
		/// </summary>
		private readonly EntityManagerElement _entityManagerElement;
		
		public EntityManagerElement EntityManagerElement
		{
			get { return _entityManagerElement; }
		}

		public EntityManagerObject(KBModel model, EntityManagerElement entityManagerElement)
			: base(model, entityManagerElement, 
			         entityManagerElement.Variables, 
			         entityManagerElement.Events,
			         entityManagerElement.Rules)
		{
			_entityManagerElement = entityManagerElement;
		}

		/// <summary>
		/// Returns the same element as EntityManagerElement.
		/// </summary>
		public EntityManagerElement EntityManager
		{
			get { return EntityManagerElement; }
		}

		/// <summary>
		/// Base definitions go in first and the element's own DefineVariables runs last, so every
		/// entry passes through Helper.AddVariable on the same dictionary in this order.
		/// </summary>
		protected override void DefineVariables(IDictionary<string, string> varDefinitions)
		{
			base.DefineVariables(varDefinitions);
			if (EntityManagerElement.FixedData != null)
				EntityManagerElement.FixedData.Attributes.DefineVariables(varDefinitions);

			if (EntityManagerElement.FormSection!=null)
			      EntityManagerElement.FormSection.DefineVaribles(varDefinitions);
			
			// The contextual help list variables are only needed when the hidden help control is
			// emitted, so this uses the same test as FormHiddenBottomItems.
			if(ShouldGenerateContextualHelpUserControl())
			{
			Helper.AddVariable(varDefinitions, ContextHelpControlsListPartKey,
			                   Variables.Sdt(
			                   	ContextHelpControlsListPartKey, "K2BControlsList"));

			Helper.AddVariable(varDefinitions, "ControlsListItem", Variables.Sdt("ControlsListItem", "K2BControlsList.ControlsListItem"));
}
			
			Helper.AddVariable(varDefinitions, "TrnContext", Variables.Sdt("TrnContext", "K2BTrnContext"));
			
			// Index is a 4-digit numeric, defined only when at least one tab is conditional.
			if (EntityManagerElement.Components.ContainsConditionalTabs())
			{
				Helper.AddVariable(varDefinitions, "Index", Variables.Basic("Index", "Index", eDBType.NUMERIC, 4));
			}

			// The flag alone is not enough: the parent must also have at least one work-with, the
			// same guard ItemsStartCode uses before reading WorkWith.
			if (EntityManager.BackToWorkWith && EntityManager.Parent.WorkWiths.Count > 0)
			{
				EntityManager.WorkWith.ArgumentsHelper.DefineVariables(varDefinitions);
			}

			foreach (var userDefinedElement in EntityManagerElement.Components.GetComponents().OfType<UserDefinedElement>())
			{
			    if(userDefinedElement.Arguments!=null)
			    {
			    	foreach (var argument in userDefinedElement.Arguments.Arguments)
					{
						// Each argument value is looked up as an attribute name in the model. When
						// such an attribute exists, a variable named UD plus that value is typed
						// from it, so an argument CustomerId gives UDCustomerId. Values that match
						// no attribute are skipped.
						var att = Artech.Genexus.Common.Objects.Attribute.Get(EntityManagerElement.Instance.Model, argument.Value);
						if(att!=null)
						{
							Helper.AddVariable(varDefinitions, "UD"+argument.Value, Variables.BasedOnAttribute("UD"+argument.Value, att));
						}
					}
			    }
			}

			// The tab option variables are defined unconditionally, even for a manager with no
			// tabs.
			Helper.AddVariable(varDefinitions, "Tabs", Variables.Sdt("Tabs", "K2BTabOptions"));
			Helper.AddVariable(varDefinitions, "Tab", Variables.Sdt("Tab", "K2BTabOptions." + "K2BTabOptionsItem"));
			Helper.AddVariable(varDefinitions, "NextTab", Variables.Sdt("NextTab", "K2BTabOptions." + "K2BTabOptionsItem"));
			Helper.AddVariable(varDefinitions, "CurrentTab", Variables.Sdt("CurrentTab", "K2BTabOptions." + "K2BTabOptionsItem"));
			Helper.AddVariable(varDefinitions, "CurrentUrl", Variables.BasedOnDomain("CurrentUrl", "Url, GeneXus"));

			// SelectedTabCode, 20 characters long, is added only when the instance's web form
			// defaults equal this exact string.
			if (EntityManager.Instance.WebFormDefaults == "Responsive Web Design")
			{
				Helper.AddVariable(varDefinitions, "SelectedTabCode", Variables.Basic("SelectedTabCode", LanviRa.Utils.Variables.DefaultDescription, eDBType.CHARACTER, 20));
			}

			// A boolean general setting read from the model decides whether the message queue
			// variables are needed.
			if (SELDAZOGeneralSettings.Get(_IGarroTixInstanceElement.Instance.Model).GetPropertyValue<bool>("GenerateMessageQueueDisplayCode"))
			{
				Helper.AddVariable(varDefinitions, "Messages", Variables.Sdt("Messages", "Messages, GeneXus.Common"));
				Helper.AddVariable(varDefinitions, "Message", Variables.Sdt("Message", "Messages.Message, GeneXus.Common"));
			}
			Helper.AddVariable(varDefinitions, StandardVariables.HttpRequest);


			// Each conditional subordinated component gets a boolean flag variable. Its name and
			// description both come from GetConditionFlagVariableName.
			foreach (AbstractComponentElement conditionalTab in EntityManagerElement.SubordinatedComponents().Where((c) => c.IsConditional))
			{
				Helper.AddVariable(varDefinitions, conditionalTab.GetConditionFlagVariableName(), Variables.Basic(conditionalTab.GetConditionFlagVariableName(), conditionalTab.GetConditionFlagVariableName(), eDBType.BOOLEAN));
			}

			// When UI generation is decided per component, this block defines the
			// available-components collection, the next component code and the related transaction
			// name (each 20 characters), then the lazy-loading variables.
			if (EntityManagerElement.GetComponentsUIGenerationEffectiveValue() == "DefinedInComponents")
			{
				
				var dic = new Dictionary<string,object>();
				dic["AttCollection"] = true;
				Helper.AddVariable(varDefinitions, EntityManagerElement.GetAvailableComponentsVariableName(),
				                   Variables.Basic(EntityManagerElement.GetAvailableComponentsVariableName(), EntityManagerElement.GetAvailableComponentsVariableName(), eDBType.CHARACTER, 20, null, null, dic));

				Helper.AddVariable(varDefinitions, EntityManagerElement.GetNextComponentCodeVariableName(),
								   Variables.Basic(EntityManagerElement.GetNextComponentCodeVariableName(), LanviRa.Utils.Variables.DefaultDescription, eDBType.CHARACTER, 20));
								   

				Helper.AddVariable(varDefinitions, EntityManagerElement.GetRelatedTransactionNameVariableName(),
				                   Variables.Basic(EntityManagerElement.GetRelatedTransactionNameVariableName(), LanviRa.Utils.Variables.DefaultDescription, eDBType.CHARACTER, 20));


				EntityManagerElement.Components.DefineVariablesForComponentsLazyLoading(varDefinitions);
			}

			EntityManagerElement.Components.DefineVariablesForComponentsDynamicTitle(varDefinitions);

			// The same responsive/classic switch decides which singleton supplies the layout
			// variables.
			if (EntityManagerElement.Instance.IsGeneratingResponsive)
				ResponsiveEntityManagerObjectLayoutHelper.GetInstance().DefineLayoutVariables(varDefinitions, EntityManagerElement.Instance, this);
			else
				EntityManagerObjectLayoutHelper.GetInstance().DefineLayoutVariables(varDefinitions, EntityManagerElement.Instance, this);

			// Activity log variables are defined only for the Generation value. Each one is an SDT
			// named by its name without ampersand and typed by its datatype.
			if (ActivityLogValue == ActivityLogValue.Generation)
			{
				foreach (var actLogVar in ActivityLog.Variables())
				{
					Helper.AddVariable(varDefinitions, actLogVar.NameNoAmp, Variables.Sdt(actLogVar.NameNoAmp, actLogVar.Datatype));
				}
			}

			DefineVariablesForCommentView(varDefinitions);
			DefineVariablesForEntityManagerRefreshGlobalEvent(varDefinitions);

			EntityManager.DefineVariables(varDefinitions);
		}
		
		/// <summary>
		/// Both global refresh event variables, the entity manager name and the component name, are
		/// based on the ObjectName domain looked up in the model.
		/// </summary>
		private void DefineVariablesForEntityManagerRefreshGlobalEvent (IDictionary<string, string> varDefinitions)
		{
			Helper.AddVariable (varDefinitions, EntityManagerElement.GlobalEventEntityManagerNameVariableName,
				Variables.BasedOnDomain (EntityManagerElement.GlobalEventEntityManagerNameVariableName, Domain.Get (EntityManagerElement.Instance.Model, new QualifiedName ("GeneXus.ObjectName"))));
			Helper.AddVariable (varDefinitions, EntityManagerElement.GlobalEventComponentNameVariableName,
				Variables.BasedOnDomain (EntityManagerElement.GlobalEventComponentNameVariableName, Domain.Get (EntityManagerElement.Instance.Model, new QualifiedName ("GeneXus.ObjectName"))));
		}

		/// <summary>
		/// Adds nothing unless user comments or event subscription is enabled.
		/// </summary>
		private void DefineVariablesForCommentView (IDictionary<string, string> varDefinitions)
		{
			if(!EntityManagerElement.GetEffectiveAllowUserCommentsValue() && !EntityManagerElement.GetEffectiveAllowEventSubscriptionValue()) return;

			// The reference-key collection is needed only for a composite primary key; a key of
			// one attribute skips it.
			if (EntityManagerElement.RelatedTransaction.Structure.Root.PrimaryKey.Count > 1)
			{
				var dic = new Dictionary<string,object>();
				dic["AttCollection"] = true;
				Helper.AddVariable(varDefinitions, EntityManagerElement.GetRefKeyCollectionVariableName(),
					Variables.Basic(EntityManagerElement.GetRefKeyCollectionVariableName(), LanviRa.Utils.Variables.DefaultDescription, eDBType.CHARACTER, 50, null, null, dic));


			}
			// Only comments need the thread id (large-id domain), the notification info SDT, a
			// 50-character message collection and a 2000-character entity description.
			if (EntityManagerElement.GetEffectiveAllowUserCommentsValue ()) 
			{
				Helper.AddVariable (varDefinitions, EntityManagerElement.GetCommentThreadIdVariableName (),
					Variables.BasedOnDomain (EntityManagerElement.GetCommentThreadIdVariableName (),
						Domain.Get (EntityManagerElement.Instance.Model, new QualifiedName ("LanviRa.K2BT_LargeId"))));
				Helper.AddVariable (varDefinitions, EntityManagerElement.GetNotificationInfoVariableName (),
					Variables.Sdt (EntityManagerElement.GetNotificationInfoVariableName (),
						SDT.Get (EntityManagerElement.Instance.Model, new QualifiedName ("GeneXus.Server.NotificationInfo"))));

				var dic = new Dictionary<string,object>();
				dic["AttCollection"] = true;
				Helper.AddVariable (varDefinitions, EntityManagerElement.GetMessageCollectionVariableName(),
					Variables.Basic(EntityManagerElement.GetMessageCollectionVariableName(), LanviRa.Utils.Variables.DefaultDescription, eDBType.CHARACTER, 50, null, null, dic));

				Helper.AddVariable (varDefinitions, EntityManagerElement.GetEntityDescriptionVariableName (),
					Variables.Basic (EntityManagerElement.GetEntityDescriptionVariableName (), LanviRa.Utils.Variables.DefaultDescription, eDBType.CHARACTER, 2000));
			}
		}

		public override string GeneratedObjectName 
		{
			get { return EntityManagerElement.ObjectName; }
		}

		public override ActivityLogValue ActivityLogValue 
		{
			get { return EntityManagerElement.ActivityLogValue; }
		}

		public override ActivityLogDefaultItems ActivityLogDefaultItems 
		{
			get { return EntityManagerElement.ActivityLogDefaultItems; }
		}

		public override ActivityLogItemsCollection ActivityLogItemsCollection 
		{
			get { return EntityManagerElement.ActivityLogItemsCollection; }
		}

		public override string ActivityLogClass 
		{
			get { return EntityManagerElement.ActivityLogClass; }
		}

		/// <summary>
		/// Requires the entity manager theme element to implement ITitleTheme, because the as-cast
		/// yields null otherwise.
		/// </summary>
		public string FormPutWebPanelTitle
		{
			get { return WebForm.TextBlock("K2BPgmDesc", (SettingsThemeElement as ITitleTheme).Title,  EntityManager.Description); }
		}

		/// <summary>
		/// Same title as FormPutWebPanelTitle, built for the abstract layout with the label hidden
		/// through labelPosition none.
		/// </summary>
		public string AbstractFormPutWebPanelTitle
		{
			get 
			{ 
				var props = new Dictionary<string, object>();
				props["labelPosition"] = "none";
				return WebLayoutHelper.TextBlock("K2BPgmDesc", (SettingsThemeElement as ITitleTheme).Title,  EntityManager.Description, props); 
			}
		}

		/// <summary>
		/// Order matters: the back caption line comes first, then the element's start code, then
		/// the base start code.
		/// </summary>
		public override string  ItemsStartCode ()
		{
			var sb = new StringBuilder();

			// Emits a format call whose pattern is the configured caption and whose argument is
			// the delimited work-with description, so a %1 in the caption receives that
			// description.
			if (_entityManagerElement.BackToWorkWith && _entityManagerElement.Parent.WorkWiths.Count > 0)
			    sb.AppendLine("BackToWorkWith.Caption = format(\"" + _entityManagerElement.BackToWorkWithCaption + "\", " + Strings.DelimitText(_entityManagerElement.WorkWith.Description) + ")");
				
			EntityManagerElement.ItemsStartCode(sb);
			sb.Append(base.ItemsStartCode());
			return sb.ToString();
		}

		/// <summary>
		/// Only the element contributes here; unlike ItemsStartCode, no base code is appended.
		/// </summary>
		public override string ItemsRefreshCode()
		{
			var sb = new StringBuilder();

			EntityManagerElement.ItemsRefreshCode(sb);

			return sb.ToString();
		}
		protected override void DefineParametersConditions(IBaseCollection<string> conditions)
		{
		    EntityManagerElement.ParametersHelper.defineParametersCondition(conditions);
		}

		public override BaseParameters ParametersHelper { get { return EntityManagerElement.ParametersHelper; } }
		public override BaseArguments ArgumentsHelper { get { return EntityManagerElement.ArgumentsHelper; } }

		public override ISettingsThemeElement SettingsThemeElement { get { return EntityManagerElement.Instance.Settings.Theme.EntityManager; } }

		/// <summary>
		/// Classic layout helper singleton; the responsive singleton below serves the abstract web
		/// form.
		/// </summary>
		public BaseObjectLayoutHelper ObjectLayoutHelper { get { return EntityManagerObjectLayoutHelper.GetInstance(); } }
		public BaseObjectLayoutHelper AbstractWebFormLayoutHelper { get { return ResponsiveEntityManagerObjectLayoutHelper.GetInstance(); } }

		/// <summary>
		/// Emits the contextual help control when needed, then the HTML of every hidden item in the
		/// fixed data, skipping the first row.
		/// </summary>
		public override void FormHiddenBottomItems(StringBuilder sb)
		{
			if (ShouldGenerateContextualHelpUserControl())
				sb.Append(WebFormHelper.ContextualHelpUserControl());
			
			if (EntityManagerElement.FixedData != null)
			{
				// Only instance elements are considered. A relative-position item is emitted if it
				// is hidden, while a container has each of its hidden inner items emitted. Each
				// emission uses an empty properties dictionary.
				foreach (var item in EntityManagerElement.FixedData.GetRemovingFirstRow().OfType<IGarroTixInstanceElement>())
				{
					if (item is IElementRelativePositionItem)
					{
						var elem = item as IElementRelativePositionItem;
						if ((elem!=null) && !elem.GetVisible())
							sb.AppendLine(elem.HtmlValue(new Dictionary<string, object>()));
					}
					else if(item is IItemContainer)
					{
						foreach (var innerItem in (item as IItemContainer).GetIItems())
							if (!innerItem.GetVisible())
								sb.AppendLine(innerItem.HtmlValue(new Dictionary<string, object>()));
					}
				}
			}
		}
		
		/// <summary>
		/// Produces one tab page per subordinated component. Each page holds a one-cell responsive
		/// table named by the component code plus Table, and that cell contains the component's web
		/// component control.
		/// </summary>
		internal string GetTabsAbstractForm()
				{
					var sb = new StringBuilder();
					var properties = new Dictionary<string, object>();
					// Enables history management on the tab control.
					properties["historyManagement"] = true;
					
					sb.Append(WebLayoutHelper.BeginTab(EntityManager.GetTabsControlName(), null ,properties));
					foreach (AbstractComponentElement commonTab in EntityManager.SubordinatedComponents())
					{
						sb.Append(WebLayoutHelper.BeginTabPage(commonTab.GetCode(), commonTab.GetDescription()));
						
						sb.Append(WebLayoutHelper.BeginResponsiveTable(null, commonTab.GetCode() + "Table"));
						sb.Append(WebLayoutHelper.BeginTableRow());
						sb.Append(WebLayoutHelper.BeginTableCell());
						
						sb.Append(WebLayoutHelper.WebComponent(commonTab.GetComponentWCControlName(), string.Empty));
						
						sb.Append(WebLayoutHelper.EndTableCell());
						sb.Append(WebLayoutHelper.EndTableRow());
						sb.Append(WebLayoutHelper.EndResponsiveTable());
						
						sb.Append(WebLayoutHelper.EndTabPage());
					}
					
					sb.Append(WebLayoutHelper.EndTab());
					return sb.ToString();
				}
		
		/// <summary>
		/// Yields the fixed-data separators first, then those of every form-section attribute
		/// section in order; either part is skipped when absent.
		/// </summary>
		public override IEnumerable<CommonLineSeparator> GetLineSeparators()
		{
			if (EntityManager.FixedData != null && EntityManager.FixedData.Attributes != null)
			{
				foreach (var item in EntityManager.FixedData.Attributes.GetLineSeparators())
				{	yield return item;	}
			}
			if (EntityManager.FormSection != null)
			{
				foreach (var item in EntityManager.FormSection.AttributesSections.SelectMany(att => att.Attributes.GetLineSeparators()))
				{	yield return item;	}
			}
		}
		
		/// <summary>
		/// Any null link in the chain counts as empty. Union also drops duplicates by default
		/// equality, so a variable present in both the form section and the fixed data appears
		/// once.
		/// </summary>
		public override IEnumerable<IDataItemWithControlInfo> GetDataItemWithControlInfo()
		{
			return (EntityManagerElement.FormSection?.AttributesSections?.SelectMany(a => a.Attributes?.GetVariables() ?? Enumerable.Empty<CommonVariableInFormSection>()) ?? Enumerable.Empty<CommonVariableInFormSection>()).Union(EntityManagerElement.FixedData?.Attributes?.GetVariables() ?? Enumerable.Empty<CommonVariableInFormSection>());
		}
		
		/// <summary>
		/// Same query as GetDataItemWithControlInfo, exposed as items with pills.
		/// </summary>
		public override IEnumerable<Jalnora.SELDAZO.Common.Helpers.IDataItemWithPills> GetDataItemWithPills()
		{
			return (EntityManagerElement.FormSection?.AttributesSections?.SelectMany(a => a.Attributes?.GetVariables() ?? Enumerable.Empty<CommonVariableInFormSection>()) ?? Enumerable.Empty<CommonVariableInFormSection>()).Union(EntityManagerElement.FixedData?.Attributes?.GetVariables() ?? Enumerable.Empty<CommonVariableInFormSection>());
		}
		
		/// <summary>
		/// True only for non-responsive generation, and only when the fixed-data attributes or the
		/// form section has contextual help.
		/// </summary>
		internal bool ShouldGenerateContextualHelpUserControl()
		{
			return !IGarroTixInstanceElement.Instance.IsGeneratingResponsive && (
				(EntityManagerElement.FixedData != null && EntityManagerElement.FixedData.Attributes.HasContextualHelp) ||
				(EntityManagerElement.FormSection != null && EntityManagerElement.FormSection.HasContextualHelp)
			);
		}

		/// <summary>
		/// Runs AppendInitializationCode on a fresh builder and returns its text.
		/// </summary>
		public string GetInitializationCode()
		{
			var sb = new StringBuilder();
			AppendInitializationCode(sb);
			return sb.ToString();
		}
		
		/// <summary>
		/// Delegates to the element, as does ShouldGenerateTabbedView.
		/// </summary>
		public WebPanel TabbedView()
        {
			return EntityManager.GetTabbedViewObject();
        }
		
		public bool ShouldGenerateTabbedView()
        {
        	return EntityManager.ShouldGenerateTabbedView();
        }
	}
}
