/*
 * Adapts a sub work-with element to the shared grid-object generation in BaseGridObject. It
 * reports no title bar, takes its theme from the SubWorkWith settings, and passes activity-log
 * settings and the no-selection caption straight through from the element. Its variable and item
 * start code build on the base versions and add the parts of the element's filter, attributes,
 * variables and form section.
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
	public class SubWorkWithObject : BaseGridObject
	{
		readonly SubWorkWithElement _subWorkWithElement;

		public SubWorkWithObject(KBModel model, SubWorkWithElement subWorkWithElement) : base(model, subWorkWithElement)
		{
			_subWorkWithElement = subWorkWithElement;
		}

		public override bool HasTitleBar
		{
			get { return false; }
		}

		public override string NoItemSelectedCaption
		{
			get { return _subWorkWithElement.Modes.NoItemSelectedCaption; }
		}

		public override ISettingsThemeElement SettingsThemeElement
		{
			get { return IGridElement.Instance.Settings.Theme.SubWorkWith; }
		}

		/// <summary>
		/// Base definitions come first. The contextual-help SDT variables are added when the filter
		/// or the form section has contextual help. Layout variables come from the responsive
		/// helper when generating responsive output and from the classic helper otherwise.
		/// </summary>
		protected override void DefineVariables(IDictionary<string, string> varDefinitions)
		{
			base.DefineVariables(varDefinitions);
			
			if ((_subWorkWithElement.Filter != null && _subWorkWithElement.Filter.HasContextualHelp)
			    || (_subWorkWithElement.FormSection != null && _subWorkWithElement.FormSection.HasContextualHelp))
			{
				Helper.AddVariable(varDefinitions, ContextHelpControlsListPartKey, Variables.Sdt(ContextHelpControlsListPartKey, "K2BControlsList"));
				Helper.AddVariable(varDefinitions, "ControlsListItem", Variables.Sdt("ControlsListItem", "K2BControlsList.ControlsListItem"));
			}

			if (_subWorkWithElement.Instance.IsGeneratingResponsive)
			{
				AbstractWebFormLayoutHelper.DefineLayoutVariables(varDefinitions,_subWorkWithElement.Instance,this);
			}else
			{
				ObjectLayoutHelper.DefineLayoutVariables(varDefinitions,_subWorkWithElement.Instance,this);
			}
		}

		/// <summary>
		/// Each present part appends its own start code in a fixed order: filter, attributes,
		/// variables, then form section. The base class's start code is appended last.
		/// </summary>
		public override string ItemsStartCode()
		{
			StringBuilder sb = new StringBuilder();
			if (_subWorkWithElement.Filter != null)
			{
				_subWorkWithElement.Filter.ItemsStartCode(sb);
			}
			if (_subWorkWithElement.Attributes != null)
			{
				_subWorkWithElement.Attributes.ItemsStartCode(sb);
			}
			if (_subWorkWithElement.Variables != null)
			{
				_subWorkWithElement.Variables.ItemsStartCode(sb);
			}
			if (_subWorkWithElement.FormSection != null)
			{
				_subWorkWithElement.FormSection.ItemsStartCode(sb);
			}
			sb.Append(base.ItemsStartCode());
			
			return sb.ToString();
		}

		public override string ItemsRefreshCode()
		{
			StringBuilder sb = new StringBuilder();
			_subWorkWithElement.ItemsRefreshCode(sb);
			return sb.ToString();
		}

		/// <summary>
		/// An EditMode of exactly "Master Detail" selects the two-pane and master-detail helper
		/// instances; any other value selects the plain sub work-with helpers.
		/// </summary>
		public override BaseObjectLayoutHelper ObjectLayoutHelper => IGridElement.EditMode == "Master Detail" ? SubWorkWithTwoPaneObjectLayoutHelper.GetInstance() : SubWorkWithObjectLayoutHelper.GetInstance();
		public override BaseObjectLayoutHelper AbstractWebFormLayoutHelper => IGridElement.EditMode == "Master Detail" ? ResponsiveMasterDetailSubWorkWithObjectLayoutHelper.GetInstance() : ResponsiveSubWorkWithObjectLayoutHelper.GetInstance();

		public override ActivityLogValue ActivityLogValue
		{
			get { return _subWorkWithElement.ActivityLogValue; }
		}
		public override ActivityLogDefaultItems ActivityLogDefaultItems
		{
			get { return _subWorkWithElement.ActivityLogDefaultItems; }
		}
		public override ActivityLogItemsCollection ActivityLogItemsCollection
		{
			get { return _subWorkWithElement.ActivityLogItemsCollection; }
		}
		public override string ActivityLogClass
		{
			get { return _subWorkWithElement.ActivityLogClass; }
		}
	}
	
}
