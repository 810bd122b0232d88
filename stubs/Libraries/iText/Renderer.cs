// Stand-in for iText 7 (itext7, not served by NuGet here), drawing through PDFsharp.
// Internal layout: fonts, text wrapping, table layout with page breaks, images.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using iText.Kernel.Colors;
using iText.Kernel.Pdf;
using iText.Layout.Element;
using iText.Layout.Properties;
using PdfSharp.Drawing;
using PdfSharp.Fonts;

namespace iText.Layout.Renderer
{
    internal interface IProps { bool TryGet(string key, out object value); }

    // PDFsharp finds no system fonts on Linux: every family resolves to DejaVu Sans (fonts-dejavu-core).
    internal class Fonts : IFontResolver
    {
        static readonly Dictionary<string, XFont> cache = new Dictionary<string, XFont>();
        static readonly XGraphics measure = XGraphics.CreateMeasureContext(new XSize(2000, 2000), XGraphicsUnit.Point, XPageDirection.Downwards);

        internal static void Init()
        {
            lock (cache) if (GlobalFontSettings.FontResolver == null) GlobalFontSettings.FontResolver = new Fonts();
        }

        /// <summary>
        /// Every family resolves to DejaVu Sans here, and italic is ignored, whereas iText lays
        /// text out in Helvetica by default. Text widths, word wraps and column widths therefore
        /// differ from the library's.
        /// </summary>
        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic) =>
            new FontResolverInfo("/usr/share/fonts/truetype/dejavu/DejaVuSans" + (isBold ? "-Bold" : "") + ".ttf");

        public byte[] GetFont(string faceName) => File.ReadAllBytes(faceName);

        internal static XFont Get(double size, bool bold)
        {
            lock (cache)
            {
                var key = size + (bold ? "b" : "");
                if (!cache.TryGetValue(key, out var f))
                    cache[key] = f = new XFont("DejaVu Sans", size, bold ? XFontStyleEx.Bold : XFontStyleEx.Regular);
                return f;
            }
        }

