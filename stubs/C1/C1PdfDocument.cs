// Stand-in for ComponentOne C1Pdf (no registry serves it): a PDF document of Letter pages drawn
// in points from the top left, handing on to the served PDFsharp. Fonts come from the machine's
// DejaVu Sans, as PDFsharp has no fonts of its own on Linux.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;

namespace C1.C1Pdf
{
	public class C1PdfDocument
	{
		private readonly PdfDocument _document = new PdfDocument();
		private XGraphics _graphics;

		static C1PdfDocument()
		{
			if (GlobalFontSettings.FontResolver == null)
				GlobalFontSettings.FontResolver = new SystemFontResolver();
		}

		public C1PdfDocument()
		{
			NewPage();
		}

		/// <summary>The page in points: Letter, 612 by 792.</summary>
		public RectangleF PageRectangle
		{
			get { return new RectangleF(0, 0, 612, 792); }
		}

		public void NewPage()
		{
			if (_graphics != null)
				_graphics.Dispose();
			PdfPage page = _document.AddPage();
			page.Width = XUnit.FromPoint(PageRectangle.Width);
			page.Height = XUnit.FromPoint(PageRectangle.Height);
			_graphics = XGraphics.FromPdfPage(page);
		}

		public SizeF MeasureString(string text, Font font)
		{
			XFont xfont = ToXFont(font);
			XSize size = _graphics.MeasureString(text, xfont);
			return new SizeF((float)size.Width, (float)xfont.GetHeight());
		}

		/// <summary>The size of the text wrapped at word breaks to the width.</summary>
		public SizeF MeasureString(string text, Font font, float width)
		{
			XFont xfont = ToXFont(font);
			float widest = 0;
			List<string> lines = Wrap(text, xfont, width);
			foreach (string line in lines)
				widest = Math.Max(widest, (float)_graphics.MeasureString(line, xfont).Width);
			return new SizeF(widest, (float)(lines.Count * xfont.GetHeight()));
		}

		public void FillRectangle(Brush brush, RectangleF rectangle)
		{
			_graphics.DrawRectangle(ToXBrush(brush), ToXRect(rectangle));
		}

		public void DrawRectangle(Pen pen, RectangleF rectangle)
		{
			_graphics.DrawRectangle(ToXPen(pen), ToXRect(rectangle));
		}

		public void DrawLine(Pen pen, float x1, float y1, float x2, float y2)
		{
			_graphics.DrawLine(ToXPen(pen), x1, y1, x2, y2);
		}

		public void DrawString(string text, Font font, Brush brush, RectangleF rectangle)
		{
			DrawString(text, font, brush, rectangle, new StringFormat());
		}

		/// <summary>Draws the text wrapped into the rectangle, each line aligned as the format says.</summary>
		public void DrawString(string text, Font font, Brush brush, RectangleF rectangle, StringFormat format)
		{
			XFont xfont = ToXFont(font);
			XStringFormat alignment = format.Alignment == StringAlignment.Center ? XStringFormats.TopCenter
				: format.Alignment == StringAlignment.Far ? XStringFormats.TopRight : XStringFormats.TopLeft;
			double lineHeight = xfont.GetHeight(), y = rectangle.Y;
			foreach (string line in Wrap(text, xfont, rectangle.Width))
			{
				_graphics.DrawString(line, xfont, ToXBrush(brush), new XRect(rectangle.X, y, rectangle.Width, lineHeight), alignment);
				y += lineHeight;
			}
		}

		/// <summary>An outline entry pointing at the height on the current page.</summary>
		public void AddBookmark(string text, int level, float y)
		{
			PdfOutlineCollection outlines = _document.Outlines;
			for (int i = 0; i < level && outlines.Count > 0; i++)
				outlines = outlines[outlines.Count - 1].Outlines;
			PdfOutline outline = outlines.Add(text, _document.Pages[_document.PageCount - 1], true);
			outline.PageDestinationType = PdfPageDestinationType.FitH;
			outline.Top = PageRectangle.Height - y;
		}

		/// <summary>A named destination on the current page, for links to it.</summary>
		public void AddTarget(string name, RectangleF rectangle)
		{
			_document.AddNamedDestination(name, _document.PageCount, PdfNamedDestinationParameters.CreateVerticalPosition(rectangle.X, PageRectangle.Height - rectangle.Y));
		}

		public void Save(Stream stream)
		{
			_graphics.Dispose();
			_graphics = null;
			_document.Save(stream, false);
		}

		private List<string> Wrap(string text, XFont font, double width)
		{
			List<string> lines = new List<string>();
			foreach (string paragraph in (text ?? string.Empty).Replace("\r", "").Split('\n'))
			{
				string line = string.Empty;
				foreach (string word in paragraph.Split(' '))
				{
					string longer = line.Length == 0 ? word : line + " " + word;
					if (line.Length > 0 && _graphics.MeasureString(longer, font).Width > width)
					{
						lines.Add(line);
						line = word;
					}
					else
						line = longer;
				}
				lines.Add(line);
			}
			return lines;
		}

		private static XFont ToXFont(Font font)
		{
			XFontStyleEx style = (font.Bold ? XFontStyleEx.Bold : XFontStyleEx.Regular) | (font.Italic ? XFontStyleEx.Italic : XFontStyleEx.Regular);
			return new XFont(font.Name, font.SizeInPoints, style);
		}

		private static XRect ToXRect(RectangleF rectangle)
		{
			return new XRect(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
		}

		private static XColor ToXColor(Color colour)
		{
			return XColor.FromArgb(colour.A, colour.R, colour.G, colour.B);
		}

		private static XBrush ToXBrush(Brush brush)
		{
			SolidBrush solid = brush as SolidBrush;
			return new XSolidBrush(solid == null ? XColors.Black : ToXColor(solid.Color));
		}

		private static XPen ToXPen(Pen pen)
		{
			return new XPen(ToXColor(pen.Color), pen.Width);
		}
	}

	/// <summary>Every family as DejaVu Sans from the machine's fonts, bold where asked.</summary>
	internal class SystemFontResolver : IFontResolver
	{
		private const string Folder = "/usr/share/fonts/truetype/dejavu/";

		public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
		{
			return new FontResolverInfo(bold ? "DejaVuSans-Bold" : "DejaVuSans", false, italic);
		}

		public byte[] GetFont(string faceName)
		{
			return File.ReadAllBytes(Folder + faceName + ".ttf");
		}
	}
}
