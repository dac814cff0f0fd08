using System;
using System.IO;
using MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes;
using PdfSharpCore;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using PdfSharpCore.Utils;
using SixLabors.ImageSharp.PixelFormats;

namespace PRIBEVIA
{
    /// <summary>
    /// Draws a print layout on A4 pages with PdfSharpCore: the title at the top of the first page,
    /// then the items in the content's columns, each its picture with the name below as text.
    /// The font is the system's "DejaVu Sans" (Debian's fonts-dejavu-core), found by PdfSharpCore's
    /// own font resolver.
    /// </summary>
    public class PdfSharpPDFGenerator : IPDFGenerator
    {
        private const string FontFamily = "DejaVu Sans";
        private const double Margin = 36;
        private const double TitleHeight = 40;
        private const double TitleFontSize = 20;
        private const double NameHeight = 20;
        private const double NameFontSize = 12;
        private const double MinNameFontSize = 6;
        private const double CellPadding = 6;

        static PdfSharpPDFGenerator()
        {
            // PdfSharpCore reads pictures only through this app-wide setting.
            if (ImageSource.ImageSourceImpl == null)
            {
                ImageSource.ImageSourceImpl = new ImageSharpImageSource<Rgba32>();
            }
        }

        public IPDFGenerator.PDFData GeneratePDF(PDFContentObject content)
        {
            int columns = Math.Max(1, content.Columns);
            (int Page, int Row, int Column)[] placements = Arrange(content.Items.Count, columns, content.LayoutType);
            int pageCount = placements.Length > 0 ? placements[placements.Length - 1].Page + 1 : 1;
            int rowsPerPage = content.LayoutType == PDFLayout.Type.Poster && placements.Length > 0 ? placements[placements.Length - 1].Row + 1 : 1;

            XPdfFontOptions fontOptions = new XPdfFontOptions(PdfFontEncoding.Unicode);
            XFont titleFont = new XFont(FontFamily, TitleFontSize, XFontStyle.Bold, fontOptions);

            using PdfDocument document = new PdfDocument();
            document.Info.Title = content.Title ?? string.Empty;

            int next = 0;
            for (int pageIndex = 0; pageIndex < pageCount; pageIndex++)
            {
                PdfPage page = document.AddPage();
                page.Size = PageSize.A4;
                page.Orientation = content.LayoutOrientation == PDFLayout.Orientation.Landscape ? PageOrientation.Landscape : PageOrientation.Portrait;

                using XGraphics gfx = XGraphics.FromPdfPage(page);
                double width = page.Width.Point;
                double height = page.Height.Point;
                double top = Margin;

                if (pageIndex == 0 && !string.IsNullOrEmpty(content.Title))
                {
                    gfx.DrawString(content.Title, titleFont, XBrushes.Black, new XRect(Margin, top, width - 2 * Margin, TitleHeight), XStringFormats.Center);
                    top += TitleHeight;
                }

                // Rows shrink to fit the page, but a cell is never taller than a square picture
                // with its name.
                double cellWidth = (width - 2 * Margin) / columns;
                double cellHeight = Math.Min((height - Margin - top) / rowsPerPage, cellWidth + NameHeight);

                for (; next < placements.Length && placements[next].Page == pageIndex; next++)
                {
                    XRect cell = new XRect(Margin + placements[next].Column * cellWidth, top + placements[next].Row * cellHeight, cellWidth, cellHeight);
                    DrawItem(gfx, content.Items[next], next, cell, fontOptions);
                }
            }

            using MemoryStream stream = new MemoryStream();
            document.Save(stream, false);
            return new IPDFGenerator.PDFData { Path = null, Data = stream.ToArray() };
        }

        /// <summary>
        /// Where each item goes, in item order: a poster puts all items on page 0 in rows of
        /// columns; a book puts one row of columns items on each page.
        /// </summary>
        public static (int Page, int Row, int Column)[] Arrange(int itemCount, int columns, PDFLayout.Type type)
        {
            columns = Math.Max(1, columns);
            (int Page, int Row, int Column)[] placements = new (int Page, int Row, int Column)[Math.Max(0, itemCount)];
            for (int i = 0; i < placements.Length; i++)
            {
                placements[i] = type == PDFLayout.Type.Book ? (i / columns, 0, i % columns) : (0, i / columns, i % columns);
            }
            return placements;
        }

        private static void DrawItem(XGraphics gfx, PDFContentObject.Item item, int index, XRect cell, XPdfFontOptions fontOptions)
        {
            XRect pictureArea = new XRect(cell.X + CellPadding, cell.Y + CellPadding, cell.Width - 2 * CellPadding, cell.Height - NameHeight - 2 * CellPadding);
            if (item.Picture != null && pictureArea.Width > 0 && pictureArea.Height > 0)
            {
                XImage image = XImage.FromImageSource(ImageSource.FromBinary("item" + index, () => item.Picture));
                double scale = Math.Min(pictureArea.Width / image.PixelWidth, pictureArea.Height / image.PixelHeight);
                double pictureWidth = image.PixelWidth * scale;
                double pictureHeight = image.PixelHeight * scale;
                gfx.DrawImage(image, pictureArea.X + (pictureArea.Width - pictureWidth) / 2, pictureArea.Y + (pictureArea.Height - pictureHeight) / 2, pictureWidth, pictureHeight);
            }

            string name = item.Name ?? string.Empty;
            XRect nameArea = new XRect(cell.X + CellPadding, cell.Bottom - CellPadding - NameHeight, cell.Width - 2 * CellPadding, NameHeight);
            gfx.DrawString(name, FitFont(gfx, name, nameArea.Width, fontOptions), XBrushes.Black, nameArea, XStringFormats.Center);
        }

        /// <summary>
        /// Long names get a smaller font, down to MinNameFontSize, to stay inside their cell.
        /// </summary>
        private static XFont FitFont(XGraphics gfx, string text, double maxWidth, XPdfFontOptions fontOptions)
        {
            double size = NameFontSize;
            XFont font = new XFont(FontFamily, size, XFontStyle.Regular, fontOptions);
            while (size > MinNameFontSize && gfx.MeasureString(text, font).Width > maxWidth)
            {
                size--;
                font = new XFont(FontFamily, size, XFontStyle.Regular, fontOptions);
            }
            return font;
        }
    }
}
