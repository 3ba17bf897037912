/*
 * A Handler that holds messages back while paused. In the paused state, each message that
 * StoreMessage accepts is copied into a queue. Resume clears the flag and resends the queued
 * messages in arrival order through SendMessage, so they return through HandleMessage and reach
 * ProcessMessage. Subclasses decide what to keep and how each message is handled.
 */
using System.Collections.Generic;

using Android.OS;
using Android.Util;

namespace Torritix.SeltaRen.DroidApp
{
    public abstract class PauseHandler : Handler
    {
        private bool paused;
        protected abstract bool StoreMessage(Message message);
        protected abstract void ProcessMessage(Message message);
        private readonly Queue<Message> messageQueueBuffer = new Queue<Message>();

        protected PauseHandler() 
        {
        }

        public void Resume()
        {
            paused = false;
            while (messageQueueBuffer.Count > 0)
            {
                // Messages are resent through the looper rather than passed to ProcessMessage
                // directly, so they are handled later and only once paused is already false.
                SendMessage(messageQueueBuffer.Dequeue());
            }
        }

        public void Pause()
        {
            paused = true;
        }

        //Message Cache Reference
        //http://groups.google.com/group/android-developers/browse_thread/thread/8ee68c3655ec1f19/1fe97f0fed37ad29
        //http://stackoverflow.com/questions/3891280/handler-sendmessage-handlemessage-not-working-for-ondestroy
        public override void HandleMessage(Message msg)
        {
            if (paused)
            {
                if (StoreMessage(msg))
                {
                    Message msgCopy = new Message();
                    // A copy is stored because the looper recycles the original Message once
                    // HandleMessage returns.
                    msgCopy.CopyFrom(msg);
                    messageQueueBuffer.Enqueue(msgCopy);
                }
            }
            else
            {
                ProcessMessage(msg);
            }
        }
    }
}
