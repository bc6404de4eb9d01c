using System;
using System.Windows.Forms;
using MobileTrakLite.solrilin.minicooper.localisation;
using solrilin.minicooper.model;
using solrilin.minicooper.reader;
using solrilin.minicooper.ui;
using solrilin.minicooper.util;

namespace solrilin.minicooper
{
    /// <summary>
    /// Starts the program: loads the Store, joins the reader, the stream engine and the tag list,
    /// runs the list and saves the Store when it closes.
    /// Command line: "address port" for a network reader, "portname" for a serial one.
    /// </summary>
    public class Program
    {
        public const string StoreFile = "MobileTrakLite.dat";

        [STAThread]
        public static void Main(string[] args)
        {
            if (AppControl.IsAppRunning(Resource1.AppName))
                return;

            SplashForm splash = new SplashForm();
            splash.Show();
            Application.DoEvents();

            Store store = new Store(StoreFile);
            store.deserialize();
            Configuration configuration = new Configuration(store.Tags, store.Groups, store.Zones,
                store.Readers, store.FileName, store.ReaderFamily);

            // The Store keeps each asset's zone id; its name comes from the configuration's zones.
            foreach (Tag tag in configuration.Tags)
                foreach (Zone zone in configuration.Zones)
                    if (zone.Id == tag.ZoneId)
                        tag.ZoneName = zone.Name;

            ReaderStatus status = new ReaderStatus();
            Reader reader = new Reader(store.ReaderFamily);
            reader.setReaderStatus(status);
            StreamEngine engine = new StreamEngine();
            engine.setReader(reader, status);
            engine.setConfiguration(configuration);

            ReaderInfo info = getReaderInfo(args, store, reader);
            if (info != null)
            {
                store.Reader.copy(info);
                engine.setNewDevice(info);
            }

            // With no assets configured, the list shows every tag the reader hears.
            bool inventory = configuration.Tags.Count == 0;
            engine.InventoryMode = inventory;

            TagListForm form = new TagListForm();
            // The form's timer thread calls Invoke a second after this, so the handle must exist.
            IntPtr handle = form.Handle;
            form.setUtility(store);
            form.setEngine(engine);
            form.Inventory = inventory;
            form.setOptions(store.Options);
            form.setConfiguration(configuration, inventory);
            form.UpdateStatus(status);

            // The stream stops while the list can still take the engine's events; a streamer that
            // is still busy (connecting) after stopStream's wait is ended by cleanupStream.
            form.Closing += delegate { engine.stopStream(); engine.cleanupStream(); };
            engine.startStream();
            splash.Close();
            // Shown modally: the form's Close menu ends it by setting DialogResult.
            form.ShowDialog();

            store.serialize();
        }

        /// <summary>
        /// The reader named on the command line, else the Store's saved reader, else the first
        /// one that refreshReaderList finds; null when there is none.
        /// </summary>
        private static ReaderInfo getReaderInfo(string[] args, Store store, Reader reader)
        {
            if (args.Length >= 2)
                return new ReaderInfo(DeviceType.network, StackType.unknown, null, args[0], Int32.Parse(args[1]));
            if (args.Length == 1)
                return new ReaderInfo(DeviceType.serial, StackType.unknown, null, null, args[0]);
            if (store.Reader.DeviceType != DeviceType.unknown)
                return new ReaderInfo(store.Reader);
            if (reader.refreshReaderList() > 0)
                return (ReaderInfo)reader.Devices[0];
            return null;
        }
    }
}
