// Stand-in for iText 7 (itext7, not served by NuGet here), drawing through PDFsharp.
// Kernel part: PdfWriter, PdfDocument, PdfPage, page events, geometry, colours, PdfCanvas.
using System;
using System.Collections.Generic;
using System.IO;
using iText.Kernel.Events;
using iText.Kernel.Geom;
using PdfSharp.Drawing;

namespace iText.Kernel.Pdf
{
    public class PdfWriter
    {
        internal readonly Stream Stream;
        public PdfWriter(Stream os) { Stream = os; }
    }

    public class PdfDocument
    {
        internal readonly PdfSharp.Pdf.PdfDocument Doc = new PdfSharp.Pdf.PdfDocument();
        internal readonly List<PdfPage> Pages = new List<PdfPage>();
        readonly PdfWriter writer;
        readonly List<(string Type, IEventHandler Handler)> handlers = new List<(string, IEventHandler)>();
        bool closed;

        public PdfDocument(PdfWriter writer) { this.writer = writer; Layout.Renderer.Fonts.Init(); }

        public void AddEventHandler(string type, IEventHandler handler) => handlers.Add((type, handler));

        public int GetPageNumber(PdfPage page) => Pages.IndexOf(page) + 1;

        internal PdfPage AddPage(PageSize size)
        {
            var p = new PdfPage(this, Doc.AddPage(), size);
            Pages.Add(p);
            Dispatch(PdfDocumentEvent.START_PAGE, p);
            return p;
        }

        internal void EndPage(PdfPage page)
        {
            if (page.Ended) return;
            page.Ended = true;
            Dispatch(PdfDocumentEvent.END_PAGE, page);
        }

        void Dispatch(string type, PdfPage page)
        {
            foreach (var h in handlers.ToArray())
                if (h.Type == type) h.Handler.HandleEvent(new PdfDocumentEvent(type, page));
        }

        public void Close()
        {
            if (closed) return;
            closed = true;
            // Closing a document with no pages adds an empty A4 page here, unlike iText, which
            // throws on closing a document without pages.
            if (Pages.Count == 0) AddPage(PageSize.A4);
            foreach (var p in Pages.ToArray()) EndPage(p);
            foreach (var p in Pages) p.ReleaseGraphics();
            Doc.Save(writer.Stream, true);
        }
    }

    public class PdfPage
    {
        internal readonly PdfDocument Document;
        internal readonly PdfSharp.Pdf.PdfPage Page;
        internal bool Ended;
        readonly Rectangle size;
        XGraphics gfx;

        internal PdfPage(PdfDocument doc, PdfSharp.Pdf.PdfPage page, Rectangle size)
        {
            Document = doc; Page = page; this.size = size;
            page.Width = XUnit.FromPoint(size.GetWidth());
            page.Height = XUnit.FromPoint(size.GetHeight());
        }

        public Rectangle GetPageSize() => size;

        // One drawing context per page, shared by the layout and the page-event canvases.
        internal XGraphics Graphics => gfx ?? (gfx = XGraphics.FromPdfPage(Page, XGraphicsPdfPageOptions.Append));
        internal void ReleaseGraphics() { if (gfx != null) { gfx.Dispose(); gfx = null; } }
        // iText measures from the bottom-left corner, PDFsharp from the top-left.
        internal double Y(double itextY) => size.GetHeight() - itextY;
    }
}

namespace iText.Kernel.Pdf.Canvas
{
    public class PdfCanvas
    {
        internal readonly PdfPage Page;
        XGraphicsPath path = new XGraphicsPath();
        XPoint at;
        float lineWidth = 1;

        public PdfCanvas(PdfPage page) { Page = page; }

        public virtual PdfCanvas SetLineWidth(float lineWidth) { this.lineWidth = lineWidth; return this; }
        public virtual PdfCanvas MoveTo(double x, double y) { path.StartFigure(); at = new XPoint(x, Page.Y(y)); return this; }
        public virtual PdfCanvas LineTo(double x, double y) { path.AddLine(at, at = new XPoint(x, Page.Y(y))); return this; }
        public virtual PdfCanvas Stroke()
        {
            Page.Graphics.DrawPath(new XPen(XColors.Black, lineWidth), path);
            path = new XGraphicsPath();
            return this;
        }
        /// <summary>
        /// Release does nothing in this stub, because drawing already went to the page's shared
        /// graphics. iText's Release drops the canvas's hold on its content stream and resources.
        /// </summary>
        public virtual void Release() { }
    }
}

namespace iText.Kernel.Events
{
    public class Event
    {
        protected readonly string type;
        public Event(string type) { this.type = type; }
    }

    public interface IEventHandler
    {
        void HandleEvent(Event @event);
    }

    public class PdfDocumentEvent : Event
    {
        public const string START_PAGE = "StartPdfPage";
        public const string END_PAGE = "EndPdfPage";
        readonly Pdf.PdfPage page;
        public PdfDocumentEvent(string type, Pdf.PdfPage page) : base(type) { this.page = page; }
        public virtual Pdf.PdfDocument GetDocument() => page.Document;
        public virtual Pdf.PdfPage GetPage() => page;
    }
}

namespace iText.Kernel.Geom
{
    public class Rectangle
    {
        readonly float x, y, width, height;
        public Rectangle(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public virtual float GetWidth() => width;
        public virtual float GetHeight() => height;
        public virtual float GetLeft() => x;
        public virtual float GetRight() => x + width;
        public virtual float GetBottom() => y;
        public virtual float GetTop() => y + height;
    }

    public class PageSize : Rectangle
    {
        /// <summary>
        /// Page events here fire synchronously: START_PAGE inside AddPage, and END_PAGE for every
        /// page only at Close.
        /// </summary>
        public static readonly PageSize A4 = new PageSize(595, 842);
        public PageSize(float width, float height) : base(0, 0, width, height) { }
    }
}

namespace iText.Kernel.Colors
{
    public abstract class Color
    {
        internal readonly XColor X;
        protected Color(int r, int g, int b) { X = XColor.FromArgb(r, g, b); }
    }

    public class DeviceRgb : Color
    {
        public DeviceRgb(int r, int g, int b) : base(r, g, b) { }
    }

    public class ColorConstants
    {
        public static readonly Color BLACK = new DeviceRgb(0, 0, 0);
        public static readonly Color BLUE = new DeviceRgb(0, 0, 255);
        public static readonly Color LIGHT_GRAY = new DeviceRgb(192, 192, 192);
    }
}

namespace iText.IO.Image
{
    public class ImageData
    {
        readonly byte[] bytes;
        XImage image;
        internal ImageData(byte[] bytes) { this.bytes = bytes; }
        internal XImage X => image ?? (image = XImage.FromStream(new MemoryStream(bytes)));
        public virtual float GetWidth() => X.PixelWidth;
        public virtual float GetHeight() => X.PixelHeight;
    }

    public sealed class ImageDataFactory
    {
        public static ImageData Create(string filename) => new ImageData(File.ReadAllBytes(filename));
    }
}
