// Host stand-in: the Windows CE soft keyboard (Microsoft.WindowsCE.Forms.InputPanel). A desktop
// has no soft keyboard, so the panel stays hidden unless Enabled is set; setting it raises
// EnabledChanged as the device does.
using System;

namespace Microsoft.WindowsCE.Forms
{
    public class InputPanel : IDisposable
    {
        private bool _enabled;

        public event EventHandler EnabledChanged;

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    if (EnabledChanged != null)
                        EnabledChanged(this, EventArgs.Empty);
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
