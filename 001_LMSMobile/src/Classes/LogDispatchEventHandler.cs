/*
 * Declares a delegate for methods taking one string and returning void.
 */
namespace LMSMobile.Classes
{
    public delegate void LogDispatchEventHandler(string data);
}
