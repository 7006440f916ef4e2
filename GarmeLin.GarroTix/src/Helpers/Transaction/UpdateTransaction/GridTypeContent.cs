/*
 * Base for contents rendered as grids. It holds the grid, event and control names each subclass
 * builds from the level name, and produces the rules that set the grid's row count by transaction
 * mode.
 */
using System;
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;


namespace GarmeLin.GarroTix.Helpers.Transaction.UpdateTransaction
{
    public abstract class GridTypeContent : BaseContent
    {
        #region Fields

        protected string _gridName;
        protected string _eventName;
        protected string _controlName;

        #endregion

        #region Constructors

        public GridTypeContent(string gridName, string eventName, string controlName ,TransactionLevel level) 
            : base(level)
        {
            this._gridName = gridName;
            this._eventName = eventName;
            _controlName = controlName;
        }

        #endregion

        #region Non-Public Methods

        /// <summary>
        /// For _gridName GridItem this yields GridItem.Rows = 1 If &amp;Mode = K2BTrnMode.Insert;
        /// and, on the next line, the same rule with 0 and &lt;&gt;. No trailing newline is added.
        /// </summary>
        protected string gridRowsSettingsText()
        {
            return string.Format("{0}.Rows = 1 If &Mode = K2BTrnMode.Insert;", _gridName) + Environment.NewLine + 
                   string.Format("{0}.Rows = 0 If &Mode <> K2BTrnMode.Insert;", _gridName);
        }

        #endregion
    }
}
