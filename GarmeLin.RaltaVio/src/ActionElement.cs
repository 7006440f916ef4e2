// An action of the prompt ("action": its standard Insert and Cancel
// and the user's), over 008's CommonAction, like its sibling in 009 and 011's ActionInComboElement: its values
// with their defaults, its arguments, the grid it is in.
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Item;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using ActivityType = Jalnora.SELDAZO.Common.PropertyDefinitions.StandardActivityType;

namespace GarmeLin.RaltaVio
{
	public class ActionElement : CommonAction, IRaltaVioInstanceElement, IK2BInstanceElement
	{
		private readonly ElementValues V = new ElementValues("Action");
		private ArgumentsElement m_Arguments;

		public ActionElement() { }

		public ActionElement(string name)
		{
			Name = name;
		}

		public ActionsElement Parent { get; internal set; }
		public RaltaVioInstance Instance => Parent.Instance;
		IK2BInstance IK2BInstanceElement.Instance => ((IK2BInstanceElement)Parent)?.Instance;
		public TData GetInstance<TData>() where TData : class => Instance as TData;
		IRaltaVioInstanceElement IRaltaVioInstanceElement.Parent => Parent;
		IK2BInstanceElement IK2BInstanceElement.Parent => Parent;
		IRaltaVioInstanceElement IRaltaVioInstanceElement.Clone() => Clone();
		IK2BInstanceElement IK2BInstanceElement.Clone() => Clone();
		public string InternalPath => V.InternalPath;

		public string Name { get => V.Get("name", ""); set => V.Set("name", value); }
		public KBObject Gxobject { get => V.GetObject<KBObject>("gxobject", Parent?.Instance.Model); set => V.SetObject("gxobject", value); }
		public string Caption { get => V.Get("caption", ""); set => V.Set("caption", value); }
		public Image Image { get => V.GetObject<Image>("image", Parent?.Instance.Model); set => V.SetObject("image", value); }
		public Image DisabledImage { get => V.GetObject<Image>("disabledImage", Parent?.Instance.Model); set => V.SetObject("disabledImage", value); }
		public string Condition { get => V.Get("condition", ""); set => V.Set("condition", value); }
		public string Tooltip { get => V.Get("tooltip", ""); set => V.Set("tooltip", value); }
		public string AlternateText { get => V.Get("alternateText", ""); set => V.Set("alternateText", value); }
		public string Target { get => V.Get("target", "Standard"); set => V.Set("target", value); }
		public string ButtonClass { get => V.Get("buttonClass", ""); set => V.Set("buttonClass", value); }
		public string Layout { get => V.Get("layout", "Top"); set => V.Set("layout", value); }
		public string EventBeginCode { get => V.Get("eventBeginCode", ""); set => V.Set("eventBeginCode", value); }
		public string ActivityName { get => V.Get("activityName", ""); set => V.Set("activityName", value); }
		public string TransactionName { get => V.Get("transactionName", ""); set => V.Set("transactionName", value); }
		public string EntityName { get => V.Get("entityName", ""); set => V.Set("entityName", value); }
		public ActivityType StandardActivityType { get => V.Get("standardActivityType", ActivityType.None); set => V.Set("standardActivityType", value); }
		public bool ShowInExtraSmall { get => V.Get("showInExtraSmall", true); set => V.Set("showInExtraSmall", value); }
		public bool ShowInSmall { get => V.Get("showInSmall", true); set => V.Set("showInSmall", value); }
		public bool ShowInMedium { get => V.Get("showInMedium", true); set => V.Set("showInMedium", value); }
		public bool ShowInLarge { get => V.Get("showInLarge", true); set => V.Set("showInLarge", value); }

		public ArgumentsElement Arguments
		{
			get => m_Arguments;
			set { m_Arguments = value; if (value != null) value.Parent = this; }
		}

