/*
 * Binds a new MainPageViewModel as the data context, opens calibration and records windows without
 * blocking this one, and speeds up grid editing: releasing the left button over a grid cell starts
 * editing it, a loaded text box takes keyboard focus with its text selected, and typed characters
 * that are not digits are refused.
 */
namespace PelviRen.UI.Prototype
{
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using DataGrid = System.Windows.Controls.DataGrid;
    using TextBox = System.Windows.Controls.TextBox;

    public partial class MainPage : Window
    {
        public MainPage()
        {
            InitializeComponent();
            DataContext = new MainPageViewModel();
        }

        private void Calibration_Click(object sender, RoutedEventArgs e)
        {
            CalibrationWindow calibrationWindow = new CalibrationWindow();
            calibrationWindow.Show();
        }

        private void Records_Click(object sender, RoutedEventArgs e)
        {
            RecordsWindow recordsWindow = new RecordsWindow();
            recordsWindow.Show();
        }
        private void DataGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DataGrid grid = (DataGrid)sender;
            DataGridCellInfo cellInfo = grid.CurrentCell;
            // The column is null when the grid has no current cell, and the content can be null,
            // so both checks guard the call to BeginEdit.
            if (cellInfo.Column != null)
            {
                FrameworkElement element = cellInfo.Column.GetCellContent(cellInfo.Item);
                if (element != null)
                {
                    DataGridCell cell = (DataGridCell)element.Parent;
                    grid.BeginEdit(e);
                }
            }
        }

        private void TextBox_Loaded(object sender, RoutedEventArgs e)
        {
            TextBox txt = sender as TextBox;
            Keyboard.Focus(txt);
            // SelectAll runs last, so the whole text ends up selected and typing replaces it.
            txt.CaretIndex = txt.Text.Length;
            txt.SelectAll();

        }
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled stops the text from reaching the box; "5" passes, while
            // "a" or "5a" matches and is dropped.
            e.Handled = Regex.IsMatch(e.Text, "[^0-9]+");
        }
    }
}
