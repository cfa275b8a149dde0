// Stands in for the machine framework's machine state service (IMachineState): the machine state, the lamp
// states (images as base64 text) and the icon contents it serves.
using System;
using System.Collections.Generic;
using System.Linq;
using MiveTra.Connectors.Framework.Contracts;

namespace MiveTra.Framework.Stubs
{
    /// <summary>
    /// One session of the machine state service. The callback is the client itself.
    /// </summary>
    public sealed class StandInMachineState : IMachineState
    {
        private readonly Dictionary<string, byte[]> _Contents = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        public StandInMachineState()
        {
            State = MachineDeviceState.Ok;
            Lamps = new List<SoftKeyStatesResult>();
        }

        public IMachineStateCallback Callback { get; set; }
        public bool IsCallbackRegistered { get; private set; }
        public MachineDeviceState State { get; set; }
        public List<SoftKeyStatesResult> Lamps { get; private set; }

        /// <summary>
        /// Adds a lamp whose image is the base64 text of the given bytes.
        /// </summary>
        public void AddLamp(byte[] image, MachineDeviceState state)
        {
            Lamps.Add(new SoftKeyStatesResult { Image = Convert.ToBase64String(image), State = state });
        }

        /// <summary>
        /// Stores the content the service serves for an icon name.
        /// </summary>
        public void SetContent(string iconName, byte[] content)
        {
            _Contents[iconName] = content;
        }

        public void RaiseMachineStateChanged(MachineDeviceState state)
        {
            State = state;
            if (IsCallbackRegistered && Callback != null)
                Callback.MachineStateChanged(new MachineStateResult { State = state });
        }

        public void RaiseLampStatesChanged()
        {
            if (IsCallbackRegistered && Callback != null)
                Callback.LampStatesChanged(Lamps.ToArray());
        }

        public MachineStateResult MachineState()
        {
            return new MachineStateResult { State = State };
        }

        public IEnumerable<SoftKeyStatesResult> LampStates()
        {
            return Lamps.ToArray();
        }

        public IEnumerable<byte> LoadContent(string iconName)
        {
            byte[] content;
            if (!_Contents.TryGetValue(iconName, out content))
                throw new System.IO.FileNotFoundException("No content for " + iconName, iconName);
            return content.ToArray();
        }

        public void RegisterCallback()
        {
            IsCallbackRegistered = true;
        }

        public void UnregisterCallback()
        {
            IsCallbackRegistered = false;
        }
    }
}
