/*
 * Models page-view counts per Id. Newtonsoft fills PopularRoot.Populars from the JSON "Articles"
 * array, and each entry maps to the Popular table.
 */
using Newtonsoft.Json;
using SQLite;
using System.Collections.Generic;

namespace RENVIREL.DataModels
{
    [Table("Popular")]
    public class Popular
    {
        public string Id { get; set; } = string.Empty;

        public int PageViews { get; set; }
    }

    public class PopularRoot
    {
        [JsonProperty("Articles")]
        public List<Popular> Populars { get; set; } = new List<Popular>();
    }
}
