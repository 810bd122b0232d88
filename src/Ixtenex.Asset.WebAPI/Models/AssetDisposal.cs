/*
 * Request body for a disposal document. The header gives date (as a string), company, project,
 * allocation, user and narration. Each TransDisposalBody line gives employee, fixed asset,
 * quantity, asset value, amount and remarks. TransBody starts as an empty list, so a request that
 * omits it still has a non-null collection.
 */
using System.Collections.Generic;

namespace Ixtenex.Asset.WebAPI.Models
{
    // Disposal (document type 7)
    public class AssetDisposal
    {
        public int iTransId { get; set; }
        public string iDate { get; set; }
        public int iCompany { get; set; }
        public int iProject { get; set; }
        public int iAllocation { get; set; }
        public int iUser { get; set; }
        public string sNarration { get; set; }
        public List<TransDisposalBody> TransBody { get; set; } = new List<TransDisposalBody>();
    }

    public class TransDisposalBody
    {
        public int iEmployee { get; set; }
        public int iFixedAsset { get; set; }
        public double fQty { get; set; }
        public double fAssetValue { get; set; }
        public double fAmt { get; set; }
        public string sRemarks { get; set; }
    }
}
