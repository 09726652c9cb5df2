using System;
using Allevik.Scoms.Shared.Helper;

namespace Allevik.Scoms.Mobile.State;

public class SetToggleState
    {
     private bool _toggle;
        public bool Toggle
        {
            get => _toggle;
            // The setter is private, so only ViewMore changes the flag, and every assignment
            // notifies subscribers.
            private set
            {
                _toggle = value;
                NotifyStateChanged();
            }
        }

        public event Action OnChange;

        private void NotifyStateChanged()
        {
         
                OnChange?.Invoke();
           
           
        }

        /// <summary>
        /// Each call flips the flag: starting from false, the first call gives true and the second
        /// gives false.
        /// </summary>
        public void ViewMore()
        {
            Toggle = !Toggle;
        }

    }
