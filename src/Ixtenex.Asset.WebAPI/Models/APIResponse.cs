/*
 * Reply envelope: status text, a message description, and result data carried as a string.
 */
namespace Ixtenex.Asset.WebAPI.Models
{
    public class APIResponse
    {
        public string Status { get; set; }
        public string MessageDescription { get; set; }
        public string ResultData { get; set; }
    }
}
