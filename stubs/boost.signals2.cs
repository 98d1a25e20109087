/*
 * Stand-in for the C++ boost::signals2 library, which the licensing dialog reaches through a
 * native scoped_connection. Only the members that the library calls are here: a signal that calls
 * its connected slots, and the connection that disconnects one slot again.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace boost.signals2
{
    public sealed class signal
    {
        private readonly Dictionary<int, Action> slots = new Dictionary<int, Action>();
        private readonly GCHandle handle;
        private int lastSlot;

        public signal()
        {
            // A weak handle lets an unmanaged connection find its signal without keeping it alive.
            handle = GCHandle.Alloc(this, GCHandleType.Weak);
        }

        public scoped_connection connect(Action slot)
        {
            lock (slots)
            {
                slots.Add(++lastSlot, slot);
                return new scoped_connection(GCHandle.ToIntPtr(handle), lastSlot);
            }
        }

        internal void disconnect(int slot)
        {
            lock (slots)
                slots.Remove(slot);
        }

        public void disconnect_all_slots()
        {
            lock (slots)
                slots.Clear();
        }

        /// <summary>
        /// Calls every slot connected when the call starts; a slot may disconnect itself or others
        /// while it runs.
        /// </summary>
        public void Invoke()
        {
            Action[] called;
            lock (slots)
                called = new List<Action>(slots.Values).ToArray();
            foreach (Action slot in called)
                slot();
        }
    }

    /// <summary>
    /// Unmanaged, so that it can live in native memory behind a pointer.
    /// </summary>
    public struct scoped_connection
    {
        private readonly IntPtr owner;
        private readonly int slot;

        internal scoped_connection(IntPtr owner, int slot)
        {
            this.owner = owner;
            this.slot = slot;
        }

        public void disconnect()
        {
            signal target = (signal)GCHandle.FromIntPtr(owner).Target;
            if (target != null)
                target.disconnect(slot);
        }
    }
}