		public override string ItemName { get => Name; set => Name = value; }
		public override KBObject ItemGxobject { get => Gxobject; set => Gxobject = value; }
		public override IPropertyBag ItemProperties => V.Properties;
		public override string GetCondition() => Condition;
		public override bool IsInStandardGrid() => GetLayout() == "InGrid" && Parent?.Parent?.Attributes != null;
		public override bool GetHasSecurity() => StandardActivityType != ActivityType.None;
		public override string GetActivityName() => ActivityName;
		public override string GetCaption() => Caption;
		public override string GetTooltip() => Tooltip;
		public override string GetRowSelection() => GetLayout() == "InGrid" ? "None" : V.Get("rowSelection", "None");
		public override bool GetShowActionOnlyIfAvailable() => V.Get("showActionOnlyIfAvailable", false) && SELDAZOGeneralSettings.Get(Instance.Model).GetSmoothUXValue() == "SMOOTH";
		public override bool GetEventAlreadyDefined() => EventAlreadyDefined;
		public override bool GetEventNameSet() => EventNameSet;
		public override string GetRowSelectionScope() => V.Get("rowSelectionScope", "OnlyVisibleRows");
		public override bool ShouldGenerateRowSelectionDeprecatedCode() => false;
		public override bool GetErrorNotSelectedLines() => V.Get("errorNotSelectedLines", true);
		public override string GetErrorMessage() => V.Get("errorMessage", "<default>");
		public override bool GetIsStandardSecurityActivity() => Instance.IsStandardSecurityActivity(Name);
		public override string GetEntitySecurityName() => EntityName;
		public override string GetRelatedTransactionName() => TransactionName;
		public override string SecurityActivityType => StandardActivityType.ToString();
		public override string GetTarget() => Target;
		public override bool GetPopUpAutoresize() => V.Get("popUpAutoresize", false);
		public override string GetPopUpWidth() => V.Get("popUpWidth", "<default>");
		public override string GetPopUpHeight() => V.Get("popUpHeight", "<default>");
		public override bool GetRefreshGrid() => V.Get("refreshGrid", false);
		public override bool GetGlobalRefresh() => false;
		public override string GetEventBeginCode() => EventBeginCode;
		public override string GetEventEndCode() => V.Get("eventEndCode", "");
		public override IEnumerable<IGenericGridItem> GetAssociatedGridAttributes() => Parent.GetAssociatedGridAttributes();
		public override bool GetShowInExtraSmall() => ShowInExtraSmall;
		public override bool GetShowInSmall() => ShowInSmall;
		public override bool GetShowInMedium() => ShowInMedium;
		public override bool GetShowInLarge() => ShowInLarge;
		public override string GetAlternateText() => AlternateText;
		public override string GetLayout() => Layout;
		public override Image GetImage() => Image;
		public override string GetImageName() => Image?.Name;
		public override Image GetDisabledImage() => DisabledImage;
		public override string GetDisabledImageName() => DisabledImage?.Name;
		public override string GetImageClass() => V.Get("imageClass", "");
		public override string GetButtonClass() => ButtonClass;
		public override bool GetConfirm() => V.Get("confirm", false);
		public override string GetConfirmMessage() => V.Get("confirmMessage", "");
		public override int GetColumnWidth() => V.Get("columnWidth", 0);
		public override bool GetClearSelectionAfterActionExecution() => V.Get("clearSelectionAfterActionExecution", false);
		public override CommonArguments GetArguments() => Arguments;
		public override Transaction GetConditionContextTransaction() => null;
		public override IK2BInstance GetK2BInstance() => Instance;
		public override bool IsInGridWithoutBaseTable() => Parent?.Parent?.ShouldGenerateGridWithoutBaseTable() ?? false;
		public override string GetMoveToOverflowMenu() => V.Get("moveToOverflowMenu", "");
		public override CommonActionGroup GetActionGroup() => null;

		internal void LoadFrom(PatternInstanceElement element)
		{
			V.LoadFrom(element, this);
			Arguments = null;
			foreach (PatternInstanceElement child in element.Children.Where(c => c.Name == "arguments"))
			{
				Arguments = new ArgumentsElement();
				Arguments.LoadFrom(child);
			}
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			V.SaveTo(element, this);
			Arguments?.SaveTo(element.Children.AddNewElement("arguments"));
		}

		public ActionElement Clone()
		{
			ActionElement clone = new ActionElement { Arguments = Arguments?.Clone(), EventName = EventName, EventNameSet = EventNameSet, EventAlreadyDefined = EventAlreadyDefined, ObjectName = ObjectName, ModuleName = ModuleName };
			V.CopyTo(clone.V);
			return clone;
		}

		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;
			RaltaVioInstance.ParseChildPath(path[0], out string childName, out int index);
			path.RemoveAt(0);
			if (childName == "arguments")
				return Arguments?.GetElement(path);
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, GetType()));
		}

		public override string ToString() => Name;
	}
}
