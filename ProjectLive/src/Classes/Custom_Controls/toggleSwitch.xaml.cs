using System.Windows;
using System.Windows.Controls;

namespace Project_Live.Classes.Custom_Controls
{
    /// <summary>
    /// Interaction logic for toggleSwitch.xaml.
    /// An on/off switch with a label; clicking the switch or its label flips IsToggled.
    /// </summary>
    public partial class toggleSwitch : UserControl
    {
        public static readonly DependencyProperty IsToggledProperty = DependencyProperty.Register(
            "IsToggled", typeof(bool), typeof(toggleSwitch), new PropertyMetadata(false));

        public bool IsToggled
        {
            get { return (bool)GetValue(IsToggledProperty); }
            set { SetValue(IsToggledProperty, value); }
        }

        /// <summary>
        /// Label shown beside the switch.
        /// </summary>
        public string toggleBoxText
        {
            get { return ToggleTextBlock.Text; }
            set { ToggleTextBlock.Text = value; }
        }

        public toggleSwitch()
        {
            InitializeComponent();
        }
    }
}
