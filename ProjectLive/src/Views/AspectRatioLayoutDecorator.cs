using System;
using System.Windows;
using System.Windows.Controls;

namespace Project_Live.Views
{
    /// <summary>
    /// Gives its child the largest size of the ratioWidth : ratioHeight shape that fits, centred, so
    /// a frame around the preview keeps the overlay's aspect ratio as the editor is resized.
    /// </summary>
    public class AspectRatioLayoutDecorator : Decorator
    {
        public static readonly DependencyProperty RatioWidthProperty = DependencyProperty.Register(
            "ratioWidth", typeof(double), typeof(AspectRatioLayoutDecorator),
            new FrameworkPropertyMetadata(16d, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty RatioHeightProperty = DependencyProperty.Register(
            "ratioHeight", typeof(double), typeof(AspectRatioLayoutDecorator),
            new FrameworkPropertyMetadata(9d, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public double ratioWidth
        {
            get { return (double)GetValue(RatioWidthProperty); }
            set { SetValue(RatioWidthProperty, value); }
        }

        public double ratioHeight
        {
            get { return (double)GetValue(RatioHeightProperty); }
            set { SetValue(RatioHeightProperty, value); }
        }

        /// <summary>
        /// The largest size of the ratio inside the given one. Before an overlay is loaded its size
        /// may be 0, which gives no ratio; the child then takes the whole size.
        /// </summary>
        private Size fit(Size available)
        {
            double ratio = ratioWidth / ratioHeight;
            if (double.IsNaN(ratio) || double.IsInfinity(ratio) || ratio <= 0)
            {
                return available;
            }
            double width = Math.Min(available.Width, available.Height * ratio);
            return new Size(width, width / ratio);
        }

        /// <summary>
        /// Asks for no room of its own: it is meant to lie over a cell that the layout sizes, and
        /// takes its shape from that cell when arranged.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            Child?.Measure(constraint);
            return new Size();
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            if (Child != null)
            {
                Size size = fit(arrangeSize);
                Child.Arrange(new Rect(new Point((arrangeSize.Width - size.Width) / 2, (arrangeSize.Height - size.Height) / 2), size));
            }
            return arrangeSize;
        }
    }
}
