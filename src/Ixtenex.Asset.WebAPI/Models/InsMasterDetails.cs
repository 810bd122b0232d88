using System.ComponentModel.DataAnnotations;

namespace Ixtenex.Asset.WebAPI.Models
{
    // A master saved through PostMaster; iMaster picks it (Commonclass.MastersName). The dedicated saves extend it.
    public class InsMasterDetails
    {
        public int iMaster { get; set; }
        public int iId { get; set; }
        [Required(ErrorMessage = "Name is required")]
        public string sName { get; set; }
        [Required(ErrorMessage = "Code is required")]
        public string sCode { get; set; }
        public string sAltName { get; set; }
        public int iUser { get; set; }
    }
}
