using System;

namespace PelveRel
{
    /// <summary>
    /// Класс, свойства которого уведомляют об изменении.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class NotifyAttribute : Attribute { }

    /// <summary>
    /// Свойство, которое не уведомляет об изменении.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class StopNotifyAttribute : Attribute { }

    /// <summary>
    /// Свойство, изменение которого не помечает модель измененной; при отмене редактирования (CancelEdit) его значение восстанавливается.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class CancelAttribute : Attribute { }
}
