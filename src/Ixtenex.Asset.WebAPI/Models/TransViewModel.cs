/*
 * Request body for a goods receipt. The header gives transaction id, document number and type, a
 * date string, an account, user and narration. Each TransBody line gives a fixed asset, ten tag
 * values, iApproved, quantity, rate, asset type, remarks, PO number, name, tax code, VAT, and link
 * and detail ids. TransBody starts as an empty list when the request omits it. Dates travel as
 * strings, not DateTime, so their format is whatever the caller sends.
 */
using System.Collections.Generic;

namespace Ixtenex.Asset.WebAPI.Models
{
    // Goods receipt (document type 1)
    public class TransViewModel
    {
        public int iTransId { get; set; }
        public int iDocNo { get; set; }
        public int iDocType { get; set; }
        public string iDate { get; set; }
        public int iAccount { get; set; }
        public int iUser { get; set; }
        public string sNarration { get; set; }
        public List<TransBody> TransBody { get; set; } = new List<TransBody>();
    }

    public class TransBody
    {
        public int iTransDtId { get; set; }
        public int iFixedAsset { get; set; }
        public int iTag1 { get; set; }
        public int iTag2 { get; set; }
        public int iTag3 { get; set; }
        public int iTag4 { get; set; }
        public int iTag5 { get; set; }
        public int iTag6 { get; set; }
        public int iTag7 { get; set; }
        public int iTag8 { get; set; }
        public int iTag9 { get; set; }
        public int iTag10 { get; set; }
        public int iApproved { get; set; }
        /// <summary>
        /// Quantity and rate are doubles, so amounts computed from them carry floating-point
        /// rounding.
        /// </summary>
        public double fQty { get; set; }
        public double fRate { get; set; }
        public int iAssetType { get; set; }
        public string sRemarks { get; set; }
        public string sPoNo { get; set; }
        public string sName { get; set; }
        public string sTaxCode { get; set; }
        public double fVat { get; set; }
        public int iLinkId { get; set; }
    }
}
