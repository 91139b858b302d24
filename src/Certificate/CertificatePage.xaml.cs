/*
 * Code-behind for the certificate window: each pick button opens an image file dialog and stores
 * the chosen path in the matching view-model property, and closing the window saves the view
 * model. Every handler reaches the view model through DataContext, so it must be set before the
 * user can click or close.
 */
using System.ComponentModel;
using System.Windows;
using Microsoft.Win32;

namespace PelviRen.Certificate
{
    /// <summary>
    /// The certificate dialog; its DataContext is a CertificatePageViewModel.
    /// </summary>
    public partial class CertificatePage : Window
    {
        public CertificatePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A hard cast: a DataContext of another type throws InvalidCastException on first use.
        /// </summary>
        private CertificatePageViewModel Model
        {
            get { return (CertificatePageViewModel)DataContext; }
        }

        /// <summary>
        /// The chosen image file, or null when the user cancels.
        /// </summary>
        private static string PickImage()
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "Images|*.png;*.jpg;*.jpeg;*.bmp";
            // ShowDialog returns a nullable bool, so comparing with true treats both cancel and
            // null as no choice, and the caller keeps its current image.
            return fileDialog.ShowDialog() == true ? fileDialog.FileName : null;
        }

        private void PickLogo_Click(object sender, RoutedEventArgs e)
        {
            string file = PickImage();
            if (file != null)
                Model.Logo = file;
        }

        private void PickCustomerSignature_Click(object sender, RoutedEventArgs e)
        {
            string file = PickImage();
            if (file != null)
                Model.CustomerSignature = file;
        }

        private void PickExaminerSignature_Click(object sender, RoutedEventArgs e)
        {
            string file = PickImage();
            if (file != null)
                Model.ExaminerSignature = file;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            Model.Save();
        }
    }
}
