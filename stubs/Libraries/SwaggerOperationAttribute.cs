// Stand-in for Swashbuckle.Core's SwaggerOperationAttribute (the package is not served here): metadata only.
using System;

namespace Swashbuckle.Swagger.Annotations
{
    [AttributeUsage(AttributeTargets.Method)]
    public class SwaggerOperationAttribute : Attribute
    {
        /// <summary>
        /// Only Tags here; Swashbuckle's attribute also carries OperationId and Schemes.
        /// </summary>
        public string[] Tags { get; set; }
    }
}
