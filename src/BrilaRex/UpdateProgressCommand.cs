using UnityEngine;

namespace BrilaRex
{
    /// <summary>
    /// 更新进度命令
    /// </summary>
    public class UpdateProgressCommand : ICommand
    {
        public UpdateProgressCommand(){ }
        
        /// <summary>
        /// Has an empty body, so "UpdateProgress" messages do nothing here.
        /// </summary>
        public void Execute(IMessage message)
        {

        }
    }
}
