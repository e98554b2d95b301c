/*
 * Detects USB license keys coming and going by checking once a second on a dispatcher timer. Each
 * check compares a string of the present keys' ids with the last one seen, and only a difference
 * raises the event.
 */
using System;
using System.Linq;
using System.Windows.Threading;
using Neo.ApplicationFramework.License.Api;

namespace LicenseManagementTool.Model
{
    public interface IUsbKeyInsertionRemovalMonitor
    {
        event EventHandler UsbKeyInsertedOrRemoved;
    }

    /// <summary>
    /// Polls the license system on the thread that made it (the UI thread) and raises
    /// UsbKeyInsertedOrRemoved when the set of USB keys present changes.
    /// </summary>
    public sealed class UsbKeyInsertionRemovalMonitor : IUsbKeyInsertionRemovalMonitor
    {
        private readonly ILicenseSystemHandler m_LicenseSystemHandler;
        private readonly DispatcherTimer m_Timer;
        private string m_UsbKeys;

        public UsbKeyInsertionRemovalMonitor(ILicenseSystemHandler licenseSystemHandler)
        {
            m_LicenseSystemHandler = licenseSystemHandler;
            // Taken before the timer starts, so keys present at start raise nothing.
            m_UsbKeys = PresentUsbKeys();
            m_Timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            m_Timer.Tick += (sender, args) => Poll();
            m_Timer.Start();
        }

        public event EventHandler UsbKeyInsertedOrRemoved;

        private void Poll()
        {
            string usbKeys = PresentUsbKeys();
            // Equal snapshots mean no change and no event.
            if (usbKeys == m_UsbKeys)
            {
                return;
            }

            m_UsbKeys = usbKeys;
            UsbKeyInsertedOrRemoved?.Invoke(this, EventArgs.Empty);
        }

        private string PresentUsbKeys()
        {
            // Counts only USB keys not marked deleted, with their ids joined by commas in the
            // handler's order. For example, keys 7 and 12 give "7,12", so a change of order alone
            // also counts as a change.
            var ids = m_LicenseSystemHandler.GetLicenseKeys().Where(key => key.Type == LicenseType.UsbKey && !key.Deleted).Select(key => key.Id);
            return string.Join(",", ids);
        }
    }
}
