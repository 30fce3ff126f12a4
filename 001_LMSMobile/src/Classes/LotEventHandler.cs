/*
 * Defines a callback signature: one string parameter, no return value.
 */
namespace LMSMobile.Classes
{
    public delegate void LotEventHandler(string data);
}
