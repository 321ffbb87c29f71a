/*
 * Keys of EventTriggerListener's listener lists, one for each event it handles.
 */
namespace BrilaRex
{
    public enum EventTriggerListenerType
    {
        onClick,
        onDown,
        onEnter,
        onExit,
        onUp,
        onSelect,
        onUpdateSelect,
        onBeginDrag,
        onEndDrag,
        onDrag
    }
}
