/*
 * Holds one shared flag for showing advanced details and tells bound views when it changes.
 */
using System.ComponentModel;

namespace LicenseManagementTool.Model
{
    /// <summary>
    /// Whether the advanced details are shown; the views bind to it.
    /// </summary>
    public interface IAdvancedUiService : INotifyPropertyChanged
    {
        bool AdvancedUi { get; set; }
    }

    public sealed class AdvancedUiService : IAdvancedUiService
    {
        private bool m_AdvancedUi;

        public bool AdvancedUi
        {
            get => m_AdvancedUi;
            set
            {
                // Setting the value it already has raises nothing, so bindings refresh only on a
                // real change.
                if (m_AdvancedUi == value)
                {
                    return;
                }

                m_AdvancedUi = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AdvancedUi)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
