/*
 * Defines a delegate signature for handlers that accept a single string argument.
 */
namespace LMSMobile.Classes
{
    public delegate void LiftEventHandler(string data);
}
