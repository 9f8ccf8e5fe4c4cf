using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Peldatro.Player
{
    /// <summary>
    /// Class for keeping of IAMPlayer objects list.
    /// </summary>
    public class PlayerPool
    {
        private List<IAMPlayer> playerList = new List<IAMPlayer>();
        /// <summary>
        /// Starts signalled because an empty pool counts as fully shut down; AddPlayer resets it
        /// and removing the last player sets it again.
        /// </summary>
        private ManualResetEvent disposeManualEvent = new ManualResetEvent(true);

        private bool isDisposing = false;

        private DisposeEventHandler disposed;

        /// <summary>
        /// Dispose manual event.
        /// </summary>
        public event DisposeEventHandler Disposed
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                // Removing first means the same handler is never added twice, so it is called at
                // most once per dispose.
                disposed -= value;
                disposed += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                disposed -= value;
            }
        }
 
        /// <summary>
        /// Is pool being right now in disposing state.
        /// </summary>
        public bool IsDisposing
        {
            get { return isDisposing; }
        }

        /// <summary>
        /// Add player into pool.
        /// </summary>
        /// <param name="player">Player</param>
        public void AddPlayer(IAMPlayer player)
        {
            // Once Dispose has begun, new players are ignored so the wait for shutdown can finish.
            if (isDisposing)
                return;

            if (!playerList.Contains(player))
            {
                lock(playerList)
                {
                    // The pool learns of each player's shutdown through this event and drops the
                    // player then.
                    player.PlayerEndDisposing += Player_PlayerEndDisposing;
                    playerList.Add(player);
                    disposeManualEvent.Reset();

                }
            }
        }

        /// <summary>
        /// Event handler for Player.EndDispose event.
        /// </summary>
        /// <param name="sender">Event sender</param>
        private void Player_PlayerEndDisposing(IAMPlayer sender)
        {
            // Unsubscribed first so a player that raises the event again is not counted a second
            // time.
            sender.PlayerEndDisposing -= Player_PlayerEndDisposing;

            if (playerList.Contains(sender))
            {
                lock (playerList)
                {
                    playerList.Remove(sender);

                    // The last player to finish releases InternalDisposeMethod.
                    if (playerList.Count == 0)
                        disposeManualEvent.Set();
                }
            }
        }

        /// <summary>
        /// Returning true if player pool is empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                if(playerList != null && playerList.Count > 0)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Dispose all players in pool.
        /// </summary>
        public void Dispose()
        {
            isDisposing = true;

            // Done on a background thread so the caller does not block while players shut down.
            Thread disposePool = new Thread(InternalDisposeMethod);
            disposePool.IsBackground = true;
            disposePool.Name = "DisposePlayerPoolThread";
            disposePool.Start();
        }

        /// <summary>
        /// Internal synchronous dispose method.
        /// </summary>
        private void InternalDisposeMethod()
        {
            // Waits at most 10 seconds; Disposed is raised even if some players have not finished
            // by then.
            disposeManualEvent.WaitOne(10000, true);
            OnDisposeEvent();
        }


        /// <summary>
        /// Dispose event invoker.
        /// </summary>
        private void OnDisposeEvent()
        {
            if (disposed != null)
                disposed();
        }

        public delegate void DisposeEventHandler();

    }
}
