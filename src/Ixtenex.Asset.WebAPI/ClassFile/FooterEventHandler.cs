/*
 * Draws the footer of a generated PDF page: a thin rule across the page, "Prepared by:" with the
 * user's name at the left, and the page number at the right. HandleEvent runs once for each page
 * for which the document fires the event the handler is registered for. It reads the page and its
 * owning document from that event. The page number is the page's 1-based position in that
 * document.
 */
using iText.Kernel.Events;
using iText.Kernel.Geom;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Canvas;
using iText.Layout;
using iText.Layout.Element;
using iText.Layout.Properties;

namespace Ixtenex.Asset.WebAPI.General
{
    /// <summary>
    /// Page footer: the user's name and the page number, drawn in the bottom margin of every page
    /// (registered for PdfDocumentEvent.END_PAGE).
    /// </summary>
    public class FooterEventHandler : IEventHandler
    {
        private const float Side = 35;
        private readonly string userName;

        public FooterEventHandler(string userName)
        {
            this.userName = userName;
        }

        public void HandleEvent(Event @event)
        {
            PdfDocumentEvent docEvent = (PdfDocumentEvent)@event;
            PdfDocument pdfDoc = docEvent.GetDocument();
            PdfPage page = docEvent.GetPage();
            int pageNumber = pdfDoc.GetPageNumber(page);
            Rectangle pageSize = page.GetPageSize();
            // The text baseline is 30 pt above the page bottom and the rule 20 pt above that, so
            // on A4 (bottom 0) the text sits at y 30 and the rule at y 50.
            float bottom = pageSize.GetBottom() + 30;

            PdfCanvas pdfCanvas = new PdfCanvas(page);
            pdfCanvas.SetLineWidth(0.5f).MoveTo(Side, bottom + 20).LineTo(pageSize.GetRight() - Side, bottom + 20).Stroke();
            Canvas canvas = new Canvas(pdfCanvas, pageSize);
            canvas.ShowTextAligned(new Paragraph("Prepared by: " + userName).SetFontSize(9), Side, bottom, TextAlignment.LEFT);
            canvas.ShowTextAligned(new Paragraph("Page " + pageNumber).SetFontSize(9), pageSize.GetRight() - Side, bottom, TextAlignment.RIGHT);
            canvas.Close();
            pdfCanvas.Release();
        }
    }
}
