using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Project_Live.Annotations;

namespace Project_Live.Classes.Custom_Controls
{
    /// <summary>
    /// Interaction logic for transformBox.xaml.
    /// The selection box of one element on the editor canvas. Its own transform values are its
    /// DataContext, so the editor binds Width, Height, Canvas.Left/Top and RenderTransform to them.
    /// The editor places the box by its centre, so transformPositionX/Y is the centre point.
    /// </summary>
    public partial class transformBox : UserControl, INotifyPropertyChanged
    {
        private double _transformWidth;
        private double _transformHeight;
        private double _transformPositionX;
        private double _transformPositionY;
        private double _transformRotation;

        public double transformWidth
        {
            get { return _transformWidth; }
            set { _transformWidth = value; OnPropertyChanged(); }
        }

        public double transformHeight
        {
            get { return _transformHeight; }
            set { _transformHeight = value; OnPropertyChanged(); }
        }

        public double transformPositionX
        {
            get { return _transformPositionX; }
            set { _transformPositionX = value; OnPropertyChanged(); }
        }

        public double transformPositionY
        {
            get { return _transformPositionY; }
            set { _transformPositionY = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Clockwise rotation about the centre, in degrees.
        /// </summary>
        public double transformRotation
        {
            get { return _transformRotation; }
            set { _transformRotation = value; OnPropertyChanged(); }
        }

        public bool isSelected { get; set; }

        /// <summary>
        /// True while the pointer is over one of the resize or rotation handles, so a press there
        /// starts no move.
        /// </summary>
        public bool isMouseOverHandle
        {
            get { return HandlesGrid.Children.OfType<Thumb>().Any(x => x.IsMouseOver); }
        }

        /// <summary>
        /// Told from the pointer's position over the canvas and the box's own centre, size and
        /// rotation, so it also holds for a box made under the pointer a moment ago, for which
        /// WPF's IsMouseOver is still false.
        /// </summary>
        public bool IsMouseOverBox
        {
            get
            {
                Vector fromCentre = Mouse.GetPosition((IInputElement)Parent) - new Point(transformPositionX, transformPositionY);
                // The pointer turned back by the box's rotation, in the box's own axes.
                Point pointer = new RotateTransform(-transformRotation).Transform((Point)fromCentre);
                return Math.Abs(pointer.X) <= transformWidth / 2 && Math.Abs(pointer.Y) <= transformHeight / 2;
            }
        }

        /// <summary>
        /// Raised on each step of a resize drag, after the size and centre have changed.
        /// </summary>
        public event EventHandler<transformResizeEventArgs> TransformResize;

        /// <summary>
        /// Raised when a resize or rotation drag ends.
        /// </summary>
        public event EventHandler TransformComplete;

        public transformBox()
        {
            InitializeComponent();
            DataContext = this;
        }

        /// <summary>
        /// Shows the handles.
        /// </summary>
        public void select()
        {
            isSelected = true;
            HandlesGrid.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Hides the handles.
        /// </summary>
        public void deSelect()
        {
            isSelected = false;
            HandlesGrid.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The handle's Tag names its side or corner. The drag is in the box's own, rotated
        /// coordinates: the side dragged moves and the opposite side stays, so the centre moves by
        /// half the size change, turned back by the rotation onto the canvas. Sizes stay at least
        /// 1 and whole.
        /// </summary>
        private void Resize(object sender, DragDeltaEventArgs e)
        {
            transformResizeEventArgs.ResizeType type = (transformResizeEventArgs.ResizeType)Enum.Parse(typeof(transformResizeEventArgs.ResizeType), (string)((Thumb)sender).Tag);

            int sideX = 0;
            int sideY = 0;
            switch (type)
            {
                case transformResizeEventArgs.ResizeType.North: sideY = -1; break;
                case transformResizeEventArgs.ResizeType.NorthEast: sideX = 1; sideY = -1; break;
                case transformResizeEventArgs.ResizeType.East: sideX = 1; break;
                case transformResizeEventArgs.ResizeType.SouthEast: sideX = 1; sideY = 1; break;
                case transformResizeEventArgs.ResizeType.South: sideY = 1; break;
                case transformResizeEventArgs.ResizeType.SouthWest: sideX = -1; sideY = 1; break;
                case transformResizeEventArgs.ResizeType.West: sideX = -1; break;
                case transformResizeEventArgs.ResizeType.NorthWest: sideX = -1; sideY = -1; break;
            }

            double newWidth = Math.Max(1, Math.Round(transformWidth + sideX * e.HorizontalChange));
            double newHeight = Math.Max(1, Math.Round(transformHeight + sideY * e.VerticalChange));
            double deltaX = newWidth - transformWidth;
            double deltaY = newHeight - transformHeight;

            double shiftX = sideX * deltaX / 2;
            double shiftY = sideY * deltaY / 2;
            double radians = transformRotation * Math.PI / 180;

            transformWidth = newWidth;
            transformHeight = newHeight;
            transformPositionX = Math.Round(transformPositionX + shiftX * Math.Cos(radians) - shiftY * Math.Sin(radians));
            transformPositionY = Math.Round(transformPositionY + shiftX * Math.Sin(radians) + shiftY * Math.Cos(radians));

            TransformResize?.Invoke(this, new transformResizeEventArgs(deltaX, deltaY, type));
        }

        /// <summary>
        /// Turns the box so its top faces the pointer, in whole degrees from 0 to 359.
        /// </summary>
        private void Rotate(object sender, DragDeltaEventArgs e)
        {
            Point mouse = Mouse.GetPosition((IInputElement)Parent);
            double angle = Math.Atan2(mouse.Y - transformPositionY, mouse.X - transformPositionX) * 180 / Math.PI + 90;
            transformRotation = Math.Round(angle + 360) % 360;
        }

        private void CompleteTransform(object sender, DragCompletedEventArgs e)
        {
            TransformComplete?.Invoke(this, EventArgs.Empty);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
