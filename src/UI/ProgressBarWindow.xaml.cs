/*
 * Shows a small window whose progress bar runs in indeterminate mode, serving as a busy indicator.
 */
using System.Windows;

namespace PelviRen.UI
{
    /// <summary>
    /// Interaction logic for ProgressBarWindow.xaml
    /// </summary>
    public partial class ProgressBarWindow : Window
    {
        public ProgressBarWindow()
        {
            InitializeComponent();
            this.pbStatus.IsIndeterminate = true;
        }
    }
}
