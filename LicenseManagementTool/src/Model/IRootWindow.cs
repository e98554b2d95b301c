namespace LicenseManagementTool.Model
{
    /// <summary>
    /// The root window as the view models see it.
    /// </summary>
    public interface IRootWindow
    {
        void Close();

        void Minimize();
    }
}
