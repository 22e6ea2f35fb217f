/*
 * Shared Romanian user-facing texts: no-connection and generic-error notices, a single-space blank
 * message and a loading label.
 */
namespace QManagement.Constants;

static class GlobalConstants
{
    public const string NO_CONNECTION_RO = "NU EXISTĂ CONEXIUNE .\n VĂ RUGĂM CONTACTAȚI ADMINISTRATORUL!";
    public const string GENERIC_ERROR = "UPS! A APĂRUT O EROARE.\n VĂ RUGĂM CONTACTAȚI ADMINISTRATORUL!";
    public const string SPACE_MESSAGE = " ";
    public const string LOADING = "Se încarcă ... ";
}
