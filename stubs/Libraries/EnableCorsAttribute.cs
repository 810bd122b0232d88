// Stand-in for Microsoft.AspNet.WebApi.Cors (the package is not served here): EnableCorsAttribute puts its
// policy's Access-Control-Allow-* headers on the controller's responses, and EnableCors() answers a browser's
// preflight (OPTIONS) for the controllers that carry the attribute.
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Filters;

namespace System.Web.Http.Cors
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class EnableCorsAttribute : ActionFilterAttribute
    {
        readonly string origins, headers, methods;

        public EnableCorsAttribute(string origins, string headers, string methods)
        {
            this.origins = origins;
            this.headers = headers;
            this.methods = methods;
        }

        public override void OnActionExecuted(HttpActionExecutedContext context)
        {
            if (context.Response != null)
                AllowOrigin(context.Request, context.Response);
        }

        // Allow-Origin for a request whose Origin the policy admits; "*" admits every origin.
        internal bool AllowOrigin(HttpRequestMessage request, HttpResponseMessage response)
        {
            var origin = request.Headers.Contains("Origin") ? request.Headers.GetValues("Origin").First() : null;
            if (origin == null || (origins != "*" && !origins.Split(',').Select(o => o.Trim()).Contains(origin, StringComparer.OrdinalIgnoreCase)))
                return false;
            response.Headers.Add("Access-Control-Allow-Origin", origins == "*" ? "*" : origin);
            return true;
        }

        internal HttpResponseMessage Preflight(HttpRequestMessage request)
        {
            var response = new HttpResponseMessage(HttpStatusCode.OK);
            if (!AllowOrigin(request, response))
                return new HttpResponseMessage(HttpStatusCode.BadRequest);
            response.Headers.Add("Access-Control-Allow-Methods", methods == "*" ? request.Headers.GetValues("Access-Control-Request-Method").First() : methods);
            if (request.Headers.Contains("Access-Control-Request-Headers"))
                response.Headers.Add("Access-Control-Allow-Headers", headers == "*" ? request.Headers.GetValues("Access-Control-Request-Headers").First() : headers);
            return response;
        }
    }

    public static class CorsHttpConfigurationExtensions
    {
        public static void EnableCors(this HttpConfiguration config)
        {
            config.MessageHandlers.Add(new PreflightHandler(config));
        }

        class PreflightHandler : DelegatingHandler
        {
            readonly HttpConfiguration config;

            public PreflightHandler(HttpConfiguration config) { this.config = config; }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                if (request.Method == HttpMethod.Options && request.Headers.Contains("Origin") && request.Headers.Contains("Access-Control-Request-Method"))
                {
                    var routeData = config.Routes.GetRouteData(request);
                    if (routeData != null)
                    {
                        request.Properties[System.Web.Http.Hosting.HttpPropertyKeys.HttpRouteDataKey] = routeData;
                        var controller = config.Services.GetHttpControllerSelector().SelectController(request);
                        // Only the controller's own attribute is consulted here, so in this stub
                        // an EnableCors placed on an action answers no preflight. The library
                        // resolves the policy for the selected action as well.
                        var policy = controller.GetCustomAttributes<EnableCorsAttribute>().FirstOrDefault();
                        if (policy != null)
                            return Task.FromResult(policy.Preflight(request));
                    }
                }
                return base.SendAsync(request, cancellationToken);
            }
        }
    }
}
