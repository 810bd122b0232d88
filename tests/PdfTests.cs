/*
 * Saves a two-line goods receipt, fetches its PDF over HTTP and reads it with PdfPig. It checks
 * that the text holds the title, the document number, both line names, the net amount and the user
 * name passed in the query.
 */
using UglyToad.PdfPig;
using Xunit;

namespace Ixtenex.Asset.Tests;

public class PdfTests
{
    [Fact]
    public async Task Goods_receipt_pdf_holds_header_lines_and_net_amount()
    {
        var a = Api.Unique("Chair");
        var b = Api.Unique("Desk");
        var saved = await Api.Post("Assets/PostTrans", new
        {
            iDocType = 1, iDate = "2026-03-05", iUser = 1, sNarration = "pdf check",
            TransBody = new[]
            {
                new { sName = a, fQty = 2.0, fRate = 10.0, fVat = 1.0, sPoNo = "PO-1", iApproved = 1 },
                new { sName = b, fQty = 1.0, fRate = 100.0, fVat = 5.0, sPoNo = "PO-2", iApproved = 1 }
            }
        });
        Assert.Equal("Success", saved.Status);
        // The receipt save returns only the trans id in Data, so the document number is read back
        // from the details header.
        var header = (await Api.Get($"Assets/GetTransDetails?iId={saved.Data}&iDoctype=1")).DataJson["Header"][0];

        var response = await Api.Http.GetAsync($"PDFGneration/Pdf?iTransId={saved.Data}&UserName=Tester");
        Assert.Equal("application/pdf", response.Content.Headers.ContentType?.MediaType);
        using var pdf = PdfDocument.Open(await response.Content.ReadAsByteArrayAsync());
        // The pages are joined with spaces so that each Contains can match text from any page.
        var text = string.Join(" ", pdf.GetPages().Select(p => p.Text));

        Assert.Contains("Goods Reciept", text);
        Assert.Contains((string)header["iDocNo"].ToString(), text);
        Assert.Contains(a, text);
        Assert.Contains(b, text);
        Assert.Contains("126 AED", text);   // (2 x 10 + 1) + (1 x 100 + 5)
        Assert.Contains("Tester", text);
    }
}
