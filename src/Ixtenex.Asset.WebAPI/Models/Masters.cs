/*
 * Subclasses of InsMasterDetails, each adding the fields one kind of master needs beside the
 * inherited id, name, code, alternate name and user. A room adds building and floor, and a
 * building adds a location. An asset category adds a depreciable flag, and a project or warehouse
 * adds a company. An account adds a type, address, city, phone, mail, fax, contact person and TRN
 * number. The Required checks on name and code apply to every subclass.
 */
namespace Ixtenex.Asset.WebAPI.Models
{
    // The masters saved by their own Post* endpoints: the fields those endpoints send beside name and code.
    public class Room : InsMasterDetails
    {
        public int iBuilding { get; set; }
        public int iFloor { get; set; }
    }

    public class AssetCategory : InsMasterDetails
    {
        public bool bDepreciable { get; set; }
    }

    public class Building : InsMasterDetails
    {
        public int iLocation { get; set; }
    }

    public class Account : InsMasterDetails
    {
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

    public class Project : InsMasterDetails
    {
        public int iCompany { get; set; }
    }

    public class Warehouse : InsMasterDetails
    {
        public int iCompany { get; set; }
    }
}
