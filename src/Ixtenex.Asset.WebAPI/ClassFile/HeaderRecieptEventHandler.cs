/*
 * Draws the goods-receipt header at the top of each page for which the document fires its
 * registered event. It draws an optional logo at the left, then the bold title centred, then a
 * rule under them. Below the rule, a borderless four-column table pairs labels with the receipt's
 * document number, date, company, project, supplier and narration. All values are fixed in the
 * constructor, so every page repeats the same header. Two canvases share one PdfCanvas: the first
 * holds the logo and title, and the second is clipped to a fixed rectangle for the field table.
 */
using iText.Kernel.Events;
using iText.Kernel.Geom;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Canvas;
using iText.Layout;
using iText.Layout.Borders;
using iText.Layout.Element;
using iText.Layout.Properties;

namespace Ixtenex.Asset.WebAPI.General
{
    /// <summary>
    /// Page header of the goods receipt: logo, title and the receipt's header fields,
    /// drawn in the top margin of every page (registered for PdfDocumentEvent.START_PAGE).
    /// </summary>
    public class HeaderRecieptEventHandler : IEventHandler
    {
        private const float Side = 35;
        private const float LogoWidth = 50;
        private readonly Image logo;
        private readonly string title, docNo, date, company, project, supplier, narration;

        public HeaderRecieptEventHandler(Image logo, string title, string docNo, string date, string company, string project, string supplier, string narration)
        {
            this.logo = logo;
            this.title = title;
            this.docNo = docNo;
            this.date = date;
            this.company = company;
            this.project = project;
            this.supplier = supplier;
            this.narration = narration;
        }

        public void HandleEvent(Event @event)
        {
            PdfDocumentEvent docEvent = (PdfDocumentEvent)@event;
            PdfPage page = docEvent.GetPage();
            Rectangle pageSize = page.GetPageSize();
            // All vertical positions hang from 20 pt below the page top; on A4 (height 842) top is
            // 822.
            float top = pageSize.GetTop() - 20;
            float right = pageSize.GetRight() - Side;

            PdfCanvas pdfCanvas = new PdfCanvas(page);
            Canvas canvas = new Canvas(pdfCanvas, pageSize);

            if (logo != null)
            {
                // The logo's height follows its aspect ratio at a fixed width of 50: a 200 by 100
                // image is drawn 50 by 25, with its bottom edge 25 below top.
                float logoHeight = LogoWidth * logo.GetImageHeight() / logo.GetImageWidth();
                canvas.Add(logo.SetWidth(LogoWidth).SetFixedPosition(Side, top - logoHeight));
            }
            canvas.ShowTextAligned(new Paragraph(title).SetFontSize(18).SetBold(), pageSize.GetWidth() / 2, top - 42, TextAlignment.CENTER);
            // On A4 the rule lies at 765, 15 pt below the title baseline at 780.
            pdfCanvas.SetLineWidth(0.5f).MoveTo(Side, top - 57).LineTo(right, top - 57).Stroke();
            canvas.Close();

            // Each row holds two label/value pairs, so the three rows give six fields in reading
            // order.
            Table fields = new Table(4).UseAllAvailableWidth().SetFontSize(9);
            fields.AddCell(Label("Doc No")).AddCell(Value(docNo)).AddCell(Label("Date")).AddCell(Value(date));
            fields.AddCell(Label("Company")).AddCell(Value(company)).AddCell(Label("Project")).AddCell(Value(project));
            fields.AddCell(Label("Supplier")).AddCell(Value(supplier)).AddCell(Label("Narration")).AddCell(Value(narration));
            // The rectangle runs from top - 142 to top - 62, which is 680 to 760 on A4. That is 5
            // pt below the rule, and the fields must fit its 80 pt height.
            Canvas fieldsCanvas = new Canvas(pdfCanvas, new Rectangle(Side, top - 142, right - Side, 80));
            fieldsCanvas.Add(fields);
            fieldsCanvas.Close();

            pdfCanvas.Release();
        }

        private static Cell Label(string text)
        {
            // The label gets a trailing colon and bold weight, and no border, so the table shows
            // no grid.
            return new Cell().Add(new Paragraph(text + ":")).SetBold().SetBorder(Border.NO_BORDER);
        }

        private static Cell Value(string text)
        {
            // A null value becomes an empty paragraph, so every row keeps its four cells.
            return new Cell().Add(new Paragraph(text ?? "")).SetBorder(Border.NO_BORDER);
        }
    }
}
