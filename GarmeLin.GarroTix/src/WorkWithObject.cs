/*
 * Adapts a work-with element to the shared grid-object generation in BaseGridObject, with a title
 * bar, its caption and the WorkWith theme. Beyond the base behaviour it handles the element's
 * fixed data. Fixed-data attributes are copied into variables carrying the FixedDataWW suffix,
 * which both DefineVariables and ItemsStartCode use, and they are added to the data items exposed
 * for control info and pills.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LanviRa.Utils;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;
using GarmeLin.SELDAZO.Common.Item;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using GarmeLin.GarroTix.Helpers.ObjectLayoutHelper;
using Variables = Artech.Genexus.Common.Helpers.Variables;

namespace GarmeLin.GarroTix
{
	public class WorkWithObject : BaseGridObject, IReplaceObjectLayoutObject
	{
		/// <summary>
		/// Shared by DefineVariables and ItemsStartCode so the defined variables and the generated
		/// assignments use the same names.
		/// </summary>
		public const string FixedDataAttAsVariableSuffix = "_FixedDataWW";
		readonly WorkWithElement _workWithElement;

		public WorkWithObject(KBModel model, WorkWithElement workWithElement) : base(model, workWithElement)
		{
			_workWithElement = workWithElement;
		}

		public WorkWithElement WorkWithElement
		{
			get { return _workWithElement; }
		}

		public override bool HasTitleBar
		{
			get { return true; }
		}

		public override string NoItemSelectedCaption
		{
			get { return WorkWithElement.Modes.NoItemSelectedCaption; }
		}

		public override string FormCaption
		{
			get { return WorkWithElement.Caption; }
		}

		/// <summary>
		/// Base definitions come first, then the fixed-data attribute variables. Contextual-help
		/// SDTs are added when the filter, form section or fixed data has contextual help. Then
		/// come the responsive or classic layout variables and finally the element's own variables.
		/// </summary>
		protected override void DefineVariables(IDictionary<string, string> varDefinitions)
		{
			base.DefineVariables(varDefinitions);
			
			WorkWithElement.FixedData?.DefineVariablesAttAsVars(FixedDataAttAsVariableSuffix, varDefinitions);

		    if ((WorkWithElement.Filter != null && WorkWithElement.Filter.HasContextualHelp)
				|| (WorkWithElement.FormSection != null && WorkWithElement.FormSection.HasContextualHelp)
                || (WorkWithElement.FixedData != null && WorkWithElement.FixedData.Attributes.HasContextualHelp))
			{
				Helper.AddVariable(varDefinitions, ContextHelpControlsListPartKey, Variables.Sdt(ContextHelpControlsListPartKey, "K2BControlsList"));
				Helper.AddVariable(varDefinitions, "ControlsListItem", Variables.Sdt("ControlsListItem", "K2BControlsList.ControlsListItem"));
			}

			if(WorkWithElement.Instance.IsGeneratingResponsive)
			{
				AbstractWebFormLayoutHelper.DefineLayoutVariables(varDefinitions,WorkWithElement.Instance,this);
			}else
			{
				ObjectLayoutHelper.DefineLayoutVariables(varDefinitions,WorkWithElement.Instance,this);
			}

			WorkWithElement.DefineVariables(varDefinitions);
		}

		public override string ItemsStartCode()
		{
			StringBuilder sb = new StringBuilder();
			WorkWithElement.Filter?.ItemsStartCode(sb);
			WorkWithElement.Attributes?.ItemsStartCode(sb);
			WorkWithElement.Variables?.ItemsStartCode(sb);
			WorkWithElement.FormSection?.ItemsStartCode(sb);
			if (WorkWithElement.FixedData != null)
			{
				WorkWithElement.FixedData.Attributes.ItemsStartCode(sb);

				// Stays true until the first non-variable attribute opens the single For Each
				// block, which filters by the parameters' where condition when there is one.
				// Fixed-data variables never open the block.
				bool doneForEach = true;
				foreach (IElementRelativePositionItem i in WorkWithElement.FixedData.Attributes.GetIItems())
				{
					if (!i.GetIsVariable())
					{
						if (doneForEach)
						{
							doneForEach = false;
							sb.AppendLine("For Each");
							string filterTest = ParametersHelper.WhereCondition();
							if (!string.IsNullOrEmpty(filterTest))
							{
								sb.AppendLine(filterTest);
							}
						}

						// Format slots: base name, then type-info name, then suffix; an attribute
						// whose base and type-info names are both Price yields a tab and
						// "&Price_FixedDataWW = Price".
						sb.AppendLine(string.Format("\t&{0}{2} = {1}", i.GetBaseItemName(),
							i.GetTypeInfo().Name, FixedDataAttAsVariableSuffix));
					}
				}

				// The block is closed only if it was opened; the exit makes the loop stop after
				// its first pass.
				if (!doneForEach)
				{
					sb.AppendLine("\texit");
					sb.AppendLine("EndFor");
				}

				// Hidden fixed-data items are hidden at start: attributes through their suffixed
				// variable, variables by their own name.
				if (WorkWithElement.FixedData.Attributes != null)
				{
					foreach (IElementRelativePositionItem i in WorkWithElement.FixedData.GetAttributes().GetIItems())
					{
						if (!i.GetVisible())
						{
							if (!i.GetIsVariable())
							{
								sb.AppendLine(string.Format("&{1}{0}.Visible = False", FixedDataAttAsVariableSuffix, i.GetBaseItemName()));
							}
							else
							{
								sb.AppendLine(string.Format("{0}.Visible = False", i.GetBaseItemName()));
							}
						}
					}
				}
			}

			// The element's own start code and then the base class's code follow the fixed-data
			// code.
			WorkWithElement.ItemsStartCode(sb);
			sb.Append(base.ItemsStartCode());

			return sb.ToString();
		}

		public override string ItemsRefreshCode()
		{
			StringBuilder sb = new StringBuilder();
			WorkWithElement.ItemsRefreshCode(sb);
			return sb.ToString();
		}

		public override ISettingsThemeElement SettingsThemeElement
		{
			get
			{
				return IGridElement.Instance.Settings.Theme.WorkWith;
			}
		}

		public override BaseObjectLayoutHelper ObjectLayoutHelper => IGridElement.EditMode == "Master Detail" ? WorkWithTwoPaneLayoutObjectHelper.GetInstance() : WorkWithObjectLayoutHelper.GetInstance();
        public override BaseObjectLayoutHelper AbstractWebFormLayoutHelper => IGridElement.EditMode == "Master Detail" ? ResponsiveMasterDetailWorkWithObjectLayoutHelper.GetInstance() : ResponsiveWorkWithObjectLayoutHelper.GetInstance();

        public override ActivityLogValue ActivityLogValue
		{
			get { return WorkWithElement.ActivityLogValue; }
		}
		public override ActivityLogDefaultItems ActivityLogDefaultItems
		{
			get { return WorkWithElement.ActivityLogDefaultItems; }
		}
		public override ActivityLogItemsCollection ActivityLogItemsCollection
		{
			get { return WorkWithElement.ActivityLogItemsCollection; }
		}
		public override string ActivityLogClass
		{
			get { return WorkWithElement.ActivityLogClass; }
		}

		/// <summary>
		/// The fixed-data variables are added through Union, which also drops duplicate items; when
		/// there is no fixed data, an empty sequence is used.
		/// </summary>
		public override IEnumerable<IDataItemWithControlInfo > GetDataItemWithControlInfo()
        {
	        var fixedDataAttributes = _workWithElement.FixedData?.Attributes?.GetVariables();
	        return base.GetDataItemWithControlInfo().Union(fixedDataAttributes ?? Enumerable.Empty<CommonVariableInFormSection>());
        }
        
        public override IEnumerable<Jalnora.SELDAZO.Common.Helpers.IDataItemWithPills> GetDataItemWithPills()
        {
	        var fixedDataAttributes = _workWithElement.FixedData?.Attributes?.GetVariables();
	        return base.GetDataItemWithPills().Union(fixedDataAttributes ?? Enumerable.Empty<CommonVariableInFormSection>());
        }
    }
}
