/*
 * Declares a class with no fields, properties or methods.
 */
using SBO.DataAccess;
using ServerComponent.Shared.Control;
using Common.Model;
using Connector.Web.Shared.Model;

namespace ServerComponent.Worker.Control.CacheControllers
{
    public class ErrorController
    {
    }
}
