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
        static readonly string[][] Files =
        {
            new[] { "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf", @"C:\Windows\Fonts\arial.ttf" },
            new[] { "/usr/share/fonts/truetype/dejavu/DejaVuSans-Bold.ttf", @"C:\Windows\Fonts\arialbd.ttf" },
        };
        static readonly Dictionary<string, XFont> cache = new Dictionary<string, XFont>();
        static XGraphics measure;

        internal static void Init()
        {
            lock (cache)
                if (GlobalFontSettings.FontResolver == null) GlobalFontSettings.FontResolver = new Fonts();
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            var files = Files[isBold ? 1 : 0];
            return new FontResolverInfo(files.FirstOrDefault(File.Exists) ?? files[0]);
        }

        public byte[] GetFont(string faceName) { return File.ReadAllBytes(faceName); }

        internal static XFont Get(double size, bool bold)
        {
            lock (cache)
            {
                var key = size + (bold ? "b" : "");
                XFont f;
                if (!cache.TryGetValue(key, out f))
                    cache[key] = f = new XFont("DejaVu Sans", size, bold ? XFontStyleEx.Bold : XFontStyleEx.Regular);
                return f;
            }
        }

        internal static double Width(string s, XFont f)
        {
            lock (cache)
            {
                if (measure == null) measure = XGraphics.CreateMeasureContext(new XSize(2000, 2000), XGraphicsUnit.Point, XPageDirection.Downwards);
                return s.Length == 0 ? 0 : measure.MeasureString(s, f).Width;
            }
        }
    }

    // Resolved text properties of a paragraph: own value, then the enclosing cell, table and root.
    internal class Text
    {
        internal XFont Font; internal XBrush Brush; internal TextAlignment Align; internal double Size;
        internal List<string> Lines;
        internal double Height { get { return Lines.Count * Size * 1.35; } }

        internal Text(string text, IEnumerable<IProps> chain)
        {
            Size = Get<float?>(chain, "size") ?? 12;
            Font = Fonts.Get(Size, Get<bool?>(chain, "bold") ?? false);
            Brush = new XSolidBrush((Get<Color>(chain, "color") ?? ColorConstants.BLACK).X);
            Align = Get<TextAlignment?>(chain, "align") ?? TextAlignment.LEFT;
            Lines = text.Length == 0 ? new List<string>() : text.Split('\n').ToList();
        }

        internal static T Get<T>(IEnumerable<IProps> chain, string key)
        {
            object v;
            foreach (var p in chain) if (p.TryGet(key, out v)) return (T)v;
            return default(T);
        }

        internal double Widest() { return Lines.Select(l => Fonts.Width(l, Font)).DefaultIfEmpty(0).Max(); }
        internal double LongestWord() { return Lines.SelectMany(l => l.Split(' ')).Select(w => Fonts.Width(w, Font)).DefaultIfEmpty(0).Max(); }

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
                    var tryLine = line.Length == 0 ? w : line + " " + w;
                    if (Fonts.Width(tryLine, Font) <= width) { line = tryLine; continue; }
                    if (line.Length > 0) { result.Add(line); line = ""; }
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

        // Draws the lines from the top of the box; the baseline sits about 1.02 em below the top of a 1.35 em line.
        internal void Draw(XGraphics g, double x, double top, double width)
        {
            foreach (var l in Lines) { DrawLine(g, l, x, top, width); top += Size * 1.35; }
        }

        internal void DrawLine(XGraphics g, string line, double x, double top, double width)
        {
            double w = Fonts.Width(line, Font);
            double lx = Align == TextAlignment.CENTER ? x + (width - w) / 2 : Align == TextAlignment.RIGHT ? x + width - w : x;
            g.DrawString(line, Font, Brush, lx, top + Size * 1.02, XStringFormats.BaseLineLeft);
        }
    }

    // A laid-out cell in the table grid.
    internal class Placed
    {
        internal Cell Cell; internal int R, C, RS, CS; internal List<Text> Texts; internal double H;
    }

    // The space content flows into: the page area inside the margins (Document) or a fixed rectangle (Canvas).
    // Coordinates are PDFsharp's (from the top of the page, downwards).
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

        XGraphics G { get { return Page.Graphics; } }

        bool Break()
        {
            if (next == null) return false;
            Page = next();
            y = top;
            return true;
        }

        internal void Flow(IElement e, IProps root)
        {
            var p = e as Paragraph;
            if (p != null)
            {
                var t = new Text(p.Text, new[] { (IProps)p, root });
                t.Wrap(width);
                y += ParaMargin;
                foreach (var line in t.Lines)
                {
                    if (y + t.Size * 1.35 > bottom && y > top) Break();
                    t.DrawLine(G, line, left, y, width);
                    y += t.Size * 1.35;
                }
                y += ParaMargin;
            }
            var img = e as Image;
            if (img != null)
            {
                if (img.FixedLeft.HasValue)
                    G.DrawImage(img.Data.X, img.FixedLeft.Value, Page.Y(img.FixedBottom.Value) - img.DrawHeight, img.DrawWidth, img.DrawHeight);
                else
                {
                    if (y + img.DrawHeight > bottom && y > top) Break();
                    G.DrawImage(img.Data.X, left, y, img.DrawWidth, img.DrawHeight);
                    y += img.DrawHeight;
                }
            }
            var table = e as Table;
            if (table != null) FlowTable(table, root);
        }

        internal void ShowText(Paragraph p, IProps root, float x, float yBottom, TextAlignment align)
        {
            var t = new Text(p.Text, new[] { (IProps)p, root }) { Align = align };
            double w = t.Widest();
            double lx = align == TextAlignment.CENTER ? x - w / 2 : align == TextAlignment.RIGHT ? x - w : x;
            t.Draw(G, lx, Page.Y(yBottom) - t.Height, w);
        }

        static List<Placed> Place(List<Cell> cells, int n, out int rows)
        {
            var taken = new List<bool[]>();
            var result = new List<Placed>();
            int r = 0, c = 0;
            foreach (var cell in cells)
            {
                while (true)
                {
                    while (taken.Count <= r) taken.Add(new bool[n]);
                    if (c >= n) { r++; c = 0; continue; }
                    if (taken[r][c]) { c++; continue; }
                    break;
                }
                var p = new Placed { Cell = cell, R = r, C = c, RS = cell.Rowspan, CS = Math.Min(cell.Colspan, n - c) };
                for (int i = r; i < r + p.RS; i++)
                {
                    while (taken.Count <= i) taken.Add(new bool[n]);
                    for (int j = c; j < c + p.CS; j++) taken[i][j] = true;
                }
                result.Add(p);
                c += p.CS;
            }
            rows = cells.Count == 0 ? 0 : taken.Count;
            return result;
        }

        void FlowTable(Table t, IProps root)
        {
            int n = t.Columns, headRows, bodyRows;
            var head = Place(t.Header, n, out headRows);
            var body = Place(t.Body, n, out bodyRows);
            var all = head.Concat(body).ToList();
            foreach (var p in all)
                p.Texts = p.Cell.Content.OfType<Paragraph>().Select(par => new Text(par.Text, new IProps[] { par, p.Cell, t, root })).ToList();

            // Column widths from the content: natural (unwrapped) and minimal (longest word) widths.
            double[] nat = new double[n], min = new double[n];
            for (int i = 0; i < n; i++) nat[i] = min[i] = 2 * Pad + BorderWidth;
            foreach (var p in all.Where(p => p.CS == 1))
                foreach (var x in p.Texts)
                {
                    nat[p.C] = Math.Max(nat[p.C], x.Widest() + 2 * Pad + BorderWidth);
                    min[p.C] = Math.Max(min[p.C], x.LongestWord() + 2 * Pad + BorderWidth);
                }
            double sumNat = nat.Sum(), sumMin = min.Sum(), W = t.FullWidth ? width : Math.Min(width, sumNat);
            var colW = new double[n];
            for (int i = 0; i < n; i++)
                colW[i] = sumNat <= W ? nat[i] + (W - sumNat) * nat[i] / sumNat
                        : sumMin < W ? min[i] + (W - sumMin) * (nat[i] - min[i]) / (sumNat - sumMin)
                        : W * min[i] / sumMin;
            var colX = new double[n + 1];
            colX[0] = left;
            for (int i = 0; i < n; i++) colX[i + 1] = colX[i] + colW[i];

            foreach (var p in all)
            {
                p.H = 2 * Pad;
                foreach (var x in p.Texts) { x.Wrap(colX[p.C + p.CS] - colX[p.C] - 2 * Pad); p.H += x.Height + 2 * ParaMargin; }
            }
            var headH = Heights(head, headRows);
            var bodyH = Heights(body, bodyRows);

            DrawRows(head, headH, 0, headRows, colX);
            bool fresh = true;
            for (int r = 0; r < bodyRows;)
            {
                // Rows joined by a rowspan stay on one page.
                int end = r;
                for (int k = r; k <= end; k++)
                    foreach (var p in body.Where(p => p.R == k)) end = Math.Max(end, p.R + p.RS - 1);
                double h = 0;
                for (int k = r; k <= end; k++) h += bodyH[k];
                if (y + h > bottom && !fresh && Break()) DrawRows(head, headH, 0, headRows, colX);
                DrawRows(body, bodyH, r, end + 1, colX);
                fresh = false;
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
                double sum = 0;
                for (int k = p.R; k < p.R + p.RS; k++) sum += h[k];
                if (sum < p.H) h[p.R + p.RS - 1] += p.H - sum;
            }
            return h;
        }

        void DrawRows(List<Placed> cells, double[] h, int from, int to, double[] colX)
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
                    var cellProps = new IProps[] { p.Cell };
                    if (pass == 0)
                    {
                        var bg = Text.Get<Color>(cellProps, "bg");
                        if (bg != null) G.DrawRectangle(new XSolidBrush(bg.X), x, top, w, ch);
                    }
                    else if (pass == 1)
                    {
                        object b;
                        if (!((IProps)p.Cell).TryGet("border", out b) || b != null) G.DrawRectangle(pen, x, top, w, ch);
                    }
                    else
                    {
                        double ty = top + Pad;
                        foreach (var t in p.Texts) { t.Draw(G, x + Pad, ty + ParaMargin, w - 2 * Pad); ty += t.Height + 2 * ParaMargin; }
                    }
                }
            y = rowY[to - from];
        }
    }
}
