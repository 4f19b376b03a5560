// Stand-in for FontAwesome.WPF's ImageAwesome, which the NuGet mirror does not serve. There is no
// icon font here: each icon is drawn as a plain Unicode symbol (from "Segoe UI Symbol", with WPF's
// usual font fallback), the "...Circle" icons as a filled disc with the symbol cut out of it.
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.fontawesome.io/icons/", "FontAwesome.WPF")]

namespace FontAwesome.WPF
{
    /// <summary>
    /// An Image that shows one icon in the Foreground brush. The picture is vector, so Width and
    /// Height scale it.
    /// </summary>
    public class ImageAwesome : Image
    {
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
            "Icon", typeof(FontAwesomeIcon), typeof(ImageAwesome),
            new PropertyMetadata(FontAwesomeIcon.Exclamation, OnIconChanged));

        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register(
            "Foreground", typeof(Brush), typeof(ImageAwesome),
            new PropertyMetadata(Brushes.Black, OnIconChanged));

        private const double DrawingSize = 100;

        private static readonly Dictionary<FontAwesomeIcon, string> Symbols = new Dictionary<FontAwesomeIcon, string>
        {
            { FontAwesomeIcon.ArrowCircleLeft, "\u2190" },
            { FontAwesomeIcon.ArrowCircleRight, "\u2192" },
            { FontAwesomeIcon.Check, "\u2713" },
            { FontAwesomeIcon.CheckCircle, "\u2713" },
            { FontAwesomeIcon.ClockOutline, "\u25F7" },
            { FontAwesomeIcon.Close, "\u2715" },
            { FontAwesomeIcon.Exclamation, "!" },
            { FontAwesomeIcon.ExclamationTriangle, "\u26A0" },
            { FontAwesomeIcon.Info, "i" },
            { FontAwesomeIcon.InfoCircle, "i" },
            { FontAwesomeIcon.Minus, "\u2212" },
            { FontAwesomeIcon.MinusCircle, "\u2212" },
            { FontAwesomeIcon.PencilSquareOutline, "\u270E" },
            { FontAwesomeIcon.Plus, "+" },
            { FontAwesomeIcon.PlusCircle, "+" },
            { FontAwesomeIcon.Retweet, "\u21C4" },
            { FontAwesomeIcon.Times, "\u2715" }
        };

        public ImageAwesome()
        {
            Source = CreateImageSource(Icon, Foreground, DrawingSize);
        }

        public FontAwesomeIcon Icon
        {
            get { return (FontAwesomeIcon)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public Brush Foreground
        {
            get { return (Brush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }

        private static void OnIconChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ImageAwesome image = (ImageAwesome)d;
            image.Source = CreateImageSource(image.Icon, image.Foreground, DrawingSize);
        }

        /// <summary>
        /// Returns a frozen square picture of emSize x emSize with the icon in the given brush, so
        /// it can be used from any thread.
        /// </summary>
        public static ImageSource CreateImageSource(FontAwesomeIcon icon, Brush foregroundBrush, double emSize = 100)
        {
            Brush brush = foregroundBrush ?? Brushes.Black;
            if (!brush.IsFrozen)
            {
                // The caller's brush is copied so that freezing the picture leaves it editable.
                brush = brush.CloneCurrentValue();
            }

            bool inCircle = icon.ToString().EndsWith("Circle");
            string symbol;
            if (!Symbols.TryGetValue(icon, out symbol))
            {
                symbol = "?";
            }

            Geometry glyph = BuildCenteredGlyph(symbol, emSize, inCircle ? emSize * 0.6 : emSize * 0.9);
            Geometry shape = glyph;
            if (inCircle)
            {
                EllipseGeometry disc = new EllipseGeometry(new Point(emSize / 2, emSize / 2), emSize / 2, emSize / 2);
                shape = new CombinedGeometry(GeometryCombineMode.Exclude, disc, glyph);
            }

            DrawingGroup drawing = new DrawingGroup();
            // A transparent square keeps every icon the same size and centred.
            drawing.Children.Add(new GeometryDrawing(Brushes.Transparent, null, new RectangleGeometry(new Rect(0, 0, emSize, emSize))));
            drawing.Children.Add(new GeometryDrawing(brush, null, shape));

            DrawingImage image = new DrawingImage(drawing);
            if (image.CanFreeze)
            {
                image.Freeze();
            }
            return image;
        }

        /// <summary>
        /// Outlines the symbol and scales it so that its larger side is boxSize, centred in a
        /// square of emSize.
        /// </summary>
        private static Geometry BuildCenteredGlyph(string symbol, double emSize, double boxSize)
        {
            FormattedText text = new FormattedText(
                symbol,
                CultureInfo.InvariantCulture,
                FlowDirection.LeftToRight,
                new Typeface(new FontFamily("Segoe UI Symbol, Segoe UI, Arial"), FontStyles.Normal, FontWeights.Bold, FontStretches.Normal),
                emSize,
                Brushes.Black,
                1.0);

            Geometry geometry = text.BuildGeometry(new Point(0, 0));
            Rect bounds = geometry.Bounds;
            if (bounds.IsEmpty || bounds.Width <= 0 || bounds.Height <= 0)
            {
                return Geometry.Empty;
            }

            double scale = boxSize / System.Math.Max(bounds.Width, bounds.Height);
            TransformGroup transform = new TransformGroup();
            transform.Children.Add(new TranslateTransform(-bounds.X - bounds.Width / 2, -bounds.Y - bounds.Height / 2));
            transform.Children.Add(new ScaleTransform(scale, scale));
            transform.Children.Add(new TranslateTransform(emSize / 2, emSize / 2));
            geometry.Transform = transform;
            return geometry;
        }
    }
}
