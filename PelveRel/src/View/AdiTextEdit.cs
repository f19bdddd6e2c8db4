/*
 * Extends TextEdit so each text change is written to the bound source at once and Escape runs
 * Undo. Mouse-wheel behaviour is left at the default.
 */
using DevExpress.Xpf.Editors;
using System.Windows.Data;
using System.Windows.Input;

namespace PelveRel.View
{
    public class AdiTextEdit : TextEdit
    {
        public AdiTextEdit()
            : base()
        {
            EditValueChanged += TextEditValueChanged;
            this.InputBindings.Add(new KeyBinding(ApplicationCommands.Undo, new KeyGesture(Key.Escape)));         
        }

        void TextEditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            BindingExpression expression = (sender as TextEdit).GetBindingExpression(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty);
            expression.UpdateSource();
        }
    }
}
