/*
 * Extends LookUpEdit in the same way as the other editors: each change goes to the binding source
 * at once, Escape runs Undo, and mouse-wheel spinning is turned off.
 */
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid.LookUp;
using System.Windows.Data;
using System.Windows.Input;

namespace PelveRel.View
{
    public class AdiLookUpEdit : LookUpEdit
    {
        public AdiLookUpEdit()
            : base()
        {
            EditValueChanged += LookUpEditValueChanged;
            this.InputBindings.Add(new KeyBinding(ApplicationCommands.Undo, new KeyGesture(Key.Escape)));
            this.AllowSpinOnMouseWheel = false;
        }

        void LookUpEditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            BindingExpression expression = ((LookUpEdit)sender).GetBindingExpression(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty);
            expression.UpdateSource();
        }
    }
}
