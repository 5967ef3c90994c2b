/*
 * Lets derived view models raise a parameterless UpdateRequested notification, and lets an owner
 * detach every subscriber at once through ClearHandlers.
 */
using Velrevio.Common;
using System;

namespace Velrevio.Ribbon.Configure
{
    public class BaseStructureViewModel : ViewModel
    {


        public event EventHandler UpdateRequested;
        protected void FireUpdateRequested()
        {
            if (this.UpdateRequested != null)
                this.UpdateRequested(this, EventArgs.Empty);
        }

        public virtual void ClearHandlers()
        {
            UpdateRequested = null;
        }
    }
}
