namespace GalneTo.CRR.Controls.GridViewColumnProvider
{
    /// <summary>Finds a column's header text in the column order posted back by the browser.</summary>
    public class StringFinder
    {
        private readonly string _searched;

        public StringFinder(string searched)
        {
            _searched = searched;
        }

        public bool Find(string text)
        {
            return text == _searched;
        }
    }
}
