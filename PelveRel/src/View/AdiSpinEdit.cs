/*
 * Extends SpinEdit so Escape runs Undo and the mouse wheel does not change the number. Unlike the
 * other editors, it adds no immediate write-back to the source.
 */
using DevExpress.Xpf.Editors;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace PelveRel.View
{
    public class AdiSpinEdit : SpinEdit
    {
        public AdiSpinEdit()
            : base()
        {
            this.InputBindings.Add(new KeyBinding(ApplicationCommands.Undo, new KeyGesture(Key.Escape)));
            this.AllowSpinOnMouseWheel = false;
        }
    }
}
