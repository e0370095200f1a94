/*
 * Declares an empty public class with no members or behaviour.
 */
namespace B1Outlook.Server.Control.CacheControllers
{
    public class ErrorController
    {
    }
}
