/*
 * Serializable holder for two image strings, an initial sort, an empty-table flag and a row count.
 */
using System;

namespace GalneTo.CRR.Controls
{
    [Serializable]
    internal class ControlStateData
    {
        public string AscImage;
        public string DescImage;
        public string InitialSort;
        public bool RenderEmptyTable = false;
        public int TotalRowCount = 0;
    }
}
