/*
 * Generic page of results: page number, page size, a total and the page's items, for any reference
 * type T.
 */
using System.Collections.Generic;
using Prism.Events;
using Prism.Mvvm;

namespace BelbeVia.Models.Ui
{
    public class ListResponse<T> where T : class
    {
        public int Page { get; set; }
        public int PageSize { get; set; }
        public int Total { get; set; }
        public List<T> Results { get; set; }
    }
}
