/*
 * Holds a parameterless callback that callers assign and invoke.
 */
namespace BrilaRex
{
    public class ConnectDelegat
    {
        public delegate void DelegateAction();
        public ConnectDelegat.DelegateAction delegateAction;
    }
}
