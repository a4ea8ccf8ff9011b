/*
 * A lazily created singleton that forwards pushed update messages to one registered callback.
 * Registration is static and replaces any earlier callback. Pushing copies the callback into a
 * local before the null check, so a concurrent re-registration cannot change it between check and
 * call. With nothing registered, messages are dropped.
 */
namespace LCT.DataManager.UpdateFramwareAssist
{
    public class UpdateNotificationCenter
    {
        private static UpdateNotificationCenter _messageCenter = null;

        private static readonly object _objLock = new object();

        /// <summary>
        /// rpc回调
        /// </summary>
        private static UpdateCallBack _updateCallBack = null;


        /// <summary>
        ///     获取消息中心
        /// </summary>
        public static UpdateNotificationCenter MessageCenter
        {
            get
            {
                // Double-checked locking: the unlocked read skips the lock once the instance
                // exists, and the check inside the lock stops two threads from both constructing
                // one.
                if (_messageCenter != null) return _messageCenter;
                lock (_objLock)
                {
                    if (_messageCenter == null) _messageCenter = new UpdateNotificationCenter();
                }
                return _messageCenter;
            }
        }

        /// <summary>
        ///     注册回调委托到消息中心
        /// </summary>
        /// <param name="observer">回调委托实例</param>
        public static void RegistedObserversFromMessageCenter(UpdateCallBack observer)
        {
            _updateCallBack = observer;
        }

        /// <summary>
        ///     推送消息到消息中心
        /// </summary>
        /// <remarks>
        ///     接受消息的观察者需要对sender空值处理，不然异常
        /// </remarks>
        /// <param name="sender">消息中心用于判断发送者是谁，判断消息类型的条件之一</param>
        /// <param name="Message">传入参数，消息类型由该参数内的cmd变量判断</param>
        public void PushMessageInCenter(object sender, UpdateMessage Message)
        {

            //执行回调
            UpdateCallBack callBack = _updateCallBack;
            if (callBack == null) { return; }
            callBack(sender, Message);
        }
    }
}
