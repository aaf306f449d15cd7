/*
 * Example window that gives a colour column four names to choose from and a grid three rows, and
 * moves a clicked panel button to the first position.
 */
using System.Windows;
using System.Windows.Controls;

namespace Velvivel.Renteria.UI.Controls.Example
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            ColourColumn.ItemsSource = new[] { "Red", "Green", "Blue", "Orange" };
            ColourGrid.ItemsSource = new[]
            {
                new Row { Name = "Apple", Colour = "Red" },
                new Row { Name = "Leaf", Colour = "Green" },
                new Row { Name = "Sky", Colour = "Blue" },
            };
        }

        void FluidPanel_Click(object sender, RoutedEventArgs e)
        {
            // Moving the clicked button to the front makes the others slide.
            var button = (Button)e.OriginalSource;
            // The button must leave the collection before it is inserted again, as a WPF element
            // can have only one parent.
            FluidPanel.Children.Remove(button);
            FluidPanel.Children.Insert(0, button);
        }

        public class Row
        {
            public string Name { get; set; }
            public string Colour { get; set; }
        }
    }
}
