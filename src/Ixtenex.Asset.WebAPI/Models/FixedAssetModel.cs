/*
 * Holds a fixed asset's identity, integer ids of related records, purchase and insured figures and
 * depreciation settings. Only sName and sCode carry Required checks. A field left out of the JSON
 * keeps its type default: 0, 0.0, false or null.
 */
using System.ComponentModel.DataAnnotations;

namespace Ixtenex.Asset.WebAPI.Models
{
    // The fixed asset sent by PostAsset as the first form field (JSON). Dates are 'yyyy-MM-dd' text.
    public class FixedAssetModel
    {
        public int iId { get; set; }
        /// <summary>
        /// The ErrorMessage is what model validation reports when the name is missing or empty,
        /// since Required rejects empty strings by default.
        /// </summary>
        [Required(ErrorMessage = "Name is required")]
        public string sName { get; set; }
        [Required(ErrorMessage = "Code is required")]
        public string sCode { get; set; }
        public string sAltName { get; set; }
        public string sBarcode { get; set; }
        public string sRegNo { get; set; }
        public int iAssetType { get; set; }
        public int iAssetSubCategory { get; set; }
        public int iCompany { get; set; }
        public int iLocation { get; set; }
        public int iSupplier { get; set; }
        public int iWarehouse { get; set; }
        public int iProject { get; set; }
        /// <summary>
        /// The tests charge a full January to an asset bought 2024-01-10, so the purchase month
        /// counts from its first day.
        /// </summary>
        public string iPurchaseDate { get; set; }
        public double fPurchaseValue { get; set; }
        public double fCumDeprValue { get; set; }
        public double fInsuredValue { get; set; }
        public double fScrapValue { get; set; }
        public double fITDeprRate { get; set; }
        public double fITAccr { get; set; }
        public string sImagePath { get; set; }
        public bool bDepreciable { get; set; }
        public int iUser { get; set; }
        public int iDepreciation { get; set; }
        public int iUnitOfUsage { get; set; }
        /// <summary>
        /// Counted in years. With fPurchaseValue 1300, fScrapValue 100 and fLifePeriod 1, the tests
        /// expect 1200 / 12 = 100 a month. With 1000 over 10 years they expect 1000 / 120 = 8.33.
        /// </summary>
        public double fLifePeriod { get; set; }
        public string iDateOfCommencement { get; set; }
        public int iWriteOfPeriodYr { get; set; }
        public int iWriteOfPeriodMonth { get; set; }
        public int iAssetAc { get; set; }
        public int iAccumDeprAc { get; set; }
        public int iDeprPLAc { get; set; }
        public int iDisposalGain { get; set; }
        public int iDisposalLoss { get; set; }
        public string sModel { get; set; }
        public string sMake { get; set; }
        public string sDateYear { get; set; }
        public string sSection { get; set; }
        public double fQty { get; set; }
        public string sInvNo { get; set; }
    }
}
