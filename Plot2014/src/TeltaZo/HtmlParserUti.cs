/*
 * Draws a callback twice: once on a non-drawing plot to measure its extent, then into a white
 * bitmap scaled from that extent, which becomes the inline image.
 */
using TeltaZo.Pdf.HtmlParser;
using System;
using System.Drawing;

namespace TeltaZo {
    public static class HtmlParserUti {
        public delegate void DrawEvent(Plot plot);

        public static void DrawImage(this InlineImageArgs a, int size, DrawEvent drawEvent) {
            a.DrawImage(size, size, drawEvent);
        }

        public static void DrawImage(this InlineImageArgs a, int width, int height, DrawEvent drawEvent) {
            var plot = new PlotNoDraw();
            drawEvent(plot);
            var r = plot.rectangle;
            // The larger factor keeps the aspect ratio and covers both sizes: an extent of 20x10
            // asked at 100x100 gives k 10 and a 200x100 bitmap.
            double k = Math.Max(width / r.width, height / r.height);
            int wI = (int)(r.width * k);
            int hI = (int)(r.height * k);
            var bmp = new Bitmap(wI, hI);
            using (var plotBitmap = new PlotBitmap(bmp, System.Drawing.Color.White)) {
                plotBitmap.PlotRegion(plot.rectangle.EpsBounds(new DRect(0, 0, wI, hI), 10, true));
                drawEvent(plotBitmap);
                a.value = bmp;
            }
        }
    }
}
