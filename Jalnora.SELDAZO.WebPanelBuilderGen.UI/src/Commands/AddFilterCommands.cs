using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UI.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI.Commands
{
	/// <summary>
	/// Command that adds a filter in the Search tab from an attribute
	/// </summary>
	public class AddFilterFromAttributeCommand : AddFilterFromNodeCommand
	{

        #region IBaseDesignerNode Members

        public override string Image => "Filters";

        public override string Text => Messages.CmdAddFilterForAttribute;

        public override string Category => null;

        /// <summary>
        /// A plain attribute filter goes to the detailed section; the column header subclass overrides
        /// only this and the text.
        /// </summary>
        protected override FilterDisplayIn_Enum GetDesiredDisplayInValue()
		{
			return FilterDisplayIn_Enum.DetailedSection;
		}

		#endregion
	}

	/// <summary>
	/// Command that adds a filter in the Column Title from an attribute
	/// </summary>
	public class AddColumnFilterFromAttributeCommand : AddFilterFromAttributeCommand
	{

        #region IBaseDesignerNode Members
        
        /// <summary>
        /// Image and Category are inherited from the Search variant, so both commands show the same
        /// icon.
        /// </summary>
        public override string Text => Messages.CmdAddColumnFilterForAttribute;

        protected override FilterDisplayIn_Enum GetDesiredDisplayInValue()
		{
			return FilterDisplayIn_Enum.ColumnHeader;
		}

		#endregion
	}

	/// <summary>
	/// Command that adds a filter in the Search tab from a variable
	/// </summary>
	public class AddFilterFromVariableCommand : AddFilterFromNodeCommand
	{

        #region IBaseDesignerNode Members

        public override string Image => "Filters";

        public override string Text => Messages.CmdAddFilterForVariable;

        public override string Category => null;

		protected override FilterDisplayIn_Enum GetDesiredDisplayInValue()
		{
			return FilterDisplayIn_Enum.DetailedSection;
		}

		#endregion
	}

	/// <summary>
	/// Command that adds a filter in the Column Title tab from a variable
	/// </summary>
	public class AddColumnFilterFromVariableCommand : AddFilterFromVariableCommand
	{


		#region IBaseDesignerNode Members

		/// <summary>
		/// Inherits Image and Category from the variable Search command and changes only the text
		/// and the placement.
		/// </summary>
		public override string Text => Messages.CmdAddColumnFilterForVariable;

        protected override FilterDisplayIn_Enum GetDesiredDisplayInValue()
		{
			return FilterDisplayIn_Enum.ColumnHeader;
		}

		#endregion
	}

	/// <summary>
	/// Command that adds a filter in the Column Title/Search tab
	/// </summary>
	public abstract class AddFilterFromNodeCommand : IBaseDesignerNodeCommand
	{
        #region IBaseDesignerNode Members

        public abstract string Image { get; }

        public abstract string Text { get; }

        public abstract string Category { get; }

        public void Exec(BaseDesignerNode node, CommandData cmdData)
		{
            FilterDisplayIn_Enum displayInValue = GetDesiredDisplayInValue();

            // The node is passed as is, with no type check, so attribute and variable nodes share
            // this path.
            GridActionsService.AddFilterForColumn(node, displayInValue);
        }

		public bool IsAvailableForNode (BaseDesignerNode node)
		{
			// The check is per placement, so a detailed-section filter and a column-header filter on the same
			// column can both exist, but a duplicate in one placement cannot.
			return !GridActionsService.FilterExists(node, GetDesiredDisplayInValue());
		}

		#endregion

		/// <summary>
		/// Returns what the value of the DisplayInUIDefinition property of the generator will be
		/// according to the strategy
		/// </summary>
		/// <returns></returns>
		protected abstract FilterDisplayIn_Enum GetDesiredDisplayInValue();
	}

}
