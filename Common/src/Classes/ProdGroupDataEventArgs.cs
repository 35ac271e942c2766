using System;
using Common.DB;

namespace Common.Classes
{
    /// <summary>
    /// The product group chosen in the group search.
    /// </summary>
    public class ProdGroupDataEventArgs : EventArgs
    {
        public ProductGroupDto ProductGroup { get; set; }
    }
}
