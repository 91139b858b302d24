/*
 * Chooses the WPF data template for a measurement from the function code of a LANTELINTestWrapper,
 * one template per FactoryRecordType.FuncType member. Unlike the status selector it has no
 * fallback template: null items, other types and unknown codes all return null. Each template
 * property is set from outside, and a property left unset also yields null for its code.
 */
using System.Windows;
using System.Windows.Controls;
using PelviRen.RecordTypes;
using PelviRen.UI.Prototype;

namespace PelviRen.Support.TemplateSelectors {
    /// <summary>
    /// Selects measurement type's templates.
    /// </summary>
    public class MeasurementTypeDataTemplateSelector : DataTemplateSelector {
        #region Data template definitions.
        public DataTemplate RisoTemplate { get; set; }
        public DataTemplate LineTemplate { get; set; }
        public DataTemplate LoopTemplate { get; set; }
        public DataTemplate RcdTemplate { get; set; }
        public DataTemplate EarthLineTemplate { get; set; }
        public DataTemplate ContinuityTemplate { get; set; }
        public DataTemplate VoltageTemplate { get; set; }
        #endregion

        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            // Get Test Type.
            // return data template.
            if (item != null) {
                // Exact type match, so subclasses of LANTELINTestWrapper get no template.
                if (item.GetType() == typeof(LANTELINTestWrapper)) {
                    // Earth resistance (0x7f) maps to EarthLineTemplate, whose name does not
                    // follow its code. Adding a FuncType member needs both a new case and a new
                    // template property, or items with that code get null.
                    switch (((LANTELINTestWrapper)item).FunctionCode) {
                        case FactoryRecordType.FuncType.LANTELIN_EARTH_RES:
                            return EarthLineTemplate;
                        case FactoryRecordType.FuncType.LANTELIN_CONT:
                            return ContinuityTemplate;
                        case FactoryRecordType.FuncType.LANTELIN_RISO:
                            return RisoTemplate;
                        case FactoryRecordType.FuncType.LANTELIN_LINE:
                            return LineTemplate;
                        case FactoryRecordType.FuncType.LANTELIN_LOOP:
                            return LoopTemplate;
                        case FactoryRecordType.FuncType.LANTELIN_RCD:
                            return RcdTemplate;
                        case FactoryRecordType.FuncType.LANTELIN_VOLTAGE:
                            return VoltageTemplate;

                    }
                }
            }

            return null;
        }
    }
}
