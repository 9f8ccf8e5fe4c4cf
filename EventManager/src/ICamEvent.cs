using System.Collections.Generic;
using Peldatro.Camera;

namespace EventManager
{
    /// <summary>
    /// Тревожный сигнал одной камеры с настроенными на него действиями (не более одного на тип)
    /// </summary>
    public interface ICamEvent
    {
        IAMCamera Camera { get; }
        CameraSignalType Type { get; }
        string Name { get; }

        List<IEventAction> GetActions();
        IEventAction GetActionByType(SignalActionType type);
        void AddAction(IEventAction action);
        void RemoveAction(IEventAction action);
    }
}
