/*
 * Replaces the machine-wide subscription file for one test. The constructor saves and deletes the
 * file, and tests write what they need. Dispose restores the saved content or deletes the file,
 * and the controller's cache is cleared each time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Model;

namespace Backend.Tests.Shared
{
    /// <summary>
    /// Writes a HANA subscription on the PostgreSQL stand-in to the machine's subscription file
    /// for the length of a test, and puts the file that was there back afterwards.
    /// </summary>
    public sealed class TestSubscriptions : IDisposable
    {
        public const string ApiKey = "TEST-API-KEY";

        private readonly string _path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), SubscriptionController.SubscriptionFileName);
        /// <summary>
        /// Null when there was no file, which Dispose takes as the sign to delete rather than
        /// rewrite.
        /// </summary>
        private readonly string _saved;

        public TestSubscriptions()
        {
            _saved = File.Exists(_path) ? File.ReadAllText(_path) : null;
            if (File.Exists(_path))
            {
                File.Delete(_path);
            }
            // Clearing the cache keeps a subscription read before the file was removed from being
            // used.
            SubscriptionController.ClearCache();
        }

        public static Subscription HanaSubscription()
        {
            return new Subscription(ApiKey, "manager", "Test subscription", "SERVER_OUTLOOK", "https://connector.example/", "localhost:5432",
                "sbo", "sbo", 9, false, string.Empty, 0, false, FactoryType.Hana,
                new List<SapDatabaseModel> { new SapDatabaseModel("SBODEMOUS", "OEC Computers US", "manager", "secret") }, null);
        }

        public void Dispose()
        {
            if (_saved == null)
            {
                File.Delete(_path);
            }
            else
            {
                File.WriteAllText(_path, _saved);
            }
            // Cleared again so later code reads the restored file.
            SubscriptionController.ClearCache();
        }
    }
}
