/*
 * Serves a goods receipt PDF for one transaction. It reads header fields and line items through
 * two stored procedures, lays out an A4 document with an eight-column item table and a totals row,
 * and returns the bytes as an application/pdf file. Page header and footer handlers are registered
 * on the PDF's start-page and end-page events and are fed the first header row and the user name.
 * A missing header row returns 404, and any exception is logged and answered with an empty JSON
 * string.
 */
using iText.Kernel.Events;
using iText.Kernel.Pdf;
using iText.Layout;
using iText.Layout.Borders;
using iText.Layout.Element;
using iText.Layout.Properties;
using Ixtenex.Asset.WebAPI.General;
using System;
using System.Data;
using System.IO;
using System.Web.Mvc;

namespace Ixtenex.Asset.WebAPI.Controllers
{
    public class PDFGnerationController : Controller
    {
        ClassDB cdb = new ClassDB();
        Log l = new Log();
        public ActionResult Pdf(int iTransId, string UserName)
        {
            //create a memory stream and provide its reference to PdfWriter
            MemoryStream ms = new MemoryStream();
            // PdfWriter writes into ms as the document is built, so ms holds a complete PDF only
            // after doc.Close.
            PdfWriter writer = new PdfWriter(ms);
            PdfDocument pdfDoc = new PdfDocument(writer);
            Document doc = new Document(pdfDoc, iText.Kernel.Geom.PageSize.A4);
            try
            {
                // Margins are top, right, bottom and left in points; the wide top and bottom bands
                // stay free of table content on every page the table spans.
                doc.SetMargins(165, 35, 70, 35);

                // The logo is loaded before the database is queried, so a missing image file fails
                // the request through the catch even when the transaction is valid.
                string _addressImagepath = this.Server.MapPath("~/Content/Img/Logo/Logo.png");
                iText.Layout.Element.Image logoImage = new iText.Layout.Element.Image(iText.IO.Image.ImageDataFactory.Create(_addressImagepath));
                logoImage.SetWidth(50);

                DataTable dt = new DataTable();
                System.Collections.Generic.List<System.Data.SqlClient.SqlParameter> arr = new System.Collections.Generic.List<System.Data.SqlClient.SqlParameter>();
                arr.Add(new System.Data.SqlClient.SqlParameter("@tId", iTransId));
                dt = cdb.GetDataTable("xsp_Rp_GettransReceiptHeader", System.Data.CommandType.StoredProcedure, arr);
                // Only the first header row is used; when there are no rows the action returns 404
                // without writing content.
                if (dt.Rows.Count > 0)
                {

                    // The handlers are registered before the table is added, so the first page's
                    // events already reach them.
                    pdfDoc.AddEventHandler(PdfDocumentEvent.START_PAGE, new HeaderRecieptEventHandler(logoImage, "Goods Reciept", dt.Rows[0]["iDocNo"].ToString(), dt.Rows[0]["iDate"].ToString(), dt.Rows[0]["hcName"].ToString(), dt.Rows[0]["hpName"].ToString(), dt.Rows[0]["hsName"].ToString(), dt.Rows[0]["sNarration"].ToString()));
                    pdfDoc.AddEventHandler(PdfDocumentEvent.END_PAGE, new FooterEventHandler(UserName));
                    Style style = new Style().SetBackgroundColor(iText.Kernel.Colors.ColorConstants.LIGHT_GRAY).SetTextAlignment(TextAlignment.CENTER).SetBold();
                    //creating table
                    Table table = new Table(8).UseAllAvailableWidth();
                    var cell = new Cell().Add(new Paragraph("SlNo"));
                    table.AddHeaderCell(cell.AddStyle(style));
                    cell = new Cell().Add(new Paragraph("AssetName"));
                    table.AddHeaderCell(cell.AddStyle(style));
                    cell = new Cell().Add(new Paragraph("Quantity"));
                    table.AddHeaderCell(cell.AddStyle(style));
                    cell = new Cell().Add(new Paragraph("Rate"));
                    table.AddHeaderCell(cell.AddStyle(style));
                    cell = new Cell().Add(new Paragraph("Gross"));
                    table.AddHeaderCell(cell.AddStyle(style));
                    cell = new Cell().Add(new Paragraph("Vat"));
                    table.AddHeaderCell(cell.AddStyle(style));
                    cell = new Cell().Add(new Paragraph("Total"));
                    table.AddHeaderCell(cell.AddStyle(style));
                    cell = new Cell().Add(new Paragraph("PoNo"));
                    table.AddHeaderCell(cell.AddStyle(style));
                    System.Collections.Generic.List<System.Data.SqlClient.SqlParameter> arrBody = new System.Collections.Generic.List<System.Data.SqlClient.SqlParameter>();
                    arrBody.Add(new System.Data.SqlClient.SqlParameter("@tId", iTransId));
                    dt = cdb.GetDataTable("xsp_Rp_GettransReceiptBody", System.Data.CommandType.StoredProcedure, arrBody);
                    int j = 0;
                    double qty = 0;
                    double total = 0;
                    if (dt.Rows.Count > 0)
                    {
                        
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            j = j + 1;
                            cell = new Cell().Add(new Paragraph(j.ToString()));
                            table.AddCell(cell);
                            cell = new Cell().Add(new Paragraph(dt.Rows[i]["sAssetName"].ToString()));
                            table.AddCell(cell);
                            cell = new Cell().Add(new Paragraph(dt.Rows[i]["fQty"].ToString()));
                            table.AddCell(cell);
                            cell = new Cell().Add(new Paragraph(dt.Rows[i]["fRate"].ToString()));
                            table.AddCell(cell);
                            double Gross = Convert.ToDouble(dt.Rows[i]["fQty"]) * Convert.ToDouble(dt.Rows[i]["fRate"]);
                            cell = new Cell().Add(new Paragraph(Gross.ToString()));
                            table.AddCell(cell);
                            cell = new Cell().Add(new Paragraph(dt.Rows[i]["fVat"].ToString()));
                            table.AddCell(cell);
                            double Amt = Gross + Convert.ToDouble(dt.Rows[i]["fVat"]);
                            cell = new Cell().Add(new Paragraph(Amt.ToString()));
                            table.AddCell(cell);
                            cell = new Cell().Add(new Paragraph(dt.Rows[i]["sPoNo"].ToString()));
                            table.AddCell(cell);
                            // These are running sums for the totals row; with no body rows both
                            // stay 0, and the table shows only its header and totals.
                            qty += Convert.ToDouble(dt.Rows[i]["fQty"]);
                            total += Amt;
                        }

                       
                    }
                    // The totals row cells span 1+1+1+1+2+2 columns and fill exactly one
                    // eight-column row: a blank, the label, the quantity, a blank, then Net Amount
                    // and the amount, each spanning two columns.
                    cell = new Cell().Add(new Paragraph("")).SetBorder(Border.NO_BORDER);
                    table.AddCell(cell);
                    cell = new Cell().Add(new Paragraph("Total Quantity")).SetTextAlignment(TextAlignment.LEFT).SetBorder(Border.NO_BORDER).SetFontColor(iText.Kernel.Colors.ColorConstants.BLUE);
                    table.AddCell(cell);
                    cell = new Cell().Add(new Paragraph(qty.ToString())).SetTextAlignment(TextAlignment.LEFT).SetBorder(Border.NO_BORDER);
                    table.AddCell(cell);
                    cell = new Cell().Add(new Paragraph("")).SetBorder(Border.NO_BORDER);
                    table.AddCell(cell);
                    cell = new Cell(1,2).Add(new Paragraph("Net Amount")).SetTextAlignment(TextAlignment.LEFT).SetBorder(Border.NO_BORDER).SetFontColor(iText.Kernel.Colors.ColorConstants.BLUE);
                    table.AddCell(cell);
                    cell = new Cell(1, 2).Add(new Paragraph(total.ToString()+" AED")).SetTextAlignment(TextAlignment.LEFT).SetBorder(Border.NO_BORDER);
                    table.AddCell(cell);
                    doc.Add(table);
                    //write on close document  
                    doc.Close();

                    // Closing the document also closes ms, so its bytes are copied into a new
                    // stream rewound to position 0, which FileStreamResult then reads from the
                    // start.
                    var bytes = ms.ToArray();
                    ms = new MemoryStream();
                    ms.Write(bytes, 0, bytes.Length);
                    ms.Position = 0;
                }
                else
                    return HttpNotFound();
            }
            catch (Exception ex)
            {
                var Action = this.ControllerContext.RouteData.Values["action"].ToString();
                l.CreateLog(this.GetType().Name + "\n " + Action + "\n" + ex.ToString());

                // Errors are not returned as HTTP failures: the client gets status 200 with an
                // empty JSON string.
                return Json("", JsonRequestBehavior.AllowGet);
            }

            return new FileStreamResult(ms, "application/pdf");
        }
    }
}
