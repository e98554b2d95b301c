using System;
using System.IO;
using System.Windows;
using GalaSoft.MvvmLight.Threading;
using LicenseManagementTool.Views;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;

namespace LicenseManagementTool;

/// <summary>
/// Writes the log to the Log.txt that ShowLicenseLog opens, readies DispatcherHelper for the view
/// models and opens the root window.
/// </summary>
public partial class App
{
    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        var appender = new FileAppender
        {
            File = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                "Weldera Electronics AB", "License Management Tool", "Log.txt"),
            AppendToFile = true,
            Layout = new PatternLayout("%date %-5level %logger - %message%newline%exception")
        };
        appender.ActivateOptions();
        BasicConfigurator.Configure(appender);

        DispatcherHelper.Initialize();
        new RootWindow().Show();
    }
}
