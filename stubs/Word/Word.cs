// A plain stand-in for Microsoft Word's interop assembly (Microsoft.Office.Interop.Word). Word is a
// host program that these machines lack and NuGet doesn't serve, so this holds only the members
// WordUtil calls. Pictures go into a document in memory; SaveAs writes them, in document order and
// at the sizes set, as a simple HTML document with the images embedded, which Word and LibreOffice
// open.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Microsoft.Office.Interop.Word
{
    public class Application
    {
        public Documents Documents { get; } = new Documents();
    }

    public class Documents
    {
        public Document Add(ref object template, ref object newTemplate, ref object documentType, ref object visible)
        {
            return new Document();
        }
    }

    public class Document
    {
        public PageSetup PageSetup { get; } = new PageSetup();
        public InlineShapes InlineShapes { get; } = new InlineShapes();
        public Windows Windows { get; }

        public Document()
        {
            Windows = new Windows(new Window(this));
        }

        public void SaveAs(ref object fileName, ref object fileFormat, ref object lockComments, ref object password,
            ref object addToRecentFiles, ref object writePassword, ref object readOnlyRecommended, ref object embedTrueTypeFonts,
            ref object saveNativePictureFormat, ref object saveFormsData, ref object saveAsAOCELetter, ref object encoding,
            ref object insertLineBreaks, ref object allowSubstitutions, ref object lineEnding, ref object addBiDiMarks)
        {
            StringBuilder html = new StringBuilder("<html><head><meta charset=\"utf-8\">");
            html.Append(Invariant("<style>@page {{ margin: {0}pt {1}pt {2}pt {3}pt }} body {{ margin: 0 }}</style></head><body>",
                PageSetup.TopMargin, PageSetup.RightMargin, PageSetup.BottomMargin, PageSetup.LeftMargin + PageSetup.Gutter));
            foreach (InlineShape shape in InlineShapes.shapes)
            {
                html.Append(Invariant("<img style=\"display:block;width:{0}pt;height:{1}pt\" src=\"data:{2};base64,{3}\">",
                    shape.Width, shape.Height, shape.mimeType, Convert.ToBase64String(shape.data)));
            }
            html.Append("</body></html>");
            File.WriteAllText((string)fileName, html.ToString(), new UTF8Encoding(false));
        }

        public void Close(ref object saveChanges, ref object originalFormat, ref object routeDocument)
        {
        }

        private static string Invariant(string format, params object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }
    }

    public class PageSetup
    {
        public float TopMargin { get; set; } = 72;
        public float BottomMargin { get; set; } = 72;
        public float LeftMargin { get; set; } = 90;
        public float RightMargin { get; set; } = 90;
        public float Gutter { get; set; }
    }

    public class InlineShapes
    {
        internal readonly List<InlineShape> shapes = new List<InlineShape>();

        //A missing range puts the picture at the start of the document.
        public InlineShape AddPicture(string fileName, ref object linkToFile, ref object saveWithDocument, ref object range)
        {
            InlineShape shape = new InlineShape(File.ReadAllBytes(fileName));
            shapes.Insert(0, shape);
            return shape;
        }
    }

    public class InlineShape
    {
        internal readonly byte[] data;
        internal readonly string mimeType;
        public float ScaleWidth { get; set; } = 100;
        public float ScaleHeight { get; set; } = 100;
        public float Width { get; set; }
        public float Height { get; set; }

        //The type comes from the file's first bytes, as a picture's extension may not fit its content.
        internal InlineShape(byte[] data)
        {
            this.data = data;
            string head = Encoding.ASCII.GetString(data, 0, Math.Min(4, data.Length));
            mimeType = head.EndsWith("PNG") ? "image/png" : head.StartsWith("GIF") ? "image/gif" : head.StartsWith("BM") ? "image/bmp" : "image/jpeg";
        }
    }

    public class Windows : IEnumerable
    {
        private readonly Window[] windows;

        internal Windows(params Window[] windows)
        {
            this.windows = windows;
        }

        public IEnumerator GetEnumerator()
        {
            return windows.GetEnumerator();
        }
    }

    public class Window
    {
        public Document Document { get; }
        public View View { get; } = new View();

        internal Window(Document document)
        {
            Document = document;
        }
    }

    public class View
    {
        public bool DisplayPageBoundaries { get; set; } = true;
    }
}
