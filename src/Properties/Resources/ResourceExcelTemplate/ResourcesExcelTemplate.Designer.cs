namespace PelviRen.Properties.Resources.ResourceExcelTemplate
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// The program's texts, English by default and German in ResourcesExcelTemplate.de.resx; the
    /// one in force follows Culture.
    /// </summary>
    internal class ResourcesExcelTemplate
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("PelviRen.Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate", typeof(ResourcesExcelTemplate).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// The culture the texts are looked up in; null means the thread's UI culture.
        /// </summary>
        internal static CultureInfo Culture { get; set; }

        internal static string LabelSoftwareName
        {
            get { return ResourceManager.GetString("LabelSoftwareName", Culture); }
        }

        internal static string LabelClearAll
        {
            get { return ResourceManager.GetString("LabelClearAll", Culture); }
        }

        internal static string LabelDownload
        {
            get { return ResourceManager.GetString("LabelDownload", Culture); }
        }

        internal static string LabelExport
        {
            get { return ResourceManager.GetString("LabelExport", Culture); }
        }

        internal static string LabelCertificate
        {
            get { return ResourceManager.GetString("LabelCertificate", Culture); }
        }

        internal static string LabelDate2
        {
            get { return ResourceManager.GetString("LabelDate2", Culture); }
        }

        internal static string LabelSystem
        {
            get { return ResourceManager.GetString("LabelSystem", Culture); }
        }

        internal static string LabelName
        {
            get { return ResourceManager.GetString("LabelName", Culture); }
        }

        internal static string LabelCustomerID
        {
            get { return ResourceManager.GetString("LabelCustomerID", Culture); }
        }

        internal static string LabelLocationID
        {
            get { return ResourceManager.GetString("LabelLocationID", Culture); }
        }

        internal static string LabelObjectID
        {
            get { return ResourceManager.GetString("LabelObjectID", Culture); }
        }

        internal static string LabelSubResults
        {
            get { return ResourceManager.GetString("LabelSubResults", Culture); }
        }

        internal static string LabelParameters
        {
            get { return ResourceManager.GetString("LabelParameters", Culture); }
        }

        internal static string LabelStatus
        {
            get { return ResourceManager.GetString("LabelStatus", Culture); }
        }

        internal static string LabelNoDeviceFound
        {
            get { return ResourceManager.GetString("LabelNoDeviceFound", Culture); }
        }

        internal static string LabelNumberOfMeas
        {
            get { return ResourceManager.GetString("LabelNumberOfMeas", Culture); }
        }

        internal static string LabelReadyToConnect
        {
            get { return ResourceManager.GetString("LabelReadyToConnect", Culture); }
        }

        internal static string LabelConnected
        {
            get { return ResourceManager.GetString("LabelConnected", Culture); }
        }

        internal static string LabelNoRecords
        {
            get { return ResourceManager.GetString("LabelNoRecords", Culture); }
        }

        internal static string LabelInfo
        {
            get { return ResourceManager.GetString("LabelInfo", Culture); }
        }

        internal static string LabelErrorOpeningPort
        {
            get { return ResourceManager.GetString("LabelErrorOpeningPort", Culture); }
        }

        internal static string LabelGettingInfo
        {
            get { return ResourceManager.GetString("LabelGettingInfo", Culture); }
        }

        internal static string LabelDownloading
        {
            get { return ResourceManager.GetString("LabelDownloading", Culture); }
        }
    }
}
