using System.Collections.Generic;

namespace BelbeVia.Models.Api
{
    /// <summary>
    /// One page of results as the server sends it.
    /// </summary>
    public class ListResponseDto<T>
    {
        public int Page { get; set; }
        public int PageSize { get; set; }
        public int Total { get; set; }
        public List<T> Results { get; set; }
    }
}
