// Stand-in for iText 7 (itext7, not served by NuGet here), drawing through PDFsharp.
// Layout part: property containers, Document, Canvas, Style and the elements the callers use.
using System.Collections.Generic;
using iText.Kernel.Colors;
using iText.Kernel.Geom;
using iText.Kernel.Pdf;
using iText.Layout.Borders;
using iText.Layout.Element;
using iText.Layout.Properties;
using iText.Layout.Renderer;

namespace iText.Layout
{
    public interface IPropertyContainer { }

    public abstract class ElementPropertyContainer<T> : IPropertyContainer, IProps where T : IPropertyContainer
    {
        internal readonly Dictionary<string, object> Props = new Dictionary<string, object>();
        internal readonly List<Style> Styles = new List<Style>();

        // Own value first, then the styles added to the element.
        internal bool TryGet(string key, out object value)
        {
            if (Props.TryGetValue(key, out value)) return true;
            foreach (var s in Styles) if (s.TryGet(key, out value)) return true;
            return false;
        }
        bool IProps.TryGet(string key, out object value) => TryGet(key, out value);

        T Set(string key, object value) { Props[key] = value; return (T)(object)this; }
        public virtual T SetBackgroundColor(Color backgroundColor) => Set("bg", backgroundColor);
        public virtual T SetFontColor(Color fontColor) => Set("color", fontColor);
        public virtual T SetFontSize(float fontSize) => Set("size", fontSize);
        public virtual T SetBold() => Set("bold", true);
        public virtual T SetTextAlignment(TextAlignment? alignment) => Set("align", alignment);
        public virtual T SetBorder(Border border) => Set("border", border);
    }

    public class Style : ElementPropertyContainer<Style> { }

    public abstract class RootElement<T> : ElementPropertyContainer<T> where T : IPropertyContainer
    {
        internal Area Area;
        internal abstract void Begin();

        T Flow(IElement e) { Begin(); Area.Flow(e, this); return (T)(object)this; }
        public virtual T Add(IBlockElement element) => Flow(element);
        public virtual T Add(Image image) => Flow(image);

        public virtual T ShowTextAligned(Paragraph p, float x, float y, TextAlignment? textAlign)
        {
            Begin();
            Area.ShowText(p, this, x, y, textAlign ?? TextAlignment.LEFT);
            return (T)(object)this;
        }

        public virtual void Close() { }
    }

    public class Document : RootElement<Document>
    {
        readonly PdfDocument pdfDoc;
        readonly PageSize pageSize;
        float top = 36, right = 36, bottom = 36, left = 36;

        public Document(PdfDocument pdfDoc, PageSize pageSize) { this.pdfDoc = pdfDoc; this.pageSize = pageSize; }

        public virtual void SetMargins(float topMargin, float rightMargin, float bottomMargin, float leftMargin)
        {
            top = topMargin; right = rightMargin; bottom = bottomMargin; left = leftMargin;
        }

        internal override void Begin()
        {
            if (Area == null)
                Area = new Area(pdfDoc.AddPage(pageSize), left, top, pageSize.GetWidth() - left - right, pageSize.GetHeight() - bottom,
                    () => { pdfDoc.EndPage(Area.Page); return pdfDoc.AddPage(pageSize); });
        }

        public override void Close() { pdfDoc.Close(); }
    }

    public class Canvas : RootElement<Canvas>
    {
        public Canvas(Kernel.Pdf.Canvas.PdfCanvas pdfCanvas, Rectangle rootArea)
        {
            var page = pdfCanvas.Page;
            Area = new Area(page, rootArea.GetLeft(), page.Y(rootArea.GetTop()), rootArea.GetWidth(), page.Y(rootArea.GetBottom()), null);
        }

        internal override void Begin() { }
    }
}

namespace iText.Layout.Element
{
    public interface IElement : IPropertyContainer { }
    public interface IBlockElement : IElement { }

    public abstract class AbstractElement<T> : ElementPropertyContainer<T>, IElement where T : IPropertyContainer
    {
        public virtual T AddStyle(Style style) { Styles.Add(style); return (T)(object)this; }
    }

    public abstract class BlockElement<T> : AbstractElement<T>, IBlockElement where T : IPropertyContainer { }

    public class Paragraph : BlockElement<Paragraph>
    {
        internal readonly string Text;
        /// <summary>
        /// A null text gives an empty paragraph in this stub, whereas iText's text constructor
        /// throws an argument exception.
        /// </summary>
        public Paragraph(string text) { Text = text ?? ""; }
    }

    public class Cell : BlockElement<Cell>
    {
        internal readonly int Rowspan, Colspan;
        internal readonly List<IBlockElement> Content = new List<IBlockElement>();
        public Cell() : this(1, 1) { }
        public Cell(int rowspan, int colspan) { Rowspan = System.Math.Max(1, rowspan); Colspan = System.Math.Max(1, colspan); }
        public virtual Cell Add(IBlockElement element) { Content.Add(element); return this; }
    }

    public class Table : BlockElement<Table>
    {
        internal readonly int Columns;
        internal readonly List<Cell> Header = new List<Cell>(), Body = new List<Cell>();
        internal bool FullWidth;
        public Table(int numColumns) { Columns = numColumns; }
        public virtual Table UseAllAvailableWidth() { FullWidth = true; return this; }
        public virtual Table AddHeaderCell(Cell headerCell) { Header.Add(headerCell); return this; }
        public virtual Table AddCell(Cell cell) { Body.Add(cell); return this; }
    }

    public class Image : AbstractElement<Image>
    {
        internal readonly IO.Image.ImageData Data;
        internal float? Width, FixedLeft, FixedBottom;
        public Image(IO.Image.ImageData img) { Data = img; }
        public virtual Image SetWidth(float width) { Width = width; return this; }
        public virtual Image SetFixedPosition(float left, float bottom) { FixedLeft = left; FixedBottom = bottom; return this; }
        public virtual float GetImageWidth() => Data.GetWidth();
        public virtual float GetImageHeight() => Data.GetHeight();
        internal float DrawWidth => Width ?? GetImageWidth();
        internal float DrawHeight => DrawWidth * GetImageHeight() / GetImageWidth();
    }
}

namespace iText.Layout.Borders
{
    public abstract class Border
    {
        public static readonly Border NO_BORDER = null;
    }
}

namespace iText.Layout.Properties
{
    public enum TextAlignment { LEFT, CENTER, RIGHT, JUSTIFIED, JUSTIFIED_ALL }
}
