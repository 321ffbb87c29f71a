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
        /// type (UpdateThreadEvent), or the text alone (UpdateManager). It comes from the download
        /// thread, so the page shows it on its next frame.
        /// </summary>
        public void Execute(IMessage message)
        {
            if (message.Body is float)
            {
                FirstPage.SetLoadingProgress(message.Type, (float)message.Body);
            }
            else
            {
                FirstPage.SetLoadingProgress(message.Body as string, -1f);
            }
        }
    }
}