        internal static double Width(string s, XFont f)
        {
            lock (cache) return s.Length == 0 ? 0 : measure.MeasureString(s, f).Width;
        }
    }

    // A paragraph's text with its properties resolved along the chain: own value, enclosing cell, table, root.
    internal class Text
    {
        internal XFont Font; internal XBrush Brush; internal TextAlignment Align; internal double Size;
        internal List<string> Lines;
        internal double Height => Lines.Count * Size * 1.35;

        internal Text(string text, params IProps[] chain)
        {
            Size = Get<float?>(chain, "size") ?? 12;
            Font = Fonts.Get(Size, Get<bool?>(chain, "bold") ?? false);
            Brush = new XSolidBrush((Get<Color>(chain, "color") ?? ColorConstants.BLACK).X);
            Align = Get<TextAlignment?>(chain, "align") ?? TextAlignment.LEFT;
            Lines = text.Length == 0 ? new List<string>() : text.Split('\n').ToList();
        }

        internal static T Get<T>(IEnumerable<IProps> chain, string key)
        {
            foreach (var p in chain) if (p.TryGet(key, out var v)) return (T)v;
            return default(T);
        }

        internal double Widest() => Lines.Select(l => Fonts.Width(l, Font)).DefaultIfEmpty(0).Max();
        internal double LongestWord() => Lines.SelectMany(l => l.Split(' ')).Select(w => Fonts.Width(w, Font)).DefaultIfEmpty(0).Max();

        // Greedy word wrap; a word wider than the line is cut between characters.
        internal void Wrap(double width)
        {
            var result = new List<string>();
            foreach (var para in Lines)
            {
                var line = "";
                foreach (var word in para.Split(' '))
                {
                    var w = word;
                    var joined = line.Length == 0 ? w : line + " " + w;
                    if (Fonts.Width(joined, Font) <= width) { line = joined; continue; }
                    if (line.Length > 0) result.Add(line);
                    while (w.Length > 1 && Fonts.Width(w, Font) > width)
                    {
                        int n = w.Length - 1;
                        while (n > 1 && Fonts.Width(w.Substring(0, n), Font) > width) n--;
                        result.Add(w.Substring(0, n));
                        w = w.Substring(n);
                    }
                    line = w;
                }
                result.Add(line);
            }
            Lines = result;
        }

        // Lines of 1.35 em; the baseline sits about 1.02 em below the top of a line.
        internal void Draw(XGraphics g, double x, double top, double width)
        {
            foreach (var l in Lines)
            {
                double w = Fonts.Width(l, Font);
                double lx = Align == TextAlignment.CENTER ? x + (width - w) / 2 : Align == TextAlignment.RIGHT ? x + width - w : x;
                g.DrawString(l, Font, Brush, lx, top + Size * 1.02, XStringFormats.BaseLineLeft);
                top += Size * 1.35;
            }
        }
    }

    internal class Placed { internal Cell Cell; internal int R, C, RS, CS; internal List<Text> Texts; internal double H; }

    // Where content flows: the page inside the margins (Document, breaking to new pages) or a fixed
    // rectangle (Canvas). Coordinates are PDFsharp's: from the top of the page, downwards.
    internal class Area
    {
        const double Pad = 2, ParaMargin = 4, BorderWidth = 0.5;
        internal PdfPage Page;
        readonly double left, top, width, bottom;
        readonly Func<PdfPage> next;
        double y;

        internal Area(PdfPage page, double left, double top, double width, double bottom, Func<PdfPage> next)
        {
            Page = page; this.left = left; this.top = top; this.width = width; this.bottom = bottom; this.next = next; y = top;
        }

        XGraphics G => Page.Graphics;

        bool Break()
        {
            if (next == null) return false;
            Page = next();
            y = top;
            return true;
        }

        internal void Flow(IElement e, IProps root)
        {
            if (e is Paragraph p)   // laid out as a one-cell table without border or padding
            {
                var t = new Table(1).UseAllAvailableWidth();
                t.AddCell(new Cell().Add(p).SetBorder(null));
                FlowTable(t, root, 0);
            }
            else if (e is Table table) FlowTable(table, root, Pad);
            else if (e is Image img)   // at its fixed position, else at the cursor
            {
                double h = img.DrawHeight, iy = img.FixedLeft.HasValue ? Page.Y(img.FixedBottom.Value) - h : (y += h) - h;
                G.DrawImage(img.Data.X, img.FixedLeft ?? left, iy, img.DrawWidth, h);
            }
        }

        // y is the bottom of the last line (iText's default VerticalAlignment.BOTTOM); no wrapping.
        internal void ShowText(Paragraph p, IProps root, float x, float yBottom, TextAlignment align)
        {
            var t = new Text(p.Text, p, root) { Align = align };
            double w = t.Widest();
            t.Draw(G, align == TextAlignment.CENTER ? x - w / 2 : align == TextAlignment.RIGHT ? x - w : x, Page.Y(yBottom) - t.Height, w);
        }

        static List<Placed> Place(List<Cell> cells, int n, out int rows)
        {
            var taken = new List<bool[]>();
            var result = new List<Placed>();
            int r = 0, c = 0;
            foreach (var cell in cells)
            {
                for (; ; c++)
                {
                    if (c >= n) { r++; c = 0; }
                    while (taken.Count < r + cell.Rowspan) taken.Add(new bool[n]);
                    if (!taken[r][c]) break;
                }
                var p = new Placed { Cell = cell, R = r, C = c, RS = cell.Rowspan, CS = Math.Min(cell.Colspan, n - c) };
                for (int i = r; i < r + p.RS; i++)
                    for (int j = c; j < c + p.CS; j++) taken[i][j] = true;
                result.Add(p);
                c += p.CS;
            }
            rows = cells.Count == 0 ? 0 : taken.Count;
            return result;
        }

        void FlowTable(Table t, IProps root, double pad)
        {
            int n = t.Columns;
            var head = Place(t.Header, n, out int headRows);
            var body = Place(t.Body, n, out int bodyRows);
            var all = head.Concat(body).ToList();
            foreach (var p in all)
                p.Texts = p.Cell.Content.OfType<Paragraph>().Select(par => new Text(par.Text, par, p.Cell, t, root)).ToList();

            // Column widths from the content: natural (unwrapped) and minimal (longest word) widths.
            double[] nat = new double[n], min = new double[n];
            for (int i = 0; i < n; i++) nat[i] = min[i] = 2 * pad + BorderWidth;
            foreach (var p in all.Where(p => p.CS == 1))
                foreach (var x in p.Texts)
                {
                    nat[p.C] = Math.Max(nat[p.C], x.Widest() + 2 * pad + BorderWidth);
                    min[p.C] = Math.Max(min[p.C], x.LongestWord() + 2 * pad + BorderWidth);
                }
            double sumNat = nat.Sum(), sumMin = min.Sum(), W = t.FullWidth ? width : Math.Min(width, sumNat);
            var colX = new double[n + 1];
            colX[0] = left;
            for (int i = 0; i < n; i++)
                colX[i + 1] = colX[i] + (sumNat <= W ? nat[i] * W / sumNat
                    : sumMin < W ? min[i] + (W - sumMin) * (nat[i] - min[i]) / (sumNat - sumMin)
                    : W * min[i] / sumMin);

            foreach (var p in all)
            {
                p.H = 2 * pad;
                foreach (var x in p.Texts) { x.Wrap(colX[p.C + p.CS] - colX[p.C] - 2 * pad); p.H += x.Height + 2 * ParaMargin; }
            }
            var headH = Heights(head, headRows);
            var bodyH = Heights(body, bodyRows);

            DrawRows(head, headH, 0, headRows, colX, pad);
            double bodyTop = y;
            for (int r = 0; r < bodyRows;)
            {
                int end = r;   // rows joined by a rowspan stay on one page
                for (int k = r; k <= end; k++)
                    foreach (var p in body.Where(p => p.R == k)) end = Math.Max(end, p.R + p.RS - 1);
                double h = bodyH.Skip(r).Take(end + 1 - r).Sum();
                // A group of rows taller than the whole area is still drawn once, at the top of a
                // fresh page, and runs past the bottom margin, whereas iText splits a row's
                // content across pages. In a Canvas area there is no next page, so rows that
                // overflow are drawn outside its rectangle, whereas iText does not render content
                // that does not fit a Canvas and logs a warning instead.
                if (y + h > bottom && y > bodyTop && Break()) { DrawRows(head, headH, 0, headRows, colX, pad); bodyTop = y; }
                DrawRows(body, bodyH, r, end + 1, colX, pad);
                r = end + 1;
            }
        }

        static double[] Heights(List<Placed> cells, int rows)
        {
            var h = new double[rows];
            foreach (var p in cells)
            {
                p.RS = Math.Min(p.RS, rows - p.R);
                if (p.RS == 1) h[p.R] = Math.Max(h[p.R], p.H);
            }
            foreach (var p in cells.Where(p => p.RS > 1))
            {
                double sum = h.Skip(p.R).Take(p.RS).Sum();
                if (sum < p.H) h[p.R + p.RS - 1] += p.H - sum;
            }
            return h;
        }

        // Backgrounds, then borders (0.5 pt unless set to Border.NO_BORDER), then the text.
        void DrawRows(List<Placed> cells, double[] h, int from, int to, double[] colX, double pad)
        {
            var rowY = new double[to - from + 1];
            rowY[0] = y;
            for (int k = from; k < to; k++) rowY[k - from + 1] = rowY[k - from] + h[k];
            var band = cells.Where(p => p.R >= from && p.R < to).ToList();
            var pen = new XPen(XColors.Black, BorderWidth);
            for (int pass = 0; pass < 3; pass++)
                foreach (var p in band)
                {
                    double x = colX[p.C], w = colX[p.C + p.CS] - x, top = rowY[p.R - from], ch = rowY[p.R - from + p.RS] - top;
                    IProps cell = p.Cell;
                    if (pass == 0 && cell.TryGet("bg", out var bg) && bg != null) G.DrawRectangle(new XSolidBrush(((Color)bg).X), x, top, w, ch);
                    if (pass == 1 && (!cell.TryGet("border", out var b) || b != null)) G.DrawRectangle(pen, x, top, w, ch);
                    if (pass == 2)
                    {
                        double ty = top + pad;
                        foreach (var t in p.Texts) { t.Draw(G, x + pad, ty + ParaMargin, w - 2 * pad); ty += t.Height + 2 * ParaMargin; }
                    }
                }
            y = rowY[to - from];
        }
    }
}
