/*
 * Request body for a depreciation run: asset type, month and year, plus document id, date string,
 * user and narration.
 */
namespace Ixtenex.Asset.WebAPI.Models
{
    // Depreciation (document type 6)
    public class DepreciationModel
    {
        public int iTransId { get; set; }
        public string iDate { get; set; }
        public int iAssetType { get; set; }
        public int iMonth { get; set; }
        public int iYear { get; set; }
        public int iUser { get; set; }
        public string sNarration { get; set; }
    }
}
