/*
 * Picks a WPF data template for a measurement row from its overall evaluation. A
 * LANTELINTestWrapper's GlobalEval selects one of four templates, and everything else, including
 * null, gets EmptyDataTemplate. The templates are plain properties set from outside, and one left
 * unset makes the selector return null for that case.
 */
using System.Windows;
using System.Windows.Controls;
using Autofac;
using DocumentFormat.OpenXml.Wordprocessing;
using PelviRen.RecordTypes;
using PelviRen.Startup;
using PelviRen.UI.Prototype;

namespace PelviRen.Support.TemplateSelectors {
    public class MeasurementStatusTemplateSelector : DataTemplateSelector {
        #region Data template definitions.
        public DataTemplate EmptyDataTemplate { get; set; }
        public DataTemplate NotValidDataTemplate { get; set; }
        public DataTemplate ValidNotOKDataTemplate { get; set; }
        public DataTemplate ValidDataTemplate { get; set; }
        public DataTemplate ValidOKDataTemplate { get; set; }
        #endregion

        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            if (item != null) {

                // Exact type match: a subclass of LANTELINTestWrapper falls through to the empty
                // template.
                if (item.GetType() == typeof(LANTELINTestWrapper)) {

                    // GlobalEval is matched against the LANTELIN_Eval enum that
                    // LANTELIN_Type_Res_Eval decodes; a value outside its four members leaves the
                    // switch and falls to EmptyDataTemplate.
                    switch (((LANTELINTestWrapper)item).GlobalEval) {
                        case LANTELIN_Type_Res_Eval.LANTELIN_Eval.NOTVALID:
                            return NotValidDataTemplate;
                        case LANTELIN_Type_Res_Eval.LANTELIN_Eval.VALIDNOK:
                            return ValidNotOKDataTemplate;
                        case LANTELIN_Type_Res_Eval.LANTELIN_Eval.VALID:
                            return ValidDataTemplate;
                        case LANTELIN_Type_Res_Eval.LANTELIN_Eval.VALIDOK:
                            return ValidOKDataTemplate;
                    }
                }
            }

            return EmptyDataTemplate;
        }
    }
}
