/*
 * Declares a void callback type whose only parameter is a string.
 */
namespace LMSMobile.Classes
{
    public delegate void ContainerTaskEventHandler(string data);
}
