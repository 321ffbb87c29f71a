/*
 * Shows extraction progress on the loading page. Execute casts the message body to
 * InitExtractMessage, which Create fills, and passes its text and the fraction curSize over
 * fullSize.
 */
using UnityEngine;

namespace BrilaRex {
    /// <summary>
    /// 初始化解压命令
    /// </summary>
    public class InitExtractCommand : ICommand {
        public InitExtractCommand() {
        }

        //初始化解压
        public void Execute(IMessage message) {
            InitExtractMessage msg = (InitExtractMessage)message.Body;
            FirstPage.Instance.ShowLoading();
            // The float cast stops integer division from truncating. For example, curSize 30 and
            // fullSize 120 give 0.25. A fullSize of zero or less shows 0 instead of dividing by
            // zero.
            FirstPage.SetLoadingProgress(msg.text, msg.fullSize > 0 ? (float)msg.curSize / msg.fullSize : 0f);
        }
    }
    /// <summary>
    /// 初始化解压的数据
    /// </summary>
    public class InitExtractMessage {
        public int fullSize;
        public int curSize;
        public string text;
        public InitExtractMessage() {
        }

        public static InitExtractMessage Create(string text , int curSize , int fullSize) {
            return new InitExtractMessage { fullSize = fullSize, curSize = curSize, text = text };
        }
    }
}
