/*
 * Relative server API paths for a location's schedule and its display IP list.
 */
namespace QManagement.Constants
{
    internal class UrlConstant
    {
        public const string LOCATION_SCHEDULE_ENDPOINT = "/api/location/schedule";
        public const string LOCATION_IPS_ENDPOINT = "/api/location/displayips";

    }
}
