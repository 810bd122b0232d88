/*
 * Turns on CORS preflight handling and attribute-routed controllers; Global.asax passes Register
 * to GlobalConfiguration.Configure at startup.
 */
using System.Web.Http;
using System.Web.Http.Cors;

namespace Ixtenex.Asset.WebAPI
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            config.EnableCors();
            config.MapHttpAttributeRoutes();
        }
    }
}
