/*
 * Pairs a column name with a GridViewColumnProviderAction in a mutable holder whose properties can
 * both be reassigned after construction.
 */
using System;

namespace GalneTo.CRR.Controls.GridViewColumnProvider
{
    internal class ColumnAction
    {
        private GridViewColumnProviderAction _action;
        private string _column;

        internal string Column
        {
            get { return _column; }
            set { _column = value; }
        }

        internal GridViewColumnProviderAction Action
        {
            get { return _action; }
            set { _action = value; }
        }

        /// <summary>
        /// Stores both arguments as given, without checking either, so a null or empty column name
        /// is kept.
        /// </summary>
        internal ColumnAction(string column, GridViewColumnProviderAction action)
        {
            _column = column;
            _action = action;
        }
    }
}
