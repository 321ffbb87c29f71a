/*
 * Component that CreateNewItem makes sure every pooled clone carries; it holds a handler reference
 * set through the write-only Handler property and cleared on destroy.
 */
using UnityEngine;

namespace BrilaRex {
    [DisallowMultipleComponent]
    public class ScrollViewHandlerItem : MonoBehaviour {
        int index;
        ScrollViewHandler handler;

        void OnDestroy() {
            handler = null;
        }

        public ScrollViewHandler Handler {
            set {
                this.handler = value;
            }
        }
    }
}
