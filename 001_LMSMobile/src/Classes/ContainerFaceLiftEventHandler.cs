/*
 * Declares a callback type that takes one string and returns nothing.
 */
namespace LMSMobile.Classes
{
    public delegate void ContainerFaceLiftEventHandler(string data);
}
