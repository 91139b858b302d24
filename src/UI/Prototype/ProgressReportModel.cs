/*
 * Holds a progress count, CurrentNumber out of Total, both starting at zero; nothing here keeps
 * CurrentNumber within Total.
 */
using System.Windows;
using System.Windows.Controls;
using Autofac;
using DocumentFormat.OpenXml.Wordprocessing;
using PelviRen.RecordTypes;
using PelviRen.Startup;
using PelviRen.UI.Prototype;

namespace PelviRen.UI.Prototype {
    internal class ProgressReportModel {
        public int CurrentNumber { get; set; } = 0;
        public int Total { get; set; } = 0;
    }
}
