// Stand-in for iText 7 (itext7, not served by NuGet here), drawing through PDFsharp.
// Kernel part: PdfWriter, PdfDocument, PdfPage, page events, geometry, colours, PdfCanvas.
using System;
using System.Collections.Generic;
using System.IO;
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
        readonly List<KeyValuePair<string, Events.IEventHandler>> handlers = new List<KeyValuePair<string, Events.IEventHandler>>();
        bool closed;

        public PdfDocument(PdfWriter writer) { this.writer = writer; Layout.Renderer.Fonts.Init(); }

        public void AddEventHandler(string type, Events.IEventHandler handler)
        {
            handlers.Add(new KeyValuePair<string, Events.IEventHandler>(type, handler));
        }

        public int GetPageNumber(PdfPage page) { return Pages.IndexOf(page) + 1; }

        internal PdfPage AddPage(Geom.PageSize size)
        {
            var p = new PdfPage(this, Doc.AddPage(), size);
            Pages.Add(p);
            Dispatch(Events.PdfDocumentEvent.START_PAGE, p);
            return p;
        }

        internal void EndPage(PdfPage page)
        {
            if (page.Ended) return;
            page.Ended = true;
            Dispatch(Events.PdfDocumentEvent.END_PAGE, page);
        }

        void Dispatch(string type, PdfPage page)
        {
            foreach (var h in handlers.ToArray())
                if (h.Key == type) h.Value.HandleEvent(new Events.PdfDocumentEvent(type, page));
        }

        public void Close()
        {
            if (closed) return;
            closed = true;
            if (Pages.Count == 0) AddPage(Geom.PageSize.A4);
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
        readonly Geom.Rectangle size;
        XGraphics gfx;

        internal PdfPage(PdfDocument doc, PdfSharp.Pdf.PdfPage page, Geom.Rectangle size)
        {
            Document = doc; Page = page; this.size = size;
            page.Width = XUnit.FromPoint(size.GetWidth());
            page.Height = XUnit.FromPoint(size.GetHeight());
        }

        public Geom.Rectangle GetPageSize() { return size; }

        // One drawing context per page, shared by the layout and the page-event canvases.
        internal XGraphics Graphics { get { return gfx ?? (gfx = XGraphics.FromPdfPage(Page, XGraphicsPdfPageOptions.Append)); } }
        internal void ReleaseGraphics() { if (gfx != null) { gfx.Dispose(); gfx = null; } }
        // iText measures from the bottom-left corner, PDFsharp from the top-left.
        internal double Y(double itextY) { return size.GetHeight() - itextY; }
    }
}

namespace iText.Kernel.Pdf.Canvas
{
    public class PdfCanvas
    {
        readonly PdfPage page;
        readonly List<XPoint[]> lines = new List<XPoint[]>();
        XPoint at;
        float lineWidth = 1;

        public PdfCanvas(PdfPage page) { this.page = page; }
        internal PdfPage Page { get { return page; } }

        public virtual PdfCanvas SetLineWidth(float lineWidth) { this.lineWidth = lineWidth; return this; }
        public virtual PdfCanvas MoveTo(double x, double y) { at = new XPoint(x, page.Y(y)); return this; }
        public virtual PdfCanvas LineTo(double x, double y)
        {
            var to = new XPoint(x, page.Y(y));
            lines.Add(new[] { at, to });
            at = to;
            return this;
        }
        public virtual PdfCanvas Stroke()
        {
            var pen = new XPen(XColors.Black, lineWidth);
            foreach (var l in lines) page.Graphics.DrawLine(pen, l[0], l[1]);
            lines.Clear();
            return this;
        }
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
        public virtual Pdf.PdfDocument GetDocument() { return page.Document; }
        public virtual Pdf.PdfPage GetPage() { return page; }
    }
}

namespace iText.Kernel.Geom
{
    public class Rectangle
    {
        readonly float x, y, width, height;
        public Rectangle(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public virtual float GetWidth() { return width; }
        public virtual float GetHeight() { return height; }
        public virtual float GetLeft() { return x; }
        public virtual float GetRight() { return x + width; }
        public virtual float GetBottom() { return y; }
        public virtual float GetTop() { return y + height; }
    }

    public class PageSize : Rectangle
    {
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
        internal XImage X { get { return image ?? (image = XImage.FromStream(new MemoryStream(bytes))); } }
        public virtual float GetWidth() { return X.PixelWidth; }
        public virtual float GetHeight() { return X.PixelHeight; }
    }

    public sealed class ImageDataFactory
    {
        public static ImageData Create(string filename) { return new ImageData(File.ReadAllBytes(filename)); }
    }
}
