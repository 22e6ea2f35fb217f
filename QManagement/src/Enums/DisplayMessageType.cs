/*
 * Two display message kinds, Start and End; Start is the default value.
 */
namespace QManagement.Enums;

enum DisplayMessageType
{
    Start,
    End
}
