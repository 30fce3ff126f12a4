/*
 * Declares a delegate type matching any void method with one string parameter.
 */
namespace LMSMobile.Classes
{
    public delegate void RowTaskEventHandler(string data);
}
