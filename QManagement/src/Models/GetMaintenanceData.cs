/*
 * Carries an optional location id serialized by Newtonsoft under the key location_id.
 */
using Newtonsoft.Json;

namespace QManagement.Models;

public class GetMaintenanceData
{
    [JsonProperty("location_id")]
    public int? LocationId { get; set; }
}
