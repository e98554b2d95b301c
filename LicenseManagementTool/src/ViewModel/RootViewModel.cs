/*
 * Backs the main window. It exposes the status service and its view model for binding and shows
 * the assembly version. Four always-enabled commands clear the status, shut down the application,
 * or close or minimize the window through IRootWindow.
 */
namespace LicenseManagementTool.ViewModel
{
    using System;
    using System.Reflection;
    using System.Timers;
    using System.Windows;
    using System.Windows.Input;
    using GalaSoft.MvvmLight.CommandWpf;
    using LicenseManagementTool.Annotations;
    using LicenseManagementTool.Model;
    using LicenseManagementTool.Views;

    /// <summary>
    /// Tells code analysis that the type is used even without an explicit reference to it.
    /// </summary>
    [UsedImplicitly]
    public sealed class RootViewModel
    {
        private readonly IRootWindow m_RootWindow;

        public RootViewModel(IRootWindow rootWindow, IGeneralStatusService generalStatusService, GeneralStatusViewModel generalStatusViewModel)
        {
            m_RootWindow = rootWindow;
            GeneralStatusService = generalStatusService;
            GeneralStatusViewModel = generalStatusViewModel;

            ClearGeneralStatusCommand = new RelayCommand(() => GeneralStatusService.Reset(), () => true);

            // CloseCommand ends the whole application through Application.Current.Shutdown,
            // whereas WindowCloseCommand only asks the window abstraction to close.
            CloseCommand = new RelayCommand(ApplicationClose, () => true);
            WindowCloseCommand = new RelayCommand(WindowClose, () => true);
            WindowMinimizeCommand = new RelayCommand(WindowMinimize, () => true);
        }

        #region Close Command

        public ICommand CloseCommand { get; }

        #endregion

        #region WindowCloseCommand

        public ICommand WindowCloseCommand { get; }

        #endregion

        #region WindowMinimizeCommand

        public ICommand WindowMinimizeCommand { get; }

        #endregion

        #region ClearGeneralStatusCommand

        public ICommand ClearGeneralStatusCommand { get; }

        #endregion

        public string Version => "v. " + Assembly.GetExecutingAssembly().GetName().Version;

        public IGeneralStatusService GeneralStatusService { get; }

        public GeneralStatusViewModel GeneralStatusViewModel { get; }

        private static void ApplicationClose()
        {
            Application.Current.Shutdown();
        }

        private void WindowClose()
        {
            m_RootWindow.Close();
        }

        private void WindowMinimize()
        {
            m_RootWindow.Minimize();
        }
    }
}
