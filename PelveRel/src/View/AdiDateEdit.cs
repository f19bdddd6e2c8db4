/*
 * Extends DateEdit so each change is written to the bound source immediately. Escape is mapped to
 * the Undo command, and mouse-wheel spinning is disabled.
 */
using DevExpress.Xpf.Editors;
using System.Windows.Data;
using System.Windows.Input;

namespace PelveRel.View
{
    public class AdiDateEdit : DateEdit
    {
        public AdiDateEdit()
            : base()
        {
            EditValueChanged += DateEditValueChanged;
            this.InputBindings.Add(new KeyBinding(ApplicationCommands.Undo, new KeyGesture(Key.Escape)));
            this.AllowSpinOnMouseWheel = false;
        }

        void DateEditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            BindingExpression expression = ((DateEdit)sender).GetBindingExpression(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty);
            expression.UpdateSource();
        }
    }
}
