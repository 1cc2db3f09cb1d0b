/*
 * Checks the update storage folder in two steps: it must exist, and a small file must be written
 * and then deleted in it. Either failure becomes a TestingServiceException naming the folder.
 */
using System;
using System.IO;
using SolnoRa.LiveUpdate.Common.Diagnostics;

namespace SolnoRa.LiveUpdate.Client.Diagnostics.Providers
{
    /// <summary>
    /// Passes when the storage folder exists and a file can be written and deleted in it.
    /// </summary>
    public class StorageTest : TestingServiceBase
    {
        public StorageTest(Common.Settings configuration)
            : base(configuration)
        {
        }

        public override string Name
        {
            get { return "StorageTest"; }
        }

        public override string Description
        {
            get { return "Cartella di archiviazione degli aggiornamenti"; }
        }

        protected override TestingServiceResults Test()
        {
            // A missing folder is reported before any write is tried, so its message differs from
            // a write or permission failure.
            if (!Directory.Exists(Configuration.StoragePath))
                throw new TestingServiceException("La cartella \"" + Configuration.StoragePath + "\" non esiste.");
            try
            {
                string _testfile = Path.Combine(Configuration.StoragePath, "liveupdate.test");
                // The fixed name "liveupdate.test" overwrites any file of that name already in the
                // folder. If the write succeeds but the delete throws, the file stays and the test
                // still fails.
                File.WriteAllText(_testfile, "test");
                File.Delete(_testfile);
            }
            catch (Exception exc)
            {
                throw new TestingServiceException("Impossibile scrivere nella cartella \"" + Configuration.StoragePath + "\": " + exc.Message);
            }
            return TestingServiceResults.Passed;
        }
    }
}
