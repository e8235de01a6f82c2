using System;

namespace SmartKeyPad.Model
{
    /// <summary>
    /// SmartKeyPadPollingBaseModel
    /// </summary>   
    public class SmartKeyPadPollingBaseModel : SmartKeyPadBaseModel
    {
        #region Private Variables

        /// <summary>
        /// A value indicating whether DISPOSED
        /// </summary>
        private bool disposed;

        #endregion

        #region Methods

        /// <summary>
        /// Marks the Model Object as disposed.
        /// </summary>
        /// <param name="disposing">A value indicating whether to Remove from the memory</param>
        public override void Dispose(bool disposing)
        {
            // Only flags the object; no resources are released here. Repeated calls do nothing.
            if (!this.disposed)
            {
                this.disposed = true;
            }
        }
        #endregion
    }
}
