using SBO.DataAccess;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Control.CacheControllers;
using Common.Model;
using Connector.Web.Shared.Model;

namespace ServerComponent.Worker.Control.CacheControllers
{
    public class ErrorController
    {
    }
}
