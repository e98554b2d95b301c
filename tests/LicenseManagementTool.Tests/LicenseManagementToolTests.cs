/*
 * Each test gets its own temp key folder, named through LICENSE_KEY_FOLDER, and writes key XML
 * into files 1.key, 2.key and so on. It then builds LicenseServices on a handler from
 * LicenseSystemFactory and drives either the view models or the services directly. The tests check
 * file effects on that folder (key files moved, deleted or restored) next to the state the
 * services and view models report.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Threading;
using LicenseManagementTool.Model;
using LicenseManagementTool.Properties;
using LicenseManagementTool.ViewModel;
using Neo.ApplicationFramework.License.Api;
using Xunit;

namespace LicenseManagementTool.Tests
{
    /// <summary>
    /// The tool's jobs as far as Mono runs them: the view models where their path avoids WPF's
    /// commands and controls, else the Model services they call, with the license API stand-in
    /// under them on a key folder of each test's own. One class: the folder is named by an
    /// environment variable, so these tests never run in parallel.
    /// </summary>
    public sealed class LicenseManagementToolTests
    {
        /// <summary>
        /// The Key element has no Id: the stub handler takes a key's id from its file name. This
        /// key has one detachable product with two features, only the first with a FeatureCapacity
        /// child.
        /// </summary>
        private const string PurchasedKey = "<Key Type='Purchased'><Product Id='1' Name='Designer' Detachable='true'>" +
            "<Feature Id='7' Name='Runtime'><FeatureCapacity text='500 tags' /></Feature><Feature Id='8' Name='Alarms' /></Product></Key>";
        private const string UsbKey = "<Key Type='UsbKey'><Product Id='2' Name='Runtime'><Feature Id='9' Name='Tags' /></Product></Key>";

        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly FileSystemService m_FileSystemService = new FileSystemService();
        private readonly AdvancedUiService m_AdvancedUiService = new AdvancedUiService();

        public LicenseManagementToolTests()
        {
            // On this test's thread, as on the UI thread in the tool.
            DispatcherHelper.Reset();
            DispatcherHelper.Initialize();
            Directory.CreateDirectory(m_Folder);
            // This is set before any Services call, so the handler built there works on this
            // instance's folder.
            Environment.SetEnvironmentVariable("LICENSE_KEY_FOLDER", m_Folder);
        }

        private LicenseServices Services(params string[] keys)
        {
            // Keys are written in argument order to ids from 1, so keys[0] becomes 1.key and list
            // index 0.
            for (int i = 0; i < keys.Length; i++)
            {
                File.WriteAllText(KeyFile(i + 1), keys[i]);
            }

            ILicenseSystemHandler handler = new LicenseSystemFactory().Create();
            // LicenseServices and the USB monitor share this one handler.
            return new LicenseServices(handler, new LicenseKeyInformationList(), new UsbKeyInsertionRemovalMonitor(handler));
        }

        private string KeyFile(long id) => Path.Combine(m_Folder, id + ".key");

        private LicenseKeyViewModel KeyViewModel(ILicenseServices services, int index)
        {
            // The view model wraps the entry at the given index and acts through the same
            // services, so its commands change the files in this test's folder.
            return new LicenseKeyViewModel(services.LicenseKeyInformationList[index], services, m_FileSystemService, m_AdvancedUiService);
        }

        [Fact]
        public void StatusBannerShowsTheExtendedTextAndHidesWhileNeutral()
        {
            var service = new GeneralStatusService();
            var banner = new GeneralStatusViewModel(service);
            var changed = new List<string>();
            banner.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            Assert.False(banner.IsVisible);

            service.Set(LicenseResult.NoValidLicense, "extended text", "short");
            Assert.True(banner.IsVisible);
            Assert.Equal("extended text", banner.LicenseModelStatusAsExtendedUserMessage);
            // Setting a status is expected to raise the message change first, then IsVisible.
            Assert.Equal(new[] { nameof(banner.LicenseModelStatusAsExtendedUserMessage), nameof(banner.IsVisible) }, changed);

            service.Set(LicenseResult.Success, "done");
            Assert.Equal(GeneralStatusValues.Success, service.Status);
            service.Reset();
            Assert.False(banner.IsVisible);
            // After Reset the banner hides and the message is empty, not null.
            Assert.Equal("", banner.LicenseModelStatusAsExtendedUserMessage);
        }

        [Fact]
        public async Task SaveIsEnabledOnlyForAGuidAndTheLicenceServerRefuses()
        {
            var services = Services(PurchasedKey);
            var status = new GeneralStatusService();
            var addLicense = new AddLicensesViewModel(status, services);
            string code = Guid.NewGuid().ToString();

            addLicense.NewLicenseCode = "not a code";
            Assert.False(addLicense.SaveLicenseCommand.CanExecute(null));
            status.Set(LicenseResult.NoValidLicense, "old result");
            // The spaces around the GUID do not stop Save. Changing the code is also expected to
            // clear the earlier status back to Neutral.
            addLicense.NewLicenseCode = " " + code + " ";
            Assert.True(addLicense.SaveLicenseCommand.CanExecute(null));
            Assert.Equal(GeneralStatusValues.Neutral, status.Status);

            // The stub handler refuses every activation, so the list keeps its single key.
            Assert.Equal(LicenseResult.NoValidLicense, await services.ActivateOnLicenseServer(code));
            Assert.Single(services.LicenseKeyInformationList);
        }

        [Fact]
        public void KeysAreListedWithTheirProductsAndFeatures()
        {
            var services = Services(PurchasedKey, UsbKey);
            var keys = services.LicenseKeyInformationList;
            // The ids come from the file names 1.key and 2.key, in that order.
            Assert.Equal(new long[] { 1, 2 }, keys.Select(key => key.Id));
            Assert.Equal(LicenseType.Purchased, keys[0].Type);
            Assert.Equal(LicenseType.UsbKey, keys[1].Type);

            var purchased = keys[0].Products.Single().Features.Select(feature => new LicenseFeatureViewModel(feature, LicenseType.Purchased, m_AdvancedUiService)).ToList();
            Assert.Equal(new[] { "Runtime", "Alarms" }, purchased.Select(feature => feature.FeatureDisplayName));
            // The capacity shown is the text attribute of FeatureCapacity; a feature without that
            // child gives null.
            Assert.Equal("500 tags", purchased[0].FeatureCapacity);
            Assert.Null(purchased[1].FeatureCapacity);

            var usb = new LicenseFeatureViewModel(keys[1].Products.Single().Features.Single(), LicenseType.UsbKey, m_AdvancedUiService);
            // Under a USB key the display name is a fixed resource text, while FeatureName stays
            // the feature's Name.
            Assert.Equal(Resources.USBFeature, usb.FeatureDisplayName);
            Assert.Equal("Tags", usb.FeatureName);
        }

        [Fact]
        public void HoldingTheRepeatButtonForTwoSecondsTurnsAdvancedUiOn()
        {
            var licenses = new ViewLicensesViewModel(Services(), m_FileSystemService, m_AdvancedUiService);
            Assert.False(licenses.AnyKeyIsVisibleInList);

            licenses.StartDelayCountCommand.Execute(null);
            // The loop makes one call fewer than 2000 / RepeatInterval. With a 100 ms interval
            // that is 19 calls, so AdvancedUi stays off until the 20th call, at 2000 ms. Starting
            // the count again turns it back off.
            for (int i = 0; i < 2000 / licenses.RepeatInterval - 1; i++)
            {
                licenses.IncrementDelayCounterCommand.Execute(null);
            }

            Assert.False(m_AdvancedUiService.AdvancedUi);
            licenses.IncrementDelayCounterCommand.Execute(null);
            Assert.True(m_AdvancedUiService.AdvancedUi);
            licenses.StartDelayCountCommand.Execute(null);
            Assert.False(m_AdvancedUiService.AdvancedUi);
        }

        [Fact]
        public void FilterAndRemovalDecideWhichKeysAreListedAndMovable()
        {
            // Keys without products: the product view models need WPF's commands.
            var services = Services("<Key Type='Purchased' />", "<Key Type='UsbKey' />");
            var purchased = KeyViewModel(services, 0);
            var usb = KeyViewModel(services, 1);
            // A purchased key is movable; a USB key is not.
            Assert.True(purchased.Movable);
            Assert.False(usb.Movable);

            purchased.SetFilterString("designer");
            // With no products, these keys have nothing to match "designer", so the filter hides
            // them.
            Assert.False(purchased.IsVisibleInList);
            purchased.SetFilterString("");
            Assert.True(purchased.IsVisibleInList);

            purchased.RemoveLicenseCommand.Execute(null);
            usb.RemoveLicenseCommand.Execute(null);
            // A removed purchased key stays listed through its backup but can no longer be moved.
            // A removed USB key leaves the list.
            Assert.True(purchased.IsVisibleInList);
            Assert.False(purchased.Movable);
            Assert.False(usb.IsVisibleInList);
        }

        [Fact]
        public void RemoveShowsItsMessageAndRestoreBringsTheKeyBack()
        {
            var services = Services("<Key Type='Purchased' />", "<Key Type='Purchased' />");
            var key = KeyViewModel(services, 0);
            // Restore is disabled while the key file is still in place.
            Assert.False(key.RestoreLicenseCommand.CanExecute(null));

            key.RemoveLicenseCommand.Execute(null);
            Assert.True(key.IsDeleted);
            // The stub handler moves the file into the Deleted folder, which is why Restore
            // becomes possible afterwards.
            Assert.False(File.Exists(KeyFile(1)));
            Assert.Equal(Resources.LicenseResultDeleteLicenseSucceded, key.LastOperationMessage.Description);
            Assert.False(key.RemoveLicenseCommand.CanExecute(null));
            Assert.True(key.RestoreLicenseCommand.CanExecute(null));

            key.RestoreLicenseCommand.Execute(null);
            Assert.False(key.IsDeleted);
            Assert.True(File.Exists(KeyFile(1)));
            Assert.False(key.RestoreLicenseCommand.CanExecute(null));

            // A key gone from the license system cannot be removed: the error message shows.
            var gone = KeyViewModel(services, 1);
            // The file is deleted behind the services' back, so Remove finds no key file and
            // returns NoValidLicense.
            File.Delete(KeyFile(2));
            gone.RemoveLicenseCommand.Execute(null);
            Assert.Equal(Resources.LicenseResultErrorDuringDeleteLicense, gone.LastOperationMessage.Description);
        }

        [Fact]
        public void LicenseMovesThroughFingerprintAndLicenseFilesOnOneMachine()
        {
            var services = Services(PurchasedKey);
            var key = services.LicenseKeyInformationList[0];
            string fingerprintPath = Path.Combine(m_Folder, "Fingerprint.id");
            string licensePath = Path.Combine(m_Folder, "License_1.h2h");

            // A license path in a missing folder can't be used.
            string missing = Path.Combine(m_Folder, "missing", "License.h2h");
            // A path in a folder that does not exist is neither seen as existing nor writable.
            Assert.False(m_FileSystemService.PathExists(missing));
            Assert.False(m_FileSystemService.CanWriteToFile(missing));

            // Step 1: the fingerprint is saved.
            Assert.True(m_FileSystemService.PathExists(fingerprintPath));
            // The stub builds the fingerprint from this machine's name, OS version and processor
            // count.
            Assert.Equal(LicenseResult.Success, services.GetFingerprint(out string fingerprint));
            m_FileSystemService.WriteAllText(fingerprintPath, fingerprint);

            // Step 4: the license file is generated and the key leaves this machine.
            Assert.False(m_FileSystemService.Exists(licensePath));
            Assert.True(m_FileSystemService.CanWriteToFile(licensePath));
            // CanWriteToFile leaves no file behind at the path it checked.
            Assert.False(m_FileSystemService.Exists(licensePath));
            // The handler writes the id and fingerprint into the key's XML and deletes 1.key
            // without a backup. The listed key object is updated in place, so key.Deleted is now
            // true.
            var result = services.DetachLicenseToRehostKeyId(m_FileSystemService.ReadAllText(fingerprintPath), key.Id, out string license);
            Assert.Equal(LicenseResult.Success, result);
            m_FileSystemService.WriteAllText(licensePath, license);
            Assert.True(key.Deleted);
            Assert.False(File.Exists(KeyFile(1)));

            // Step 5: the license file is applied; the listed key is back.
            Assert.Equal(LicenseResult.Success, services.InstallRehostedLicense(m_FileSystemService.ReadAllText(licensePath)));
            Assert.False(key.Deleted);
            // No second entry is added: the installed key keeps its id and reuses the entry
            // already listed.
            Assert.Single(services.LicenseKeyInformationList);
            Assert.Equal("Designer", key.Products.Single().Name);
        }

        [Fact]
        public void FingerprintFileAppearingIsReported()
        {
            string path = Path.Combine(m_Folder, "Fingerprint.id");
            var changed = new ManualResetEventSlim();
            m_FileSystemService.FingerprintPathChanged += (s, e) => changed.Set();
            // Watching starts before the file is created, so its creation should raise the event
            // within ten seconds.
            m_FileSystemService.ListenToFingerprintPath(path);

            File.WriteAllText(path, "fingerprint");
            Assert.True(changed.Wait(10000));
        }

        [Fact]
        public void InsertedUsbKeyIsAppendedToTheList()
        {
            var services = Services(PurchasedKey);
            // Key 5 appears only after the services were built, so only a later refresh can list
            // it.
            File.WriteAllText(KeyFile(5), UsbKey);

            var frame = new DispatcherFrame();
            services.LicenseKeyInformationList.ListChanged += (s, e) => frame.Continue = false;
            var timeout = new DispatcherTimer(TimeSpan.FromSeconds(10), DispatcherPriority.Normal, (s, e) => frame.Continue = false, Dispatcher.CurrentDispatcher);
            timeout.Start();
            // This runs this thread's dispatcher loop, so work queued to it can happen. The frame
            // ends at the first ListChanged, or after ten seconds through the timer.
            Dispatcher.PushFrame(frame);
            timeout.Stop();

            // The USB key is expected after the existing key, not re-sorted in with it.
            Assert.Equal(new long[] { 1, 5 }, services.LicenseKeyInformationList.Select(key => key.Id));
        }
    }
}
