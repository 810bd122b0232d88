/*
 * Runs once at application start: it applies the Web API configuration, then lets
 * RouteConfig.RegisterRoutes add to the shared route table.
 */
using System.Web;
using System.Web.Http;
using System.Web.Routing;

namespace Ixtenex.Asset.WebAPI
{
    public class WebApiApplication : HttpApplication
    {
        protected void Application_Start()
        {
            GlobalConfiguration.Configure(WebApiConfig.Register);
            RouteConfig.RegisterRoutes(RouteTable.Routes);
        }
    }
}
