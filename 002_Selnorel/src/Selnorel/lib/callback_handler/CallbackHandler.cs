/*
 * Implements a one-shot handshake for receiving one answer frame. A caller arms the handler with
 * armCallbackTrigger, starts a command, then polls waitUntilCallbackTriggered and takes the frame
 * with getAnswerFrame. The answer arrives through commandExecutedEvent or callbackFunc, which
 * store it only while the handler is armed. _callbackTriggered and _answerFrame are the state
 * shared between the side that waits and the side that delivers. Both waits poll roughly every
 * millisecond instead of blocking on a signal.
 */
using Selnorel.lib.interfaces;
using _exeliqo.lib.core;
using System.Diagnostics;
using System.Threading;
namespace Selnorel.lib.callback_handler
{
    class CallbackHandler : ICommandExecutedEventHandler
    {
        /// <summary>
        /// Gets the command id as two bytes, low byte first, and decides whether that answer may be
        /// stored.
        /// </summary>
        public delegate bool ValidationHandler(byte[] pCmdId);

        private enum ECallbackTriggered
        {
             ARMED
            ,TRIGGERED
        };

        private uint TIMEOUT_CALLBACK_TRIGGER_IN_MS = 500; 
        private uint TIMEOUT_ANSWER_FETCHED_IN_MS = 1500;

        private ValidationHandler _validationHandler = null;
        /// <summary>
        /// Starts as TRIGGERED, so Triggered reads true and every callback is ignored until
        /// armCallbackTrigger arms the handler.
        /// </summary>
        private ECallbackTriggered _callbackTriggered = ECallbackTriggered.TRIGGERED;
        private byte[] _answerFrame = null;

        public CallbackHandler()
        {

        }

        public CallbackHandler(uint pTimeout)
        {
            TIMEOUT_CALLBACK_TRIGGER_IN_MS = pTimeout;
        }

        public void setTimeoutAnswerFetched(uint pTimeout)
        {
            TIMEOUT_ANSWER_FETCHED_IN_MS = pTimeout;
        }
        public void assignValidationHandler(ValidationHandler pValidationHandler)
        {
            _validationHandler = pValidationHandler;
        }

        /// <summary>
        /// If an earlier answer is still unfetched after TIMEOUT_ANSWER_FETCHED_IN_MS, returns
        /// false and leaves the state unchanged; otherwise it arms the handler and drops any stale
        /// frame.
        /// </summary>
        public bool armCallbackTrigger()
        {
            bool timedOut = waitUntilAnswerFetched();

            if(!timedOut)
            {
                _callbackTriggered = ECallbackTriggered.ARMED;
                _answerFrame = null;
            }

            return !timedOut;
        }

        /// <summary>
        /// Returns true on timeout, not on success; with no pending frame the loop never runs and
        /// false comes back at once.
        /// </summary>
        public bool waitUntilAnswerFetched()
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            bool timeElapsed = false;
            while (null != _answerFrame && !timeElapsed)
            {
                Thread.Sleep(1);
                timeElapsed = stopwatch.ElapsedMilliseconds > TIMEOUT_ANSWER_FETCHED_IN_MS;
            }

            stopwatch.Stop();

            return timeElapsed;
        }

        /// <summary>
        /// Returns true if more than TIMEOUT_CALLBACK_TRIGGER_IN_MS passed without a callback; for
        /// example, with the default of 500 the wait ends at about 501 ms.
        /// </summary>
        public bool waitUntilCallbackTriggered()
        {
            Stopwatch stopwatch = new Stopwatch();
        
            stopwatch.Restart();

            bool timeElapsed = false;
            while (ECallbackTriggered.TRIGGERED != _callbackTriggered && !timeElapsed)
            {
                Thread.Sleep(1);
                timeElapsed = stopwatch.ElapsedMilliseconds > TIMEOUT_CALLBACK_TRIGGER_IN_MS;
            }

            stopwatch.Stop();
            return timeElapsed;
        }

        public bool Triggered{
            get { return (ECallbackTriggered.TRIGGERED == _callbackTriggered);}
        }

        public void callbackFunc(byte[] pData)
        {

            // Only an armed handler stores data, so the first accepted answer wins and later ones
            // are dropped until the handler is armed again.
            if (ECallbackTriggered.ARMED == _callbackTriggered)
            {
                _answerFrame = pData;
                _callbackTriggered = ECallbackTriggered.TRIGGERED;
            }
        }

        public void callbackFunc(Exeliqo.EExeliqoCommands pId, byte[] pData)
        {
          ushort id = (ushort)pId;
          // Splits the id low byte first; for example, 0x36A gives [0x6A, 0x03].
          byte[] cmd_id_array = new byte[2];
          cmd_id_array[1] = (byte)((id & 0xFF00) >> 8);
          cmd_id_array[0] = (byte)((id & 0x00FF) >> 0);

            // A null validation handler accepts every command.
            if (null == _validationHandler || _validationHandler(cmd_id_array))
            {
                callbackFunc(pData);
            }
        }

        public byte[] getAnswerFrame()
        {
            // Fetching clears the frame, and that is the condition waitUntilAnswerFetched waits
            // for.
            byte[] answerframe = _answerFrame;
            _answerFrame = null;
            return answerframe;
        }

        public void commandExecutedEvent(Exeliqo.EExeliqoCommands pCmd, byte[] pAnswer)
        {
            this.callbackFunc(pCmd, pAnswer);
        }
    }
}
