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
        /// Hands the progress on to the first page: a fraction with the "cur/total" text as its
        /// type (UpdateThreadEvent), or the text alone (UpdateManager).
        /// </summary>
        public void Execute(IMessage message)
        {
            if (message.Body is float)
            {
                FirstPage.Instance.SetLoadingProgress(message.Type, (float)message.Body);
            }
            else
            {
                FirstPage.Instance.SetLoadingProgress(message.Body as string, -1f);
            }
        }
    }
}
