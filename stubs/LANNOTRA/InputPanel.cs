// Stand-in for the Compact Framework's Microsoft.WindowsCE.Forms.InputPanel (the soft keyboard of
// a Windows CE device). A desktop has a real keyboard, so it only keeps the Enabled state and
// raises EnabledChanged when it changes.
using System;
using System.ComponentModel;

namespace Microsoft.WindowsCE.Forms
{
    public class InputPanel : Component
    {
        private bool enabled;

        public event EventHandler EnabledChanged;

        public InputPanel(IContainer container)
        {
            container.Add(this);
        }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled == value)
                    return;
                enabled = value;
                if (EnabledChanged != null)
                    EnabledChanged(this, EventArgs.Empty);
            }
        }
    }
}
