/*
 * Main window that builds the application's object graph in the shared SimpleIoc container and
 * gives view models to its child controls. The constructor registers services and view models,
 * then resolves the root, add, view and move view models and assigns them as data contexts.
 * Registration has to come before the first GetInstance call. The window also registers itself as
 * IRootWindow, so view models can close or minimize it without referencing the view.
 */
using GalaSoft.MvvmLight.Ioc;

using LicenseManagementTool.Model;
using LicenseManagementTool.ViewModel;

using log4net;

using Neo.ApplicationFramework.License.Api;

using System.ComponentModel;
using System.Windows;

namespace LicenseManagementTool.Views;

public partial class RootWindow : IRootWindow
{

    #region Private Member Variables

    private ILog Log { get; } = LogManager.GetLogger(typeof(RootWindow));

    #endregion Private Member Variables

    #region Public Methods   
    
    public RootWindow()
    {
        InitializeComponent();

        RegisterServices();

        // GetInstance hands back the container's shared instance, so these are the same objects
        // other classes receive when they depend on these view models.
        DataContext = SimpleIoc.Default.GetInstance<RootViewModel>();
        m_AddLicenseUserControl.DataContext = SimpleIoc.Default.GetInstance<AddLicensesViewModel>();
        m_ViewLicensesUserControl.DataContext = SimpleIoc.Default.GetInstance<ViewLicensesViewModel>();

        var moveLicenseViewModel = SimpleIoc.Default.GetInstance<MoveLicenseViewModel>();
        // The move workflow is put on its first step before its control is bound to it.
        moveLicenseViewModel.SetStepCommand.Execute("1");
        m_MoveLicenseUserControl.DataContext = moveLicenseViewModel;

        Log.Info("Starting License Management Tool");
    }
  
    #endregion Public Methods   

    #region Private Methods    

    private void RegisterServices()
    {
        SimpleIoc.Default.Register<IAdvancedUiService, AdvancedUiService>();
        SimpleIoc.Default.Register<IFileDialogService, FileDialogService>();
        SimpleIoc.Default.Register<IFileSystemService, FileSystemService>();
        SimpleIoc.Default.Register<IGeneralStatusService, GeneralStatusService>();
        SimpleIoc.Default.Register<ILicenseServices, LicenseServices>();
        SimpleIoc.Default.Register<LicenseKeyInformationList>();
        SimpleIoc.Default.Register<IUsbKeyInsertionRemovalMonitor, UsbKeyInsertionRemovalMonitor>();

        // Factory registrations: the container calls these methods to produce the instance instead
        // of constructing a type itself.
        SimpleIoc.Default.Register(GetLicenseSystemHandler);
        SimpleIoc.Default.Register(GetLicenseKeyViewModelList);

        // The window registers itself, so anything asking for IRootWindow gets this instance.
        SimpleIoc.Default.Register(GetThis);

        SimpleIoc.Default.Register<RootViewModel>();
        SimpleIoc.Default.Register<AddLicensesViewModel>();
        SimpleIoc.Default.Register<ViewLicensesViewModel>();
        SimpleIoc.Default.Register<MoveLicenseViewModel>();
        SimpleIoc.Default.Register<GeneralStatusViewModel>();
    }

    private BindingList<LicenseKeyViewModel> GetLicenseKeyViewModelList()
    {
        // Asking for the list resolves ViewLicensesViewModel, creating it if needed, so every
        // consumer of the list shares that view model's AllLicenses collection.
        return SimpleIoc.Default.GetInstance<ViewLicensesViewModel>().AllLicenses;
    }

    private ILicenseSystemHandler GetLicenseSystemHandler()
    {
        return new LicenseSystemFactory().Create();
    }
    
    private IRootWindow GetThis()
    {
        return this;
    }
    #endregion Private Methods    

    #region IRootWindow    
     
    void IRootWindow.Close()
    {
        // The explicit interface member forwards to Window.Close.
        Close();
    }

    public void Minimize()
    {
        // Minimizing is delegated to the behavior attached in markup.
        m_MinimizeBehavior.Minimize();
    }

    #endregion IRootWindow    
}
