// Part of the OxyPlot.Wpf stand-in: OxyPlot's IRenderContext drawn into a WPF DrawingContext
// (lines, polygons, rectangles, ellipses, text and clipping; no images or tool tips).
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace OxyPlot.Wpf
{
    internal class WpfRenderContext : RenderContextBase
    {
        private DrawingContext _dc;
        private double _pixelsPerDip;
        private int _clipCount = 0;

        public WpfRenderContext(DrawingContext pDrawingContext, Visual pVisual)
        {
            _dc = pDrawingContext;
            _pixelsPerDip = VisualTreeHelper.GetDpi(pVisual).PixelsPerDip;
            RendersToScreen = true;
        }

        private static Brush brush(OxyColor pColor)
        {
            return pColor.IsVisible() ? new SolidColorBrush(Color.FromArgb(pColor.A, pColor.R, pColor.G, pColor.B)) : null;
        }

        private static Pen pen(OxyColor pColor, double pThickness, double[] pDashArray = null, LineJoin pLineJoin = LineJoin.Miter)
        {
            if (!pColor.IsVisible() || pThickness <= 0)
            {
                return null;
            }
            Pen p = new Pen(brush(pColor), pThickness);
            if (pDashArray != null && pDashArray.Length > 0)
            {
                p.DashStyle = new DashStyle(pDashArray, 0);
            }
            p.LineJoin = pLineJoin == LineJoin.Round ? PenLineJoin.Round : pLineJoin == LineJoin.Bevel ? PenLineJoin.Bevel : PenLineJoin.Miter;
            return p;
        }

        private static Geometry geometry(IList<ScreenPoint> pPoints, bool pClosed)
        {
            StreamGeometry g = new StreamGeometry();
            using (StreamGeometryContext ctx = g.Open())
            {
                ctx.BeginFigure(new Point(pPoints[0].X, pPoints[0].Y), pClosed, pClosed);
                for (int i = 1; i < pPoints.Count; i++)
                {
                    ctx.LineTo(new Point(pPoints[i].X, pPoints[i].Y), true, false);
                }
            }
            return g;
        }

        /// <summary>
        /// The aliased flag is ignored here and in DrawPolygon, so edges stay antialiased;
        /// OxyPlot.Wpf draws such shapes with aliased edges.
        /// </summary>
        public override void DrawLine(IList<ScreenPoint> points, OxyColor stroke, double thickness, double[] dashArray, LineJoin lineJoin, bool aliased)
        {
            Pen p = pen(stroke, thickness, dashArray, lineJoin);
            if (p != null && points.Count > 1)
            {
                _dc.DrawGeometry(null, p, geometry(points, false));
            }
        }

        public override void DrawPolygon(IList<ScreenPoint> points, OxyColor fill, OxyColor stroke, double thickness, double[] dashArray, LineJoin lineJoin, bool aliased)
        {
            if (points.Count > 1)
            {
                _dc.DrawGeometry(brush(fill), pen(stroke, thickness, dashArray, lineJoin), geometry(points, true));
            }
        }

        public override void DrawRectangle(OxyRect rect, OxyColor fill, OxyColor stroke, double thickness)
        {
            _dc.DrawRectangle(brush(fill), pen(stroke, thickness), new Rect(rect.Left, rect.Top, rect.Width, rect.Height));
        }

        public override void DrawEllipse(OxyRect rect, OxyColor fill, OxyColor stroke, double thickness)
        {
            _dc.DrawEllipse(brush(fill), pen(stroke, thickness), new Point(rect.Center.X, rect.Center.Y), rect.Width / 2, rect.Height / 2);
        }

        private FormattedText format(string pText, OxyColor pColor, string pFontFamily, double pFontSize, double pFontWeight)
        {
            Typeface typeface = new Typeface(new FontFamily(pFontFamily ?? "Segoe UI"), FontStyles.Normal, FontWeight.FromOpenTypeWeight((int)(pFontWeight > 0 ? pFontWeight : 400)), FontStretches.Normal);
            return new FormattedText(pText ?? string.Empty, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, pFontSize > 0 ? pFontSize : 12, brush(pColor) ?? Brushes.Black, _pixelsPerDip);
        }

        /// <summary>
        /// maxSize is ignored here, so text is neither clipped nor shortened to fit, unlike in
        /// OxyPlot.Wpf.
        /// </summary>
        public override void DrawText(ScreenPoint p, string text, OxyColor fill, string fontFamily, double fontSize, double fontWeight, double rotate, HorizontalAlignment halign, VerticalAlignment valign, OxySize? maxSize)
        {
            FormattedText ft = format(text, fill, fontFamily, fontSize, fontWeight);
            double dx = halign == HorizontalAlignment.Center ? -ft.Width / 2 : halign == HorizontalAlignment.Right ? -ft.Width : 0;
            double dy = valign == VerticalAlignment.Middle ? -ft.Height / 2 : valign == VerticalAlignment.Bottom ? -ft.Height : 0;
            _dc.PushTransform(new RotateTransform(rotate, p.X, p.Y));
            _dc.DrawText(ft, new Point(p.X + dx, p.Y + dy));
            _dc.Pop();
        }

        public override OxySize MeasureText(string text, string fontFamily, double fontSize, double fontWeight)
        {
            FormattedText ft = format(text, OxyColors.Black, fontFamily, fontSize, fontWeight);
            return new OxySize(ft.Width, ft.Height);
        }

        public override bool SetClip(OxyRect clippingRect)
        {
            _dc.PushClip(new RectangleGeometry(new Rect(clippingRect.Left, clippingRect.Top, clippingRect.Width, clippingRect.Height)));
            _clipCount++;
            return true;
        }

        public override void ResetClip()
        {
            for (; _clipCount > 0; _clipCount--)
            {
                _dc.Pop();
            }
        }
    }
}
