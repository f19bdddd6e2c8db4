/*
 * Extends ComboBoxEdit so each change is written to the bound source immediately rather than on
 * focus loss. The Delete key clears the value, and the mouse wheel no longer changes the
 * selection.
 */
using DevExpress.Xpf.Editors;
using System.Windows.Data;
using System.Windows.Input;

namespace PelveRel.View
{
    public class AdiComboBoxEdit : ComboBoxEdit
    {
        public AdiComboBoxEdit()
            : base()
        {
            EditValueChanged += ComboBoxEditValueChanged;
            KeyUp += ComboBoxKeyUp;
            this.AllowSpinOnMouseWheel = false;
        }

        void ComboBoxEditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            // Pushing on every change lets view models see the selection before the editor loses
            // focus.
            BindingExpression expression = ((ComboBoxEdit)sender).GetBindingExpression(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty);           
            expression.UpdateSource();
        }

        void ComboBoxKeyUp(object sender, KeyEventArgs e)
        {
            // Setting EditValue to null raises EditValueChanged, so the cleared value also reaches
            // the source.
            if (e.Key == Key.Delete) ((ComboBoxEdit)sender).EditValue = null;
        }
    }
}
