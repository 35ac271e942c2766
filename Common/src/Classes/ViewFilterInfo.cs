using Common.DB;

namespace Common.Classes
{
    /// <summary>
    /// What a view filters its list by; the controllers read it through IView.GetFilter.
    /// </summary>
    public class ViewFilterInfo
    {
        public string CustomerName { get; set; }
        public string Number { get; set; }
        public DatesDto Date { get; set; }
        public ProductGroupDto ProductGroup { get; set; }
        public string FreeText { get; set; }
        public bool ShowAllProd { get; set; }
        public bool ShowBySpec { get; set; }
    }
}
