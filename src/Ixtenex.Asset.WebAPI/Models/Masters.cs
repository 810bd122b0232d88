using System.ComponentModel.DataAnnotations;

namespace Ixtenex.Asset.WebAPI.Models
{
    // The masters saved by their own Post* endpoints, with the fields those endpoints send beside name and code.
    public class Room
    {
        public int iId { get; set; }
        [Required(ErrorMessage = "Name is required")]
        public string sName { get; set; }
        [Required(ErrorMessage = "Code is required")]
        public string sCode { get; set; }
        public string sAltName { get; set; }
        public int iUser { get; set; }
        public int iBuilding { get; set; }
        public int iFloor { get; set; }
    }

    public class AssetCategory
    {
        public int iId { get; set; }
        [Required(ErrorMessage = "Name is required")]
        public string sName { get; set; }
        [Required(ErrorMessage = "Code is required")]
        public string sCode { get; set; }
        public string sAltName { get; set; }
        public int iUser { get; set; }
        public bool bDepreciable { get; set; }
    }

    public class Building
    {
        public int iId { get; set; }
        [Required(ErrorMessage = "Name is required")]
        public string sName { get; set; }
        [Required(ErrorMessage = "Code is required")]
        public string sCode { get; set; }
        public string sAltName { get; set; }
        public int iUser { get; set; }
        public int iLocation { get; set; }
    }

    public class Account
    {
        public int iId { get; set; }
        [Required(ErrorMessage = "Name is required")]
        public string sName { get; set; }
        [Required(ErrorMessage = "Code is required")]
        public string sCode { get; set; }
        public string sAltName { get; set; }
        public int iUser { get; set; }
        public int iAcType { get; set; }
        public string sAddress1 { get; set; }
        public string sAddress2 { get; set; }
        public string sCity { get; set; }
        public string sPhone { get; set; }
        public string sMail { get; set; }
        public string sFax { get; set; }
        public string sContactPerson { get; set; }
        public string sTRNNo { get; set; }
    }

    public class Project
    {
        public int iId { get; set; }
        [Required(ErrorMessage = "Name is required")]
        public string sName { get; set; }
        [Required(ErrorMessage = "Code is required")]
        public string sCode { get; set; }
        public string sAltName { get; set; }
        public int iUser { get; set; }
        public int iCompany { get; set; }
    }

    public class Warehouse
    {
        public int iId { get; set; }
        [Required(ErrorMessage = "Name is required")]
        public string sName { get; set; }
        [Required(ErrorMessage = "Code is required")]
        public string sCode { get; set; }
        public string sAltName { get; set; }
        public int iUser { get; set; }
        public int iCompany { get; set; }
    }
}
