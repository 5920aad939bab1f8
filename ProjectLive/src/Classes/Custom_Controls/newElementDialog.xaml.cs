/*
 * Collects a name and an element type for a new element. It closes with DialogResult true only
 * when the name is non-empty, a type is chosen and the name does not start with a digit. Key
 * handlers reject spaces and a set of punctuation characters as they are typed. Enter runs the
 * same checks as the OK button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using Project_Live.Annotations;

namespace Project_Live.Classes.Custom_Controls
{
    /// <summary>
    /// Interaction logic for newElementDialog.xaml
    /// </summary>
    public partial class newElementDialog : Window, INotifyPropertyChanged
    {

        /// <summary>
        /// Fixed list of the five element types offered to the user.
        /// </summary>
        public List<string> elementTypes { get; } = new List<string>()
        {
            "Text", "Image", "BrowserSource","Landing Rate", "Progress Bar"
        };

        public string selectedItem
        {
            get { return _selectedItem; }
            set { _selectedItem = value; OnPropertyChanged("selectedItem");}
        }
        private string _selectedItem;
        public string elementName
        {
            get { return _elementName; }
            set { _elementName = value; OnPropertyChanged("elementName"); }
        }
        private string _elementName; 
        public newElementDialog()
        {
            InitializeComponent();
        }

        private void DialogOK(object sender, RoutedEventArgs e)
        {

            if (string.IsNullOrEmpty(elementName) || selectedItem == null)
            {
                MessageBox.Show("Please enter the correct information.");
                return;
            }
            // The empty case has already returned, so the name has at least one character here;
            // digits later in the name are allowed.
            if (Regex.IsMatch(elementName.Substring(0, 1), "[0-9]"))
            {
                MessageBox.Show("Element name cannot start with a number.");
                return;
            }

            DialogResult = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        private void CancelHTMLCharacters(object sender, TextCompositionEventArgs e)
        {
            {
                // Blocks typed text containing any of these characters, including underscore,
                // space, quotes, angle brackets and slashes; letters, digits, hyphen, @ and #
                // still pass.
                e.Handled = Regex.IsMatch(e.Text, @"[!$%^&*()_+|~=`{}\[\]:" + "\"; '<>?,.\\/]");
                if (e.Handled)
                {
                    MessageBox.Show("Spaces and special characters are not allowed.");
                }
            }
        }

        private void CancelSpaces(object sender, KeyEventArgs e)
        {
            // Space is rejected by its key as well as by the character class above.
            e.Handled = e.Key == Key.Space;
            if (e.Handled)
            {
                MessageBox.Show("Spaces and special characters are not allowed.");
            }
        }

        private void DialogCancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void RoundedTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter runs the same validation as the OK button, so an invalid entry shows a
                // message instead of closing the dialog.
                DialogOK(OkButton, new RoutedEventArgs());
            }
        }
    }
}
