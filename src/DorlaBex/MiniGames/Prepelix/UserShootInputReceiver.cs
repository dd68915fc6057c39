using DorlaBex.MiniGames.Prepelix;
using UnityEngine;
using UnityEngine.Events;

namespace DorlaBex.MiniGames.Prepelix
{
    /// <summary>
    /// Reports every press as a tap, hit or miss, for example for the shot sound.
    /// </summary>
    public class UserShootInputReceiver : Gfx2DInputReceiverBase
    {
        public UnityEvent onUserTap;

        /// <summary>
        ///   <para>Called when the Gfx2DInputChannel has received a new input.</para>
        /// </summary>
        /// <param name="inputChannel">Contains information about input status and type</param>
        /// <param name="canvasPosition">Input position in canvas local space.</param>
        /// <returns>
        ///   <para>If all the required events were correctly fired or the receiver has to be ignored.</para>
        /// </returns>
        public override bool OnReceiveInput(Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition, Gfx2DInputTypeEnum inputType)
        {
            // Only down events fire the tap; every other input type is returned as handled without
            // firing anything.
            switch (inputType)
            {
                case Gfx2DInputTypeEnum.down:
                    break;
                default:
                    return true;
            }

            onUserTap.Invoke();
            return true;
        }

        /// <summary>
        ///   <para>Returns whether or not the receiver should be registered for this type of input</para>
        /// </summary>
        public override bool RegisteredForEvent(Gfx2DInputTypeEnum inputType)
        {
            // Registers for all input types so that every input reaches OnReceiveInput, which
            // filters them.
            return true;
        }
    }
}
