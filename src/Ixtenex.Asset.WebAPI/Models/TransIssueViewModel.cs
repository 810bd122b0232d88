/*
 * Request body shared by issue, return and transfer documents, which iDocType tells apart. The
 * header gives transaction id, document number, date string, user and narration. Each
 * TransIssueBody line gives a detail id, a fixed asset, ten tag values, quantity, remarks and a
 * return date, which is kept as a string like iDate. TransBody starts empty when the request omits
 * it.
 */
using System.Collections.Generic;

namespace Ixtenex.Asset.WebAPI.Models
{
    // Issue, return and transfer (document types 2 to 5)
    public class TransIssueViewModel
    {
        public int iTransId { get; set; }
        public int iDocNo { get; set; }
        public int iDocType { get; set; }
        public string iDate { get; set; }
        public int iUser { get; set; }
        public string sNarration { get; set; }
        public List<TransIssueBody> TransBody { get; set; } = new List<TransIssueBody>();
    }

    public class TransIssueBody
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
        public double fQty { get; set; }
        public string sRemarks { get; set; }
        public string iReturnDate { get; set; }
    }
}
