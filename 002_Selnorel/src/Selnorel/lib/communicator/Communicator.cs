/*
 * Delivers received frames one at a time to a callback. A caller arms a callback, and the next
 * frame passed to handleIncomingData fires it once and moves the status to TRIGGERED. The
 * callback, the status, the lock and the logger are all static, so every communicator instance
 * shares one callback slot and one status. Subclasses supply the transport and call
 * handleIncomingData from their receive path.
 */
using System;
using Selnorel.lib.logger;
using Selnorel.lib.interfaces;

namespace Selnorel.lib.communicator
{
    public abstract class Communicator : ILogCapable
    {
        /// <summary>
        /// Guards the callback and the status as one pair, so a reader never sees a callback
        /// without its matching status.
        /// </summary>
        private static readonly Object _lockState = new object();

        public enum EDataReceptionStatus
        {
            ARMED = 0,
            TRIGGERED,
            DISARMED
        }

        public abstract void open();
        public abstract void close();
        public abstract bool isOpen();
        public abstract void sendBytes(byte[] data);

        protected static Logger _logger = new MuteLogger();

        protected static DataReceptionCallback _callback = null; // used for central processing

        /// <summary>
        /// Starts as TRIGGERED, so nothing is delivered until arm is called.
        /// </summary>
        protected static EDataReceptionStatus _receptionStatus = EDataReceptionStatus.TRIGGERED;

        /// <summary>
        /// ARMED is checked once without the lock as a cheap filter, then again inside it, so only
        /// one thread takes the callback when frames arrive at the same time. The callback runs
        /// after the lock is released. Frames that arrive while the status is not ARMED are
        /// dropped.
        /// </summary>
        protected static void handleIncomingData(byte[] data)
        {
            if (_receptionStatus == EDataReceptionStatus.ARMED)
            {
                DataReceptionCallback cb = null;
                lock (_lockState)
                {
                    if (_receptionStatus == EDataReceptionStatus.ARMED)
                    {
                        cb = _callback; // store cb to local variable before setting it to null! otherwise a PC-LINT error could displayed ...
                        _callback = null; 
                        _receptionStatus = EDataReceptionStatus.TRIGGERED;
                    }
                }

                if (cb != null)
                {
                    _logger.log("Triggering callback...");
                    cb(data);
                }
                else
                {

                }
            }
            else
            {
                
            }
        }

        public void arm(DataReceptionCallback pCallback)
        {
            // If an earlier callback is still armed, it is fired here with null data before being
            // replaced, instead of being silently overwritten.
            handleIncomingData(null); // trigger pending callbacks!

            lock (_lockState) // inside lock-statement to avoid access at the moment when the callback is used ...
            { 
                _callback = pCallback;
                _receptionStatus = EDataReceptionStatus.ARMED;
            }
        }

        public void disarm()
        {
            lock (_lockState)
            {
                _callback = null;
                _receptionStatus = EDataReceptionStatus.DISARMED;
            }
        }

        public EDataReceptionStatus getReceptionStatus()
        {
            // Read without the lock, so the value can change right after it is returned.
            return _receptionStatus;
        }

        public void assignLogger(Logger pLogger)
        {
            _logger = pLogger;
            _logger.setCallerName("communicator");
        }
    }

}
